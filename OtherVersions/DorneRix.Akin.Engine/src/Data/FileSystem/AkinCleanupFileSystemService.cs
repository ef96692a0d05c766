/*
 * Two plain data holders: a directory check's validity flag with its messages, and a pair of
 * original and new file paths.
 */
using System.Collections.Generic;

namespace DorneRix.Ralvotro.Engine.Data.FileSystem
{
    public class DirectoryValidationResult
    {
        public bool IsValid { get; set; }

        public ICollection<string> ValidationMessages { get; set; }

        public DirectoryValidationResult()
        {
            // Starts empty so messages can be added without a null check; IsValid stays false
            // until set.
            ValidationMessages = new List<string>();
        }
    }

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
