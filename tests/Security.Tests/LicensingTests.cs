/*
 * Tests licence activation against a local HTTP listener that refuses every request. StoreKey
 * places a key file in a new user folder. WithServer runs one initialization while a background
 * thread answers at most one request, then closes the listener and returns whatever that thread
 * logged. The three tests cover no key file, a stored key that is refused, and a server that is
 * not running.
 */
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading;
using Shared.Licensing;
using Xunit;

namespace Security.Tests
{
    public class LicensingTests
    {
        static void StoreKey(string key)
        {
            // The key goes in a Shared.Licensing folder under a fresh user folder, which keeps
            // each test's key separate.
            string folder = Path.Combine(Behind.NewUserFolder(), "Shared.Licensing");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "license.key"), key);
        }

        /// <summary>Runs initialize while the licence server's stand-in listens; gives what it logged.</summary>
        static string WithServer(ThreadStart initialize)
        {
            // The URL is read from the licensing assembly's own configuration, so the listener
            // binds the address the manager contacts.
            string url = ConfigurationManager.OpenExeConfiguration(typeof(QLicenseManager).Assembly.Location).AppSettings.Settings["LicenseServerUrl"].Value;
            StringWriter log = new StringWriter();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // The thread handles a single request; when none arrives, closing the listener ends
            // GetContext with one of the caught exceptions, so Join returns.
            Thread server = new Thread(() =>
            {
                try { LicenseServer.Program.Refuse(listener.GetContext(), log); }
                catch (HttpListenerException) { }
                catch (System.ObjectDisposedException) { }
            });
            server.Start();
            // The listener is started before initialize and closed only after it returns, and the
            // thread is joined before the log is read.
            initialize();
            listener.Close();
            server.Join();
            return log.ToString();
        }

        [Fact]
        public void Without_a_licence_file_it_is_not_activated_and_asks_nothing()
        {
            Behind.NewUserFolder();
            string log = WithServer(QLicenseManager.GetInstance.Initialize);
            Assert.False(QLicenseManager.GetInstance.IsActivated);
            // An empty log shows that no request reached the server.
            Assert.Equal("", log);
        }

        [Fact]
        public void A_stored_key_is_sent_to_the_server_which_refuses_it()
        {
            StoreKey("KEY-123");
            string log = WithServer(QLicenseManager.GetInstance.Initialize);
            Assert.False(QLicenseManager.GetInstance.IsActivated);
            Assert.Contains("key=KEY-123", log);
            Assert.Contains("computer=" + System.Environment.MachineName, log);
        }

        [Fact]
        public void An_unreachable_server_leaves_it_not_activated()
        {
            StoreKey("KEY-123");
            // No listener runs here, so the request fails; Initialize must still return and leave
            // the licence inactive.
            QLicenseManager.GetInstance.Initialize();
            Assert.False(QLicenseManager.GetInstance.IsActivated);
        }
    }
}
