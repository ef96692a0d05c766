/*
 * Shows an always-on-top suggestion list below a text box or beside a context menu without taking
 * activation from the window being typed in. The constructor stores the owner controls and
 * callbacks and builds the ItemsListControl that fills the form. Load then applies the stored
 * position, and ShowSuggestions fills the list and shows it. Right, Return or a double-click hands
 * the chosen item to the selection callback, or writes its value into the text box. Losing
 * activation closes the owner's menu and the pop-up unless the mouse is still over the owner or a
 * move between pop-ups is under way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DorneRix.Ralvotro.WCFSharedContracts;
using System.Drawing;
using DorneRix.Ralvotro.CommonAnalytics;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public partial class HoverSuggestionsForm : Form
    {
        #region Late Window Loading

        /// <summary>
        /// Extended styles ORed into CreateParams: the window stays topmost, and clicking it does
        /// not activate it, so the owning window keeps keyboard focus.
        /// </summary>
        private const int WS_EX_NOACTIVATE = 0x8000000;
        private const int WS_EX_TOPMOST = 0x00000008;
        private Point newLocation = new Point(0, 0);
        /// <summary>
        /// The value -1 means the designer width is kept.
        /// </summary>
        private int newWidth = -1;

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        /// <summary>
        /// Read when the handle is created. The base styles are kept and the two flags are added
        /// before GlobalFormOperations receives the parameters.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;
                createParams.ExStyle |= WS_EX_TOPMOST;
                createParams.ExStyle |= WS_EX_NOACTIVATE;
                GlobalFormOperations.KeepPopupFromWindowManager(createParams);
                return createParams;
            }
        }

        /// <summary>
        /// Mono focuses a shown form's first control even when ShowWithoutActivation is true: the
        /// focus goes back to the active control of the window that had it, or to the text box it serves (on a menu: no form).
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            // Captured before base.SetVisibleCore, because showing can move focus. The lookup
            // skips this form, and focus is restored only when showing and only on Mono.
            Form focusedForm = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != this && f.ContainsFocus);
            Control focused = parentTextBox != null && parentTextBox.Focused ? parentTextBox : focusedForm != null ? focusedForm.ActiveControl : null;
            base.SetVisibleCore(value);
            if (value && focused != null && GlobalFormOperations.RunningOnMono) focused.Focus();
        }

        #endregion

        #region Private Fields

        private ItemsListControl suggestionsListControl;

        private WCFSharedContracts.IDataAccess dataAccess;

        private ContextMenuStrip parentContextMenuStrip;

        private TextBoxBase parentTextBox;

        /// <summary>
        /// Also the backing store of HoverSuggestSelectedEvent, so the constructor callback and
        /// event subscribers share one multicast delegate.
        /// </summary>
        private SetSelectedAkinObjectDelegate setSelectedAkinItemHandler;

        private CloseHoverSuggestionsDelegate CloseHoverSuggestHandler;
        /// <summary>
        /// Owner callbacks. The first asks whether the mouse is over the token this pop-up serves,
        /// and the second moves to the next pop-up (true) or the previous one (false), returning
        /// whether a move happened.
        /// </summary>
        private GetIsMouseOverSuggestHoverDelegate GetIsMouseOverSuggestHoverHandler;
        private MoveNextHoverSuggestDelegate MoveNextHoverSuggestHandler;

        /// <summary>
        /// Set while a Right or Left key hands over to another pop-up, so the deactivation that
        /// follows closes nothing; Deactivate clears it every time.
        /// </summary>
        private bool isMoving;

        #endregion

        #region Public Accessors

        public bool IsMoving
        {
            get { return isMoving; }
            set { isMoving = value; }
        }

        public ItemsListControl SuggestionsListControl
        {
            get { return suggestionsListControl; }
            set { suggestionsListControl = value; }
        }

        #endregion

        public HoverSuggestionsForm(IDataAccess setDataAccess, Point setLocation, ContextMenuStrip setParentContextMenuStrip, TextBoxBase setParentTextBox, SetSelectedAkinObjectDelegate setSelectedAkinItemCallback, CloseHoverSuggestionsDelegate setCloseHoverSuggestHandler, GetIsMouseOverSuggestHoverDelegate setGetIsMouseOverSuggestHoverHandler, MoveNextHoverSuggestDelegate setMoveNextHoverSuggestHandler, int setWidth)
        {
            InitializeComponent();
            // Mono centres the form after Load, over the location Load sets.
            if (GlobalFormOperations.RunningOnMono) StartPosition = FormStartPosition.Manual;

            setSelectedAkinItemHandler = setSelectedAkinItemCallback;
            CloseHoverSuggestHandler = setCloseHoverSuggestHandler;

            GetIsMouseOverSuggestHoverHandler = setGetIsMouseOverSuggestHoverHandler;
            MoveNextHoverSuggestHandler = setMoveNextHoverSuggestHandler;

            dataAccess = setDataAccess;

            // Moves the anchor down 25 pixels, so (100, 200) becomes (100, 225). A width of zero
            // or less leaves newWidth at -1.
            newLocation = new Point(setLocation.X, setLocation.Y + 25);
            if (setWidth > 0)
            {
                newWidth = setWidth;
            }

            parentContextMenuStrip = setParentContextMenuStrip;
            parentTextBox = setParentTextBox;

            LoadCustomControls();

            FlingControlManager.AddFlingControlSource(suggestionsListControl);

            // Keeps the X label visible above the list, which fills the whole form.
            lblClose.BringToFront();
        }

        /// <summary>
        /// A pop-up of plain value suggestions (e.g. first names) beside the main one; the main
        /// window subscribes HoverSuggestSelectedEvent and places it itself. (Program helper: ctor,
        /// event and the two enums below written from frmMain's calls.)
        /// </summary>
        public HoverSuggestionsForm(RalvotroMode mode, ContextMenuStrip setParentContextMenuStrip, TokenSrcEnum tokenSource, bool showHeader, bool allowFling)
            : this(null, new Point(0, 0), setParentContextMenuStrip, null, null, null, null, null, -1)
        {
        }

        /// <summary>
        /// Custom accessors add subscribers to setSelectedAkinItemHandler; once that is non-null, a
        /// selection goes to it instead of into the text box.
        /// </summary>
        public event SetSelectedAkinObjectDelegate HoverSuggestSelectedEvent
        {
            add { setSelectedAkinItemHandler += value; }
            remove { setSelectedAkinItemHandler -= value; }
        }

        private void HoverSuggestionsForm_Load(object sender, EventArgs e)
        {
            this.Location = newLocation;
            if (newWidth > 0)
            {
                this.Width = newWidth;
            }
        }

        private void LoadCustomControls()
        {
            // No preview hover here, and the list holds a back reference to this form.
            suggestionsListControl = new ItemsListControl(dataAccess, null, false, false, null, false, null, null, false);
            suggestionsListControl.ParentHoverSuggest = this;

            suggestionsListControl.PreviewHoverEnabled = false;

            suggestionsListControl.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
            this.Controls.Add(suggestionsListControl);
            suggestionsListControl.Location = new Point(0,0);
            suggestionsListControl.Dock = DockStyle.Fill;

            suggestionsListControl.BackColor = Color.FromArgb(248, 247, 243);
            suggestionsListControl.lstItems.BackColor = Color.FromArgb(248, 247, 243);

            suggestionsListControl.Visible = true;

            suggestionsListControl.lstItems.DoubleClick += lstItems_DoubleClick;      
            // Mono: a click in this window (not activated, see CreateParams) does not focus the list as Windows does.
            suggestionsListControl.lstItems.MouseDown += (s, e) => suggestionsListControl.lstItems.Focus();
        }

        public void ShowSuggestions(ICollection<InfoObjectRalvotro> suggestions)
        {
            suggestionsListControl.ShowItems(suggestions,false,false,false);
            this.Show();
        }

        private void HoverSuggestionsForm_Leave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The global mouse position is tested against the menu bounds when there is a menu,
        /// otherwise against the text box bounds. The comparisons are strict, so a point on an edge
        /// counts as outside. While isMoving is set or the mouse is inside, nothing closes.
        /// Otherwise the menu closes, and the owner is asked to close the pop-up unless the hover
        /// check reports the mouse over the token.
        /// </summary>
        private void HoverSuggestionsForm_Deactivate(object sender, EventArgs e)
        {
            bool mouseOverSender = false;

            Point curPos = GlobalMouseHandler.Instance.MousePosition;

            if (parentContextMenuStrip != null)
            {
                if (curPos.X > parentContextMenuStrip.Bounds.Left)
                {
                    if (curPos.X < parentContextMenuStrip.Bounds.Right)
                    {
                        if (curPos.Y > parentContextMenuStrip.Bounds.Top)
                        {
                            if (curPos.Y < parentContextMenuStrip.Bounds.Bottom)
                            {
                                mouseOverSender = true;
                            }
                        }
                    }
                }
            }
            else
            {
                // Bounds is relative to the parent, so it is mapped to screen coordinates to match
                // the mouse position; a box with no parent keeps its raw bounds.
                Rectangle textBoxBounds = parentTextBox.Parent != null ? parentTextBox.Parent.RectangleToScreen(parentTextBox.Bounds) : parentTextBox.Bounds;
                if (curPos.X > textBoxBounds.Left)
                {
                    if (curPos.X < textBoxBounds.Right)
                    {
                        if (curPos.Y > textBoxBounds.Top)
                        {
                            if (curPos.Y < textBoxBounds.Bottom)
                            {
                                mouseOverSender = true;
                            }
                        }
                    }
                }
            }

            if (!isMoving && !mouseOverSender)
            {   
                if (parentContextMenuStrip!=null)
                {
                    parentContextMenuStrip.Close();
                }

                if (GetIsMouseOverSuggestHoverHandler != null)
                {
                    bool overHoverSelectToken = GetIsMouseOverSuggestHoverHandler();
                    if (!overHoverSelectToken)
                    {
                        CloseHoverSuggestHandler();
                    }
                }
                else if (CloseHoverSuggestHandler!=null)
                {
                    CloseHoverSuggestHandler();
                }
            }


            this.isMoving = false;
        }

        /// <summary>
        /// With KeyPreview on, the form sees keys first. Up on the first row returns focus to the
        /// owner, then closes and disposes the pop-up.
        /// </summary>
        private void HoverSuggestionsForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up
                && suggestionsListControl.lstItems.Focused
                && suggestionsListControl.lstItems.Items.Count > 0
                && suggestionsListControl.lstItems.SelectedItems.Count > 0
                && suggestionsListControl.lstItems.SelectedItems[0].Index == 0)
            {
                if (parentContextMenuStrip != null)
                {
                    parentContextMenuStrip.Focus();
                }
                if (parentTextBox != null)
                {
                    parentTextBox.Focus();
                }
                Close();
                this.Dispose();
            }
            else if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Return)
            {
                // Selection on these keys needs a selected row and a parent text box, even when a
                // selection callback is set.
                if (suggestionsListControl != null 
                    && suggestionsListControl.lstItems.SelectedItems.Count > 0
                    && parentTextBox != null)
                {
                    InfoObjectRalvotro itemToSelect = (InfoObjectRalvotro)suggestionsListControl.lstItems.SelectedItems[0].Tag;

                    if (parentContextMenuStrip!=null)
                    {
                        parentContextMenuStrip.Focus();
                    }
                    // Right first offers a move to the next pop-up, and the item is selected only
                    // if the owner reports no move; Return always selects.
                    bool MadeMoveCall = false;
                    if (e.KeyCode == Keys.Right && MoveNextHoverSuggestHandler!=null)
                    {
                        // Set before the call, so any deactivation the move causes is ignored.
                        this.isMoving = true;
                        MadeMoveCall = MoveNextHoverSuggestHandler( true);
                    }
                    if (!MadeMoveCall)
                    {
                        if (setSelectedAkinItemHandler != null)
                        {
                            setSelectedAkinItemHandler(itemToSelect);
                        }
                        else
                        {
                            // Only items with an id above zero are published as the global
                            // selected object; the text box receives the stripped value either
                            // way.
                            if (itemToSelect.InfoObjectId > 0)
                            {
                                GlobalFormOperations.HoverSuggestSelectedObject = itemToSelect;
                            }
                            parentTextBox.Text = StringNormalization.StripEmailItemRelatedTokensFromString(itemToSelect.CurrentValue);
                            parentTextBox.Focus();
                            if (CloseHoverSuggestHandler != null)
                            {
                                CloseHoverSuggestHandler();
                            }
                            
                        }
                    }
                    
                }
            }
            else if (e.KeyCode == Keys.Left)
            {
                this.isMoving = true;
                if (MoveNextHoverSuggestHandler != null)
                {
                    MoveNextHoverSuggestHandler(false);
                }
            }
        }

        /// <summary>
        /// The same selection path as Return, without the move step.
        /// </summary>
        private void lstItems_DoubleClick(object sender, EventArgs e)
        {
            if (suggestionsListControl != null
                && suggestionsListControl.lstItems.SelectedItems.Count > 0
                && parentTextBox != null)
            {
                InfoObjectRalvotro itemToSelect = (InfoObjectRalvotro)suggestionsListControl.lstItems.SelectedItems[0].Tag;

                if (parentContextMenuStrip != null)
                {
                    parentContextMenuStrip.Focus();
                }
                if (setSelectedAkinItemHandler != null)
                {
                    setSelectedAkinItemHandler(itemToSelect);
                }
                else
                {
                    if (itemToSelect.InfoObjectId > 0)
                    {
                        GlobalFormOperations.HoverSuggestSelectedObject = itemToSelect;
                    }
                    parentTextBox.Text = StringNormalization.StripEmailItemRelatedTokensFromString(itemToSelect.CurrentValue);
                    parentTextBox.Focus();
                    if (CloseHoverSuggestHandler != null)
                    {
                        CloseHoverSuggestHandler();
                    }
                }

            }
        }

        private void lblClose_Click(object sender, EventArgs e)
        {
            Close();
        }
    }

    /// <summary>What a suggestion pop-up offers (Program helper, from frmMain's calls).</summary>
    public enum RalvotroMode
    {
        TokenSuggest
    }

    /// <summary>Which name part a token suggestion pop-up lists (Program helper, from frmMain's calls).</summary>
    public enum TokenSrcEnum
    {
        FirstName
    }
}
