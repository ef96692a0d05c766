// Stand-in for the VSTO ribbon (Microsoft.Office.Tools.Ribbon), the add-in's host side, which can't be had here.
// Ribbons are plain objects in memory; the factory keeps every ribbon it served so the add-in's ribbon collection
// and a host can find them. Members marked "host side" are what a host calls in place of Outlook's ribbon UI.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

    public class RibbonUIEventArgs : EventArgs
    {
    }

    public interface IRibbonExtension
    {
        string RibbonType { get; }
    }

    public class RibbonFactory
    {
        private readonly List<RibbonBase> ribbons = new List<RibbonBase>();

        /// <summary>
        /// Host side: the ribbons made with this factory.
        /// </summary>
        public IList<RibbonBase> Ribbons
        {
            get { return ribbons; }
        }

        internal void Register(RibbonBase ribbon)
        {
            ribbons.Add(ribbon);
        }

        public RibbonTab CreateRibbonTab() { return new RibbonTab(); }
        public RibbonGroup CreateRibbonGroup() { return new RibbonGroup(); }
        public RibbonBox CreateRibbonBox() { return new RibbonBox(); }
        public RibbonButton CreateRibbonButton() { return new RibbonButton(); }
        public RibbonCheckBox CreateRibbonCheckBox() { return new RibbonCheckBox(); }
        public RibbonEditBox CreateRibbonEditBox() { return new RibbonEditBox(); }
        public RibbonLabel CreateRibbonLabel() { return new RibbonLabel(); }
        public RibbonSeparator CreateRibbonSeparator() { return new RibbonSeparator(); }
    }

    public class RibbonBase : Component, IRibbonExtension
    {
        private readonly RibbonFactory factory;
        private readonly List<RibbonTab> tabs = new List<RibbonTab>();

        public RibbonBase(RibbonFactory factory)
        {
            this.factory = factory;
            factory.Register(this);
        }

        public event RibbonUIEventHandler Load;

        public RibbonFactory Factory
        {
            get { return factory; }
        }

        public string Name { get; set; }

        public string RibbonType { get; set; }

        public IList<RibbonTab> Tabs
        {
            get { return tabs; }
        }

        /// <summary>
        /// Host side: Outlook shows the ribbon; raises Load.
        /// </summary>
        public void PerformLoad()
        {
            if (Load != null)
            {
                Load(this, new RibbonUIEventArgs());
            }
        }

        /// <summary>
        /// Host side: the control with this name on any tab, group or box; null when there is none.
        /// </summary>
        public RibbonComponent FindControl(string name)
        {
            foreach (RibbonTab tab in tabs)
            {
                foreach (RibbonGroup group in tab.Groups)
                {
                    RibbonComponent found = Find(group.Items, name);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        private static RibbonComponent Find(IList<RibbonControl> items, string name)
        {
            foreach (RibbonControl item in items)
            {
                if (item.Name == name)
                {
                    return item;
                }
                RibbonBox box = item as RibbonBox;
                if (box != null)
                {
                    RibbonComponent found = Find(box.Items, name);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }

    public abstract class RibbonCollectionBase
    {
        private readonly RibbonFactory factory;

        protected RibbonCollectionBase(RibbonFactory factory)
        {
            this.factory = factory;
        }

        protected T GetRibbon<T>() where T : RibbonBase
        {
            foreach (RibbonBase ribbon in factory.Ribbons)
            {
                if (ribbon is T)
                {
                    return (T)ribbon;
                }
            }
            return null;
        }

        /// <summary>
        /// The ribbons of one Outlook window; every window shares the same ribbons here.
        /// </summary>
        protected T GetRibbonContextCollection<T>(object context) where T : RibbonCollectionBase
        {
            return this as T;
        }
    }
}
