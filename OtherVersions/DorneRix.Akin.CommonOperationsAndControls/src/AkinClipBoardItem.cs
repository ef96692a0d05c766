/*
 * Pairs an InfoObjectRalvotro with a flag, set at construction, that marks whether the clipboard entry
 * is a copy.
 */
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public class AkinClipBoardItem
    {
        public bool IsCopyItem { get; set; }
        public InfoObjectRalvotro OperationObject { get; set; }
        public AkinClipBoardItem(InfoObjectRalvotro setOperationObject, bool setIsCopyItem)
        {
            IsCopyItem = setIsCopyItem;
            OperationObject = setOperationObject;
        }
    }
}
