/*
 * Loads each of two add-in versions into the in-memory host and registers its command twice
 * through the version's own non-public members. It then checks that the Tools menu and the command
 * table hold exactly one entry, and that running the command opens the ACL window bound to the
 * host application. Finally it checks that logoff removes the command and the menu item and
 * empties the window's lists.
 */
using System;
using System.Windows.Forms;
using Act.UI;
using Act.UI.Core;
using Xunit;

namespace Security.Tests
{
    public class BlankTheContactTests
    {
        /// <summary>Each version's register call, as its logon makes it after the licence check.</summary>
        static string Register(IPlugin plugin)
        {
            // The Norreren version is recognised by this type being present; any other assembly is
            // treated as the PelteVik version.
            Type strings = plugin.GetType().Assembly.GetType("Norreren.BlankTheContact.ResourceManage");
            if (strings != null)
            {
                string caption = (string)Behind.CallStatic(strings, "GetAppString", "Button.Caption");
                Behind.Call(plugin, "AddCommand", caption, Behind.CallStatic(strings, "GetAppString", "Button.Tooltip"), Behind.Handler<CommandHandler>(plugin, "BtnClickHandler"));
                return caption;
            }
            Type resources = plugin.GetType().Assembly.GetType("PelteVik.ElviLin.Properties.Resources");
            string name = (string)Behind.CallStatic(resources, "get__blankTheContact");
            Behind.Call(plugin, "RegisterBlankTheContact", name, "ACL Whitelister", Behind.Handler<CommandHandler>(plugin, "BlankTheContactMenu_Click"));
            return name;
        }

        [Theory]
        [InlineData(typeof(Norreren.BlankTheContact.PluginTemplate))]
        [InlineData(typeof(PelteVik.BlankTheContact.PluginTemplate))]
        public void The_command_opens_the_ACL_window_and_logoff_takes_it_away(Type version)
        {
            ActApplication app = ActHost.Program.NewApplication();
            IPlugin plugin = (IPlugin)Activator.CreateInstance(version);
            plugin.OnLoad(app);
            // This is the unnamed control on the Tools bar, whose sub-items are the add-ins' menu
            // entries.
            CommandBarControl toolsMenu = app.Explorer.CommandBarCollection["Tools"].ControlCollection[""];

            // Registering twice checks that a second registration replaces the first rather than
            // adding a duplicate item or command.
            Register(plugin);
            string name = Register(plugin);

            CommandBarControl item = Assert.Single(toolsMenu.SubItems);
            Assert.Equal(name, item.Name);
            Assert.Equal("ACL Whitelister", item.Text);
            Assert.Equal(new[] { name }, app.RegisteredCommands);

            object actApp = null;
            Form window = Behind.ShowAndClose(() => app.RunCommand(name), form => actApp = ((dynamic)form).ACTAPP);
            Assert.Equal("ACLWindow", window.GetType().Name);
            Assert.Same(app, actApp);

            // The window is accessed dynamically because its type is not referenced at compile
            // time; its lists are public fields.
            dynamic acl = window;
            ((ListBox)acl.listTeams).Items.Add("Team");
            ((ListBox)acl.listUsers).Items.Add("User");
            ((ListBox)acl.listSelected).Items.Add("Selected");
            // Logoff raises BeforeLogoff, and the assertions below expect the add-in's handler to
            // undo the registration and clear all three lists.
            app.Logoff();

            Assert.Empty(app.RegisteredCommands);
            Assert.Empty(toolsMenu.SubItems);
            Assert.Empty(((ListBox)acl.listTeams).Items);
            Assert.Empty(((ListBox)acl.listUsers).Items);
            Assert.Empty(((ListBox)acl.listSelected).Items);
        }
    }
}
