// Stands in for Office's command bars (Microsoft.Office.Core, office.dll), which the Outlook 2007
// add-in builds its menu and toolbar from: Office is a host program that isn't here. The bars and
// controls are held in memory; the host "clicks" a button with Execute.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public enum MsoControlType
    {
        msoControlButton = 1,
        msoControlPopup = 10,
    }

    public enum MsoBarPosition
    {
        msoBarTop = 1,
    }

    public enum MsoButtonStyle
    {
        msoButtonIconAndCaption = 3,
    }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public class CommandBars : IEnumerable
    {
        private readonly List<CommandBar> bars = new List<CommandBar>();

        public CommandBars()
        {
            ActiveMenuBar = Add("Menu Bar");
        }

        public CommandBar ActiveMenuBar { get; }

        /// <summary>
        /// Position, MenuBar and Temporary are ignored here; in Office they place the bar, can make
        /// it the menu bar and can make it temporary.
        /// </summary>
        public CommandBar Add(object Name, object Position = null, object MenuBar = null, object Temporary = null)
        {
            var bar = new CommandBar { Name = Name as string };
            bars.Add(bar);
            return bar;
        }

        /// <summary>
        /// The first control of any bar (searched in depth) with the type and tag given; null when
        /// there is none.
        /// </summary>
        public CommandBarControl FindControl(object Type, object Id, object Tag, object Visible)
        {
            // Id and Visible are ignored here; Office also matches a control by its Id and, when
            // Visible is true, only among visible controls.
            foreach (CommandBar bar in bars)
            {
                CommandBarControl found = bar.Controls.Find(Type, Tag as string);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public IEnumerator GetEnumerator() => bars.GetEnumerator();
    }

    public class CommandBar
    {
        public string Name { get; set; }
        public bool Visible { get; set; }
        public CommandBarControls Controls { get; } = new CommandBarControls();
    }

    public class CommandBarControls : IEnumerable
    {
        private readonly List<CommandBarControl> controls = new List<CommandBarControl>();

        public int Count => controls.Count;

        // Office collections start at 1.
        public CommandBarControl this[object Index] => controls[(int)Index - 1];

        /// <summary>
        /// Only Type is used here, so a control is always appended; in Office, Id picks a built-in
        /// control and Before sets where it goes.
        /// </summary>
        public CommandBarControl Add(object Type, object Id = null, object Parameter = null, object Before = null, object Temporary = null)
        {
            CommandBarControl control = (MsoControlType)Type == MsoControlType.msoControlPopup ? (CommandBarControl)new CommandBarPopup() : new CommandBarButton();
            control.Parent = this;
            controls.Add(control);
            return control;
        }

        internal CommandBarControl Find(object Type, string Tag)
        {
            foreach (CommandBarControl control in controls)
            {
                if (control.Type == (MsoControlType)Type && (Tag == null || control.Tag == Tag))
                {
                    return control;
                }
                CommandBarControl inner = (control as CommandBarPopup)?.Controls.Find(Type, Tag);
                if (inner != null)
                {
                    return inner;
                }
            }
            return null;
        }

        internal void Remove(CommandBarControl control) => controls.Remove(control);

        public IEnumerator GetEnumerator() => controls.GetEnumerator();
    }

    public abstract class CommandBarControl
    {
        internal CommandBarControls Parent;

        public abstract MsoControlType Type { get; }
        public string Caption { get; set; }
        public string Tag { get; set; }
        public bool Enabled { get; set; } = true;

        public void Delete(object Temporary = null) => Parent.Remove(this);
    }

    public class CommandBarButton : CommandBarControl
    {
        public override MsoControlType Type => MsoControlType.msoControlButton;
        public MsoButtonStyle Style { get; set; }
        public stdole.IPictureDisp Picture { get; set; }
        public stdole.IPictureDisp Mask { get; set; }

        public event _CommandBarButtonEvents_ClickEventHandler Click;

        /// <summary>
        /// What Office does when the user clicks the button.
        /// </summary>
        public void Execute()
        {
            bool cancel = false;
            Click?.Invoke(this, ref cancel);
        }
    }

    public class CommandBarPopup : CommandBarControl
    {
        public override MsoControlType Type => MsoControlType.msoControlPopup;
        public CommandBarControls Controls { get; } = new CommandBarControls();
    }
}
