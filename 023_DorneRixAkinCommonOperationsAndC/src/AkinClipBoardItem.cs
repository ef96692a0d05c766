/*
 * Pairs an InfoObjectAkin with a flag, set at construction, that marks whether the clipboard entry
 * is a copy.
 */
using DorneRix.Akin.WCFSharedContracts;

namespace DorneRix.Akin.CommonOperationsAndControls
{
    public class AkinClipBoardItem
    {
        public bool IsCopyItem { get; set; }
        public InfoObjectAkin OperationObject { get; set; }
        public AkinClipBoardItem(InfoObjectAkin setOperationObject, bool setIsCopyItem)
        {
            IsCopyItem = setIsCopyItem;
            OperationObject = setOperationObject;
        }
    }
}
