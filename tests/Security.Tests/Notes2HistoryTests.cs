/*
 * Checks that the Notes2History add-in's register command opens its main form and that logoff
 * withdraws it. The test builds the handler from the nested type "<>c" and its single method whose
 * name starts with "<_actApp_AfterLogon>", binding it to the instance in field "<>9". It registers
 * that handler under the add-in's own menu constants, runs it, and then logs off.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Act.UI;
using Act.UI.Core;
using PelteVik.Notes2History;
using Xunit;

namespace Security.Tests
{
    public class Notes2HistoryTests
    {
        [Fact]
        public void The_register_command_opens_MainForm_and_logoff_removes_it()
        {
            ActApplication app = ActHost.Program.NewApplication();
            PluginTemplate plugin = new PluginTemplate();
            plugin.OnLoad(app);
            // The handler that logon registers after the licence check.
            Type closures = typeof(PluginTemplate).GetNestedType("<>c", BindingFlags.NonPublic);
            CommandHandler openMainForm = (CommandHandler)closures.GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
                .Single(m => m.Name.StartsWith("<_actApp_AfterLogon>"))
                .CreateDelegate(typeof(CommandHandler), closures.GetField("<>9").GetValue(null));
            // The menu name and caption are taken from the add-in's constants, so the test uses
            // the same values the add-in does.
            string name = (string)Behind.Constant(typeof(PluginTemplate), "MIRegisterMenuName");
            CommandBarControl menu = app.Explorer.CommandBarCollection["MainMenuCaption"].ControlCollection[""];

            Behind.Call(plugin, "RegisterMenuCommand", name, Behind.Constant(typeof(PluginTemplate), "MIRegisterMenuCaption"), openMainForm);

            Assert.Equal(name, Assert.Single(menu.SubItems).Name);
            // Running the command must show a MainForm titled "Notes2History".
            Form shown = Behind.ShowAndClose(() => app.RunCommand(name));
            Assert.IsType<MainForm>(shown);
            Assert.Equal("Notes2History", shown.Text);

            app.Logoff();

            // Logoff must clear both the menu entry and the registered command.
            Assert.Empty(menu.SubItems);
            Assert.Empty(app.RegisteredCommands);
        }
    }
}
