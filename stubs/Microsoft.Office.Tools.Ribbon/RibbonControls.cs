// Stand-in for the VSTO ribbon controls (Microsoft.Office.Tools.Ribbon), the add-in's host side, which can't be had
// here. PerformClick and PerformTextChange are host side: what a user's click or typing does in Outlook.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public class RibbonControlEventArgs : EventArgs
    {
        public RibbonControlEventArgs(RibbonControl control)
        {
            Control = control;
        }

        public RibbonControl Control { get; private set; }
    }

    public abstract class RibbonComponent
    {
        public string Name { get; set; }

        public object Tag { get; set; }

        /// <summary>
        /// Layout calls do nothing in this stub. In VSTO, SuspendLayout and ResumeLayout hold off
        /// and then redo the ribbon's layout while controls are added.
        /// </summary>
        public void SuspendLayout()
        {
        }

        public void ResumeLayout(bool performLayout)
        {
        }

        public void PerformLayout()
        {
        }
    }

    public class RibbonTab : RibbonComponent
    {
        private readonly List<RibbonGroup> groups = new List<RibbonGroup>();

        public string Label { get; set; }

        public bool Visible { get; set; } = true;

        public IList<RibbonGroup> Groups
        {
            get { return groups; }
        }
    }

    public class RibbonGroup : RibbonComponent
    {
        private readonly List<RibbonControl> items = new List<RibbonControl>();

        public string Label { get; set; }

        public bool Visible { get; set; } = true;

        public IList<RibbonControl> Items
        {
            get { return items; }
        }
    }

    public abstract class RibbonControl : RibbonComponent
    {
        public string Label { get; set; }

        public bool Visible { get; set; } = true;

        public bool Enabled { get; set; } = true;
    }

    public class RibbonBox : RibbonControl
    {
        private readonly List<RibbonControl> items = new List<RibbonControl>();

        public IList<RibbonControl> Items
        {
            get { return items; }
        }
    }

    public class RibbonButton : RibbonControl
    {
        public event RibbonControlEventHandler Click;

        public Image Image { get; set; }

        public bool ShowImage { get; set; }

        public bool ShowLabel { get; set; } = true;

        public void PerformClick()
        {
            if (Click != null)
            {
                Click(this, new RibbonControlEventArgs(this));
            }
        }
    }

    public class RibbonCheckBox : RibbonControl
    {
        public event RibbonControlEventHandler Click;

        public bool Checked { get; set; }

        /// <summary>
        /// Host side: a click toggles the box, then raises Click.
        /// </summary>
        public void PerformClick()
        {
            Checked = !Checked;
            if (Click != null)
            {
                Click(this, new RibbonControlEventArgs(this));
            }
        }
    }

    public class RibbonEditBox : RibbonControl
    {
        public event RibbonControlEventHandler TextChanged;

        public string Text { get; set; }

        public string SizeString { get; set; }

        /// <summary>
        /// Host side: the user enters text; raises TextChanged.
        /// </summary>
        public void PerformTextChange(string text)
        {
            Text = text;
            if (TextChanged != null)
            {
                TextChanged(this, new RibbonControlEventArgs(this));
            }
        }
    }

    public class RibbonLabel : RibbonControl
    {
    }

    public class RibbonSeparator : RibbonControl
    {
    }
}
