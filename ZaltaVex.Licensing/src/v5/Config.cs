/*
 * Resolves licensing configuration lazily and keeps each result in static caches. License settings
 * are read once through Registry.ReadProperties, and the shared folder, proxy and trial switch are
 * taken from them. When the settings leave the shared folder or the proxy unset, the code falls
 * back to the current-user key under ZaltaVexRegistryPath, then to the local-machine key. All
 * cache fills lock on typeof(Config).
 */
using System;
using System.Net;
using System.Security;
using System.Security.Policy;
using Microsoft.Win32;
using Environment = System.Environment;
using OS = System.Environment;

using System.Security.Permissions;
using System.Windows.Forms;
using System.Security.Principal;
using System.IO;

namespace ZaltaVex.Licensing.v5 {
	public sealed class Config {
		internal const string LicensingName = "licensing";
		internal const string ZaltaVexRegistryPath = @"Software\ELRORA INC\ZaltaVex\v4.0";

		/// <summary>
		/// Null until LicenseSettings first runs; after that it is never null.
		/// </summary>
		internal static wf SettingsCache;
		internal static string SharedFolderCache;
		/// <summary>
		/// Typed as object so that a plain object can mean "looked up, no proxy found"; the Proxy
		/// getter turns that marker back into null.
		/// </summary>
		internal static object ProxyCache;
		internal static void SetProxy(IWebProxy proxy) {
			lock (typeof(Config)) {
				ProxyCache = proxy;
			}
		}
		/// <summary>
		/// -1 means not read yet, 1 means true and 0 means false.
		/// </summary>
		internal static int DisableTrialsCache = -1;

		private Config() {}

		static wf LicenseSettings { get {
			if (SettingsCache == null) {
				lock (typeof(Config)) {
					// If the read yields nothing, or a value of another type, an empty settings
					// object is cached instead, so callers can read its members without null
					// checks.
					SettingsCache = new Registry().ReadProperties(Register.s.RegistryNameLicenseSettingsRead) as wf;
					if (SettingsCache == null) SettingsCache = new wf();
				}
			}
			return SettingsCache;
		} }
		public static string SharedFolder { get {
			if (SharedFolderCache == null) lock (typeof(Config)) if (SharedFolderCache == null) {
				var folder = LicenseSettings.byn;
				try {
					// Each source is tried only while folder is still null: the settings first,
					// then the current user, then the local machine.
					if (folder == null) {
						using (var userScope = new ComApartmentScope())
						using (var userKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(ZaltaVexRegistryPath))
							if (userKey != null)
								folder = userKey.GetValue("LicenseModelSharedFolder") as string;
					}
					if (folder == null) {
						using (var machineScope = new ComApartmentScope())
						using (var machineKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ZaltaVexRegistryPath))
							if (machineKey != null)
								folder = machineKey.GetValue("LicenseModelSharedFolder") as string;
					}
				}
				catch (SecurityException) {}
				// This default is also used when a SecurityException cut the registry reads short;
				// it sits under the common application data folder.
				if (folder == null) folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),@"ZaltaVex\SharedLicenseFolder");
				// The path is normalized once, so every caller sees the same full path.
				folder = Toolbox.GetFullPath(folder);
				SharedFolderCache = folder;
			}
			return SharedFolderCache;
		} }
		/// <summary>
		/// Gets or sets the proxy information used by the local machine.
		/// </summary>
		/// <remarks>
		/// The value is initialized from the license settings, or else from the registry (CurrentUser, then LocalMachine).
		/// </remarks>
		public static IWebProxy Proxy {
			get {
				if (ProxyCache == null) lock (typeof(Config)) {
					if(ProxyCache == null) { IWebProxy proxy = null;
						proxy = LicenseSettings.byk; if (proxy == null) {
							RegistryKey key = null;
							try {
								using (var scope = new ComApartmentScope()) {
									// The current-user key wins whenever it exists, even without a
									// Proxy value; the local-machine key is opened only when the
									// user key is absent.
									key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(ZaltaVexRegistryPath);
									if(key == null) key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ZaltaVexRegistryPath);
									if(key != null) {
										string userName = key.GetValue("ProxyUserName") as string,
										domain = key.GetValue("ProxyDomain") as string,
										password = key.GetValue("ProxyPassword") as string,
										address = key.GetValue("Proxy") as string;
										// A user name is split into user and domain only when no
										// separate domain is stored.
										if(domain == null && userName != null) Toolbox.SplitUserName(userName,out userName, out domain);
										
										// This proxy is returned at once and is not stored in
										// ProxyCache, so the next read looks in the registry
										// again.
										if(address != null) return Toolbox.MakeWebProxy(address, userName,password,domain);
									}
								}
							}
							finally {
								if(key != null) key.Close();
							}
						}
						// Caches the settings proxy, or a marker object when none was found, so
						// later reads skip the lookup.
						ProxyCache	= proxy ?? new object();
					}
				}
				return ProxyCache as IWebProxy;
			}
			// Assigning null clears the cache, so the next read repeats the whole lookup.
			set { ProxyCache = value; }
		}
		/// <summary>
		/// Use this property to disable the trial server for testing purposes.
		/// </summary>
		public static bool DisableTrials { get { 
			if(DisableTrialsCache == -1) lock (typeof(Config))
				if(DisableTrialsCache == -1) DisableTrialsCache = LicenseSettings.byj ? 1 : 0;
			return DisableTrialsCache == 1; 
		} }
		/// <summary>
		/// Read from the settings on each call rather than cached.
		/// </summary>
		public static int ServerConnectTimeout { get {return LicenseSettings.bym;} }

		/// <summary>
		/// Gets the serial numbers stored for the given application key.
		/// </summary>
		public static string[] GetSerialNumber(string applicationKey) { 
			Check.NotNull(applicationKey,@"ApplicationKey"); 
			// Returns null when the settings hold no serial number table; otherwise the table is
			// looked up by the application key.
			if(LicenseSettings.byl == null) return null;
			return LicenseSettings.byl[applicationKey];
		}
	}
}
