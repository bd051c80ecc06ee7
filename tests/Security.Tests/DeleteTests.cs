/*
 * Tests the deletion step of the two DeleteCompanies add-ins directly, by passing each method the
 * dialog answer that its prompt would return. Companies and groups are built as a parent, a child
 * (and a grandchild for groups) and an unrelated sibling. The assertions check which names remain
 * and that a second call on an already deleted item still returns true.
 */
using System.Linq;
using System.Windows.Forms;
using Act.Framework;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.UI;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// DeleteCompanies and DeleteGroups: their prompts are hidden strings, so the tests call the
    /// deletion that runs after them.
    /// </summary>
    public class DeleteTests
    {
        readonly ActApplication app = ActHost.Program.NewApplication();
        /// <summary>
        /// Shorthand for the application's framework, which the tests use to build and read
        /// companies, contacts and groups.
        /// </summary>
        ActFramework Db => app.ActFramework;

        /// <summary>
        /// Returns the loaded plugin so that loading and calling fit in one expression.
        /// </summary>
        IPlugin Load(IPlugin plugin)
        {
            plugin.OnLoad(app);
            return plugin;
        }

        [Theory]
        [InlineData(DialogResult.Yes, new[] { "Other" }, new[] { "other" })]
        [InlineData(DialogResult.No, new[] { "Sub", "Other" }, new[] { "sub", "other" })]
        public void A_company_goes_with_its_contacts_and_with_its_sub_companies_on_yes(DialogResult answer, string[] companiesLeft, string[] contactsLeft)
        {
            Company parent = Db.Companies.CreateCompany("Parent");
            Company sub = Db.Companies.CreateCompany("Sub", parent);
            Company other = Db.Companies.CreateCompany("Other");
            foreach (var pair in new[] { (parent, "parent 1"), (parent, "parent 2"), (sub, "sub"), (other, "other") })
            {
                Db.Contacts.CreateContact(pair.Item1)["Name"] = pair.Item2;
            }
            IPlugin plugin = Load(new PelteVik.DeleteCompanies.PluginTemplate());

            // The answer stands in for the user's reply to the prompt about sub-companies.
            Assert.Equal(true, Behind.Call(plugin, "RemoveCompanyWithChildren", parent, answer));

            Assert.Equal(companiesLeft, Db.Companies.GetCompanies().Select(c => c.Name));
            Assert.Equal(contactsLeft, Db.Contacts.GetContacts().Select(c => c["Name"]));
            // A company that is gone already fails to delete; that is swallowed.
            Assert.Equal(true, Behind.Call(plugin, "RemoveCompanyWithChildren", parent, answer));
        }

        [Fact]
        public void A_null_company_gives_false()
        {
            // A null company is refused with false rather than an exception.
            Assert.Equal(false, Behind.Call(Load(new PelteVik.DeleteCompanies.PluginTemplate()), "RemoveCompanyWithChildren", null, DialogResult.Yes));
        }

        [Theory]
        [InlineData(DialogResult.Yes, new[] { "Other" })]
        [InlineData(DialogResult.No, new[] { "Sub", "Subsub", "Other" })]
        public void A_group_goes_with_its_subgroups_on_yes(DialogResult answer, string[] groupsLeft)
        {
            Group group = Db.Groups.CreateGroup("Group");
            Db.Groups.CreateGroup("Subsub", Db.Groups.CreateGroup("Sub", group));
            Db.Groups.CreateGroup("Other");
            // The group test loads the Norreren add-in; the company test uses the PelteVik one.
            IPlugin plugin = Load(new Norreren.DeleteCompanies.PluginTemplate());

            Assert.Equal(true, Behind.Call(plugin, "DeleteGroup", group, answer));

            Assert.Equal(groupsLeft, Db.Groups.GetGroups().Select(g => g.Name));
            Assert.Equal(true, Behind.Call(plugin, "DeleteGroup", group, answer));
        }
    }
}
