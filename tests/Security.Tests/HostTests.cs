/*
 * Runs every add-in through the host without a licence and checks that nothing gets registered.
 * Both tests share the AddIns table, and each starts from a new user folder so no licence key is
 * present. The second test drives the host's Main over the add-in assemblies and checks, line by
 * line, the report it prints.
 */
using System;
using System.IO;
using System.Linq;
using Act.UI;
using Xunit;

namespace Security.Tests
{
    public class HostTests
    {
        /// <summary>
        /// Each row holds an add-in type and whether its logoff is expected to throw
        /// NotSupportedException.
        /// </summary>
        public static readonly object[][] AddIns =
        {
            new object[] { typeof(Norreren.BlankTheContact.PluginTemplate), false },
            new object[] { typeof(PelteVik.BlankTheContact.PluginTemplate), false },
            new object[] { typeof(PelteVik.DeleteCompanies.PluginTemplate), true },
            new object[] { typeof(Norreren.DeleteCompanies.PluginTemplate), true },
            new object[] { typeof(PelteVik.ContactClipboard.CopyPaste), false },
            new object[] { typeof(PelteVik.Notes2History.PluginTemplate), false },
        };

        [Theory]
        [MemberData(nameof(AddIns))]
        public void Logon_without_a_licence_registers_nothing_and_logoff_completes(Type addIn, bool hiddenStrings)
        {
            // A new user folder holds no licence key, so logon has to find the add-in unlicensed.
            Behind.NewUserFolder();
            ActApplication app = ActHost.Program.NewApplication();
            ((IPlugin)Activator.CreateInstance(addIn)).OnLoad(app);

            app.Logon();

            Assert.Empty(app.RegisteredCommands);
            Assert.Empty(app.Explorer.CommandBarCollection["Tools"].ControlCollection[""].SubItems);
            Assert.Empty(app.Explorer.CommandBarCollection["MainMenuCaption"].ControlCollection[""].SubItems);
            // The DeleteCompanies add-ins name the command that logoff revokes by a hidden string.
            if (hiddenStrings)
                Assert.Throws<NotSupportedException>(app.Logoff);
            else
                app.Logoff();
        }

        [Fact]
        public void The_host_runs_every_add_in_and_reports_what_each_raises()
        {
            Behind.NewUserFolder();
            StringWriter output = new StringWriter();
            // Console output is redirected so the host's report can be read, and restored in
            // finally so that an exception from Main leaves later output on the real console.
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                ActHost.Program.Main(AddIns.Select(a => ((Type)a[0]).Assembly.Location).ToArray());
            }
            finally
            {
                Console.SetOut(console);
            }

            // The text is split on \n and trailing \r is removed, so either newline style gives
            // the same lines.
            string[] lines = output.ToString().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
            // One header per add-in, in the table's order.
            Assert.Equal(AddIns.Select(a => "== " + ((Type)a[0]).FullName), lines.Where(l => l.StartsWith("== ")));
            // Six add-ins, each reporting no commands.
            Assert.Equal(6, lines.Count(l => l == "   commands: none"));
            // Only the two DeleteCompanies add-ins report an exception, and only at logoff.
            Assert.Equal(new[]
            {
                "   PelteVik.DeleteCompanies raised at logoff: NotSupportedException: Hidden string 238 is not in the sources.",
                "   Norreren.DeleteCompanies raised at logoff: NotSupportedException: Hidden string 404 is not in the sources.",
            }, lines.Where(l => l.Contains(" raised at ")));
        }
    }
}
