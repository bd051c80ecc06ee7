/*
 * Tests the contact clipboard add-in: the template editor command, the toolbar button that copies
 * the current contact, template file creation and round-tripping, and unloading. Each test gets a
 * fresh application and plugin, and the constructor loads the plugin into a new user folder, so
 * the template file starts absent. Tests that need the menu or toolbar first call
 * LogonBehindTheLicence, which hooks up the command and the view-loaded handler by name, as a
 * licensed logon would.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Act.Framework.Contacts;
using Act.UI;
using Act.UI.Core;
using PelteVik.ContactClipboard;
using Xunit;

namespace Security.Tests
{
    public class ContactClipboardTests
    {
        const string Command = "&Copy Contact To Primary Contact";
        /// <summary>
        /// The lines that GetPath writes into a new template file, in this order.
        /// </summary>
        static readonly string[] DefaultTemplate =
            { "&Home Address", "&Home Postcode", "&Work Address", "Your Company Details", "Your Full Name", "Your Phone Number" };

        /// <summary>
        /// xUnit builds a new instance per test, so these fields never carry state from one test to
        /// another.
        /// </summary>
        readonly ActApplication app = ActHost.Program.NewApplication();
        readonly CopyPaste plugin = new CopyPaste();

        public ContactClipboardTests()
        {
            Behind.NewUserFolder();
            plugin.OnLoad(app);
        }

        /// <summary>What the add-in's logon does after the licence check.</summary>
        void LogonBehindTheLicence()
        {
            Behind.Call(plugin, "addPluginCommand", Command, "Copy Contact To Primary Contact", Behind.Handler<CommandHandler>(plugin, "PasteCommand"));
            app.ViewLoaded += Behind.Handler<ViewEventHandler>(plugin, "ActAppOnViewLoaded");
        }

        [Fact]
        public void The_command_opens_the_editor_on_the_default_template()
        {
            LogonBehindTheLicence();
            Assert.Equal(Command, Assert.Single(app.Explorer.CommandBarCollection["Tools"].ControlCollection[""].SubItems).Name);

            string text = null;
            Form editor = Behind.ShowAndClose(() => app.RunCommand(Command), form => text = form.Controls.Find("TemplateBox", false)[0].Text);

            Assert.IsType<TemplateEdit>(editor);
            // Every line is followed by Environment.NewLine, the last one included, so the editor
            // text ends with a newline.
            Assert.Equal(string.Concat(DefaultTemplate.Select(line => line + Environment.NewLine)), text);
        }

        [Fact]
        public void The_toolbar_button_copies_the_contact_laid_out_by_the_template()
        {
            LogonBehindTheLicence();
            // Worked case: "Name: <Name>" gives "Name: Ann Lee"; "<Home:City> <Phone>" gives "Oslo
            // 555"; the unknown "<Nope>" gives "No field: Nope"; the empty line, the "-" line and
            // "<Fax>" with a null fax leave nothing. The expected text joins the rest with \r\n
            // and has no trailing newline.
            plugin.SaveFile(new[] { "Name: <Name>", "<Home:City> <Phone>", "<Nope>", "", "-", "<Fax>" });
            Contact contact = app.ActFramework.Contacts.CreateContact();
            contact["Name"] = "Ann Lee";
            contact["City"] = "Oslo";
            contact["Phone"] = "555";
            contact["Fax"] = null;
            app.ApplicationState.CurrentContact = contact;

            // The view is shown twice so the count check below proves a second load adds no second
            // button.
            app.ShowView("Primary Contacts");
            app.ShowView("Primary Contacts");
            CommandBarControls toolbar = app.Explorer.CommandBarCollection["Contact Clipboard"].ControlCollection;
            Assert.Equal(1, toolbar.Count);
            CommandBarControl button = toolbar[0];
            Assert.Equal("Copy Contact", button.Text);

            // Seeding the clipboard makes the final assertion prove that the click replaced its
            // text.
            Clipboard.SetText("before");
            button.PerformClick();

            Assert.Equal("Name: Ann Lee\r\nOslo 555\r\nNo field: Nope", Clipboard.GetText());
        }

        [Fact]
        public void The_template_is_written_with_default_lines_once_and_never_overwritten()
        {
            // GetPath on a fresh folder must create the file with the default lines.
            string path = plugin.GetPath();
            Assert.Equal(DefaultTemplate, File.ReadAllLines(path));

            File.WriteAllLines(path, new[] { "mine" });
            // A second call returns the same path and leaves the edited content alone.
            Assert.Equal(path, plugin.GetPath());
            Assert.Equal(new[] { "mine" }, plugin.LoadFile(path));
        }

        [Fact]
        public void Saved_lines_load_back_the_same()
        {
            // The blank line, the "-" line and the literal markers must all survive exactly, order
            // included.
            string[] lines = { "Phone: <Phone>", "", "-", "Fax #!x!#" };
            plugin.SaveFile(lines);
            Assert.Equal(lines, plugin.LoadFile(plugin.GetPath()));
        }

        [Fact]
        public void Unloading_deletes_no_contact()
        {
            ContactManager contacts = app.ActFramework.Contacts;
            Contact first = contacts.CreateContact();
            // The second contact is a secondary contact of the first, so a cascading delete would
            // show up in either count.
            contacts.CreateContact(null, first);
            app.ApplicationState.CurrentContactList = contacts.GetContacts();

            plugin.OnUnLoad();

            Assert.Single(contacts.GetSecondaryContacts(null, first));
            Assert.Equal(2, contacts.GetContacts().Count);
        }
    }
}
