/*
 * One row of a Windows Search query of file and e-mail contents (frmMain.SearchWindowsFileContents):
 * the item type text, the display path and the item URL.
 */
namespace DorneRix.Ralvotro.Forms
{
    public class ContentSearchResult
    {
        public string ItemType { get; set; }
        public string Path { get; set; }
        public string URL { get; set; }
    }
}
