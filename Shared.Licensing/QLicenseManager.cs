using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;

namespace Shared.Licensing
{
    /// <summary>
    /// The add-ins' licence check: one instance per process. Initialize reads the key that activation
    /// stored for this user and asks the licence server whether it is activated on this computer.
    /// </summary>
    public sealed class QLicenseManager
    {
        static readonly QLicenseManager instance = new QLicenseManager();

        QLicenseManager()
        {
        }

        public static QLicenseManager GetInstance
        {
            get { return instance; }
        }

        public bool IsActivated { get; private set; }

        public void Initialize()
        {
            IsActivated = false;
            string keyFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Shared.Licensing", "license.key");
            if (!File.Exists(keyFile))
            {
                return;
            }

            try
            {
                string url = ConfigurationManager.OpenExeConfiguration(typeof(QLicenseManager).Assembly.Location).AppSettings.Settings["LicenseServerUrl"].Value;
                using (WebClient client = new WebClient())
                {
                    NameValueCollection request = new NameValueCollection();
                    request["key"] = File.ReadAllText(keyFile).Trim();
                    request["computer"] = Environment.MachineName;
                    // Only the server's yes activates; anything else, or no answer, leaves it false.
                    IsActivated = Encoding.UTF8.GetString(client.UploadValues(url, request)) == "activated";
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
