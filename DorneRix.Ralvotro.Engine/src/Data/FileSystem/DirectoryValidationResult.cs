/*
 * Records whether a directory validated, false by default, with its messages.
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
            // Starts as an empty list, so callers can add messages straight away.
            ValidationMessages = new List<string>();
        }
    }
}
