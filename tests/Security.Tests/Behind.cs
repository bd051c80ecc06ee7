using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Xunit;

// The add-ins share one user folder and one screen: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// Helpers for the tests that begin behind the licence check: they call what an add-in runs after
    /// the check, and close the windows that it opens.
    /// </summary>
    static class Behind
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public static object Call(object plugin, string method, params object[] args) => Invoke(plugin.GetType(), plugin, method, args);

        public static object CallStatic(Type type, string method, params object[] args) => Invoke(type, null, method, args);

        static object Invoke(Type type, object target, string method, object[] args)
        {
            try
            {
                return type.GetMethod(method, Any).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        public static T Handler<T>(object plugin, string method) where T : class =>
            plugin.GetType().GetMethod(method, Any).CreateDelegate(typeof(T), plugin) as T;

        public static object Constant(Type plugin, string name) => plugin.GetField(name, Any).GetRawConstantValue();

        /// <summary>Runs open; the first window that it shows is read by read, then closed.</summary>
        public static Form ShowAndClose(Action open, Action<Form> read = null)
        {
            Form shown = null;
            using (Timer timer = new Timer())
            {
                timer.Interval = 50;
                timer.Tick += (sender, e) =>
                {
                    Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible);
                    if (form == null) return;
                    timer.Stop();
                    shown = form;
                    read?.Invoke(form);
                    form.Close();
                };
                timer.Start();
                open();
            }
            return shown;
        }

        /// <summary>A new, empty application-data folder for this user (XDG_CONFIG_HOME under Mono).</summary>
        public static string NewUserFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "security-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            return folder;
        }
    }
}
