using System;

using Act.UI;
using Act.UI.Core;
using Act.Framework;

using System.Windows.Forms;

using System.Resources;
using ElviLin;
using PelteVik.ElviLin.Properties;

namespace PelteVik.BlankTheContact
{
    public class PluginTemplate : IPlugin
    {
        ActApplication actApp;

        ACLWindow win;

        public PluginTemplate()
        {

        }

        #region IPlugin Members

        public void OnLoad(ActApplication actApplication)
        {
            this.actApp = actApplication;

            actApp.AfterLogon += new EventHandler(ActApp_AfterLogon);

            actApp.BeforeLogoff += new EventHandler(ActApp_BeforeLogoff);

        }

        private void ActApp_AfterLogon(object sender, EventArgs e)
        {
            try
            {
                
                Shared.Licensing.QLicenseManager licenseManager = Shared.Licensing.QLicenseManager.GetInstance;
                licenseManager.Initialize();
                // Without an activated licence nothing is registered, so no menu command appears
                // for this session.
                if (!licenseManager.IsActivated)
                {
                    return;
                }

                RegisterBlankTheContact(Resources._blankTheContact, "ACL Whitelister", new CommandHandler(BlankTheContactMenu_Click));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void ActApp_BeforeLogoff(object sender, EventArgs e)
        {
            UnregisterBlankTheContact(Resources._blankTheContact);
            // The window's lists are emptied so the next user does not see the previous session's
            // data.
            if (win != null)
            {
                win.listSelected.Items.Clear();
                win.listTeams.Items.Clear();
                win.listUsers.Items.Clear();
            }
        }

        public void OnUnLoad()
        {

        }

        private void RegisterBlankTheContact(string name, string caption, CommandHandler clickHandler)
        {
            // A command left over from an earlier logon is removed first, so logging on again does
            // not add a second menu item.
            if (IsBlankTheContactRegistered(name))
            {
                UnregisterBlankTheContact(name);
            }

            string parentMenuName = GetParentMenuName(name);

            CommandBarControl parentMenu = actApp.Explorer.CommandBarCollection[Resources._whitelister].ControlCollection[parentMenuName];

            CommandBarButton blankTheContactButton = new CommandBarButton(caption, caption, null, name, null, null);
            blankTheContactButton.DisplayStyle = default(CommandBarControl.ItemDisplayStyle);
            // The command must be registered under the same name the button carries, so that
            // clicking the button reaches clickHandler.
            actApp.RegisterCommand(name, clickHandler, default(RegisterType));

            parentMenu.AddSubItem(blankTheContactButton);

        }

        private bool IsBlankTheContactRegistered(string name)
        {
            return actApp.Explorer.CommandBarCollection[Resources._whitelister].ControlCollection[name] != null;
        }

        private string GetParentMenuName(string name)
        {
            // Keeps the text of name before the last occurrence of Resources._blankTheContact.
            // When name is Resources._blankTheContact itself, the result is an empty string, used
            // as the key of the parent menu. If the marker is absent, LastIndexOf returns -1 and
            // Substring throws.
            return name.Substring(0, name.LastIndexOf(Resources._blankTheContact));
        }

        private void UnregisterBlankTheContact(string name)
        {
            // The command is revoked before its menu item is looked up and removed from the parent
            // menu found by GetParentMenuName.
            actApp.RevokeCommand(name);
            CommandBarControl blankTheContactMenu = actApp.Explorer.CommandBarCollection[Resources._whitelister].ControlCollection[name];

            string parentMenuName = GetParentMenuName(name);
            actApp.Explorer.CommandBarCollection[Resources._whitelister].ControlCollection[parentMenuName].RemoveSubItem(blankTheContactMenu);

        }

        private void BlankTheContactMenu_Click(string commandName)
        {
            // One window is reused across clicks and is only recreated after it has been disposed.
            if (win == null || win.IsDisposed)
            {
                win = new ACLWindow();
                win.ACTAPP = actApp;
            }
            win.ShowDialog();
        }

        #endregion
    }
}
