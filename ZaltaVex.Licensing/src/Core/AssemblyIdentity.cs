/*
 * Parses a comma-separated assembly display name into a simple name, version, culture and public
 * key token. It can then rebuild those parts as a System.Reflection.AssemblyName or as a display
 * string. Keys are matched without regard to case, and an unknown key makes the constructor throw
 * NotSupportedException.
 */
using System;
using System.Reflection;
using System.Text;

namespace ZaltaVex.Licensing.Core {
	sealed class AssemblyIdentity {
		internal string simpleName;
		internal Version version;
		internal string culture;
		internal string publicKeyToken;

		public AssemblyIdentity(string name) {
			Check.NotNull(name, "name");
			if (!TokenizeAssemblyName(name)) {
				throw new NotSupportedException();
			}
		}

		public string Name {
			get { return simpleName; }
			set { simpleName = value; }
		}
		public Version Version {
			get { return version; }
			set { version = value; }
		}
		public string Culture {
			get { return culture; }
			set { culture = value; }
		}
		public string PublicKeyToken {
			get { return publicKeyToken; }
			set { publicKeyToken = value; }
		}

		public AssemblyName ToAssemblyName() {
			AssemblyName an = new AssemblyName();
			an.Name = this.Name;
			an.Version = this.Version;
			// A culture of "neutral" in any letter case leaves CultureInfo unset.
			if (this.Culture != null && this.Culture.ToLower() != "neutral") {
				an.CultureInfo = new System.Globalization.CultureInfo(this.Culture);
			}
			// "null" in any letter case means no token, so the token stays unset.
			if (this.PublicKeyToken != null && this.PublicKeyToken.ToLower() != "null") {
				Byte[] keyToken = new Byte[8];
				// Each pair of hex digits becomes one byte at index i/2; for example, "0a1b" puts
				// 0x0A in keyToken[0] and 0x1B in keyToken[1].
				for (int i = 0; i < this.PublicKeyToken.Length; i += 2) {
					Byte keyByte = Convert.ToByte(this.PublicKeyToken.Substring(i, 2), 16);
					keyToken[i >> 1] = keyByte;
				}
				an.SetPublicKeyToken(keyToken);
			}
			return an;
		}

		public string Format() {
			StringBuilder buf = new StringBuilder();
			if (this.Name != null) {
				buf.Append(this.Name);

				if (this.Version != null) {
				  // Version, Culture and PublicKeyToken are written only when all three are set;
				  // with Name "Foo", a Version and a null Culture, the result is just "Foo".
				  if (this.Culture != null && this.PublicKeyToken != null) {
					buf.Append(", Version=");
					buf.Append(this.Version.ToString());
					buf.Append(", Culture=");
					buf.Append(this.Culture);
					buf.Append(", PublicKeyToken=");
					buf.Append(this.PublicKeyToken);
				  }
				}
			}
			return buf.ToString();
		}

		private bool TokenizeAssemblyName(string assemblyName) {
			// Each component without '=' is taken as the simple name, so a later one overwrites an
			// earlier one.
			string[] nameComponents = assemblyName.Split(new char[] { ',' });

			foreach (string nameComponent in nameComponents) {
				int valueMarker = nameComponent.IndexOf('=');
				if (valueMarker == -1) {
					this.Name = nameComponent.Trim();
					continue;
				}

				// The key is trimmed and lowercased, so " Version = 1.0" still matches "version";
				// values are trimmed but keep their case.
				string nameToken = nameComponent.Substring(0, valueMarker).Trim().ToLower();

				switch (nameToken) {
					case "version":
						// Malformed version text throws from the Version constructor.
						this.Version = new Version(nameComponent.Substring(valueMarker + 1).Trim());
						break;
					case "culture":
						this.Culture = nameComponent.Substring(valueMarker + 1).Trim();
						break;
					case "publickeytoken":
						this.PublicKeyToken = nameComponent.Substring(valueMarker + 1).Trim();
						break;
					// Any key other than the three above rejects the whole name.
					default:
						throw new NotSupportedException();
				}
			}
			return true;
		}
	}
}
