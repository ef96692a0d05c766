/*
 * Pairs a file's path before and after a change, both set together by the constructor.
 */
namespace DorneRix.Ralvotro.Engine.Data.FileSystem
{
    public class FileChangeItem
    {
        public string OriginalPath { get; set; }
        public string NewPath { get; set; }

        public FileChangeItem(string setOriginalPath, string setNewPath)
        {
            OriginalPath = setOriginalPath;
            NewPath = setNewPath;
        }
    }
}
