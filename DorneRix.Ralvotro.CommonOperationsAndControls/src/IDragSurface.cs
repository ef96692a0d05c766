// A control that takes part in the product's own drag and drop (see DragSurfaces); written from its callers.
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public interface IDragSurface
    {
        DragSurfaceTypes DragSurfaceType { get; }

        InfoObjectRalvotro ObjectMouseIsDraggingOver { get; }
    }
}
