// Stand-in for the VSTO runtime's custom task panes (Microsoft.Office.Tools), the add-in's host side, which can't be
// had here. A pane holds its user control and the Outlook window it belongs to, in memory; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools
{
    public class CustomTaskPane : IDisposable
    {
        private bool visible;

        internal CustomTaskPane(UserControl control, string title, object window)
        {
            Control = control;
            Title = title;
            Window = window;
        }

        public event EventHandler VisibleChanged;

        public UserControl Control { get; private set; }

        public string Title { get; private set; }

        public object Window { get; private set; }

        public MsoCTPDockPosition DockPosition { get; set; }

        public MsoCTPDockPositionRestrict DockPositionRestrict { get; set; }

        public int Height { get; set; }

        public int Width { get; set; }

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible != value)
                {
                    visible = value;
                    if (VisibleChanged != null)
                    {
                        VisibleChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public void Dispose()
        {
            if (Control != null)
            {
                Control.Dispose();
            }
        }
    }

    public class CustomTaskPaneCollection : IEnumerable<CustomTaskPane>, IDisposable
    {
        private readonly List<CustomTaskPane> panes = new List<CustomTaskPane>();

        public int Count
        {
            get { return panes.Count; }
        }

        public CustomTaskPane this[int index]
        {
            get { return panes[index]; }
        }

        public CustomTaskPane Add(UserControl control, string title)
        {
            // This stub records no window, so Window stays null. In VSTO this overload ties the
            // pane to the window that is active when it is added.
            return Add(control, title, null);
        }

        public CustomTaskPane Add(UserControl control, string title, object window)
        {
            CustomTaskPane pane = new CustomTaskPane(control, title, window);
            panes.Add(pane);
            return pane;
        }

        public bool Remove(CustomTaskPane customTaskPane)
        {
            return panes.Remove(customTaskPane);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void Dispose()
        {
            foreach (CustomTaskPane pane in panes.ToArray())
            {
                pane.Dispose();
            }
            panes.Clear();
        }

        public IEnumerator<CustomTaskPane> GetEnumerator()
        {
            return new List<CustomTaskPane>(panes).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
