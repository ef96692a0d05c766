/*
 * Public static fields hold the drag surface under the mouse, the drag source and the source items
 * list.
 */
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public static class DragSurfaces
    {
        public static IDragSurface CurrentDragSurfaceMouseIsOver;
        public static IDragSurface CurrentDragSource;
        public static ItemsListControl DragFromItemsListControl;
    }
}
