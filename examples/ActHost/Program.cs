// The example host: it does ACT!'s part, with the ACT! stand-in in stubs/Act. It loads each add-in
// assembly named on its command line and, for each IPlugin class in it, in an ACT! session of its own:
// calls OnLoad, logs on, shows the Primary Contacts view, prints the command bars and the registered
// commands, logs off and unloads. An error that an add-in raises is printed with its name.
using System;
using System.Linq;
using System.Reflection;
using Act.UI;
using Act.UI.Core;

namespace ActHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            foreach (string path in args)
            {
                foreach (Type type in Assembly.LoadFrom(path).GetTypes().Where(t => typeof(IPlugin).IsAssignableFrom(t) && !t.IsAbstract))
                {
                    Console.WriteLine("== " + type.FullName);
                    ActApplication app = NewApplication();
                    IPlugin plugin = null;
                    Step(type, "load", () => { plugin = (IPlugin)Activator.CreateInstance(type); plugin.OnLoad(app); });
                    if (plugin == null) continue;
                    Step(type, "logon", app.Logon);
                    Step(type, "view", () => app.ShowView("Primary Contacts"));
                    Print(app);
                    Step(type, "logoff", app.Logoff);
                    Step(type, "unload", plugin.OnUnLoad);
                }
            }
            return 0;
        }

        /// <summary>
        /// An ACT! session with the command bars that the add-ins look up: the Tools bar with its
        /// menu (the parent that their command names cut to is the empty name), the Contact Clipboard
        /// toolbar, and Notes2History's bar with its menu; an empty contact list is the current one.
        /// </summary>
        public static ActApplication NewApplication()
        {
            ActApplication app = new ActApplication();
            CommandBars bars = app.Explorer.CommandBarCollection;
            bars.Add("Tools").ControlCollection.Add(new CommandBarButton("&Tools", "Tools", null, "", null, null));
            bars.Add("Contact Clipboard");
            bars.Add("MainMenuCaption").ControlCollection.Add(new CommandBarButton("Notes2History", "Notes2History", null, "", null, null));
            app.ApplicationState.CurrentContactList = app.ActFramework.Contacts.GetContacts();
            return app;
        }

        static void Step(Type plugin, string step, Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception error = e is TargetInvocationException ? e.InnerException : e;
                Console.WriteLine("   " + plugin.Assembly.GetName().Name + " raised at " + step + ": " + error.GetType().Name + ": " + error.Message);
            }
        }

        static void Print(ActApplication app)
        {
            for (int i = 0; i < app.Explorer.CommandBarCollection.Count; i++)
            {
                CommandBar bar = app.Explorer.CommandBarCollection[i];
                Console.WriteLine("   bar \"" + bar.Name + "\"");
                for (int j = 0; j < bar.ControlCollection.Count; j++)
                {
                    Print(bar.ControlCollection[j], "     ");
                }
            }
            Console.WriteLine("   commands: " + (app.RegisteredCommands.Count == 0 ? "none" : string.Join(", ", app.RegisteredCommands)));
        }

        static void Print(CommandBarControl control, string indent)
        {
            Console.WriteLine(indent + "\"" + control.Name + "\" " + control.Text);
            foreach (CommandBarControl item in control.SubItems)
            {
                Print(item, indent + "  ");
            }
        }
    }
}
