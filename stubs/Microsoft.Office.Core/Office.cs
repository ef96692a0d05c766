// Stand-in for Microsoft.Office.Core (office.dll), part of the Outlook host program that can't be had here.
// Only the types and members the add-in calls: task pane docking values and the explorer's command bars.
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public enum MsoCTPDockPosition
    {
        msoCTPDockPositionLeft = 0,
        msoCTPDockPositionTop = 1,
        msoCTPDockPositionRight = 2,
        msoCTPDockPositionBottom = 3,
        msoCTPDockPositionFloating = 4
    }

    public enum MsoCTPDockPositionRestrict
    {
        msoCTPDockPositionRestrictNone = 0,
        msoCTPDockPositionRestrictNoChange = 1,
        msoCTPDockPositionRestrictNoHorizontal = 2,
        msoCTPDockPositionRestrictNoVertical = 3
    }

    public class CommandBars
    {
        private readonly CommandBar activeMenuBar = new CommandBar();

        public CommandBar ActiveMenuBar
        {
            get { return activeMenuBar; }
        }
    }

    public class CommandBar
    {
        private readonly CommandBarControls controls = new CommandBarControls();

        public CommandBarControls Controls
        {
            get { return controls; }
        }
    }

    /// <summary>
    /// The controls of a command bar, indexed from 1 as in Office.
    /// </summary>
    public class CommandBarControls
    {
        internal readonly List<CommandBarControl> List = new List<CommandBarControl>();

        public int Count
        {
            get { return List.Count; }
        }

        public CommandBarControl this[object index]
        {
            get { return List[(int)index - 1]; }
        }
    }

    public class CommandBarControl
    {
        internal CommandBarControls Owner;

        public string Caption { get; set; }

        public void Delete(object temporary)
        {
            if (Owner != null)
            {
                Owner.List.Remove(this);
            }
        }
    }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public class CommandBarButton : CommandBarControl
    {
        public event _CommandBarButtonEvents_ClickEventHandler Click;
    }
}
