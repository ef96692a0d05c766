/*
 * Process-wide static settings and flags, held in public mutable fields that any code can read or
 * overwrite, with no locking around them.
 */
using System.IO;
using System.Reflection;

namespace DorneRix.Ralvotro.CommonTypes
{
    /// <summary>
    /// Holds references used throughout the application.
    /// </summary>
    public class Globals
    {
        public static ValueHasher ValueHasherGeneric = new ValueHasher();
        public static bool SuspendEncapsulation = false;
        public static bool JustUnlocked = false;
        public static bool GrabResources = false;
        public static bool SyncAnalysisPool = false;
        public static int Dispatch = 0;
        public static int DispatchID = 11050;
        public static bool HostInfoPosted = false;
        /// <summary>
        /// Because this field is volatile, each read sees the latest value written by any thread
        /// rather than a cached copy.
        /// </summary>
        public static volatile bool PostingInfo = false;
        public static string KnownInfo = null;
        public static string ProductVersion = "0.0.0.0";
        /// <summary>
        /// Computed once, when the type is first initialized, from the folder that holds the
        /// executing assembly's file.
        /// </summary>
        public static string AppDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        public Globals()
        {
        }
    }
}
