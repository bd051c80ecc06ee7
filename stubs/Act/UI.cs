// Stand-in for ACT! (the host program), not ACT! itself: the Act.UI types that the add-ins call, kept in
// memory, plus the host calls (Logon, Logoff, ShowView, RunCommand) that raise its events.
using System;
using System.Collections.Generic;
using Act.Framework;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.UI.Core;

namespace Act.UI
{
    public interface IPlugin
    {
        void OnLoad(ActApplication actApplication);
        void OnUnLoad();
    }

    public delegate void CommandHandler(string commandName);

    public delegate void ViewEventHandler(object sender, ViewEventArgs e);

    public enum RegisterType { Both, Command, InMemory, ToolsMenu }

    public class ViewEventArgs : EventArgs
    {
        public ViewEventArgs(string viewName) { ViewName = viewName; }
        public string ViewName { get; }
    }

    public class ActApplication
    {
        readonly Dictionary<string, CommandHandler> commands = new Dictionary<string, CommandHandler>();

        public ActApplication()
        {
            UICompanyManager = new UICompanyManager(this);
            UIGroupManager = new UIGroupManager(this);
        }

        public event EventHandler AfterLogon;
        public event EventHandler BeforeLogoff;
        public event ViewEventHandler ViewLoaded;

        public Explorer Explorer { get; } = new Explorer();
        public ActFramework ActFramework { get; } = new ActFramework();
        public ActApplicationState ApplicationState { get; } = new ActApplicationState();
        public UICompanyManager UICompanyManager { get; }
        public UIGroupManager UIGroupManager { get; }
        public string CurrentViewName { get; private set; } = "";

        public bool RegisterCommand(string name, CommandHandler handler, RegisterType type)
        {
            commands[name] = handler;
            return true;
        }

        public void RevokeCommand(string name)
        {
            commands.Remove(name);
        }

        // Host calls.
        public ICollection<string> RegisteredCommands => commands.Keys;

        public void RunCommand(string name) => commands[name](name);

        public void Logon() => AfterLogon?.Invoke(this, EventArgs.Empty);

        public void Logoff() => BeforeLogoff?.Invoke(this, EventArgs.Empty);

        public void ShowView(string name)
        {
            CurrentViewName = name;
            ViewLoaded?.Invoke(this, new ViewEventArgs(name));
        }
    }

    public class ActApplicationState
    {
        public CompanyList CurrentCompanyList { get; set; }
        public GroupList CurrentGroupList { get; set; }
        public ContactList CurrentContactList { get; set; }
        public Contact CurrentContact { get; set; }
    }

    /// <summary>A UI manager acts on the application's current view and nothing else.</summary>
    public abstract class UIManager
    {
        readonly ActApplication app;
        readonly string detailView;

        internal UIManager(ActApplication app, string detailView)
        {
            this.app = app;
            this.detailView = detailView;
        }

        public void ShowDetailView() => app.ShowView(detailView);

        // Reloads the detail view when it is the current view.
        protected void RefreshDetailView()
        {
            if (app.CurrentViewName == detailView) app.ShowView(detailView);
        }
    }

    public class UICompanyManager : UIManager
    {
        internal UICompanyManager(ActApplication app) : base(app, "Company Detail") { }

        public void RefreshCompanyDetailView() => RefreshDetailView();
    }

    public class UIGroupManager : UIManager
    {
        internal UIGroupManager(ActApplication app) : base(app, "Group Detail") { }

        public void RefreshGroupDetailView() => RefreshDetailView();
    }
}
