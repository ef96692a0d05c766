using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    #region Public Enums
    /// <summary>
    /// The summaries here describe the names loosely; FormLineControl's drawing shows that
    /// UpDiagonal rises from bottom-left to top-right and DownDiagonal falls from top-left to
    /// bottom-right.
    /// </summary>
    public enum LineType
    {
        /// <summary>
        /// Line from left to right
        /// </summary>
        UpDiagonal,   
        /// <summary>
        /// Line from right to left
        /// </summary>
        DownDiagonal, 
        Horizontal
    }
    #endregion  
}
