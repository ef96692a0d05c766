using System;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// Per an Ralvotro object placed on the clipboard, we relate it to the Ralvotro Clipboard Object
    /// (this way you can distinguish between Ralvotro data being cut or copied - and other data from a text file application/other).
    /// if a Windows copy gets placed on the Ralvotro Clipboard, without a related Ralvotro clipboard object (like this) 
    /// the paste operation will do nothing. We only can paste Ralvotro data using the Ralvotro clipboard and anything else is ignored.
    /// </summary>
    public class AkinClipBoardItem
    {
        /// <summary>
        /// True for a copy and false for a cut, so paste can tell whether the source item should
        /// remain.
        /// </summary>
        public Boolean IsCopyItem { get; set; }
        public InfoObjectRalvotro OperationObject { get; set; }

        /// <summary>
        /// Only data wrapped in this type is pasted as Ralvotro data; other clipboard content is
        /// ignored by the paste operation.
        /// </summary>
        public AkinClipBoardItem(InfoObjectRalvotro setOperationObject, Boolean setIsCopyItem)
        {
            IsCopyItem = setIsCopyItem;
            OperationObject = setOperationObject;
        }
    }
}
