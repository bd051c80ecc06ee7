/*
 * Adds plugin menu entries to the host application and removes them again. OnLoad stores the
 * application object and subscribes to logon and logoff. After logon, the license manager is
 * initialized and, only when it reports activation, a main-menu command that opens MainForm is
 * registered. Before logoff, that command and its menu item are removed. A view-loaded handler
 * adds an image-only button once, when the TaskList view is current, and then detaches itself. All
 * handlers use the shared _actApp, so OnLoad must run first.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Act.UI;
using Act.UI.Core;

using Act.Framework.Histories;

using Shared.Licensing;

namespace PelteVik.Notes2History
{
    public class PluginTemplate : IPlugin
    {
        /// <summary>
        /// GetMenuNameReference cuts this name at the last occurrence of the MenuReferenceMap text,
        /// so the name must contain that text or Substring throws.
        /// </summary>
        private const string MIRegisterMenuName = "MenuReferenceMapMIRegisterMenuName";
        private const string MIRegisterMenuCaption = "MIRegisterMenuCaption";
        private const string PluginMenuCaption = "PluginMenuCaption";
        private const string PluginMenuCaption2 = "PluginMenuCaption2";
        private const string PluginMenuIcon = "PluginMenuIcon";
        private const string PluginMenuCommand = "PluginMenuCommand";
        private const string PluginMenuBarName = "PluginMenuBarName";
        private const string MainMenuCaption = "MainMenuCaption";
        private const string MenuReferenceMap = "MenuReferenceMap";
        private const string DefaultIconName = "DefaultIconName";
        private const string IconFolder = "IconFolder";
        private const string MenuSearchIndexName = "MenuSearchIndexName";

        ActApplication _actApp;
        /// <summary>
        /// Set once the toolbar button has been added, so later view loads skip adding it again.
        /// </summary>
        bool _mnuHistoryReady;
        HistoryType htype;

        public PluginTemplate()
        {
        }

        public void OnLoad(ActApplication actApp)
        {
            // Stored before subscribing because every handler reads _actApp.
            _actApp = actApp;

            _actApp.AfterLogon += _actApp_AfterLogon;
            _actApp.BeforeLogoff += _actApp_BeforeLogoff;
        }

        void _actApp_AfterLogon(object sender, EventArgs e)
        {
            try
            {
                // Initialize runs before IsActivated is read, so activation reflects the current
                // license state.
                QLicenseManager.GetInstance.Initialize();

                if (QLicenseManager.GetInstance.IsActivated)
                {
                    RegisterMenuCommand(MIRegisterMenuName, MIRegisterMenuCaption, delegate(string arg)
                    {
                        MainForm frmRegister = new MainForm();

                        // Disposes the form once the modal dialog closes.
                        using (frmRegister)
                        {
                            frmRegister.ShowDialog();
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // A failure in license setup or menu registration is shown to the user instead of
                // escaping into the host's logon.
                MessageBox.Show(ex.Message);
            }
        }
        void _actApp_ViewLoaded(object sender, ViewEventArgs e)
        {
            if (_mnuHistoryReady)
                return;

            // Both sides are uppercased, so the view name matches regardless of case.
            if (_actApp.CurrentViewName.ToUpper().Equals("TaskList".ToUpper()))
            {
                AddMenuButton(OnPluginMenu, PluginMenuCaption, PluginMenuCaption2, PluginMenuIcon, PluginMenuCommand, PluginMenuBarName);

                _mnuHistoryReady = true;

                // Unsubscribing here keeps the handler from running for every later view.
                _actApp.ViewLoaded -= _actApp_ViewLoaded;
            }
        }
        void _actApp_BeforeLogoff(object sender, EventArgs e)
        {
            UnRegisterMenuCommand(MIRegisterMenuName);
        }

        private void OnPluginMenu(object sender, EventArgs e)
        {

        }

        public void OnUnLoad()
        {
            _actApp.AfterLogon -= _actApp_AfterLogon;
            _actApp.BeforeLogoff -= _actApp_BeforeLogoff;
        }

        #region Methods

        private void RegisterMenuCommand(string name, string caption, CommandHandler menuHandler)
        {
            // A repeated logon would otherwise leave a duplicate entry, so any existing command of
            // this name is removed first.
            if (MenuCommandRegistered(name))
            {
                UnRegisterMenuCommand(name);
            }

            // The parent item is found under the main menu by the part of the name before
            // MenuReferenceMap.
            CommandBarControl parentMenu = _actApp.Explorer.CommandBarCollection[MainMenuCaption].ControlCollection[GetMenuNameReference(name)];

            CommandBarButton button = new CommandBarButton(caption, caption, null, name, null, null);
            button.DisplayStyle = CommandBarControl.ItemDisplayStyle.BlankTextAndImage;
            // The command is registered under the same name passed to the button.
            _actApp.RegisterCommand(name, menuHandler, RegisterType.Command);

            parentMenu.AddSubItem(button);
        }
        private bool MenuCommandRegistered(string name)
        {
            // Looks only at the main menu's top-level controls; a null lookup means the name is
            // absent.
            return (_actApp.Explorer.CommandBarCollection[MainMenuCaption].ControlCollection[name] != null);
        }
        private string GetMenuNameReference(string menuName)
        {
            return menuName.Substring(0, menuName.LastIndexOf(MenuReferenceMap));
        }
        private void UnRegisterMenuCommand(string name)
        {
            // Removes the command, then detaches the item from the parent menu located the same
            // way registration found it.
            _actApp.RevokeCommand(name);

            CommandBarControl control = _actApp.Explorer.CommandBarCollection[MainMenuCaption].ControlCollection[name];

            _actApp.Explorer.CommandBarCollection[MainMenuCaption].ControlCollection[GetMenuNameReference(name)].RemoveSubItem(control);
        }
        private void AddMenuButton(EventHandler onPluginMenu, string caption, string caption2, string iconSource, string pluginCat, string menuBarName)
        {
            CommandBarButton btnPluginMenu = new CommandBarButton(caption, caption2, onPluginMenu, pluginCat, null, null);

            // A null or empty icon name falls back to DefaultIconName.
            if (iconSource == null)
                iconSource = "";

            if (iconSource.Equals(""))
                iconSource = DefaultIconName;

            // The path is the executable's folder with its trailing backslash, then IconFolder,
            // then the icon name, joined with no separator added. IconFolder must therefore end
            // with one.
            btnPluginMenu.Icon = new Icon(Application.ExecutablePath.Substring(0, Application.ExecutablePath.LastIndexOf(@"\") + 1) + IconFolder + iconSource);

            btnPluginMenu.DisplayStyle = CommandBarControl.ItemDisplayStyle.ImageOnly;

            try
            {
                for (int i = 0; i < _actApp.Explorer.CommandBarCollection.Count; i++)
                {
                    CommandBar cbMenuBar = _actApp.Explorer.CommandBarCollection[i];
                    int menuIndex = 0;

                    // Only bars whose uppercased name contains MenuSearchIndexName and equals
                    // menuBarName, ignoring case, get the button.
                    if (cbMenuBar.Name.ToUpper().IndexOf(MenuSearchIndexName) == -1)
                        continue;

                    if (!cbMenuBar.Name.ToUpper().Equals(menuBarName.ToUpper()))
                        continue;

                    // Removes every control whose text equals caption. The index advances only on
                    // a non-match because RemoveAt shifts later items down. For example, [A, X, X,
                    // B] with caption X becomes [A, B].
                    while (menuIndex < cbMenuBar.ControlCollection.Count)
                    {
                        if (!cbMenuBar.ControlCollection[menuIndex].Text.Equals(caption))
                        {
                            menuIndex++;

                            continue;
                        }

                        cbMenuBar.ControlCollection.RemoveAt(menuIndex);
                    }

                    cbMenuBar.ControlCollection.Add(btnPluginMenu);
                    btnPluginMenu.IsVisible = false;
                    btnPluginMenu.IsVisible = true;

                    // Processes pending window messages so the host updates the bar before the
                    // loop continues.
                    Application.DoEvents();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        #endregion
    }
}
