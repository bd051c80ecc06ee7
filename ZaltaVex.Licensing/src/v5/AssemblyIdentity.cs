/*
 * Parses an assembly display name made of comma-separated parts into a name, a version, a culture
 * and a public key token. It can turn those fields back into an AssemblyName or a display string.
 * The properties read and write the same fields the constructor fills, so edits made after parsing
 * show up in ToAssemblyName and ToString.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace ZaltaVex.Licensing.v5
{
    internal sealed class AssemblyIdentity
    {
        internal string productName;
        internal Version version;
        internal string culture;
        internal string publicKeyToken;

        public AssemblyIdentity(string name)
        {
            ZaltaVex.Licensing.v5.Check.NotNull(name, "name");
            string[] fragments = name.Split(new char[] { ',' });
            foreach (string fragment in fragments)
            {
                int eq = fragment.IndexOf('=');
                // Any fragment without '=' becomes the name, so the last such fragment wins. A
                // trailing comma gives an empty fragment, which sets the name to an empty string.
                if (-1 == eq)
                {
                    productName = fragment.Trim();
                    continue;
                }

                // Keys match in any letter case, and the value is everything after the first '='.
                // So "VERSION = 1.2" sets the version to 1.2.
                string key = fragment.Substring(0, eq).Trim().ToLowerInvariant();
                switch (key)
                {
                    case "version":
                        version = new Version(fragment.Substring(eq + 1).Trim());
                        break;
                    case "culture":
                        culture = fragment.Substring(eq + 1).Trim();
                        break;
                    case "publickeytoken":
                        publicKeyToken = fragment.Substring(eq + 1).Trim();
                        break;
                    default:
                        // A key other than these three fails the whole constructor, so no partly
                        // filled identity is returned.
                        throw new NotSupportedException();
                }
            }
        }

        public string ProductName
        {
            get { return productName; }
            set { productName = value; }
        }

        public Version Version
        {
            get { return version; }
            set { version = value; }
        }

        public string Culture
        {
            get { return culture; }
            set { culture = value; }
        }

        public string PublicKeyToken
        {
            get { return publicKeyToken; }
            set { publicKeyToken = value; }
        }

        public AssemblyName ToAssemblyName()
        {
            AssemblyName an = new AssemblyName();
            an.Name = productName;
            an.Version = version;
            if (null != culture)
            {
                // The test ignores letter case, so "Neutral" also leaves CultureInfo unset. Any
                // other name must be one that CultureInfo accepts.
                if (Culture.ToLower() != "neutral")
                    an.CultureInfo = new CultureInfo(Culture);
            }

            // "null" in any letter case means no token, so the token stays unset.
            if (null != publicKeyToken && publicKeyToken.ToLower() != "null")
            {
                // The token is read as hex pairs, and the pair starting at n fills byte n/2. So
                // "0a0b0c0d0e0f1011" fills all eight bytes, while a shorter string leaves the
                // remaining bytes zero.
                byte[] token = new byte[8];
                for (int n = 0; n < publicKeyToken.Length; n += 2)
                {
                    byte b = Convert.ToByte(publicKeyToken.Substring(n, 2), 16);
                    token[n >> 1] = b;
                }
                an.SetPublicKeyToken(token);
            }

            return an;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if (null != productName)
            {
                sb.Append(productName);
                // The keyed parts are written only when version, culture and token are all set.
                // Otherwise the result is just the name, and a null name gives an empty string.
                if (null != version && null != culture && null != publicKeyToken)
                {
                    sb.Append(", ");
                    if (null != version)
                    {
                        sb.Append("Version=");
                        sb.Append(version.ToString());
                    }
                    sb.Append(", ");
                    if (null != culture)
                    {
                        sb.Append("Culture=");
                        sb.Append(culture);
                    }
                    sb.Append(", ");
                    if (null != publicKeyToken)
                    {
                        sb.Append("PublicKeyToken=");
                        sb.Append(publicKeyToken);
                    }
                }
            }
            return sb.ToString();
        }
    }
}
