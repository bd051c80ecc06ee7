/*
 * Adds a text-only menu command to the Act! application after each logon, but only once the
 * license manager is initialized and reports activation, and removes it again before logoff. When
 * run, the command asks two Yes/No questions, then walks the current company list and deletes each
 * company's contacts and the company itself, recursing into sub-companies when the second answer
 * is Yes. m_actApplication is stored in OnLoad and used by every other method, so OnLoad must run
 * first. All user-visible text and command names come from GetResourceString by numeric id.
 */
using System;
using System.Windows.Forms;

using Shared.Licensing;
using System.Runtime.CompilerServices;

namespace PelteVik.DeleteCompanies
{
    public class PluginTemplate : Act.UI.IPlugin
    {
        /// <summary>
        /// Null until OnLoad runs, so no handler here can work before it.
        /// </summary>
        private Act.UI.ActApplication m_actApplication = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PluginTemplate() {
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnLoad(Act.UI.ActApplication actApplication) {
            m_actApplication = actApplication;
            // Registration is tied to each logon rather than to loading, so the command exists
            // only for a logged-on user with an activated license.
            actApplication.AfterLogon += new EventHandler(actApplication_AfterLogon);
            actApplication.BeforeLogoff += new EventHandler(actApplication_BeforeLogoff);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void actApplication_AfterLogon(object sender, EventArgs e)
        {
            try
            {
                QLicenseManager.GetInstance.Initialize();

                // Without activation the handler returns quietly and no command is added.
                if (!QLicenseManager.GetInstance.IsActivated)
                    return;

                RegisterCommand(GetResourceString(238), GetResourceString(338), RemoveCompanies);
            }
            catch (Exception ex)
            {
                // Any failure during license setup or registration is shown in a message box and
                // not passed on to the host's logon event.
                MessageBox.Show(ex.Message, GetResourceString(384));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void actApplication_BeforeLogoff(object sender, EventArgs e)
        {
            // Uses the same resource id as registration, so it removes the same command.
            RevokeCommand(GetResourceString(238));
        }

        /// <summary>
        /// Called when the plugin gets unloaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnUnLoad()
        {
        }

        /// <summary>
        /// Registers the command to be accessed directly from the Act! UI.
        /// </summary>
        /// <param name="commandName">Name that will be used in the UI</param>
        /// <param name="caption">The caption of the registered command</param>
        /// <param name="commandHandler">The handler of the registered command</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RegisterCommand(string commandName, string caption, Act.UI.CommandHandler commandHandler)
        {
            // Revoking first keeps a second logon without a logoff from adding a duplicate
            // sub-item.
            if (CmdExists(commandName))
                RevokeCommand(commandName);

            // The parent control is looked up by the command name cut at its last separator, so
            // the name must contain that separator.
            var parentControl = this.m_actApplication.Explorer.CommandBarCollection[GetResourceString(434)].ControlCollection[GetParentName(commandName)];

            var cmdItem = new Act.UI.Core.CommandBarButton(caption, 
                caption, null, commandName, null, null);
            cmdItem.DisplayStyle = Act.UI.Core.CommandBarControl.ItemDisplayStyle.TextOnly;
            
            m_actApplication.RegisterCommand(commandName, commandHandler, 
                Act.UI.RegisterType.ToolsMenu);
            
            parentControl.AddSubItem(cmdItem);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CmdExists(string commandName)
        {
            return m_actApplication.Explorer.CommandBarCollection[GetResourceString(434)].ControlCollection[commandName] != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetParentName(string commandName)
        {
            // Returns the text before the last occurrence of the separator; if the separator is
            // absent, LastIndexOf gives -1 and Substring throws.
            return commandName.Substring(0, commandName.LastIndexOf(GetResourceString(468)));
        }

        /// <summary>
        /// Unregisters the passed command
        /// </summary>
        /// <param name="commandName"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RevokeCommand(string commandName)
        {
            m_actApplication.RevokeCommand(commandName);

            // After the handler is revoked, the control is found by name in the command bar and
            // then removed from its parent's sub-items.
            Act.UI.Core.CommandBarControl control = this.m_actApplication.Explorer.CommandBarCollection[GetResourceString(434)].ControlCollection[commandName];

            this.m_actApplication.Explorer.CommandBarCollection[GetResourceString(434)].ControlCollection[GetParentName(commandName)].RemoveSubItem(control);
        }
       
		
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveCompanies(string commandName)
		{
			// Answering No to the first question cancels before anything is deleted.
			if (MessageBox.Show(GetResourceString(474), GetResourceString(598), MessageBoxButtons.YesNo,
			                    MessageBoxIcon.Question) == DialogResult.No)
				return;

			// This answer decides whether sub-companies are deleted too; the second button (No) is
			// the default.
			DialogResult result = MessageBox.Show( GetResourceString(652), GetResourceString(598), MessageBoxButtons.YesNo,
			                                       MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 );

            // The explicit cast throws InvalidCastException if the current list is not a
            // CompanyList.
            Act.Framework.Companies.CompanyList companyList = (Act.Framework.Companies.CompanyList)this.m_actApplication.ApplicationState.CurrentCompanyList;

            if (companyList == null)
            {
                MessageBox.Show(GetResourceString(762), GetResourceString(598), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            foreach (Act.Framework.Companies.Company company in companyList)
            {
                // The bool result is ignored, so failed deletions do not change the final success
                // message.
                RemoveCompanyWithChildren(company, result);
            }

            // The views are refreshed so the deleted companies no longer show.
            m_actApplication.UICompanyManager.ShowDetailView();
            m_actApplication.UICompanyManager.RefreshCompanyDetailView();

            MessageBox.Show(GetResourceString(884), GetResourceString(598), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

        
		
        [MethodImpl(MethodImplOptions.NoInlining)]
		private bool RemoveCompanyWithChildren(Act.Framework.Companies.Company selectedCompany, DialogResult result)
		{
				// Returns false only for a null company; otherwise it returns true even if
				// deletions fail.
				if (null==selectedCompany)
                    return false;

				// Children are handled depth-first before their parent, so a company is deleted
				// only after its whole subtree has been processed.
				if (result==DialogResult.Yes)
				{
					Act.Framework.Companies.CompanyList childCompanyList = (Act.Framework.Companies.CompanyList)m_actApplication.ActFramework.Companies.GetSubCompanies(selectedCompany, null);

					if (childCompanyList != null && childCompanyList.Count > 0)
					{
						foreach (Act.Framework.Companies.Company childCompany in childCompanyList)
						{
							RemoveCompanyWithChildren(childCompany, result);
						}
					}
				}

			try
			{
                // An exception stops this company's contact loop, but the company delete below is
                // still attempted.
                Act.Framework.Contacts.ContactList contactList = (Act.Framework.Contacts.ContactList)selectedCompany.GetContacts(null);

				if (contactList != null && contactList.Count > 0)
				{
					foreach (Act.Framework.Contacts.Contact contact in contactList)
					{
						this.m_actApplication.ActFramework.Contacts.DeleteContact(contact);
					}
				}
			}
			catch (Exception)
			{}


			try
			{
				// Failure here is swallowed as well, so callers cannot tell whether the company
				// was removed.
				this.m_actApplication.ActFramework.Companies.DeleteCompany(selectedCompany);
			}
			catch (Exception)
			{}
            return true;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetResourceString(int id)
        {
            // Casts the lookup result to string by id.
            return (string)c.j.ha(id);
        }
    }
}
