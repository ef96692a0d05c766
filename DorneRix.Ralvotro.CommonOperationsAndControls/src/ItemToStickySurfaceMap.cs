using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// Provides a mapped relationship between an InfoObjectRalvotro 
    /// URL and a pinned window object (used in Communicative Pad functionality)
    /// </summary>
    public class ItemToStickySurfaceMap
    {
        /// <summary>
        /// Pairs an item with the window it is pinned to, so either can be found from the other.
        /// </summary>
        public InfoObjectRalvotro PinnedItem { get; set; }
        public StickySurfaceForm StickySurface { get; set; }
    }
}
