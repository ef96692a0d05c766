// Creates and places the shared controls (topics tree, items list, split panel) the way every window uses them; written from its callers.
using System;
using System.Drawing;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonOperationsAndControls.ContextMenus;
using DorneRix.Ralvotro.CommonOperationsAndControls.Interfaces.Data;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// The class holds no state; each call builds new controls, sets their name and bounds, and
    /// attaches them to the parent if one is given.
    /// </summary>
    public static class FactoryFormsAndControls
    {
        /// <summary>
        /// A null parent returns the control unattached, and the caller must add it to a container
        /// itself.
        /// </summary>
        public static TopicControl CreateTopicControl(string name, Rectangle bounds, Control parent,
            SetSelectedAkinObjectDelegate setSelectedTopicCallback, SetSelectedAkinObjectDelegate setSelectedItemCallback,
            InformationTypesMap infoTypesMap, IDataAccess dataAccess)
        {
            TopicControl topicControl = new TopicControl(dataAccess, setSelectedTopicCallback, setSelectedItemCallback, infoTypesMap);
            topicControl.Name = name;
            topicControl.Bounds = bounds;

            if (parent != null)
            {
                parent.Controls.Add(topicControl);
            }

            return topicControl;
        }

        /// <summary>
        /// Only the values listed in the constructor call and the four properties set below reach
        /// the new control. The list's paired topic control is fixed at construction.
        /// </summary>
        public static ItemsListControl CreateItemsListControl(string name, Rectangle bounds, Control parent, AnchorStyles anchor,
            ToDoDeadlineTypes toDoItemsListType, bool allowDrop, ITopicControl pairedTopicControl, ContextMenuStripTypes contextMenuStripType,
            SetSelectedAkinObjectDelegate setSelectedItemCallback, bool allowCustomOrdering, IDataDetailControl pairedDataDetailControl,
            IDataAccess dataAccess, bool showRowIcons)
        {
            // ContextMenuStripTypes.RecentOpenHandled: the caller sets the menu itself
            ItemsListControl itemsListControl = new ItemsListControl(dataAccess, pairedDataDetailControl, allowDrop, allowCustomOrdering,
                pairedTopicControl, showRowIcons, setSelectedItemCallback, null, false);
            itemsListControl.Name = name;
            itemsListControl.Bounds = bounds;
            itemsListControl.Anchor = anchor;
            // This property is set after construction, so the constructor sees the default list
            // type.
            itemsListControl.ToDoItemsListType = toDoItemsListType;

            if (parent != null)
            {
                parent.Controls.Add(itemsListControl);
            }

            return itemsListControl;
        }

        /// <summary>
        /// A topics tree and its paired items list in a split panel, both with the topics and items context menus.
        /// </summary>
        public static TopicsItemsSplitPanelControl CreateTopicsItemsSplitPanelControl(string name, Rectangle bounds, Control parent,
            int splitterDistance, IFlingControlSource parentFlingControlSource,
            SetSelectedAkinObjectDelegate setSelectedTopicCallback, SetSelectedAkinObjectDelegate setSelectedItemCallback,
            bool allowCustomOrdering, GetRegisteredOpenItemsDelegate getRegisteredOpenItemsCallback, IDataAccess dataAccess,
            bool isWcfClient, Action resetInterfaceCallBack, string itemsLabelText)
        {
            // Unlike CreateTopicControl, this tree gets no information types map.
            TopicControl topicControl = new TopicControl(dataAccess, setSelectedTopicCallback, setSelectedItemCallback, null);
            topicControl.Name = name + "Topics";
            topicControl.IsWcfClient = isWcfClient;
            topicControl.ParentFlingControlSource = parentFlingControlSource;

            // The items list receives the tree at construction. The tree receives the list two
            // lines below, which makes the pairing run both ways.
            ItemsListControl itemsListControl = new ItemsListControl(dataAccess, null, true, allowCustomOrdering, topicControl, true,
                setSelectedItemCallback, resetInterfaceCallBack, false);
            itemsListControl.Name = name + "Items";
            itemsListControl.IsWcfClient = isWcfClient;
            itemsListControl.ParentFlingControlSource = parentFlingControlSource;
            topicControl.PairedItemsListControl = itemsListControl;

            // One menus object serves both controls. It is also handed to the split panel, so all
            // three share the same menus.
            ContextMenusTopicsAndItemsControl contextMenus = new ContextMenusTopicsAndItemsControl(topicControl, itemsListControl,
                dataAccess, getRegisteredOpenItemsCallback, null);
            topicControl.GetTreeViewTopics().ContextMenuStrip = contextMenus.contextMenuTopics;
            itemsListControl.SetContextMenuStrip(contextMenus.contextMenuItems);

            TopicsItemsSplitPanelControl splitPanel = new TopicsItemsSplitPanelControl(topicControl, itemsListControl, contextMenus);
            splitPanel.Name = name;
            splitPanel.Bounds = bounds;
            // The split panel owns both labels. The tree gets references to them so it can change
            // their text later.
            splitPanel.LblItems.Text = itemsLabelText;
            topicControl.PairedItemsListLabel = splitPanel.LblItems;
            topicControl.TopicsLabel = splitPanel.LblTopics;

            if (parent != null)
            {
                parent.Controls.Add(splitPanel);
            }

            // The distance is applied only if it falls strictly inside the panel width taken from
            // bounds. For example, with width 600, 200 is applied, while 0 or 650 keeps the
            // default split.
            if (splitterDistance > 0 && splitterDistance < splitPanel.Width)
            {
                splitPanel.splitContainer1.SplitterDistance = splitterDistance;
            }

            // Both controls become fling sources. AddFlingControlSource ignores nulls and
            // duplicates, and they stay registered until RemoveFlingControlSource is called for
            // each one.
            FlingControlManager.AddFlingControlSource(topicControl);
            FlingControlManager.AddFlingControlSource(itemsListControl);

            return splitPanel;
        }
    }
}
