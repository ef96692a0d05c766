/*
 * Pairs an InfoObjectAkin with a StickySurfaceForm through two settable properties and holds no
 * other state.
 */
using DorneRix.Akin.WCFSharedContracts;

namespace DorneRix.Akin.CommonOperationsAndControls
{
    public class ItemToStickySurfaceMap
    {
        public InfoObjectAkin PinnedItem { get; set; }
        public StickySurfaceForm StickySurface { get; set; }                
    }
}
