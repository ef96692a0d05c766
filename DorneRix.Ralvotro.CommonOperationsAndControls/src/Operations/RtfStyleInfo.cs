// The RTF style of a run of text, as TextEditorControl reads it from the end of the previous line; written from its callers.
using System.Drawing;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.Operations
{
    public class RtfStyleInfo
    {
        public bool HasBullet { get; set; }

        public bool HasLineNumber { get; set; }

        public Font TextFont { get; set; }

        public Color ForeColor { get; set; }

        public Color HighlightColor { get; set; }
    }
}
