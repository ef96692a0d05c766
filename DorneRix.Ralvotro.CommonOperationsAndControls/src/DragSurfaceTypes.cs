// The kinds of surface an object can be dragged from or dropped on; written from its callers.
namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public enum DragSurfaceTypes
    {
        TopicsTree,
        ItemsList,
        StickyTopicsTree,
        StickyItemsList,
        AssociateHover
    }
}
