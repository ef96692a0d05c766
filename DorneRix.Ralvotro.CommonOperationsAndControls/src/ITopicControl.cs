// The topics tree as the shared handlers see it (TopicControl); written from its callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// State and operations of a topics tree as shared code reads and changes them; because it
    /// extends IFlingControlSource, every implementation is also a fling source.
    /// </summary>
    public interface ITopicControl : IFlingControlSource
    {
        RunSearchDelegate RunSearchHandler { get; set; }
        Action ResetPairedListLabelText { get; set; }
        List<TreeNode> PinnedNodes { get; set; }
        bool UseFiltersForListViewSearchResults { get; set; }
        bool NodeSelectedAfterSearch { get; set; }
        int PageSize { get; set; }
        int IndexOfLastTopicAdded { get; set; }
        List<InfoObjectRalvotro> TopicsSet { get; set; }
        HashSet<string> RootTopicsAddedToTree { get; set; }
        bool SelectingNodes { get; set; }
        bool IsStickyWorkSurfaceTopicControl { get; set; }
        bool ShowSubTopicsInItemsList { get; set; }
        Label TopicsLabel { get; set; }
        SetSelectedAkinObjectDelegate SetSelectedTopicHandler { get; set; }
        SetSelectedAkinObjectDelegate SetSelectedItemHandler { get; set; }
        InfoObjectRalvotro PreviousSelectedObject { get; set; }
        ItemsListControl PairedItemsListControl { get; set; }
        Label PairedItemsListLabel { get; set; }
        bool MouseInTreeNode { get; set; }
        /// <summary>
        /// LeftMouseButtonIsDown and LeftDownStartPos are kept on the control so separate mouse
        /// handlers can share them between a press and later events.
        /// </summary>
        bool LeftMouseButtonIsDown { get; set; }
        Point LeftDownStartPos { get; set; }
        bool NodeSelected { get; set; }
        bool CntrlOrShiftKeyIsDown { get; set; }
        List<TreeNode> SelectedTreeNodes { get; set; }

        /// <summary>
        /// The flag is passed straight to the implementation, which decides what it affects.
        /// </summary>
        void ClearNodes(bool clearPinned);
        void SetSelectedTreeNodesBackColor(bool onOrOff);
        void ShowItemsForTopic(ICollection<InfoObjectRalvotro> itemsToShow);
        /// <summary>
        /// Returns the underlying TreeView so callers can work on its nodes directly.
        /// </summary>
        TreeView GetTreeViewTopics();
    }
}
