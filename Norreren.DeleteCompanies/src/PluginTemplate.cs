/*
 * Adds a licensed menu command to the host application that deletes the groups in the current
 * group list, optionally with all their subgroups. OnLoad hooks the logon and logoff events, so
 * the command exists only during a session: it is registered and its button added after logon,
 * then revoked and removed before logoff. Menu controls are found by command name, and a command's
 * parent menu is the part of that name before its last separator. Every caption, command name and
 * message comes from the numeric lookup in GetString.
 */
using System;
using System.Windows.Forms;
using Act.Framework.Groups;
using Act.UI;
using Shared.Licensing;

namespace Norreren.DeleteCompanies
{
    public class PluginTemplate : IPlugin
    {
        /// <summary>
        /// Set once in OnLoad; every menu and group operation below depends on it.
        /// </summary>
        private ActApplication application;

        public void OnLoad(ActApplication application)
        {
            this.application = application;
            this.application.AfterLogon += new EventHandler(OnAfterLogon);
            this.application.BeforeLogoff += new EventHandler(OnBeforeLogoff);
        }

        public void OnUnLoad()
        {
        }

        private void OnAfterLogon(object sender, EventArgs e)
        {
            try
            {
                QLicenseManager licenseManager = QLicenseManager.GetInstance;
                licenseManager.Initialize();
                // When the license is not activated, the handler returns before the menu item is
                // added, so the command never appears.
                if (!licenseManager.IsActivated)
                {
                    return;
                }
                AddMenuItem(GetString(404), GetString(506), new CommandHandler(DeleteGroups));
            }
            catch (Exception ex)
            {
                // Failures from licensing or menu setup are shown to the user instead of being
                // thrown into the host's logon event.
                MessageBox.Show(ex.ToString());
            }
        }

        private void OnBeforeLogoff(object sender, EventArgs e)
        {
            RemoveMenuItem(GetString(404));
        }

        private void AddMenuItem(string command, string caption, CommandHandler handler)
        {
            // Removing an existing item first means a repeated logon replaces the button and its
            // command registration instead of adding them twice.
            if (MenuItemExists(command))
            {
                RemoveMenuItem(command);
            }

            Act.UI.Core.CommandBarControl parent = GetMenuControls()[GetParentName(command)];
            Act.UI.Core.CommandBarButton button = new Act.UI.Core.CommandBarButton(caption, caption, null, command, null, null);
            button.DisplayStyle = default(Act.UI.Core.CommandBarControl.ItemDisplayStyle);
            application.RegisterCommand(command, handler, default(RegisterType));
            parent.AddSubItem(button);
        }

        private bool MenuItemExists(string command)
        {
            return GetMenuControls()[command] != null;
        }

        private string GetParentName(string command)
        {
            // Returns the command up to, but not including, the last occurrence of the separator,
            // so a command A<sep>B<sep>C yields A<sep>B. If the separator is absent, LastIndexOf
            // gives -1 and Substring throws.
            return command.Substring(0, command.LastIndexOf(GetString(582)));
        }

        private void RemoveMenuItem(string command)
        {
            // The command's registration is revoked before its button is detached from the parent
            // menu.
            application.RevokeCommand(command);
            Act.UI.Core.CommandBarControl control = GetMenuControls()[command];
            Act.UI.Core.CommandBarControl parent = GetMenuControls()[GetParentName(command)];
            parent.RemoveSubItem(control);
        }

        private Act.UI.Core.CommandBarControls GetMenuControls()
        {
            return application.Explorer.CommandBarCollection[GetString(548)].ControlCollection;
        }

        private void DeleteGroups(string command)
        {
            // With Yes/No buttons, any answer other than No continues to the deletion.
            if (MessageBox.Show(GetString(588), GetString(708), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                return;
            }

            // Button2 makes No the default, so pressing Enter keeps subgroups. The answer is
            // passed unchanged through every level of the recursion.
            DialogResult deleteSubGroups = MessageBox.Show(GetString(758), GetString(708), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

            GroupList groups = (GroupList)application.ApplicationState.CurrentGroupList;
            if (groups == null)
            {
                MessageBox.Show(GetString(864), GetString(708), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            foreach (Group group in groups)
            {
                DeleteGroup(group, deleteSubGroups);
            }

            application.UIGroupManager.ShowDetailView();
            application.UIGroupManager.RefreshGroupDetailView();

            MessageBox.Show(GetString(978), GetString(708), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        private bool DeleteGroup(Group group, DialogResult deleteSubGroups)
        {
            if (group == null)
            {
                return false;
            }

            // Subgroups are removed depth-first, before their parent, and only when the user
            // answered Yes.
            if (deleteSubGroups == DialogResult.Yes)
            {
                GroupList subGroups = (GroupList)application.ActFramework.Groups.GetSubGroups(group, null);
                if (subGroups != null && subGroups.Count > 0)
                {
                    foreach (Group subGroup in subGroups)
                    {
                        DeleteGroup(subGroup, deleteSubGroups);
                    }
                }
            }

            try
            {
                // A failure to delete one group is caught here, so the caller's loop goes on to
                // the remaining groups. The method returns true for any non-null group, whether or
                // not the delete succeeded.
                application.ActFramework.Groups.DeleteGroup(group);
            }
            catch (Exception)
            {
            }

            return true;
        }

        private static string GetString(int id)
        {
            return (string)c.j.gu(id);
        }
    }
}
