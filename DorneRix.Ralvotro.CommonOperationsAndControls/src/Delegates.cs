// Delegates the controls take as callbacks; written from their callers and the methods they are bound to.
using System.Collections.Generic;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// Passed by CreateTopicsItemsSplitPanelControl into the panel's context menus, and by
    /// OpenPinnedStickySurfaces into every restored sticky surface.
    /// </summary>
    public delegate IEnumerable<InfoObjectRalvotro> GetRegisteredOpenItemsDelegate();

    public delegate void UpdateToDoItemsControlsDelegate();

    public delegate void RefreshItemsListControlItemDelegate(InfoObjectRalvotro itemToRefresh);

    /// <summary>
    /// It returns nothing, so any result reaches the caller only through what the bound method
    /// itself changes.
    /// </summary>
    public delegate void RunSearchDelegate(string searchText, bool changeTextInSearchBox, bool searchItemsOnly);

    public delegate void RichTextListItemSelectionChanged(RichTextListItem selectedItem);

    /// <summary>
    /// Unlike most delegates here, it hands back a ClientServiceResponse, so the caller can read
    /// the outcome of the open request.
    /// </summary>
    public delegate ClientServiceResponse OpenOutlookItemDelegate(string outlookEntryId);

    public delegate bool MoveNextHoverSuggestDelegate(bool moveDirection);

    public delegate bool GetIsMouseOverSuggestHoverDelegate();

    public delegate void CloseHoverSuggestionsDelegate();

    public delegate void ReClickTopicInTreeViewDelegate(InfoObjectRalvotro topicToClick);

    public delegate void ChildrenChangedForTopicDelegate(InfoObjectRalvotro topic);

    public delegate void ObjectInfoChangedDelegate(InfoObjectRalvotro objectChanged);
}
