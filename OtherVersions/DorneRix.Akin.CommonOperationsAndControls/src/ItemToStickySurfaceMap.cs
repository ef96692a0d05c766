/*
 * Pairs an InfoObjectRalvotro with a StickySurfaceForm through two settable properties and holds no
 * other state.
 */
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public class ItemToStickySurfaceMap
    {
        public InfoObjectRalvotro PinnedItem { get; set; }
        public StickySurfaceForm StickySurface { get; set; }                
    }
}
