/*
 * Hosts a rich text editor with a formatting toolbar, plus a browser pane that can take its place
 * to show pasted HTML. Most list and indent commands work on raw RTF. They split txtTextBody.Rtf
 * into per-paragraph strings with GetRtfLinesFromRtfBlock, where entry 0 is the header and text
 * line n maps to entry n+1. They then edit entries as strings, rejoin the shared rtfLines field
 * through BuildNewRtfFromLines and assign the result back. Color commands instead replace the
 * current selection with a small RTF document that carries its own color table, then reapply bold,
 * italic and underline. KeyDown only records whether Enter or Backspace was pressed, and the
 * following TextChanged acts on that flag under the processingEdits guard; in suggest mode, text
 * and selection changes also run searches through dataAccess.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.CommonOperationsAndControls.Formatting;
using System.Drawing;
using DorneRix.Ralvotro.CommonOperationsAndControls.Operations;
using System.Drawing.Text;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public partial class TextEditorControl : UserControl
    {
        private const FontStyle ItalicFont = FontStyle.Italic;
        private const FontStyle BoldFont = FontStyle.Bold;
        private const FontStyle UnderlineFont = FontStyle.Underline;
        /// <summary>
        /// Item whose WebUrl follows the browser pane: it is set to the pasted page's source URL on
        /// Paste HTML and emptied on Clear HTML; when it is null, only thisWebUrl is updated.
        /// </summary>
        private InfoObjectRalvotro editItem;
        public InfoObjectRalvotro EditItem
        {
            get { return editItem; }
            set { editItem = value; }
        }

        /// <summary>
        /// Source URL found in the last HTML paste, kept even when editItem is null; empty until
        /// then and empty again after Clear HTML.
        /// </summary>
        private string thisWebUrl = string.Empty;
        public string ThisWebUrl
        {
            get
            {
                return thisWebUrl;
            }
            set
            {
                thisWebUrl = value;
            }
        }

        /// <summary>
        /// When true, each text change searches the last five words and the last word, and each
        /// selection longer than two characters searches the selected text; the results go to
        /// pairedLocalSuggestionItemsListControl, which is called directly and so must be assigned
        /// first.
        /// </summary>
        private bool suggestMode;
        public bool SuggestMode
        {
            get
            {
                return suggestMode;
            }
            set
            {
                suggestMode = value;
            }
        }

        private ItemsListControl pairedWebSuggestionItemsListControl;
        public ItemsListControl PairedWebSuggestionItemsListControl
        {
            get
            {
                return pairedWebSuggestionItemsListControl;
            }
            set
            {
                pairedWebSuggestionItemsListControl = value;
            }
        }
        /// <summary>
        /// Target of every suggestion result in this class; its ShowSearchResultItems receives the
        /// merged collection, which is null when both searches return null.
        /// </summary>
        private ItemsListControl pairedLocalSuggestionItemsListControl;
        public ItemsListControl PairedLocalSuggestionItemsListControl
        {
            get
            {
                return pairedLocalSuggestionItemsListControl;
            }
            set
            {
                pairedLocalSuggestionItemsListControl = value;
            }
        }

        /// <summary>
        /// Installed font families, read once when the control is constructed; fonts installed
        /// later do not appear in the font combo.
        /// </summary>
        private FontFamily[] installedFonts = new InstalledFontCollection().Families;

        /// <summary>
        /// Search source for suggestions; only the suggestion handlers use it, and only while
        /// suggestMode is true.
        /// </summary>
        IDataAccess dataAccess;

        Control nextControlOnTab;

        /// <summary>
        /// InitializeComponent must run first so the designer-created controls exist; the combos
        /// stay empty until the Load event runs PopulateMenus.
        /// </summary>
        public TextEditorControl(IDataAccess setDataAccess, Control setNextControlOnTab, bool setSuggestMode, InfoObjectRalvotro setEditItem)
        {
            InitializeComponent();
            dataAccess = setDataAccess;
            nextControlOnTab = setNextControlOnTab;
            suggestMode = setSuggestMode;
            editItem = setEditItem;
        }

        /// <summary>
        /// Hides the text box instead of clearing it, so Clear HTML can bring back the unchanged
        /// rich text. BringToFront lifts the browser above the toolbar and text box, which were
        /// added to Controls earlier and so sit on top of it; the browser then covers the toolbar
        /// area too, since it starts at the top-left corner.
        /// </summary>
        public void ShowBodyAsHtml(string body)
        {
            txtTextBody.Visible = false;
            webBrowserControl.Visible = true;
            webBrowserControl.BringToFront();
            webBrowserControl.DocumentText = body;
        }

        /// <summary>
        /// Key flags handed from KeyDown to TextChanged; the key's edit reaches Text after KeyDown,
        /// so TextChanged sees the updated text together with the key that caused it.
        /// </summary>
        bool enterPressed = false;
        bool backspacePressed = false;
        /// <summary>
        /// The two flags exclude each other: Enter clears backspacePressed, Backspace clears
        /// enterPressed, and any other key clears both, so a later change made by typing is not
        /// treated as a list edit.
        /// </summary>
        private void txtTextBody_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                enterPressed = true;
            }
            else
            {
                enterPressed = false;
            }
            if (e.KeyCode == Keys.Back)
            {
                backspacePressed = true;
                return;
            }
            backspacePressed = false;
        }

        /// <summary>
        /// True while an Enter or Backspace follow-up is running; those follow-ups rewrite text or
        /// RTF, which raises TextChanged again, and the nested call must skip key handling so it
        /// does not recurse.
        /// </summary>
        bool processingEdits = false;
        private void txtTextBody_TextChanged(object sender, EventArgs e)
        {
            // Example: for text 'see the red fox' the first search uses 'see the red fox' and the
            // second uses 'fox'.
            if (suggestMode)
            {
                string basicSearchText = GetLastNWords(txtTextBody.Text, 5);
                var suggestions = dataAccess.SearchTopicsAndItemsCombinedResult(basicSearchText, null, null, false, true, true, true);

                basicSearchText = GetLastNWords(txtTextBody.Text, 1);
                var suggestions2 = dataAccess.SearchTopicsAndItemsCombinedResult(basicSearchText, null, null, false, true, true, true);

                // If both searches returned results, the single-word results are appended to the
                // phrase results; if only the phrase search returned null, the single-word results
                // replace it; if only the single-word search is null, the phrase results are shown
                // alone; and if both are null, the list receives null.
                if ((suggestions != null) && (suggestions2 != null))
                {
                    foreach (var s in suggestions2)
                    {
                        suggestions.Add(s);
                    }
                }
                else
                    if (suggestions == null)
                    {
                        suggestions = suggestions2;
                    }

                pairedLocalSuggestionItemsListControl.ShowSearchResultItems(suggestions, null, true, true, 2000);
            }
            
            // Skipped while a follow-up is already running; each flag is reset after its
            // follow-up, so one key press is handled once.
            if (!processingEdits)
            {
                processingEdits = true;

                if (enterPressed)
                {
                    OnEnterPressBulletsAndNumbering();
                    enterPressed = false;
                }
                if (backspacePressed)
                {
                    ProcessBackspacePressed();
                    backspacePressed = false;
                }

                processingEdits = false;
            }
        }

        List<string> rtfLines = null;
        /// <summary>
        /// After Backspace, turns the caret's paragraph into a plain \pard paragraph when it is
        /// neither bulleted nor numbered and the caret sits within the first five characters of its
        /// text line, which drops the paragraph's indentation and other paragraph controls.
        /// Assigning Rtf replaces the whole content, so the caret index is restored afterwards.
        /// </summary>
        private void ProcessBackspacePressed()
        {
            int selStart = txtTextBody.SelectionStart;
            

            int lineNum = txtTextBody.GetLineFromCharIndex(selStart);
            // Entry 0 of the RTF lines is the document header, so text line n is looked up at
            // entry n+1.
            lineNum++;
            rtfLines = GetRtfLinesFromRtfBlock(txtTextBody.Rtf).ToList();

            // A single entry means only the header was found, so there is no paragraph to edit.
            if (rtfLines.Count > 1)
            {
                string rtfLine = rtfLines[lineNum];

                string newRtfLine = null;

                bool hasBullet = GetRtfLineHasBullet(rtfLines[lineNum]);
                int numbering = GetRtfLineNumbering(rtfLines[lineNum]);
                if (!hasBullet && numbering < 0 && selStart >= 0)
                {
                    // Column of the caret within its text line, from GetPositionOnTextLine; it is
                    // -1 when the caret is at index 0, which also passes the under-five test.
                    int pos = GetPositionOnTextLine(txtTextBody.Text, selStart);
                    if (pos < 5)
                    {
                        // Keeps only the text after the bullet or after the first space that ends
                        // the control words. Trim also drops the line break after \par, which RTF
                        // ignores, so the rebuilt line carries no indent, bullet or number
                        // controls.
                        int start = GetStartOfTextInRtfLine(rtfLine);
                        string txt = rtfLine.Substring(start, rtfLine.Length - start);
                        newRtfLine = @"\pard " + txt.Trim();
                    }
                }

                if (newRtfLine != null)
                {
                    rtfLines[lineNum] = newRtfLine;
                    string newRtf = BuildNewRtfFromLines();
                    txtTextBody.Rtf = newRtf;

                    txtTextBody.SelectionStart = selStart;
                }
            }
        }
        /// <summary>
        /// Returns the caret's column in its line by scanning back for the nearest newline.
        /// Example: text 'ab\ncd' with posInText 4 finds the newline at 2 and returns 4 - 3 = 1.
        /// When the scan reaches index 0, it returns posInText unchanged, as for a first line,
        /// without checking whether index 0 is itself a newline. A posInText of 0 skips the loop
        /// and returns -1.
        /// </summary>
        private int GetPositionOnTextLine(string text, int posInText)
        {
            int posOnLine = -1;
            for (int i = posInText - 1; i > -1; i--)
            {
                if (i == 0)
                {
                    posOnLine = posInText;
                    break;
                }
                // get the single character at this position
                string c = text.Substring(i, 1);
                if (c == "\n")
                {
                    posOnLine = posInText - (i+1);
                    break;
                }
            }
            return posOnLine;
        }
        /// <summary>
        /// Follow-up to Enter. It reads the style of the line just finished; if that line was
        /// bulleted, a bullet paragraph is inserted at the caret, and the previous line's colors
        /// and font are reapplied to its line break. For any other style, only the font is copied
        /// to the character at the caret, and a null style, from an empty previous line, just
        /// resets the caret.
        /// </summary>
        private void OnEnterPressBulletsAndNumbering()
        {
            int selStart = txtTextBody.SelectionStart;

            /** build an rtf string of the current line and check the style for bullets - 
                if the current line has a bullet, then use the next line to add
                the bullet **/
            RtfStyleInfo rStyle = GetRtfStyleInfoFromLastCharOfPreviousLine(selStart, selStart);
            if (rStyle != null)
            {
                string insertRtf = null;
                if (rStyle.HasBullet)
                {
                    // Complete RTF document: font 0 is a symbol-charset font used for the bullet
                    // character \'b7, font 1 is the text font, and the paragraph has a 720-twip
                    // left indent with a 360-twip hanging first line, the same controls
                    // AddRemoveBullet writes.
                    insertRtf = @"{\rtf1\fbidis\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\froman\fprq2\fcharset2 Symbol;}{\f1\froman\fprq2\fcharset0 Calisto MT;}}\viewkind4\uc1\pard\ltrpar\fi-360\li720\sl276\slmult1\f0\fs20\'b7\tab\f1\par}";
                }

                if (insertRtf != null)
                {
                    /** select the next character after the carriage return and enter \par **/
                    bool atLineEnd = selStart >= txtTextBody.Text.Length || txtTextBody.Text[selStart] == '\n';
                    // At the end of the text or on a newline, the fragment replaces that one
                    // character and its own \par supplies the paragraph break. Elsewhere nothing
                    // is replaced and the trailing \par is removed, so the text after the caret
                    // joins the new bullet paragraph instead of being split off.
                    txtTextBody.SelectionStart = selStart;
                    txtTextBody.SelectionLength = atLineEnd ? 1 : 0;
                    txtTextBody.SelectedRtf = atLineEnd ? insertRtf : insertRtf.Replace(@"\par}", "}");

                    /** select the carriage return character and reapply the colors and font
                        of the previous line. **/
                    selStart = GetEndOfPreviousTextLine();

                    // Selects the line break that ends the line before the caret, as found by
                    // GetEndOfPreviousTextLine, so the colors and font below land on that break
                    // rather than on the text.
                    txtTextBody.SelectionStart = selStart;
                    txtTextBody.SelectionLength = 1;

                    // SetForeColorAndHighlight does nothing when the colors are the named Black
                    // and White defaults.
                    SetForeColorAndHighlight(rStyle.ForeColor, rStyle.HighlightColor, selStart, 1);

                    txtTextBody.SelectionFont = rStyle.TextFont;
                }
                else
                {
                    // Not bulleted: only the font of the finished line is copied to the character
                    // at the caret, then the caret is collapsed back to its position.
                    txtTextBody.SelectionStart = selStart;
                    txtTextBody.SelectionLength = 1;
                    txtTextBody.SelectionFont = rStyle.TextFont;

                    txtTextBody.SelectionStart = selStart;
                    txtTextBody.SelectionLength = 0;
                }
            }
            else
            {
                // No style could be read, which happens when the finished line is empty; the caret
                // is just put back, since reading the style moved the selection.
                txtTextBody.SelectionStart = selStart;
                txtTextBody.SelectionLength = 0;
            }
        }
        /// <summary>
        /// Returns the index of the nearest newline before the caret. Example: text 'ab\ncd' with
        /// the caret at 5 checks indexes 4 and 3, then finds the newline at 2. The loop stops
        /// before index 0, so a newline there is not found, and -1 is returned when there is none.
        /// </summary>
        private int GetEndOfPreviousTextLine()
        {
            int selStart = txtTextBody.SelectionStart;

            string ch = null;
            int end = -1;
            for (int i = selStart - 1; i > 0; i--)
            {
                ch = txtTextBody.Text.Substring(i, 1);
                if (ch == "\n" || i == 0)
                {
                    end = i;
                    break;
                }
            }
            return end;
        }
        /// <summary>
        /// Splits on single spaces and keeps the last numWords pieces, skipping empty ones, so runs
        /// of spaces count toward numWords. Example: 'the red fox' with 2 gives 'red fox'. With
        /// numWords 1 and text ending in a space, 'red fox ' splits into 'red', 'fox' and an empty
        /// last piece; the empty piece adds the piece before it, so the result is 'fox' rather than
        /// empty.
        /// </summary>
        private string GetLastNWords(string text, int numWords)
        {
            StringBuilder sb = new StringBuilder(numWords * 10);
            string[] wordsArr = text.Split(' ');
            int start = wordsArr.Length - numWords;
            if (start < 0)
            {
                start = 0;
            }
            for (int i = start; i < wordsArr.Length; i ++)
            {
                if (!string.IsNullOrEmpty(wordsArr[i]))
                {
                    sb.Append(wordsArr[i] + " ");
                }
                else
                    /** capture the english word since it will currently be delimited both front and back **/
                    if (numWords == 1 && i > 0)
                    {
                        sb.Append(wordsArr[i - 1]);
                    }
            }
            return sb.ToString().Trim();
        }

        /// <summary>
        /// Selections made by this class's own formatting methods raise this event too, so a line
        /// selected during an Enter or color edit can also trigger a search while suggestMode is
        /// on.
        /// </summary>
        private void txtTextBody_SelectionChanged(object sender, EventArgs e)
        {
            if (suggestMode && txtTextBody.SelectedText.Length > 2)
            {
                string basicSearchText = txtTextBody.SelectedText;
                var suggestions = dataAccess.SearchTopicsAndItemsCombinedResult(basicSearchText, null, null, false, true, true, true);

                pairedLocalSuggestionItemsListControl.ShowSearchResultItems(suggestions, null, true, true, 2000);

            }
        }

        /// <summary>
        /// Sizes both panes to the whole control once, at load; after that, their anchors keep them
        /// following the control's size. PopulateMenus runs here, after the designer has created
        /// the combos.
        /// </summary>
        private void TextEditorControl_Load(object sender, EventArgs e)
        {
            txtTextBody.Width = this.Width;
            txtTextBody.Height = this.Height;

            webBrowserControl.Width = this.Width;
            webBrowserControl.Height = this.Height;

            PopulateMenus();
        }

        /// <summary>
        /// Set while PopulateMenus assigns the combos' starting text, so the font combo's
        /// SelectedIndexChanged and the size combo's Click handlers ignore those changes and apply
        /// no font during load.
        /// </summary>
        bool isPopulatingControls = false;
        private void PopulateMenus()
        {
            isPopulatingControls = true;

            string fontStr = "";
            for (int i = 0; i <= installedFonts.Length - 1; i++)
            {
                // FontFamily.ToString wraps the name as '[FontFamily: Name=...]'; removing the
                // prefix and the closing bracket leaves the bare family name that ChangeFont later
                // passes to the FontFamily constructor.
                fontStr = installedFonts[i].ToString();
                fontStr = fontStr.Replace("[FontFamily: Name=", "");
                fontStr = fontStr.Replace("]", "");
                this.toolStripCmbFont.Items.Add(fontStr);
            }
            // The font combo is a DropDownList, so this starting text only takes effect if that
            // family name is in the list.
            this.toolStripCmbFont.Text = "Calibri";

            // Sizes 8 through 72 in one-point steps, 65 entries; the size combo is not a
            // DropDownList, so other values can be typed.
            for (int j = 8; j <= 72; j++)
            {
                this.toolStripCmbFontSize.Items.Add(j.ToString());
            }
            this.toolStripCmbFontSize.Text = "12";

            isPopulatingControls = false;
        }

        /// <summary>
        /// The swatch button's BackColor stores the highlight color that the Highlight button
        /// applies; the dialog opens on that color, and its Color is copied back when it closes.
        /// </summary>
        private void toolStripButtonPickHighlightColor_Click(object sender, EventArgs e)
        {
            colorDialog1.Color = toolStripButtonPickHighlightColor.BackColor;
            colorDialog1.ShowDialog();
            toolStripButtonPickHighlightColor.BackColor = colorDialog1.Color;
        }

        /// <summary>
        /// Same scheme for the foreground swatch, whose BackColor is the color the font-color
        /// button applies.
        /// </summary>
        private void toolStripButtonPickForeColor_Click(object sender, EventArgs e)
        {
            colorDialog1.Color = toolStripButtonPickForeColor.BackColor;
            colorDialog1.ShowDialog();
            toolStripButtonPickForeColor.BackColor = colorDialog1.Color;
        }

        /// <summary>
        /// The font handlers parse this text as a number, so an empty box is refilled with 10 when
        /// focus leaves it.
        /// </summary>
        private void toolStripCmbFontSize_Leave(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(toolStripCmbFontSize.Text))
            {
                toolStripCmbFontSize.Text = "10";
            }
        }

        /// <summary>
        /// The same refill runs when the pointer leaves the box, even if focus stays there.
        /// </summary>
        private void toolStripCmbFontSize_MouseLeave(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(toolStripCmbFontSize.Text))
            {
                toolStripCmbFontSize.Text = "10";
            }
        }

 
        /// <summary>
        /// Joins the shared rtfLines field with no separators; each entry keeps the line break it
        /// was split with, so joining an unedited split reproduces the input exactly. The result
        /// reflects whichever method last filled the field.
        /// </summary>
        public string BuildNewRtfFromLines()
        {
            StringBuilder sbRtf = new StringBuilder(500);
            foreach (var rtfL in rtfLines)
                sbRtf.Append(rtfL);

            return sbRtf.ToString();
        }

        /// <summary>
        /// Widens the current selection to whole lines and leaves it widened, so a caller that then
        /// sets SelectedRtf replaces those complete lines.
        /// </summary>
        public string GetSelectedRtf()
        {
            int selStart = txtTextBody.SelectionStart;
            int selLen = txtTextBody.SelectionLength;

            int selEnd = selStart + selLen;
            string rtf = SelectCurrentTextLinesAndGetRtf(selStart, selEnd);

            return rtf;
        }

        /// <summary>
        /// Moves the selection out to line boundaries and returns the RTF of the widened selection.
        /// Example: text 'ab\ncd' with selStart and selEnd both 4 scans back from 4 to the newline
        /// at 2, giving start 3, and forward from 4 to the last character, giving end 5, so 'cd' is
        /// selected. On empty text neither loop runs and the given bounds are used unchanged.
        /// </summary>
        public string SelectCurrentTextLinesAndGetRtf(int selStart, int selEnd)
        {
            string ch = null;
            
            /** first go backward until the first carriage return or the start of text is found **/
            for (int i = Math.Min(selStart, txtTextBody.Text.Length - 1); i > -1; i--)
            {
                ch = txtTextBody.Text.Substring(i, 1);
                if (ch == "\n" || i == 0)
                {
                    /** if we are before the selection start and this is the end of the line,
                        then use this as the actual start of the selection. **/
                    if (i > 0 && i == selStart)
                        continue;

                    // A newline start means the line begins just after it; reaching index 0
                    // without one makes the start of the text the line start.
                    if (ch == "\n")
                    {
                        selStart = i+1;
                        break;
                    }
                    else
                    {
                        selStart = i;
                        break;
                    }
                }
            }

            /** now go forward until the first carriage return or the end of text is found **/
            for (int i = selEnd; i < txtTextBody.Text.Length; i++)
            {
                ch = txtTextBody.Text.Substring(i, 1);
                // The forward end stops before a newline but includes the last character of the
                // text, so the selection never takes the line break.
                if (ch == "\n" || i == txtTextBody.Text.Length - 1)
                {
                    selEnd = (ch == "\n") ? i : i + 1;
                    break;
                }
            }

            
            txtTextBody.SelectionStart = selStart;
            txtTextBody.SelectionLength = selEnd - selStart;

            return txtTextBody.SelectedRtf;
        }

        /// <summary>
        /// Reads the style of the line that ends just before selStart; it is used after Enter, when
        /// the character before the caret is the new line break. The backward scan treats the first
        /// newline it meets as that line's end, recorded in selEnd, and the next newline or index 0
        /// as its start. Example: text 'ab\ncd\n' with the caret at 6 finds the end at 5 and the
        /// start at 3, so 'cd' is examined. The selection is moved and not restored, and null is
        /// returned for an empty line.
        /// </summary>
        public RtfStyleInfo GetRtfStyleInfoFromLastCharOfPreviousLine(int selStart, int selEnd)
        {
            /** state:
             * 1 - haven't found line start yet
             * 2 - found line start, haven't found endline yet
            **/

            RtfStyleInfo rtfStyle = new RtfStyleInfo();

            string ch = null;
            int state = 1;
            // Starts one character before the caret, so the scan begins on the character just
            // typed.
            selStart--;
            for (int i = selStart; i > -1; i--)
            {
                ch = txtTextBody.Text.Substring(i, 1);
                if (ch == "\n" || i == 0)
                {
                    /** if we are before the selection start and this is the end of the line,
                        then use this as the actual start of the selection. **/
                    if (i > 0 && (i == selStart || state == 1))
                    {
                        if (i > 0)
                        {
                            state = 2;
                            selEnd = i;
                        }
                        continue;
                    }
                    if (ch == "\n")
                    {
                        selStart = i + 1;
                        break;
                    }
                    else
                    {
                        selStart = i;
                        break;
                    }
                }
            }

            // If no newline is found, the scan ends at index 0 and selEnd keeps the value passed
            // in, so everything before it is read as one line.
            txtTextBody.SelectionStart = selStart;
            txtTextBody.SelectionLength = selEnd - selStart;

            string text = txtTextBody.SelectedText;
            if (string.IsNullOrEmpty(text))
                return null;

            /** check for bullet or number formatting at the beginning **/
            string chBegin = text.Substring(0, 1);
            System.Globalization.UnicodeCategory cat = Char.GetUnicodeCategory(chBegin, 0);
            // A bullet is recognized as a punctuation-category first character followed by a tab.
            // A number is a leading digit plus digits up to the first '.'; for example, '12. item'
            // gives '12'.
            if (text.Length > 1 && (cat == System.Globalization.UnicodeCategory.OtherPunctuation && text.Substring(1, 1) == "\t"))
            {
                rtfStyle.HasBullet = true;
            }
            else if (IsNumericString(text.Substring(0, 1)))
            {
                int pos = text.IndexOf(".");
                if (pos > 0)
                {
                    string sNum = text.Substring(0, pos);
                    if (IsNumericString(sNum))
                    {
                        rtfStyle.HasLineNumber = true;
                    }
                }
            }

            /** set the position to the end of the selection. Cheap way of getting the
             * HighlightColor, Font, ForeColor and FontStyle
             * **/
            txtTextBody.SelectionStart = txtTextBody.SelectionStart + (txtTextBody.SelectionLength - 1);
            txtTextBody.SelectionLength = 1;
            text = txtTextBody.SelectedText;

            // A one-character selection has a single font, so SelectionFont is not null here.
            rtfStyle.TextFont = txtTextBody.SelectionFont;

            /** get the font color, highlight color for this text from the Rtf **/
            PopulateRtfStyleForeColorAndHighlightFromRtf(rtfStyle, txtTextBody.SelectedRtf);

            return rtfStyle;
        }
        /// <summary>
        /// Reads the colors of an RTF fragment: every \redN\greenN\blueN triple after '\colortbl ;'
        /// becomes a color, in order. The first \cf and \highlight after the last triple are then
        /// taken as 1-based indices into that list, because the empty entry before the first ';' is
        /// the table's default color. Example: '\colortbl
        /// ;\red255\green255\blue0;\red0\green0\blue255;}' with '\cf2\highlight1' gives a blue
        /// foreground and a yellow highlight. A missing \cf gives Black and a missing \highlight
        /// gives White; with no color table, rtfStyle is left untouched.
        /// </summary>
        public void PopulateRtfStyleForeColorAndHighlightFromRtf(RtfStyleInfo rtfStyle, string rtfText)
        {
            int pos = rtfText.IndexOf(@"\colortbl ;");
            if (pos > -1)
            {
                List<Color> colors = new List<Color>(2); 
                bool foundRedGreenBlueColor = true;
                // The loop runs until no further \red is found; a \red without a following \green
                // or \blue throws.
                while (pos < rtfText.Length && (foundRedGreenBlueColor != false))
                {
                    /** get the rgb value **/
                    int redPos = rtfText.IndexOf(@"\red", pos);
                    int red = 0;
                    if (redPos > -1)
                    {
                        pos = redPos + 4;
                        red = GetColorValueFromRtfColorElement(pos, rtfText);
                    }
                    else
                    {
                        foundRedGreenBlueColor = false;
                        break;
                    }

                    int greenPos = rtfText.IndexOf(@"\green", pos);
                    int green = 0;
                    if (greenPos > -1)
                    {
                        pos = greenPos + 6;
                        green = GetColorValueFromRtfColorElement(pos, rtfText);
                    }
                    else
                    {
                        foundRedGreenBlueColor = false;
                        throw new Exception("Inconsistent Colors found in Rtf Text");
                    }

                    int bluePos = rtfText.IndexOf(@"\blue", pos);
                    int blue = 0;
                    if (bluePos > -1)
                    {
                        pos = bluePos + 5;
                        blue = GetColorValueFromRtfColorElement(pos, rtfText);
                    }
                    else
                    {
                        foundRedGreenBlueColor = false;
                        throw new Exception("Inconsistent Colors found in Rtf Text");
                    }
                    colors.Add(Color.FromArgb(red,green,blue));
                }

                // Searching from pos, the position after the last color value, keeps the table
                // itself from being matched.
                int cf = rtfText.IndexOf(@"\cf", pos);
                int fColor = -1;
                if (cf > -1)
                {
                    fColor = GetNumValueFromRtfElement(cf+3, rtfText);
                }

                int up = rtfText.IndexOf(@"\highlight", pos);
                int hColor = -1;
                if (up > -1)
                {
                    hColor = GetNumValueFromRtfElement(up + 10, rtfText);
                }

                if (fColor > -1)
                {
                    rtfStyle.ForeColor = colors[fColor - 1];
                }
                else
                {
                    rtfStyle.ForeColor = Color.Black;
                }

                if (hColor > -1)
                {
                    rtfStyle.HighlightColor = colors[hColor - 1];
                }
                else
                {
                    rtfStyle.HighlightColor = Color.White;
                }
            }
        }

        /// <summary>
        /// Parses the digits from startPos up to the next backslash or ';'. Example: in
        /// '\red255\green0', a start just after '\red' yields 255. A delimiter right at startPos
        /// leaves the string null, and int.Parse throws; when the text ends, its final character is
        /// not included.
        /// </summary>
        public int GetColorValueFromRtfColorElement(int startPos, string rtfText)
        {
            int color = 0;
            string ch = null;
            string colStr = null;
            for (int i = startPos; i < rtfText.Length; i++)
            {
                ch = rtfText.Substring(i, 1);
                if (i == rtfText.Length - 1 || ch == @"\" || ch == ";")
                {
                    color =  int.Parse(colStr);
                    return color;
                }
                colStr += ch;
            }
            return color;
        }

        /// <summary>
        /// Backslashes are escaped first, so the backslashes added for braces are not doubled; each
        /// newline becomes a \par paragraph break.
        /// </summary>
        private static string EscapeRtfText(string text)
        {
            return text.Replace(@"\", @"\\").Replace("{", @"\{").Replace("}", @"\}").Replace("\n", @"\par ");
        }

        /// <summary>
        /// Like GetColorValueFromRtfColorElement, but a space also ends the number, because a
        /// control word such as '\highlight1 ' is followed by a space before text. Example: in
        /// '\cf2\highlight1 x', reading after '\cf' gives 2.
        /// </summary>
        public int GetNumValueFromRtfElement(int startPos, string rtfText)
        {
            int color = 0;
            string ch = null;
            string colStr = null;
            for (int i = startPos; i < rtfText.Length; i++)
            {
                ch = rtfText.Substring(i, 1);
                if (i == rtfText.Length - 1 || ch == @"\" || ch == ";" || ch == " ")
                {
                    color = int.Parse(colStr);
                    return color;
                }
                colStr += ch;
            }
            return color;
        }

        /// <summary>
        /// Returns the index just after the next newline at or after startPos; with no newline it
        /// returns the last index of the text, and -1 when startPos is at or past the end.
        /// </summary>
        public int GetStartOfNextTextLine(int startPos)
        {
            int pos = -1;

            string ch = null;
            
            for (int i = startPos; i < txtTextBody.Text.Length; i++)
            {
                ch = txtTextBody.Text.Substring(i, 1);
                if (ch == "\n" || i == txtTextBody.Text.Length - 1)
                {
                    if (ch == "\n")
                    {
                        return i + 1;
                    }
                    else
                    {
                        return i;
                    }
                }
            }

            return pos;
        }

        /// <summary>
        /// Splits an RTF document into strings that join back to it exactly. Entry 0 runs through
        /// the first '}}' and the two characters after it, or is empty when no '}}' is found or it
        /// sits at index 0. Each later entry ends just past a paragraph terminator found by
        /// GetRtfLineEnd, and the remainder after the last terminator forms the final entry. The
        /// local list is separate from the rtfLines field; callers store the result there.
        /// </summary>
        public ICollection<string> GetRtfLinesFromRtfBlock(string rtf)
        {
            List<string> rtfLines = new List<string>(100);

            string rtfLine = null;
            int startPos = rtf.IndexOf(@"}}"); /** make sure to skip the rtf header **/
            if (startPos < 0)
                startPos = 0;

            int endPos = rtf.Length;
            if (startPos > 0)
            {
                // Four characters: the two braces and the two after them.
                startPos = startPos + 4;
                rtfLine = rtf.Substring(0, startPos);
                rtfLines.Add(rtfLine);
            }
            else
            {
                rtfLines.Add(@"");
            }

            while (startPos < rtf.Length)
            {
                // GetRtfLineEnd returns -1 when no terminator remains, which is the only case
                // where endPos falls below startPos.
                endPos = GetRtfLineEnd(rtf, startPos);
                if (endPos < startPos)
                {
                    rtfLine = rtf.Substring(startPos, rtf.Length - startPos);
                    rtfLines.Add(rtfLine);
                    break;
                }

                rtfLine = rtf.Substring(startPos, endPos - startPos);
                rtfLines.Add(rtfLine);
                startPos = endPos;
            }

            return rtfLines;
        }

        /// <summary>
        /// Returns the index just past the next paragraph terminator from startPos, or -1. The
        /// forms are tried in a fixed order: \par with LF, then \par with CR LF, then a closing
        /// brace with LF. The first form found anywhere wins, even if another form occurs earlier.
        /// Example: 'ab\par\r\ncd' from 0 has no \par with LF, finds \par with CR LF at 2 and
        /// returns 8.
        /// </summary>
        public int GetRtfLineEnd(string rtfLine, int startPos)
        {
            int endPos = rtfLine.IndexOf("\\par\n", startPos); /** see if this is a non list line **/
            if (endPos > -1)
            {
                endPos += "\\par\n".Length;
            }

            if (endPos < 0)
            {
                endPos = rtfLine.IndexOf("\\par\r\n", startPos); /** see if this is a list line. Can only be one or the other. See which one to move forward. **/
                if (endPos > -1)
                {
                    endPos += "\\par\r\n".Length;
                }
            }

            if (endPos < 0)
            {
                endPos = rtfLine.IndexOf("}\n", startPos); /** see if this is the end of row and no carriage return **/
                if (endPos > -1)
                {
                    endPos += "}\n".Length;
                }
            }

            return endPos;
        }

        /// <summary>
        /// Applies both colors in one replacement when both differ from the defaults. Otherwise it
        /// hands the color that differs to DoForeColor or DoHighlight, and does nothing when
        /// neither does. The tests use Color equality, under which a color built from RGB values,
        /// such as one parsed from RTF, never equals the named Black or White, so only those named
        /// values count as defaults.
        /// </summary>
        public void SetForeColorAndHighlight(Color foreColor, Color highlightColor, int selStart, int selLen)
        {
            Font fnt = txtTextBody.SelectionFont;
            string fontFamily;
            // SelectionFont is null when the selection spans several fonts; reading it then
            // throws, and the family falls back to the font combo's text, then to a fixed family
            // name.
            try
            {
                bool isBold = txtTextBody.SelectionFont.Bold;
                bool isItalic = txtTextBody.SelectionFont.Italic;
                bool isUnderline = txtTextBody.SelectionFont.Underline;
                fontFamily = txtTextBody.SelectionFont.Name;
            }
            catch
            {
                try
                {
                    fontFamily = toolStripCmbFont.Text;
                }
                catch
                {
                    fontFamily = "Calibri";
                }
            }

            int fontSize = 1;
            try
            {
                // Convert.ToInt32 rounds to the nearest whole point, with halves going to even, so
                // 10.5 pt becomes 10 before doubling to \fs20.
                fontSize = System.Convert.ToInt32(txtTextBody.SelectionFont.Size);
            }
            catch
            {
                fontSize = System.Convert.ToInt32(toolStripCmbFontSize.Text);
            }
            fontSize *= 2; // to get half-size as used in rtf

            string sFontSize = fontSize.ToString();

            // Color table entry 1 is the highlight and entry 2 the foreground, matched by
            // \highlight1 and \cf2. An empty or newline-only selection receives an empty paragraph
            // with the list indentation carrying the colors; otherwise the selected text is
            // re-emitted, escaped, inside the new colors.
            if ((foreColor != Color.Black) && (highlightColor != Color.White))
            {
                if (string.IsNullOrEmpty(txtTextBody.SelectedText) || txtTextBody.SelectedText == "\n")
                {
                    txtTextBody.SelectedRtf = @"{\rtf1\fbidis\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fswiss\fprq2\fcharset0 " + fontFamily + ";}}" +
                        @"{\colortbl ;\red" +
                        highlightColor.R.ToString() + @"\green" + highlightColor.G.ToString() + @"\blue" + highlightColor.B.ToString() +
                        @";\red" + foreColor.R.ToString() + @"\green" + foreColor.G.ToString() + @"\blue" + foreColor.B.ToString() + @";}" +
                        @"\viewkind4\uc1\pard\ltrpar\fi-360\li720\sl276\slmult1" +
                        @"\cf2\highlight1\f0\fs" + sFontSize + @"\par}";
                }
                else
                {
                    txtTextBody.SelectedRtf = @"{\rtf1\ansi\deff0{\fonttbl{\f0\froman\fprq2\fcharset0 " + fontFamily + ";}}" +
                            @"{\colortbl ;\red" +
                            highlightColor.R.ToString() + @"\green" + highlightColor.G.ToString() + @"\blue" + highlightColor.B.ToString() +
                            @";\red" + foreColor.R.ToString() + @"\green" + foreColor.G.ToString() + @"\blue" + foreColor.B.ToString() + @";}" +
                            @"\uc1\pard\cf2\highlight1\lang1033\f0\fs" + sFontSize + @" " + EscapeRtfText(txtTextBody.SelectedText) + @"}";
                }
                // The earlier font object is put back and the original range reselected, since
                // setting SelectedRtf leaves the caret after the inserted text.
                txtTextBody.SelectionFont = fnt;
                txtTextBody.Select(selStart, selLen);
            }
            else if (foreColor != Color.Black)
            {
                DoForeColor(foreColor, selStart, selLen);
            }
            else if (highlightColor != Color.White)
            {
                DoHighlight(highlightColor, selStart, selLen);
            }
        }

        /// <summary>
        /// Sets the foreground color of the selection by replacing it with RTF that has a one-entry
        /// color table and \cf1. Bold, italic and underline are read before the replacement,
        /// because the inserted RTF carries none of them, and are added back to the original range
        /// afterwards. When the selection has mixed fonts they read as false, and nothing is added
        /// back.
        /// </summary>
        public void DoForeColor(Color foreColor, int selStart, int selLen)
        {
            Font fnt = txtTextBody.SelectionFont;

            bool isBold;
            bool isItalic;
            bool isUnderline;
            string fontFamily;
            try
            {
                isBold = txtTextBody.SelectionFont.Bold;
                isItalic = txtTextBody.SelectionFont.Italic;
                isUnderline = txtTextBody.SelectionFont.Underline;
                fontFamily = txtTextBody.SelectionFont.Name;
            }
            catch
            {
                isBold = false;
                isItalic = false;
                isUnderline = false;
                try
                {
                    fontFamily = toolStripCmbFont.Text;
                }
                catch
                {
                    fontFamily = "Calibri";
                }
            }

            int fontSize = 1;
            try
            {
                fontSize = System.Convert.ToInt32(txtTextBody.SelectionFont.Size);
            }
            catch
            {
                fontSize = System.Convert.ToInt32(toolStripCmbFontSize.Text);
            }
            fontSize *= 2; // to get half-size as used in rtf

            string sFontSize = fontSize.ToString();

            // An empty or newline-only selection gets an empty list-indented paragraph in the new
            // color; otherwise the escaped selected text is rewritten in it.
            if (string.IsNullOrEmpty(txtTextBody.SelectedText) || txtTextBody.SelectedText == "\n")
            {
                txtTextBody.SelectedRtf = @"{\rtf1\fbidis\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fswiss\fprq2\fcharset0 " + fontFamily + ";}}" +
                        @"{\colortbl ;\red" + foreColor.R.ToString() + @"\green" +
                        foreColor.G.ToString() + @"\blue" + foreColor.B.ToString() + @";}" +
                        @"\viewkind4\uc1\pard\ltrpar\fi-360\li720\sl276\slmult1\cf1\f0\fs" + sFontSize + @"\par}";
            }
            else
            {
                txtTextBody.SelectedRtf = @"{\rtf1\ansi\deff0{\fonttbl{\f0\froman\fprq2\fcharset0 " + fontFamily + ";}}" +
                        @"{\colortbl ;\red" + foreColor.R.ToString() + @"\green" +
                        foreColor.G.ToString() + @"\blue" + foreColor.B.ToString() + @";}" +
                        @"\viewkind4\uc1\pard\cf1\lang1033\f0\fs" + sFontSize + " " +
                        EscapeRtfText(txtTextBody.SelectedText) + "}";
            }
            txtTextBody.SelectionFont = fnt;
            txtTextBody.Select(selStart, selLen);

            if (isBold)
            {
                AddFontToSelectedText(FontStyle.Bold, txtTextBody.SelectionFont.FontFamily, txtTextBody.SelectionFont.Size, txtTextBody);
            }

            if (isItalic)
            {
                AddFontToSelectedText(FontStyle.Italic, txtTextBody.SelectionFont.FontFamily, txtTextBody.SelectionFont.Size, txtTextBody);
            }

            if (isUnderline)
            {
                AddFontToSelectedText(FontStyle.Underline, txtTextBody.SelectionFont.FontFamily, txtTextBody.SelectionFont.Size, txtTextBody);
            }
        }

        /// <summary>
        /// Toggles a highlight. If the selection's RTF already shows this color as its highlight,
        /// the text is rewritten with a white highlight; otherwise it is rewritten with the given
        /// color as entry 1 and \highlight1. Bold, italic and underline are captured first and
        /// added back to the original range, as in DoForeColor.
        /// </summary>
        public void DoHighlight(Color highlightColor, int selStart, int selLen)
        {
            Font fnt = txtTextBody.SelectionFont;

            bool isBold;
            bool isItalic;
            bool isUnderline;
            string fontFamily;
            try
            {
                isBold = txtTextBody.SelectionFont.Bold;
                isItalic = txtTextBody.SelectionFont.Italic;
                isUnderline = txtTextBody.SelectionFont.Underline;
                fontFamily = txtTextBody.SelectionFont.Name;
            }
            catch
            {
                isBold = false;
                isItalic = false;
                isUnderline = false;
                try
                {
                    fontFamily = toolStripCmbFont.Text;
                }
                catch
                {
                    fontFamily = "Calibri";
                }
            }

            int fontSize = 1;
            try
            {
                fontSize = System.Convert.ToInt32(txtTextBody.SelectionFont.Size);
            }
            catch
            {
                fontSize = System.Convert.ToInt32(toolStripCmbFontSize.Text);
            }
            fontSize *= 2; // to get half-size as used in rtf

            string sFontSize = fontSize.ToString();

            bool unhighlighted = false;
            RtfStyleInfo selectedStyle = new RtfStyleInfo();
            PopulateRtfStyleForeColorAndHighlightFromRtf(selectedStyle, txtTextBody.SelectedRtf);
            // ToArgb compares only the channel values, so a parsed color matches the swatch color
            // however either was created. Example: yellow 255,255,0 matches a selection whose
            // table holds '\red255\green255\blue0' under \highlight1, and the text checks then
            // find 'green255' and 'blue0'.
            if (selectedStyle.HighlightColor.ToArgb() == highlightColor.ToArgb())
            {
                if (txtTextBody.SelectedRtf.IndexOf("green" + highlightColor.G.ToString()) > 0)
                {
                    if (txtTextBody.SelectedRtf.IndexOf("blue" + highlightColor.B.ToString()) > 0)
                    {
                        // unhighlight
                        txtTextBody.SelectedRtf = @"{\rtf1\ansi\deff0{\fonttbl{\f0\froman\fprq2\fcharset0 " + fontFamily + ";}}" +
                            @"{\colortbl ;\red255\green255\blue255;}" +
                            @"\uc1\pard\highlight1\lang1033\f0\fs" + sFontSize + " " +
                            txtTextBody.SelectedText + @"}";
                        // If restoring the saved font throws, a font is built from the font
                        // combo's family instead.
                        try
                        {
                            txtTextBody.SelectionFont = fnt;
                        }
                        catch
                        {
                            fnt = new Font(toolStripCmbFont.Text, (float)fontSize);
                            txtTextBody.SelectionFont = fnt;
                        }

                        unhighlighted = true;
                    }
                }
            }

            if (!unhighlighted)
            {
                // As in DoForeColor, an empty or newline-only selection receives an empty
                // list-indented paragraph, here carrying the highlight.
                if (string.IsNullOrEmpty(txtTextBody.SelectedText) || txtTextBody.SelectedText == "\n")
                {
                    txtTextBody.SelectedRtf = @"{\rtf1\fbidis\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fswiss\fprq2\fcharset0 " + fontFamily + ";}}" +
                            @"{\colortbl ;\red" +
                            highlightColor.R.ToString() + @"\green" + highlightColor.G.ToString() + @"\blue" + highlightColor.B.ToString() +
                            @";}" +
                            @"\viewkind4\uc1\pard\ltrpar\fi-360\li720\sl276\slmult1" +
                            @"\highlight1\f0\fs" + sFontSize + @"\par}";
                }
                else
                {
                    txtTextBody.SelectedRtf = @"{\rtf1\ansi\deff0{\fonttbl{\f0\froman\fprq2\fcharset0 " + fontFamily + ";}}" +
                            @"{\colortbl ;\red" +
                            highlightColor.R.ToString() + @"\green" + highlightColor.G.ToString() + @"\blue" + highlightColor.B.ToString() + @";}" +
                            @"\uc1\pard\highlight1\lang1033\f0\fs" + sFontSize + " " +
                            EscapeRtfText(txtTextBody.SelectedText) + @"}";
                }
                txtTextBody.SelectionFont = fnt;
            }

            txtTextBody.Select(selStart, selLen);

            if (isBold)
            {
                AddFontToSelectedText(FontStyle.Bold, txtTextBody.SelectionFont.FontFamily, txtTextBody.SelectionFont.Size, txtTextBody);
            }

            if (isItalic)
            {
                AddFontToSelectedText(FontStyle.Italic, txtTextBody.SelectionFont.FontFamily, txtTextBody.SelectionFont.Size, txtTextBody);
            }

            if (isUnderline)
            {
                AddFontToSelectedText(FontStyle.Underline, txtTextBody.SelectionFont.FontFamily, txtTextBody.SelectionFont.Size, txtTextBody);
            }

        }

        /// <summary>
        /// Toggles bullets on every line touched by the selection. GetSelectedRtf first widens the
        /// selection to whole lines; the previous line comes from the full document, so the first
        /// selected line can continue an existing list. The selection's own header is replaced by
        /// one declaring a symbol-charset font 0 for the bullet and font 1 for text, which the
        /// bullet controls switch between. The result is RTF for the widened selection only, for
        /// the caller to assign to SelectedRtf.
        /// </summary>
        public string DoBulletAddRemove(string rtfBody, int lineNum)
        {
            string curRtf = GetSelectedRtf();

            // get lines from the passed in body
            rtfLines = GetRtfLinesFromRtfBlock(rtfBody).ToList();
            string previousLine = null;
            // lineNum counts from 1 for the first text line, which has no previous line.
            if (lineNum > 1)
            {
                previousLine = rtfLines[lineNum - 1];
            }

            // get the selected lines
            rtfLines = GetRtfLinesFromRtfBlock(curRtf).ToList();

            // Iterates a copy, because assigning entries of rtfLines inside the loop would
            // invalidate an enumerator over it. Each new line becomes previousLine, so after the
            // first bulleted line the rest use the shorter form that relies on its paragraph
            // controls.
            List<string> lines = rtfLines.ToList();
            int cnt = 0;
            bool isLastLine = false;
            foreach (var rLine in lines)
            {
                if (cnt == lines.Count - 1)
                {
                    // The last entry is flagged so AddRemoveBullet can close the fragment's outer
                    // group with \par }.
                    isLastLine = true;
                }

                if (cnt > 0)
                {
                    rtfLines[cnt] = AddRemoveBullet(rLine, previousLine, isLastLine);
                    previousLine = rtfLines[cnt];
                }
                else
                {
                    rtfLines[cnt] = @"{\rtf1\fbidis\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\froman\fprq2\fcharset2 Symbol;}{\f1\froman\fprq2\fcharset0 Calisto MT;}}" + "\r\n";
                }
                cnt ++;
            }

            // Joins the selection's lines, not the whole document's, because rtfLines was last
            // filled from curRtf.
            string newRtf = BuildNewRtfFromLines();

            return newRtf;
        }

        /// <summary>
        /// Toggles numbering on one paragraph of the control's current Rtf. The new number is one
        /// more than the previous paragraph's, or 1 when that paragraph has none; for example,
        /// after a line numbered 3 the next becomes 4. The returned document replaces the whole
        /// Rtf.
        /// </summary>
        public string DoNumberAddRemove(string rtf, int lineNum)
        {
            rtfLines = GetRtfLinesFromRtfBlock(txtTextBody.Rtf).ToList();
            string previousLine = null;
            if (lineNum > 1)
            {
                previousLine = rtfLines[lineNum - 1];
            }

            int charsAdded;
            rtfLines[lineNum] = AddRemoveNumber(rtfLines[lineNum], previousLine, out charsAdded);

            string newRtf = BuildNewRtfFromLines();

            return newRtf;
        }

        /// <summary>
        /// Returns the whole document with one paragraph's left indent reduced through
        /// DecreaseRtfLineIndent, for the caller to assign to Rtf; the paragraph index uses the
        /// header offset, entry n+1 for text line n.
        /// </summary>
        public string DoDecreaseRtfIndent(string rtf, int lineNum)
        {
            rtfLines = GetRtfLinesFromRtfBlock(txtTextBody.Rtf).ToList();
            rtfLines[lineNum] = DecreaseRtfLineIndent(rtfLines[lineNum]);

            string newRtf = BuildNewRtfFromLines();

            return newRtf;
        }

        /// <summary>
        /// Same as the decrease, but adds 720 twips, half an inch, of left indent through
        /// IncreaseRtfLineIndent.
        /// </summary>
        public string DoIncreaseRtfIndent(string rtf, int lineNum)
        {
            rtfLines = GetRtfLinesFromRtfBlock(txtTextBody.Rtf).ToList();
            rtfLines[lineNum] = IncreaseRtfLineIndent(rtfLines[lineNum]);

            string newRtf = BuildNewRtfFromLines();

            return newRtf;
        }


        /// <summary>
        /// Finds where text begins in an RTF line. In a line starting with a control word, the text
        /// follows the '\'b7' bullet, or else starts at the first space, the delimiter ending the
        /// control words; the returned index points at that space itself. A line starting with text
        /// returns 0, as does a control-word line with no space or bullet. Example: '\pard\li720
        /// hello' returns 11.
        /// </summary>
        public int GetStartOfTextInRtfLine(string rtfLine)
        {
            int start = -1;
            if (rtfLine.Substring(0, 1) == @"\")
            {
                /** we assume that the text start is right after the line number or the bullet **/
                start = rtfLine.IndexOf(@"\'b7");
                if (start > -1)
                {
                    start += 4;
                }
                else
                {
                    start = rtfLine.IndexOf(" ");
                }
            }
            else
            {
                start = 0;
            }

            if (start < 0)
                start = 0;

            return start;
        }

        /// <summary>
        /// Removes an existing number or bullet when the line has one; otherwise adds a number.
        /// Removal cuts from the text start through the \tab after the number plus one more
        /// character, and drops the \'b7 bullet character. Adding inserts list paragraph controls
        /// after \pard when the line has no \ltrpar. Example: '\pard text\par' becomes
        /// '\pard\ltrpar\fi-360\li720\sl276\slmult1 1.\tab text\par', and charsAdded is 34 + 7 =
        /// 41.
        /// </summary>
        public string AddRemoveNumber(string rtfLine, string previousRtfLine, out int charsAdded)
        {
            int num = GetRtfLineNumbering(rtfLine);
            bool hasBullet = GetRtfLineHasBullet(rtfLine);

            int start = GetStartOfTextInRtfLine(rtfLine);

            charsAdded = 0;

            if (num > -1 || hasBullet)
            {
                if (num > -1)
                {
                    int pos = rtfLine.IndexOf(@"\tab", start);
                    pos = pos + 4;
                    if (pos < 0)
                    {
                        pos = rtfLine.IndexOf(".");
                    }
                    pos++; // for the "."
                    rtfLine = rtfLine.Replace(rtfLine.Substring(start, pos - start), string.Empty);
                }

                // remove the bullet when adding a number
                if (hasBullet)
                {
                    rtfLine = rtfLine.Replace(@"\'b7", string.Empty);
                }
                
                return rtfLine;
            }

            num = -1;

            if (previousRtfLine != null)
            {
                num = GetRtfLineNumbering(previousRtfLine);
            }

            // GetRtfLineNumbering returns -1 for no number, so the increment gives 0 and the next
            // step raises it to 1; a previous 3 gives 4.
            num++;

            if (num == 0)
            {
                num++;
            }
            
            if (start < 0)
                start = 0;

            string tabChars = string.Empty;
            if (!rtfLine.Contains(@"\tab"))
            {
                tabChars = @"\tab ";
            }

            string metaChars = string.Empty;
            int pardPos = rtfLine.IndexOf(@"\pard");

            if (!rtfLine.Contains(@"\ltrpar"))
            {
                if (pardPos < 0)
                {
                    // Without \pard, the controls go in front of the number, ending in a space so
                    // the number is not read as part of a control word.
                    metaChars = @"\ltrpar\fi-360\li720\sl276\slmult1 ";
                }
                else
                {
                    // Inserted right after the five characters of \pard; start then moves past the
                    // inserted controls and the space that ends them, so the number lands at the
                    // text.
                    metaChars = @"\ltrpar\fi-360\li720\sl276\slmult1";
                    rtfLine = rtfLine.Insert(pardPos+5, metaChars);
                    charsAdded += metaChars.Length;
                    start += metaChars.Length + 1;
                    metaChars = string.Empty;
                }
            }

            string sNum = metaChars + num.ToString() + "." + tabChars;

            charsAdded += sNum.Length;
            rtfLine = rtfLine.Insert(start, sNum);

            return rtfLine;
        }

        /// <summary>
        /// A bullet is recognized only as \'b7 immediately followed by \tab, the form the bullet
        /// methods write.
        /// </summary>
        public bool GetRtfLineHasBullet(string rtfLine)
        {
            bool hasBullet = rtfLine.Contains(@"\'b7\tab");
            return hasBullet;
        }

        /// <summary>
        /// Returns the number before the first '.' of the line when that '.' lies at most four
        /// characters after the text start, follows a digit and is followed directly by \tab;
        /// otherwise returns -1. Example: in '\pard\ltrpar\fi-360\li720\sl276\slmult1 1.\tab text',
        /// the text start is the space at 39 and the '.' is at 41, and ' 1' converts to 1, since
        /// leading spaces are allowed.
        /// </summary>
        public int GetRtfLineNumbering(string rtfLine)
        {
            int num = -1;

            int start = GetStartOfTextInRtfLine(rtfLine);
            int posLoc = rtfLine.IndexOf(".");

            if (rtfLine != null && start > -1 && posLoc > -1 && posLoc > start && (posLoc - start <= 4) && posLoc - 1 > -1)
            {
                string cc = rtfLine.Substring(posLoc - 1, 1);
                bool isNumeric = IsNumericString(cc);
                if (isNumeric && rtfLine.Substring(posLoc + 1, 4) == @"\tab")
                {
                    string nstr = rtfLine.Substring(start, posLoc - start);
                    return System.Convert.ToInt32(nstr);
                }
            }

            return num;
        }

        /// <summary>
        /// int.TryParse reports false for null, empty or non-digit text instead of throwing; a
        /// leading sign is accepted, so '-' alone is false but '-1' is true.
        /// </summary>
        public bool IsNumericString(string numStr)
        {
            bool isNumber = false;
            try
            {
                int ns;
                isNumber = int.TryParse(numStr, out ns);
            }
            catch
            {
            }

            return isNumber;
        }

        /// <summary>
        /// Toggles a bullet on one RTF line. An existing bullet loses its \'b7, and an existing
        /// number is cut as in AddRemoveNumber. Otherwise the text part is taken from the text
        /// start and given a leading space. When the previous line already has a bullet, only the
        /// short font-switch, bullet and tab prefix is added, because RTF paragraph controls carry
        /// over until the next \pard; otherwise the full pardChars controls are written.
        /// </summary>
        public string AddRemoveBullet(string rtfLine, string previousRtfLine, bool isLastLine)
        {
            // Full bullet paragraph: a 720-twip left indent with a 360-twip hanging first line,
            // then font 0 for the \'b7 bullet, a tab, and font 1 for the text.
            string pardChars = @"\pard\ltrpar\fi-360\li720\sl276\slmult1\f0\fs20\'b7\tab\f1";
            bool hasBullet = GetRtfLineHasBullet(rtfLine);
            int num = GetRtfLineNumbering(rtfLine);

            int start = GetStartOfTextInRtfLine(rtfLine);
            
            if (hasBullet || num > -1)
            {
                if (hasBullet)
                {
                    rtfLine = rtfLine.Replace(@"\'b7", string.Empty);
                }
                if (num > -1)
                {
                    int pos = rtfLine.IndexOf(@"\tab", start);
                    pos = pos + 4;
                    if (pos < 0)
                    {
                        pos = rtfLine.IndexOf(".");
                    }
                    pos++; // for the "."
                    rtfLine = rtfLine.Replace(rtfLine.Substring(start, pos - start), string.Empty);
                }
            }
            else
            {
                int textStart = GetStartOfTextInRtfLine(rtfLine);
                string textLine = rtfLine.Substring(textStart, rtfLine.Length - textStart);
                int par = -1;
                // A control-word line with no space has no text, so it gets an empty paragraph.
                if (textStart == 0 && rtfLine.Substring(0, 1) == @"\")
                {
                    textLine = " " + @"\par";
                }

                // The last line of a selection fragment also closes the fragment's outer group; a
                // line with text is cut at its first '}' before \par } is appended.
                if (isLastLine)
                {
                    if (textStart == 0 && rtfLine.Substring(0, 1) == @"\")
                    {
                        textLine = " " + @"\par }";
                    }
                    else
                    {
                        par = textLine.IndexOf("}");
                        textLine = textLine.Substring(0, par) + @"\par }";
                    }
                }

                if (textLine.Substring(0, 1) != " ")
                {
                    textLine = " " + textLine;
                }

                /** determine if there is a bullet on the previous line **/
                bool previousLineHasFormatting = false;
                if (previousRtfLine != null && previousRtfLine.IndexOf(@"\'b7") > -1)
                {
                    previousLineHasFormatting = true;
                }

                /** start modifying the rtf line **/
                if (!previousLineHasFormatting)
                {
                    if (textStart < 2)
                    {
                        rtfLine = rtfLine.Insert(0, pardChars);
                    }
                    else
                    {
                        string colorTbl = @"\viewkind4\uc1";
                        int itm = rtfLine.IndexOf(colorTbl);
                        if (itm > -1)
                        {
                            rtfLine = colorTbl + pardChars + textLine;
                        }
                        else
                        {
                            rtfLine = pardChars + textLine;
                        }
                    }
                }
                else
                {
                    rtfLine = @"\f0\'b7\tab\f1" + textLine;
                }

            }

            return rtfLine;
        }

        /// <summary>
        /// Returns the index of the first backslash or space at or after startPos; with neither it
        /// returns the last index, and -1 when startPos is at or past the end.
        /// </summary>
        public int GetNextInsertionPointOnRtfLine(string rtfLine, int startPos)
        {
            int pos = -1;

            string ch = null;
            
            for (int i = startPos; i < rtfLine.Length; i++)
            {
                ch = rtfLine.Substring(i, 1);
                if (ch == @"\" || ch == " ")
                {
                    return i;
                }
                pos = i;
            }

            return pos;
        }
        /// <summary>
        /// Finds a font control followed by a digit: \fsN sizes are searched first, and \fN is
        /// searched only when no \fs remains. A match followed by a non-digit moves the search two
        /// characters on. Example: '\fswiss\fs24' skips the first match at 0 and returns 7. If the
        /// search runs off the end after a non-digit match, that match's index is returned.
        /// </summary>
        public int FindFontFormatInRtfLine(string rtfLine, int startPos)
        {
            bool found = false;
            int startOfFont = -1;
            string searchStr = null;
            while (startPos < rtfLine.Length && !found)
            {
                startOfFont = rtfLine.IndexOf(@"\fs", startPos);
                if (startOfFont < 0)
                {
                    startOfFont = rtfLine.IndexOf(@"\f", startPos); // \f0\fnil\fcharset0 Calibri
                    searchStr = @"\f";
                }
                else
                {
                    searchStr = @"\fs";
                }

                if (startOfFont > -1)
                {
                    if (startOfFont + searchStr.Length < rtfLine.Length)
                    {
                        string ch = rtfLine.Substring(startOfFont + searchStr.Length, 1);
                        bool isNumeric = IsNumericString(ch);
                        if (isNumeric)
                        {
                            return startOfFont;
                        }
                    }
                }
                else
                {
                    return -1;
                }

                searchStr = null;
                startPos = startOfFont + 2;
            }

            return startOfFont;
        }

        /// <summary>
        /// Adds 720 twips to the line's first \liN, whose digits end at the nearer of the next
        /// backslash or space, or at the backslash when no space follows. Example: '\li720\sl276'
        /// becomes '\li1440\sl276'. Without \li, \li720 is inserted after \ltrpar or else after
        /// \pard, and a line with neither is prefixed with a new \pard paragraph indented 1440.
        /// </summary>
        public string IncreaseRtfLineIndent(string rtfLine)
        {
            int startLeft = rtfLine.IndexOf(@"\li");
            if (startLeft > -1)
            {
                int backslashPos = rtfLine.IndexOf(@"\", startLeft + 1);
                int spacePos = rtfLine.IndexOf(" ", startLeft + 1);
                int indexEnd = -1;
                if (spacePos < 0 || (backslashPos > -1 && backslashPos < spacePos))
                {
                    indexEnd = backslashPos;
                }
                else
                    indexEnd = spacePos;

                string liStr = rtfLine.Substring(startLeft, indexEnd - startLeft);
                string li = liStr.Replace(@"\li", string.Empty);
                int leftIndent = System.Convert.ToInt32(li);
                string newLiStr = @"\li" + (leftIndent + 720).ToString();

                // Replace rewrites every copy of that exact \liN text in the line.
                rtfLine = rtfLine.Replace(liStr, newLiStr);

            }
            else
            {
                // find "\ltrpar" and insert after it
                startLeft = rtfLine.IndexOf(@"\ltrpar");
                int prcnt = rtfLine.IndexOf(@"\pard");
                if (startLeft > -1)
                {
                    startLeft += @"\ltrpar".Length;
                    rtfLine = rtfLine.Insert(startLeft, @"\li720");
                }
                else
                    if (prcnt > -1)
                    {
                        startLeft = prcnt + @"\pard".Length;
                        rtfLine = rtfLine.Insert(startLeft, @"\li720");
                    }
                    else
                    {
                        string ch = string.Empty;
                        // A space is added only when the line starts with text, so the new control
                        // words are delimited from it.
                        if (rtfLine.Substring(0, 1) != @"\")
                        {
                            ch = " ";
                        }
                        rtfLine = @"\pard\ltrpar\fi-360\li1440" + ch + rtfLine;
                    }

            }

            return rtfLine;
        }

        /// <summary>
        /// Subtracts 720 twips from the line's first \liN. The digits must end at a later backslash
        /// or space, whichever is nearer, and when either is missing the line is left unchanged.
        /// Reaching 0 on a line without a bullet rebuilds it as '\pard\ltrpar' plus everything from
        /// its first space, dropping other paragraph controls. A result below 0, as from \li360,
        /// leaves the value alone.
        /// </summary>
        public string DecreaseRtfLineIndent(string rtfLine)
        {
            int startLeft = rtfLine.IndexOf(@"\li");
            bool rtfHasBullet = rtfLine.Contains(@"\'b7");
            if (startLeft > -1)
            {
                int backslashPos = rtfLine.IndexOf(@"\", startLeft + 1);
                int spacePos = rtfLine.IndexOf(" ", startLeft + 1);
                int indexEnd = -1;
                if (backslashPos < spacePos)
                {
                    indexEnd = backslashPos;
                }
                else
                    indexEnd = spacePos;

                if (indexEnd >= startLeft)
                {
                    string liStr = rtfLine.Substring(startLeft, indexEnd - startLeft);
                    string li = liStr.Replace(@"\li", string.Empty);
                    int leftIndent = System.Convert.ToInt32(li);
                    if (leftIndent > 0)
                    {
                        int newLeftIndent = leftIndent - 720;
                        if (newLeftIndent == 0 && !rtfHasBullet)
                        {
                            int txtStart = rtfLine.IndexOf(" ");
                            if (txtStart > -1)
                            {
                                string txt = rtfLine.Substring(txtStart, rtfLine.Length - txtStart);
                                rtfLine = @"\pard\ltrpar" + txt;
                            }
                        }
                        else
                            if (newLeftIndent >= 0)
                            {
                                string newLiStr = @"\li" + newLeftIndent.ToString();

                                rtfLine = rtfLine.Replace(liStr, newLiStr);
                            }
                    }
                }
            }
            else
            {
                /** if no bullet - only add \pard since bullets must have pard in rtf line **/
                if (!rtfHasBullet)
                {
                    // A line starting with text keeps all of it; a control-word line keeps
                    // everything from its first space, and one without a space stays as it is.
                    int spc = 0;
                    if (rtfLine.Substring(0, 1) == @"\")
                    {
                        spc = rtfLine.IndexOf(" ");
                    }
                    if (spc > -1)
                    {
                        string txt = rtfLine.Substring(spc, rtfLine.Length - spc);
                        rtfLine = @"\pard\ltrpar" + txt;
                    }
                }

                // find "\ltrpar" and insert after it
                startLeft = rtfLine.IndexOf(@"\ltrpar");
                // \li0 is then written explicitly: after \ltrpar when present, otherwise as a
                // prefix ending in a space.
                if (startLeft > -1)
                {
                    startLeft += @"\ltrpar".Length;
                    rtfLine = rtfLine.Insert(startLeft, @"\li0");
                }
                else
                {
                    rtfLine = @"\li0 " + rtfLine;
                }
            }

            return rtfLine;
        }

        /// <summary>
        /// Applies a new family and size to the selection. Monotype Corsiva is always set italic.
        /// For other families, the current style is tried first and Regular is used if that fails.
        /// A size that does not parse falls back to the selection's current size.
        /// </summary>
        public void ChangeFont(string newFontFamily, string newFontSize, float selectedTextFontSize, FontStyle selectedTextFontStyle, RichTextBox textControl)
        {
            // Throws ArgumentException when no installed family has this name; the font combo
            // lists only installed families.
            FontFamily fntFamily = new FontFamily(newFontFamily);
            FontStyle fntStyle;

            if (newFontFamily == "Monotype Corsiva")
            {
                fntStyle = FontStyle.Italic;
                try
                {
                    AddFontToSelectedText(fntStyle, fntFamily, System.Convert.ToSingle(newFontSize), textControl);
                }
                catch
                {
                    AddFontToSelectedText(fntStyle, fntFamily, selectedTextFontSize, textControl);
                }
            }
            else
            {
                // The fallback below runs when the size text is not a number, or when
                // AddFontToSelectedText cannot build the font even with its Italic retry.
                try
                {
                    // use the previously set font style.
                    // if the font style can't be reapplied, then use the default style per the
                    // newly selected font family
                    fntStyle = selectedTextFontStyle;
                    AddFontToSelectedText(fntStyle, fntFamily, System.Convert.ToSingle(newFontSize), textControl);
                }
                catch
                {
                    if (newFontFamily == "Monotype Corsiva")
                    {
                        fntStyle = FontStyle.Italic;
                    }
                    else
                    {
                        fntStyle = FontStyle.Regular;
                    }
                    float fallbackSize;
                    if (!float.TryParse(newFontSize, out fallbackSize))
                    {
                        fallbackSize = selectedTextFontSize;
                    }
                    AddFontToSelectedText(fntStyle, fntFamily, fallbackSize, textControl);
                }
            }
        }

        /// <summary>
        /// ORs the requested style into the selection's current style, so styles are added and
        /// never removed; a null SelectionFont, from a mixed-font selection, starts from Regular.
        /// Example: a bold selection asked for Italic becomes bold italic. If the family rejects
        /// the combined style, Italic alone is tried, and a failure there propagates.
        /// </summary>
        private void AddFontToSelectedText(FontStyle style, FontFamily fntFamily, float fntSize, RichTextBox textControl)
        {
            // set the new font
            Font fnt = textControl.SelectionFont;
            FontStyle nuStyle;
            try
            {
                nuStyle = fnt.Style;
            }
            catch
            {
                nuStyle = FontStyle.Regular;
            }
 
            nuStyle = nuStyle | style;
            try
            {
                textControl.SelectionFont = new Font(fntFamily, fntSize, nuStyle);
            }
            catch
            {
                nuStyle = FontStyle.Italic;
                textControl.SelectionFont = new Font(fntFamily, fntSize, nuStyle);
            }
        }

        /// <summary>
        /// Toggles bold on the selection. Adding ORs Bold into the existing style; removing
        /// rebuilds the style from the italic and underline flags only, and keeps the old font if
        /// the family cannot render that style.
        /// </summary>
        private void toolStripButtonBold_Click(object sender, EventArgs e)
        {
            Font oldFont;
            Font newFont;	
            oldFont = this.txtTextBody.SelectionFont;
            FontStyle fontStyle = FontStyle.Regular;

            if (oldFont.Italic)
            {
                fontStyle =  FontStyle.Italic;
            }
            if (oldFont.Underline)
            {
                fontStyle = fontStyle | FontStyle.Underline;
            }

            if (!oldFont.Bold)
            {
                newFont = new Font(oldFont.FontFamily, oldFont.Size, oldFont.Style | FontStyle.Bold);
            }
            else
            {
                try
                {
                    newFont = new Font(oldFont.FontFamily, oldFont.Size, fontStyle);
                }
                catch
                {
                    newFont = oldFont;
                }
            }

            this.txtTextBody.SelectionFont = newFont;
        }

        /// <summary>
        /// Same toggle for italic: bold and underline carry over when italic is removed.
        /// </summary>
        private void toolStripButtonItalics_Click(object sender, EventArgs e)
        {
            Font oldFont;
            Font newFont;	
            oldFont = this.txtTextBody.SelectionFont;
            FontStyle fontStyle = FontStyle.Regular;

            if (oldFont.Bold)
            {
                fontStyle = FontStyle.Bold;
            }
            if (oldFont.Underline)
            {
                fontStyle = fontStyle | FontStyle.Underline;
            }

            if (!oldFont.Italic)
            {
                newFont = new Font(oldFont.FontFamily, oldFont.Size, oldFont.Style | FontStyle.Italic);
            }
            else
            {
                try
                {

                    newFont = new Font(oldFont.FontFamily, oldFont.Size, fontStyle);
                }
                catch
                {
                    newFont = oldFont;
                }
            }

            this.txtTextBody.SelectionFont = newFont;
        }

        /// <summary>
        /// Same toggle for underline, carrying bold and italic over when underline is removed.
        /// </summary>
        private void toolStripButtonUnderline_Click(object sender, EventArgs e)
        {
            Font oldFont;
            Font newFont;	
            oldFont = this.txtTextBody.SelectionFont;
            FontStyle fontStyle = FontStyle.Regular;

            if (oldFont.Bold)
            {
                fontStyle = FontStyle.Bold;
            }
            if (oldFont.Italic)
            {
                fontStyle = fontStyle | FontStyle.Italic;
            }

            if (!oldFont.Underline)
            {
                newFont = new Font(oldFont.FontFamily, oldFont.Size, oldFont.Style | FontStyle.Underline);
            }
            else
            {
                newFont = new Font(oldFont.FontFamily, oldFont.Size, fontStyle);
            }

            this.txtTextBody.SelectionFont = newFont;
        }

        /// <summary>
        /// Applies or removes the color shown on the highlight swatch; DoHighlight removes it when
        /// the selection already has that highlight.
        /// </summary>
        private void toolStripButtonHighlight_Click(object sender, EventArgs e)
        {
            DoHighlight(toolStripButtonPickHighlightColor.BackColor, txtTextBody.SelectionStart, txtTextBody.SelectionLength);
        }

        /// <summary>
        /// Applies the foreground swatch's color to the current selection range.
        /// </summary>
        private void toolStripButtonForeColor_Click(object sender, EventArgs e)
        {
            DoForeColor(toolStripButtonPickForeColor.BackColor, txtTextBody.SelectionStart, txtTextBody.SelectionLength);
        }

        /// <summary>
        /// The line number is converted with the header offset, and the returned RTF covers only
        /// the lines DoBulletAddRemove has selected, so it is assigned to SelectedRtf rather than
        /// Rtf.
        /// </summary>
        private void toolStripButtonBullets_Click(object sender, EventArgs e)
        {
            int selStart = txtTextBody.SelectionStart;

            int lineNum = txtTextBody.GetLineFromCharIndex(selStart);
            lineNum ++;

            string newRtf = DoBulletAddRemove(txtTextBody.Rtf, lineNum);
            txtTextBody.SelectedRtf = newRtf;
        }

        /// <summary>
        /// The whole document is replaced, which loses the selection, so the caret is put back at
        /// its old index with nothing selected.
        /// </summary>
        private void toolStripButtonNumbers_Click(object sender, EventArgs e)
        {
            int selStart = txtTextBody.SelectionStart;

            int lineNum = txtTextBody.GetLineFromCharIndex(selStart);
            lineNum ++;

            string newRtf = DoNumberAddRemove(txtTextBody.Rtf, lineNum);
            txtTextBody.Rtf = newRtf;
            txtTextBody.Select(selStart, 0);
        }

        /// <summary>
        /// Same whole-document replacement and caret restore as for numbering.
        /// </summary>
        private void toolStripButtonLeftIndent_Click(object sender, EventArgs e)
        {
            int selStart = txtTextBody.SelectionStart;

            int lineNum = txtTextBody.GetLineFromCharIndex(selStart);
            lineNum ++;

            string newRtf = DoDecreaseRtfIndent(txtTextBody.Rtf, lineNum);
            txtTextBody.Rtf = newRtf;
            txtTextBody.Select(selStart, 0);
        }

        /// <summary>
        /// Same whole-document replacement and caret restore as for numbering.
        /// </summary>
        private void toolStripButtonRightIndent_Click(object sender, EventArgs e)
        {
            int selStart = txtTextBody.SelectionStart;

            int lineNum = txtTextBody.GetLineFromCharIndex(selStart);
            lineNum ++;

            string newRtf = DoIncreaseRtfIndent(txtTextBody.Rtf, lineNum);
            txtTextBody.Rtf = newRtf;
            txtTextBody.Select(selStart, 0);
        }

        /// <summary>
        /// Ignored during PopulateMenus. A mixed-font selection has a null SelectionFont, so a
        /// regular font is built from the combos to supply the fallback size and style; that parse
        /// needs numeric size text.
        /// </summary>
        private void toolStripCmbFont_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!isPopulatingControls)
            {
                Font fnt = txtTextBody.SelectionFont;
                if (fnt == null)
                {
                    fnt = new Font(toolStripCmbFont.Text, float.Parse(toolStripCmbFontSize.Text), 
                        FontStyle.Regular);
                }
                ChangeFont(toolStripCmbFont.Text, toolStripCmbFontSize.Text, 
                    fnt.Size, fnt.Style,  txtTextBody);
            }
        }

        /// <summary>
        /// The size is applied when the combo is clicked, through the same path as a family change.
        /// </summary>
        private void toolStripCmbFontSize_Click(object sender, EventArgs e)
        {
            if (!isPopulatingControls)
            {
                Font fnt = txtTextBody.SelectionFont;
                if (fnt == null)
                {
                    fnt = new Font(toolStripCmbFont.Text, float.Parse(toolStripCmbFontSize.Text),
                        FontStyle.Regular);
                }
                ChangeFont(toolStripCmbFont.Text, toolStripCmbFontSize.Text,
                    fnt.Size, fnt.Style, txtTextBody);
            }
        }

        /// <summary>
        /// Loads the clipboard into the browser pane. The HTML clipboard format begins with header
        /// lines, one of which is 'SourceURL:' followed by the page address and a carriage return;
        /// when it is present, the browser navigates there, and the address is stored on editItem
        /// and thisWebUrl. Otherwise the raw clipboard text, headers included, becomes the
        /// document. The browser is shown only if its document is no longer the blank
        /// '&lt;HTML&gt;&lt;/HTML&gt;' text, and navigation is turned off at the end.
        /// </summary>
        private void pasteHTMLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            webBrowserControl.DocumentStream = null;
            string body = string.Empty;

            try
            {
                // GetData returns null when the clipboard holds no HTML, and calling ToString on
                // that throws, which sends control to the plain-text read.
                body = Clipboard.GetData(System.Windows.Forms.DataFormats.Html).ToString();
            }
            catch
            {
                body = Clipboard.GetData(System.Windows.Forms.DataFormats.Text).ToString();
            }

            string sourceUrl = "SourceURL:";
            int posUrl = body.IndexOf(sourceUrl);
            if (posUrl > -1)
            {
                int posEnd = body.IndexOf("\r", posUrl);
                int posUrlStart = posUrl + sourceUrl.Length;
                string webUrl = body.Substring(posUrlStart, posEnd - posUrlStart);
                webBrowserControl.AllowNavigation = true;
                webBrowserControl.ScriptErrorsSuppressed = true;
                webBrowserControl.Navigate(webUrl);

                if (editItem != null)
                {
                    editItem.WebUrl = webUrl;
                }
                thisWebUrl = webUrl;

                /** blank html being loaded initially, so write the html directly **/
                if (webBrowserControl.DocumentText == "<HTML></HTML>" + '\0')
                {
                    webBrowserControl.DocumentText = body;
                    if (webBrowserControl.DocumentText == "<HTML></HTML>" + '\0')
                    {
                        webBrowserControl.Document.Write(body);
                    }
                }
            }
            else
            {
                webBrowserControl.DocumentText = body;
            }

            // Compared against the blank document text, so an empty or failed load leaves the rich
            // text box in view.
            if (webBrowserControl.DocumentText != "<HTML></HTML>" + '\0')
            {
                txtTextBody.Visible = false;
                webBrowserControl.Visible = true;
                webBrowserControl.BringToFront();
            }

            // Navigation is allowed only for the SourceURL load, so links clicked later in the
            // pasted page do not navigate away.
            webBrowserControl.AllowNavigation = false;
        }

        private void pasteNormalToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Returns to the rich text view and forgets the pasted page's address; the HTML paste
        /// never changed the rich text itself.
        /// </summary>
        private void clearHTMLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            webBrowserControl.DocumentStream = null;

            if (editItem != null)
            {
                editItem.WebUrl = string.Empty;
            }
            thisWebUrl = string.Empty;

            webBrowserControl.Visible = false;
            txtTextBody.Visible = true;
        }

        private void webBrowserControl_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
        }
  }
}
