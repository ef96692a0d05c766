/*
 * Holds one list entry: its plain text, per-word formatting records, the colour and font tables
 * those records index into, an Id and a caller tag. GetRichText builds an RTF document from these
 * parts, escaping the text and inserting font and colour control words before and after each
 * formatted word. GetText joins the word strings instead. RichTextList reads Words, Fonts, Colors
 * and TextBlock to format its boxes, and Id to restore a selection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public class RichTextListItem
    {
        public List<RichTextListItemWord> Words { get; set; }
        public string TextBlock { get; set; }
        /// <summary>
        /// Compared by RichTextList to find the selected item again after a redraw.
        /// </summary>
        public int Id;
        public object Tag { get; set; }
        public List<Color> Colors = new List<Color>();
        public List<Font> Fonts = new List<Font>();
        /// <summary>
        /// The collections are cast to List, so a non-null collection of any other type throws
        /// InvalidCastException. The lists are kept by reference, not copied.
        /// </summary>
        public RichTextListItem(ICollection<RichTextListItemWord> setWords, string setTextBlock, ICollection<Color> setColors, ICollection<Font> setFonts,
            object setTag, int setId)
        {
            Words = (List<RichTextListItemWord>)setWords;
            Colors = (List<Color>)setColors;
            Tag = setTag;
            Fonts = (List<Font>)setFonts;
            TextBlock = setTextBlock;
            Id = setId;
        }

        /// <summary>
        /// The header sets font 0 at \fs18, which is 9 points because \fs counts half-points. Words
        /// must come in ascending StartCharPosIndexRelative order, because insertOffset only adds
        /// the lengths of earlier insertions.
        /// </summary>
        public string GetRichText()
        {
            StringBuilder sb = new StringBuilder(200);
            StringBuilder tb = new StringBuilder(EscapeRtf(this.TextBlock));
            StringBuilder insert = new StringBuilder(25);
            sb.Append("{\\rtf1\\fbidis\\ansi\\ansicpg1252\\deff0\\deflang1033");

            sb.Append("{\\fonttbl");
            int fi = 0;
            string familyCode;
            foreach (Font font in this.Fonts)
            {
                familyCode = "nil";
                // One listed family maps to swiss, two map to decor, and every other family maps
                // to nil.
                switch (font.FontFamily.Name)
                {
                    case "Calibri":
                        familyCode = "swiss";
                        break;
                    case "Algerian":
                    case "Broadway":
                        familyCode = "decor";
                        break;
                }
                sb.Append("{\\f" + fi + "\\f" + familyCode + "\\fprq2\\fcharset0 " + font.FontFamily.Name + ";}");
                fi++;
            }
            sb.Append("}");

            // The table opens with an empty entry, so RTF colour 0 is the default and Colors[i]
            // becomes colour i + 1.
            sb.Append("{\\colortbl ;");
            foreach (Color color in this.Colors)
            {
                sb.Append("\\red" + color.R.ToString() + "\\green" + color.G.ToString() + "\\blue" + color.B.ToString() + ";");
            }
            sb.Append("}");

            sb.Append("\\viewkind4\\uc1\\pard\\ltrpar\\sa200\\sl276\\slmult1\\f0\\fs18 ");

            if (this.Words != null && this.Words.Count > 0)
            {
                bool isFirst = true;
                int insertOffset = 0;
                bool acceptShiftKeyPress;
                bool useDefaultFontAndSize;
                foreach (RichTextListItemWord w in this.Words)
                {
                    acceptShiftKeyPress = false;
                    useDefaultFontAndSize = false;
                    if (w.FontIndex >= 0)
                    {
                        // The first word using font 0 gets no font switch and relies on the
                        // header's \f0\fs18. Size is the point size doubled and rounded; a 10.5
                        // point font gives \fs21.
                        if (!isFirst || (isFirst && w.FontIndex > 0))
                        {
                            insert.Append("\\f" + w.FontIndex + "\\fs" + ((int)System.Math.Round(((float)this.Fonts[w.FontIndex].Size) * 2f)).ToString(System.Globalization.CultureInfo.InvariantCulture));
                            if (w.FontIndex > 0)
                            {
                                useDefaultFontAndSize = false;
                            }
                            else
                            {
                                useDefaultFontAndSize = true;
                            }
                        }
                        else
                        {
                            useDefaultFontAndSize = true;
                        }
                    }
                    else
                    {
                        useDefaultFontAndSize = true;
                    }
                    // A ColorIndex of 0 or below writes \cf0, the default colour, rather than
                    // Colors[0]; index 2 writes \cf3.
                    if (w.ColorIndex > 0)
                    {
                        insert.Append("\\cf" + (w.ColorIndex + 1).ToString());
                        acceptShiftKeyPress = false;
                    }
                    else
                    {
                        insert.Append("\\cf0");
                        acceptShiftKeyPress = true;
                    }
                    insert.Append(" ");

                    // EscapedIndex turns the raw position into a position in the escaped text, and
                    // insertOffset adds the length of earlier insertions. Example: in a{b} hi, the
                    // word at 5 lands at 7, after the two escaped braces.
                    tb.Insert(EscapedIndex(this.TextBlock, w.StartCharPosIndexRelative) + insertOffset, insert.ToString());
                    insertOffset = insertOffset + insert.Length;

                    insert.Clear();


                    // After the word, only what was switched is reset: a nonzero font returns to
                    // \f0\fs18 and a non-default colour returns to \cf0. The surrounding spaces
                    // end the control words.
                    if (!useDefaultFontAndSize)
                    {
                        insert.Append("\\f0\\fs18");
                    }

                    if (!acceptShiftKeyPress)
                    {
                        insert.Append("\\cf0");
                    }

                    if (insert.Length > 0)
                    {
                        insert.Insert(0, " ");
                        insert.Append(" ");
                        tb.Insert(EscapedIndex(this.TextBlock, w.StartCharPosIndexRelative + w.Word.Length) + insertOffset, insert.ToString());
                        insertOffset = insertOffset + insert.Length;
                    }

                    isFirst = false;

                }
            }
            sb.Append(tb.ToString());
            sb.Append("}");

            return sb.ToString();
        }

        /// <summary>
        /// Joins the word strings with single spaces. TextBlock is not used, and the result is
        /// empty when there are no words.
        /// </summary>
        public string GetText()
        {
            StringBuilder sb = new StringBuilder(100);
            if (this.Words != null && this.Words.Count > 0)
            {
                bool isFirst = true;
                foreach (RichTextListItemWord w in this.Words)
                {
                    if (!isFirst)
                    {
                        sb.Append(" ");
                    }
                    sb.Append(w.Word);
                    isFirst = false;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Backslashes are doubled first, so the backslashes added before braces are not doubled
        /// again.
        /// </summary>
        public static string EscapeRtf(string text)
        {
            if (text == null)
            {
                return null;
            }
            return text.Replace("\\", "\\\\").Replace("{", "\\{").Replace("}", "\\}");
        }

        /// <summary>
        /// Counts backslashes and braces before pos, each of which EscapeRtf lengthens by one
        /// character. For positions past the end of text, only the extras within the text are
        /// counted.
        /// </summary>
        private static int EscapedIndex(string text, int pos)
        {
            int extra = 0;
            for (int i = 0; text != null && i < pos && i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' || c == '{' || c == '}')
                {
                    extra++;
                }
            }
            return pos + extra;
        }
    }
}
