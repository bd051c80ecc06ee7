/*
 * Adds a Tools-menu command to the host application after logon when the license reports
 * activation, and removes it before logoff. OnLoad hooks both session events. The logon handler
 * registers BtnClickHandler under the caption text, and that handler opens a modal ACLWindow kept
 * in a field for reuse. Before logoff the command is withdrawn and the window's lists are emptied
 * for the next session.
 */
using System;
using System.Windows.Forms;
using Act.UI;
using Shared.Licensing;
using Act.UI.Core;
using ElviLin;

namespace Norreren.BlankTheContact
{
    public class PluginTemplate : IPlugin
    {
        /// <summary>
        /// Host reference set in OnLoad; every menu and command call below goes through it, so none
        /// of them work before OnLoad runs.
        /// </summary>
        private ActApplication actApplication;

        ACLWindow _aclWindow;//an aclwindow object to hold the teams+members list

        public void OnLoad(ActApplication actApplication)
        {
            this.actApplication = actApplication;
            actApplication.AfterLogon += new EventHandler(actApplication_AfterLogon);
            actApplication.BeforeLogoff += new EventHandler(actApplication_BeforeLogoff);
        }

        /// <summary>
        /// call after the local database had loaded.run this function.allow operator the blank the contact
        /// </summary>
        void actApplication_AfterLogon(object sender, EventArgs e)
        {

            QLicenseManager license = QLicenseManager.GetInstance;
            license.Initialize();

             // Without activation the session runs with no command added.
             if (license.IsActivated)
                {
            AddCommand(ResourceManage.GetAppString("Button.Caption"), ResourceManage.GetAppString("Button.Tooltip"), BtnClickHandler);
            }
        }

        void actApplication_BeforeLogoff(object sender, EventArgs e)
        {
            RemoveCommand(ResourceManage.GetAppString("Button.Caption"));
            // A form closed after ShowDialog is hidden rather than disposed, so the same window
            // outlives the session and its lists must be cleared here.
            if (_aclWindow != null)
            {
                this._aclWindow.listSelected.Items.Clear();
                this._aclWindow.listTeams.Items.Clear();
                this._aclWindow.listUsers.Items.Clear();
            }
        }



        #region 把该功能添加到CRM主窗口的命令栏上
        private void AddCommand(string name, string description, CommandHandler handler)
        {
            // Removing an existing entry first keeps a repeated logon from leaving two buttons.
            if (CommandExists(name))
            {
                RemoveCommand(name);
            }
            CommandBarControl menu = actApplication.Explorer.CommandBarCollection["Tools"].ControlCollection[GetParentMenuName(name)];
            CommandBarButton button = new CommandBarButton(description, description, null, name, null, null);
            button.DisplayStyle = CommandBarControl.ItemDisplayStyle.TextOnly;
            actApplication.RegisterCommand(name, handler, RegisterType.Both);
            menu.AddSubItem(button);
         }

        private bool CommandExists(string name)
        {
            return actApplication.Explorer.CommandBarCollection["Tools"].ControlCollection[name] != null;
        }

        private string GetParentMenuName(string name)
        {
            // The caption must contain the resource text; otherwise LastIndexOf returns -1 and
            // Substring throws.
            return name.Substring(0, name.LastIndexOf(ResourceManage.GetAppString("Mail.Name")));
        }

        private void RemoveCommand(string name)
        {
                actApplication.RevokeCommand(name);

                CommandBarControl commandBarButton = actApplication.Explorer.CommandBarCollection["Tools"].ControlCollection[name];

                actApplication.Explorer.CommandBarCollection["Tools"].ControlCollection[GetParentMenuName(name)].RemoveSubItem(commandBarButton);
        }
        #endregion
        #region command的处理函数
        void BtnClickHandler(string commandid)
        {
            // A new window is built only when none exists or the last one was disposed; otherwise
            // the same instance and its list contents are shown again.
            if (_aclWindow == null)
            {
                _aclWindow = new ACLWindow();
                _aclWindow.ACTAPP = actApplication;
                _aclWindow.ShowDialog();
            }
            else if (_aclWindow.IsDisposed)
            {
                _aclWindow = new ACLWindow();
                _aclWindow.ACTAPP = actApplication;
                _aclWindow.ShowDialog();
            }
            else
                _aclWindow.ShowDialog();
        }

        public void OnUnLoad()
        {
        }
        #endregion
    }
}
