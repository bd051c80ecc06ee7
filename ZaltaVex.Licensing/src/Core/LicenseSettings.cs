namespace ZaltaVex.Licensing.Core
{
    using System.Collections;
    using System.Collections.Specialized;
    using System.Net;

    internal sealed class LicenseSettings
    {
        internal bool ProxyEnabled;
        internal IWebProxy Proxy;
        internal NameValueCollection Values;
        internal int TimeoutMilliseconds;
        internal string ProductName;

        public LicenseSettings()
        {
            // Keys are compared case-insensitively, so "Smtp" and "SMTP" share one entry. Adding
            // an existing key appends another value under it rather than replacing the first.
            this.Values = new NameValueCollection(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());
            // 0x1d4c0 is 120000 milliseconds, so the timeout defaults to two minutes unless
            // defaultTimeout overrides it.
            this.TimeoutMilliseconds = 0x1d4c0;
        }
    }
}
