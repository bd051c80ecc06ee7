// Stand-in for ACT! (the host program), not ACT! itself: its command bars, in memory.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Act.UI.Core
{
    public class Explorer
    {
        public CommandBars CommandBarCollection { get; } = new CommandBars();
    }

    public class CommandBars
    {
        readonly List<CommandBar> bars = new List<CommandBar>();

        public CommandBar this[string name] => bars.Find(bar => bar.Name == name);
        public CommandBar this[int index] => bars[index];
        public int Count => bars.Count;

        // Host call: lays out a bar.
        public CommandBar Add(string name)
        {
            CommandBar bar = new CommandBar(name);
            bars.Add(bar);
            return bar;
        }
    }

    public class CommandBar
    {
        internal CommandBar(string name) { Name = name; }
        public string Name { get; }
        public CommandBarControls ControlCollection { get; } = new CommandBarControls();
    }

    public class CommandBarControls
    {
        readonly List<CommandBarControl> controls = new List<CommandBarControl>();

        // A control of that name among the bar's controls and their sub-items, or null.
        public CommandBarControl this[string name] => Find(controls, name);
        public CommandBarControl this[int index] => controls[index];
        public int Count => controls.Count;

        public void Add(CommandBarControl control) => controls.Add(control);

        public void RemoveAt(int index) => controls.RemoveAt(index);

        static CommandBarControl Find(IEnumerable<CommandBarControl> controls, string name)
        {
            foreach (CommandBarControl control in controls)
            {
                CommandBarControl found = control.Name == name ? control : Find(control.SubItems, name);
                if (found != null) return found;
            }
            return null;
        }
    }

    public class CommandBarControl
    {
        public enum ItemDisplayStyle { Default, TextOnly, ImageOnly, ImageAndText, BlankTextAndImage }

        public delegate void ItemClicked(object sender, EventArgs e);

        readonly List<CommandBarControl> subItems = new List<CommandBarControl>();
        readonly EventHandler clickHandler;

        protected CommandBarControl(string text, string toolTip, EventHandler clickHandler, string name)
        {
            Text = text;
            ToolTip = toolTip;
            Name = name;
            this.clickHandler = clickHandler;
        }

        public event ItemClicked Click;

        public string Text { get; }
        public string ToolTip { get; }
        public string Name { get; }
        public Icon Icon { get; set; }
        public ItemDisplayStyle DisplayStyle { get; set; }
        public bool IsVisible { get; set; } = true;
        public IList<CommandBarControl> SubItems => subItems.AsReadOnly();

        public void AddSubItem(CommandBarControl item) => subItems.Add(item);

        public void RemoveSubItem(CommandBarControl item) => subItems.Remove(item);

        // Host call: a click runs the constructor's handler, then the Click event.
        public void PerformClick()
        {
            clickHandler?.Invoke(this, EventArgs.Empty);
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public class CommandBarButton : CommandBarControl
    {
        /// <summary>
        /// The image and largeImage arguments are dropped in this stub, so the button carries no
        /// picture, whereas ACT! shows them as the button's images.
        /// </summary>
        public CommandBarButton(string text, string toolTip, EventHandler clickHandler, string name, Image image, Image largeImage)
            : base(text, toolTip, clickHandler, name)
        {
        }
    }
}
