/*
 * Shows a list of RichTextListItem objects as read-only RichTextBoxes stacked down a scrolling
 * panel, each followed by a one-pixel grey separator panel. Callers clear it with BeginUpdate,
 * append with AddItem and render with EndUpdate. DrawItems lays out boxes a page at a time,
 * reusing controls that Clear only hid, and shows the Next Page label when more items remain.
 * panelMain keeps lblNextPage at index 0, then one box and one separator per drawn item, and
 * DrawItems finds controls by that order. Control changes go through panelMain.Invoke, so drawing
 * can also run from the timer's thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Timers;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public partial class RichTextList : UserControl
    {
        /// <summary>
        /// The most recently created separator. New boxes are placed below it, and the Next Page
        /// label is moved below it. Only CreateSeparatorForRichTextBoxItem sets it.
        /// </summary>
        private Control lastControl;
        /// <summary>
        /// Static, so one lock is shared by every RichTextList instance; it guards only the read of
        /// items.Count in DrawItems.
        /// </summary>
        private static readonly object lockObj = new object();
        /// <summary>
        /// Background colours for an unselected and a selected box; SelectionChanged and
        /// ClearSelectedItem switch between them.
        /// </summary>
        private Color colorNormal = Color.White;
        private Color colorSelected = Color.LightBlue;
        private readonly Color defaultForeColor = Color.Gray;
        /// <summary>
        /// Background put behind words that get their own colour in FormatRichTextboxWords,
        /// separate from the selection colour.
        /// </summary>
        private readonly Color selectedBackColor = Color.LightBlue;
        /// <summary>
        /// The highlighted box, or null. Its Tag holds the item, whose Id lets DrawItems restore
        /// the selection after a redraw.
        /// </summary>
        private RichTextBox selectedItem;
        private RichTextListItemSelectionChanged selectionChangedCallback;
        /// <summary>
        /// Created once from this control and used by GetTextHeight for every measurement.
        /// </summary>
        private Graphics graphics;
        /// <summary>
        /// Lower bound in pixels for a box's height, however short its text.
        /// </summary>
        private int minRowHeight = 45;
        System.Timers.Timer drawTimer;
        private double drawTimerInterval = TimeSpan.FromSeconds(.2).TotalMilliseconds;
        /// <summary>
        /// AddItem appends to this list and Clear empties it. Replacing it through the setter does
        /// not reset itemsDrawnCount.
        /// </summary>
        private List<RichTextListItem> items = new List<RichTextListItem>(100);
        public List<RichTextListItem> Items
        {
            get { return items; }
            set { items = value; }
        }
        /// <summary>
        /// drawPageSize items are added per page. drawItemsMaxCount is the current limit, raised by
        /// one page per Next Page click and reset by Clear. itemsDrawnCount is how many items
        /// already have boxes, so a redraw continues from there.
        /// </summary>
        int drawPageSize = 20;
        int drawItemsMaxCount = 20;
        int itemsDrawnCount = 0;
        private IComparer<RichTextListItem> sorter;
        private Action mouseEnteredNotifyParentCallback;

        /// <summary>
        /// The sorter must not be null. Both callbacks may be null, because every call site checks
        /// them first.
        /// </summary>
        public RichTextList(RichTextListItemSelectionChanged setSelectionChangedCallback, IComparer<RichTextListItem> setSorter,
            Action setMouseEnteredNotifyParentCallback)
        {
            InitializeComponent();

            if (setSorter == null)
            {
                throw new ArgumentNullException("setSorter");
            }
            sorter = setSorter;
            this.selectionChangedCallback = setSelectionChangedCallback;
            mouseEnteredNotifyParentCallback = setMouseEnteredNotifyParentCallback;
            // Wheel turns over the panel and over every box share this one handler.
            panelMain.MouseWheel += new MouseEventHandler(panelMain_MouseWheel);
            this.graphics = this.CreateGraphics();
            InitializeDrawTimer();
        }

        private void InitializeDrawTimer()
        {
            drawTimer = new System.Timers.Timer();
            drawTimer.Interval = drawTimerInterval;
            drawTimer.Elapsed += new ElapsedEventHandler(drawTimer_Elapsed);
        }

        /// <summary>
        /// Runs on a thread-pool thread, which is why DrawItems sends its control work through
        /// Invoke. Stopping first means each Start yields a single DrawItems call.
        /// </summary>
        void drawTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            drawTimer.Stop();
            DrawItems(false);
        }

        private void panelMain_MouseWheel(object sender, MouseEventArgs e)
        {
            // Delta is positive when the wheel turns away from the user, so it is negated to
            // scroll up. Example: Value 100 and Delta 120 give -20, which is clamped to 0; Value
            // 300, Delta -120 and Maximum 350 give 420, which is clamped to 350.
            int newValue = panelMain.VerticalScroll.Value + e.Delta * -1;
            if (newValue <= panelMain.VerticalScroll.Maximum && newValue >= 0)
            {
                panelMain.VerticalScroll.Value = newValue;
            }
            else
            {
                if (newValue > 0)
                {
                    panelMain.VerticalScroll.Value = panelMain.VerticalScroll.Maximum;
                }
                else if (newValue < 0)
                {
                    panelMain.VerticalScroll.Value = 0;
                }
            }
        }

        public void ScrollToTop()
        {
            // Controls[0] is lblNextPage, so Controls[1] is the first item's box. When only the
            // label is present, nothing scrolls.
            if (panelMain.Controls != null && panelMain.Controls.Count > 1)
            {
                panelMain.ScrollControlIntoView(this.panelMain.Controls[1]);
            }
        }

        /// <summary>
        /// Only appends. Nothing appears until DrawItems runs, for example through EndUpdate. Both
        /// arguments must be non-null.
        /// </summary>
        public void AddItem(RichTextListItem item, object objToPlaceInTagForSorting)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (objToPlaceInTagForSorting == null)
            {
                throw new ArgumentNullException("objToPlaceInTagForSorting");
            }
            this.Items.Add(item);
        }

        /// <summary>
        /// Places the line one pixel below the box's bottom edge and records it as lastControl, so
        /// the next new box is stacked below it.
        /// </summary>
        private Panel CreateSeparatorForRichTextBoxItem(RichTextBox rt)
        {
            Panel line = new Panel();
            line.Height = 1;
            line.Width = this.panelMain.Width - 20;
            line.Location = new Point(0, rt.Location.Y + rt.Height + 1);
            line.BorderStyle = BorderStyle.None;
            line.BackColor = Color.LightGray;
            lastControl = line;
            return line;
        }

        /// <summary>
        /// Builds a box for a newly drawn item that shares the control's Copy context menu and
        /// keeps the item in Tag. Height and position come from
        /// SetRichTextBoxContentHeightLocation, which places the box under lastControl.
        /// </summary>
        private RichTextBox CreateRichTextBoxFromItem(RichTextListItem item)
        {
            RichTextBox rt = new RichTextBox();
            rt.ContextMenuStrip = this.contextMenuStrip1;
            rt.Tag = item;
            rt.ReadOnly = true;
            rt.BackColor = this.colorNormal;
            rt.ForeColor = defaultForeColor;

            rt.Font = new Font("Segoe UI", 10);
            rt.Name = "RichText" + this.panelMain.Controls.Count;
            rt.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            rt.BorderStyle = BorderStyle.None;
            rt.WordWrap = true;
            rt.ScrollBars = RichTextBoxScrollBars.None;
            rt.Width = this.panelMain.Width - 15;

            SetRichTextBoxContentHeightLocation(rt, item, this.lastControl);
            // A box's wheel events scroll the panel through the same handler as the panel's own
            // wheel events.
            rt.MouseWheel += new MouseEventHandler(panelMain_MouseWheel);
            rt.Enter += new EventHandler(rt_Enter);
            rt.MouseMove += new MouseEventHandler(rt_MouseMove);
            rt.MouseEnter += new EventHandler(rt_MouseEnter);
            return rt;
        }

        void rt_MouseEnter(object sender, EventArgs e)
        {
            if (!panelMain.Focused)
            {
                panelMain.Focus();
            }
        }

        /// <summary>
        /// Calls the parent's notification on every pointer move over a box, not once per entry.
        /// </summary>
        void rt_MouseMove(object sender, MouseEventArgs e)
        {
            if (mouseEnteredNotifyParentCallback != null)
            {
                mouseEnteredNotifyParentCallback();
            }
        }

        /// <summary>
        /// Used for both new and recycled boxes. Height is the measured text height, or
        /// minRowHeight if that is larger. The box goes one pixel below prevControl, or at the top
        /// when prevControl is null. Example: a box at y 0 with height 45 gets its separator at y
        /// 46, and the next box goes at 46 + 1 + 1 = 48.
        /// </summary>
        private void SetRichTextBoxContentHeightLocation(RichTextBox rt, RichTextListItem item, Control prevControl)
        {
            rt.Clear();
            rt.Tag = item;
            rt.Text = item.TextBlock;
            int rtHeight = GetTextHeight(rt.Text, rt.Width, rt.Font);
            if (rtHeight > minRowHeight)
            {
                rt.Height = rtHeight;
            }
            else
            {
                rt.Height = minRowHeight;
            }
            if (prevControl == null)
            {
                rt.Location = new Point(0, 0);
            }
            else
            {
                rt.Location = new Point(0, prevControl.Location.Y + prevControl.Height + 1);
            }
            // Makes a box hidden by Clear visible again when it is reused.
            rt.Visible = true;
        }

        /// <summary>
        /// Repositions a reused separator under its box and shows it again. The layout matches
        /// CreateSeparatorForRichTextBoxItem, but lastControl is left unchanged.
        /// </summary>
        private void SetSeparatorLineLocation(Panel line, RichTextBox rt)
        {
            line.Height = 1;
            line.Width = this.panelMain.Width - 20;
            line.Location = new Point(0, rt.Location.Y + rt.Height + 1);
            line.BorderStyle = BorderStyle.None;
            line.BackColor = Color.LightGray;
            line.Visible = true;
        }

        /// <summary>
        /// Draws items from itemsDrawnCount up to drawItemsMaxCount, then restores the previous
        /// selection by Id. For item k, the box sits at panel index 2k+1 and its separator at 2k+2.
        /// An existing box at that index is refilled; otherwise a new pair is appended. Example:
        /// with 3 items drawn, item 3 uses index 7, and the separator of item 2 at index 6 is the
        /// control above it.
        /// </summary>
        private void DrawItems(bool isFinal)
        {
            this.panelMain.Invoke((MethodInvoker)delegate
            {
                // The label is hidden first and is shown again below the last item only if this
                // pass stops at the page limit.
                lblNextPage.Visible = false;
            });

            // -1 means nothing was selected before the redraw.
            int selectedItemId = -1;
            if (selectedItem != null)
            {
                selectedItemId = ((RichTextListItem)selectedItem.Tag).Id;
            }
            int controlsDrawnCount = 0;
            int itemsCount = 0;
            RichTextListItem itm = null;
            // The count is taken once, so items added during the loop wait for a later draw.
            lock (lockObj)
            {
                itemsCount = items.Count;
            }
            if (items != null && itemsCount > 0 && itemsCount > itemsDrawnCount)
            {
                controlsDrawnCount = 0;

                int rtControlIndex = (itemsDrawnCount * 2) + 1;
                Control prevCtrl = null;
                RichTextBox rt = null;
                bool hasError = false;
                bool thisError = false;

                for (int ic = itemsDrawnCount; ic < itemsCount; ic++)
                {
                    // Page limit reached: the Next Page label is shown 3 pixels below lastControl
                    // and the loop stops. With no lastControl, the loop just stops.
                    if (ic >= drawItemsMaxCount)
                    {
                        if (lastControl == null)
                        {
                            break;
                        }

                        this.panelMain.Invoke((MethodInvoker)delegate
                        {
                            lblNextPage.Location = new Point(lblNextPage.Location.X, lastControl.Location.Y + lastControl.Height + 3);
                            lblNextPage.Visible = true;
                            // BringToFront keeps the label above the boxes and at child index 0,
                            // which the pair indexing depends on.
                            lblNextPage.BringToFront();
                        });

                        break;
                    }

                    itm = items[ic];

                    this.panelMain.Invoke((MethodInvoker)delegate
                    {
                        prevCtrl = null;
                        // For the first item, index 0 is the label, so prevCtrl stays null and the
                        // box goes to the top.
                        if (rtControlIndex - 1 >= 1)
                        {
                            prevCtrl = this.panelMain.Controls[rtControlIndex - 1];
                        }
                        // A box already at this index was left by an earlier draw and hidden by
                        // Clear, so it is refilled instead of being created again.
                        if (this.panelMain.Controls.Count > rtControlIndex)
                        {
                            rt = (RichTextBox)this.panelMain.Controls[rtControlIndex];
                            SetRichTextBoxContentHeightLocation(rt, itm, prevCtrl);
                            controlsDrawnCount++;
                            SetSeparatorLineLocation((Panel)this.panelMain.Controls[rtControlIndex + 1], rt);
                            controlsDrawnCount++;
                        }
                        else
                        {
                            rt = CreateRichTextBoxFromItem(itm);
                            controlsDrawnCount++;
                            Panel line = CreateSeparatorForRichTextBoxItem(rt);
                            controlsDrawnCount++;
                            this.panelMain.Controls.Add(rt);
                            this.panelMain.Controls.Add(line);
                        }

                        // Formatting failures are collected per item rather than stopping the
                        // loop.
                        thisError = FormatRichTextboxWords(rt, itm);
                        if (thisError)
                        {
                            hasError = true;
                        }
                    });
                    // Counters advance for recycled pairs too, keeping rtControlIndex in step with
                    // itemsDrawnCount.
                    itemsDrawnCount++;
                    rtControlIndex += 2;
                }

                // Scans all boxes, hidden ones included, for the previous selection's Id. A match
                // is highlighted, reported again through the callback and scrolled into view.
                if (selectedItemId > -1)
                {
                    foreach (Control rtc in this.panelMain.Controls)
                    {
                        if (rtc is RichTextBox)
                        {
                            if (((RichTextListItem)rtc.Tag).Id == selectedItemId)
                            {
                                SelectionChanged((RichTextBox)rtc);
                                this.panelMain.Invoke((MethodInvoker)delegate
                                {
                                    this.panelMain.ScrollControlIntoView(rtc);
                                });
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                controlsDrawnCount = (itemsDrawnCount * 2);
            }
        }

        /// <summary>
        /// Measures the text wrapped to the available width, including line breaks, and adds 10.
        /// Empty text gives 40.
        /// </summary>
        private int GetTextHeight(string text, int maxWidth, Font itemFont)
        {
            int height = 40;

            SizeF sf = graphics.MeasureString(text, itemFont, maxWidth);
            if (sf.Width > 0)
            {
                // Example: a measured height of 36.4 gives 37 + 10 = 47.
                height = (int)Math.Ceiling((double)sf.Height) + 10;
            }

            return height;
        }

        /// <summary>
        /// Applies each word's font and colour by selecting character ranges in the box, and skips
        /// words with neither index set. Returns true if any step throws, for example on an index
        /// outside Fonts, Colors or the text. Formatting done before the failure remains.
        /// </summary>
        private bool FormatRichTextboxWords(RichTextBox rt, RichTextListItem item)
        {
            bool error = false;
            try
            {
                if (rt != null && item.Words != null && item.Words.Count > 0)
                {
                    foreach (RichTextListItemWord w in item.Words)
                    {
                        if (w.ColorIndex >= 0 || w.FontIndex >= 0)
                        {
                            // The span given by PrevWordPosRelative and PrevWordConcatLength gets
                            // the same font and colour as the word, but only when the position is
                            // non-negative and the length positive.
                            if (w.PrevWordPosRelative >= 0 && w.PrevWordConcatLength > 0)
                            {
                                rt.Select(w.PrevWordPosRelative, w.PrevWordConcatLength);
                                if (w.FontIndex >= 0)
                                {
                                    // A font is applied only if its family or size differs from
                                    // the box font. A colour is applied only if its name differs
                                    // from the fore colour, and coloured text also gets
                                    // selectedBackColor behind it.
                                    if (item.Fonts[w.FontIndex].FontFamily.Name != rt.Font.FontFamily.Name || item.Fonts[w.FontIndex].Size != rt.Font.Size)
                                    {
                                        rt.SelectionFont = item.Fonts[w.FontIndex];
                                    }
                                }
                                if (w.ColorIndex >= 0)
                                {
                                    Color color = item.Colors[w.ColorIndex];
                                    if (color.Name != rt.ForeColor.Name)
                                    {
                                        rt.SelectionColor = item.Colors[w.ColorIndex];
                                        rt.SelectionBackColor = this.selectedBackColor;
                                    }
                                }
                            }
                            if (w.Word.Length > 0)
                            {
                                rt.Select(w.StartCharPosIndexRelative, w.Word.Length);
                                if (w.FontIndex >= 0)
                                {
                                    if (item.Fonts[w.FontIndex].FontFamily.Name != rt.Font.FontFamily.Name || item.Fonts[w.FontIndex].Size != rt.Font.Size)
                                    {
                                        rt.SelectionFont = item.Fonts[w.FontIndex];
                                    }
                                }
                                if (w.ColorIndex >= 0)
                                {
                                    Color color = item.Colors[w.ColorIndex];
                                    if (color.Name != rt.ForeColor.Name)
                                    {
                                        rt.SelectionColor = item.Colors[w.ColorIndex];
                                        rt.SelectionBackColor = this.selectedBackColor;

                                    }
                                }
                            }
                            // Leaves no text selected after formatting.
                            rt.Select(0, 0);
                        }
                    }
                }
            }
            catch
            {
                error = true;
            }
            return error;
        }

        private void rt_Enter(object sender, EventArgs e)
        {
            RichTextBox rt = (RichTextBox)sender;
            SelectionChanged(rt);
        }

        /// <summary>
        /// Clears the old highlight before setting the new one. The callback is called on the
        /// caller's thread, not through Invoke, so when DrawItems runs from the timer the callback
        /// runs off the UI thread.
        /// </summary>
        private void SelectionChanged(RichTextBox selItem)
        {
            ClearSelectedItem();
            if (selItem != null)
            {
                this.panelMain.Invoke((MethodInvoker)delegate
                {
                    selItem.BackColor = this.colorSelected;
                    selectedItem = selItem;
                });

                if (selectionChangedCallback != null)
                {
                    selectionChangedCallback((RichTextListItem)selItem.Tag);
                }
            }
        }

        /// <summary>
        /// Restores the normal background of the highlighted box and forgets it; does nothing when
        /// no box is highlighted.
        /// </summary>
        public void ClearSelectedItem()
        {
            if (this.selectedItem != null)
            {
                this.panelMain.Invoke((MethodInvoker)delegate
                {
                    selectedItem.BackColor = this.colorNormal;
                    selectedItem = null;
                });
            }
        }

        /// <summary>
        /// Controls are hidden rather than removed so DrawItems can reuse them. The counters go
        /// back to zero items drawn and a one-page limit. Any exception from the Invoke is
        /// swallowed.
        /// </summary>
        public void Clear()
        {
            ClearSelectedItem();
            items.Clear();
            itemsDrawnCount = 0;
            drawItemsMaxCount = drawPageSize;
            try
            {
                this.panelMain.Invoke((MethodInvoker)delegate
                {
                    if (this.panelMain.Controls.Count > 0)
                    {
                        foreach (Control ctl in this.panelMain.Controls)
                        {
                            ctl.Visible = false;
                        }
                    }
                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same as Clear; pair it with EndUpdate after adding items.
        /// </summary>
        public void BeginUpdate()
        {
            Clear();
        }



        /// <summary>
        /// Stops a pending timed draw so that it does not run in addition to this immediate one.
        /// </summary>
        public void EndUpdate()
        {
            drawTimer.Stop();
            DrawItems(true);
        }

        /// <summary>
        /// Copies only the text selected inside the highlighted box. With an empty selection, the
        /// clipboard is left unchanged.
        /// </summary>
        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.selectedItem != null && selectedItem is RichTextBox)
            {
                string selectText = selectedItem.SelectedText;
                if (!String.IsNullOrEmpty(selectText))
                {
                    Clipboard.SetText(selectText);
                }
            }
        }

        /// <summary>
        /// Raises the limit by one page and draws the next batch. Example: with 45 items, the first
        /// click raises 20 to 40 and draws items 20 to 39 with the label shown again. The next
        /// click raises it to 60 and draws the last five.
        /// </summary>
        private void lblNextPage_Click(object sender, EventArgs e)
        {
            drawItemsMaxCount = drawItemsMaxCount + drawPageSize;
            if (drawItemsMaxCount >= this.items.Count)
            {
                DrawItems(true);
            }
            else
            {
                DrawItems(false);
            }
        }

        /// <summary>
        /// Forwards clicks on the panel as clicks on the control itself, so its Click subscribers
        /// see them.
        /// </summary>
        private void panelMain_Click(object sender, EventArgs e)
        {
            this.OnClick(e);
        }
    }
}
