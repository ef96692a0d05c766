/*
 * Holds process-wide indexing defaults as public, mutable static fields. Any code can change them
 * at run time, every later reader sees the change, and nothing here checks the values.
 */
namespace DorneRix.Ralvotro.Engine.SearchIndexes
{
    public static class ContentIndexSettings
    {
        public static bool IgnoreProximity = false;
        public static int LimitToTopNTerms = 150;
        public static bool AllowNoneButTop = true;
        public static bool AllowSubTitles = false;
        public static bool AllowHeadings = false;
        public static bool AllowHighlighted = false;
        public static bool AllowBold = false;
        public static bool AllowItalic = false;
        public static int LimitToTopNTermsEmail = 150;
        public static int LimitToTopNRowsExcel = 10;
        public static bool GetAllOneNoteAndEvernoteContent = false;
    }
}
