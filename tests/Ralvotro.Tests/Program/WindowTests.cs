// The main window's search box, suggestion popup, tooltips, menu headers and playlists with the
// input as Mono delivers it, in the program that ProgramTests starts (same start and helpers); named C1..C6 so they
// run after the item "Buy Seeds" is made (C_) and before the Recent list test (D1_).
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.Engine.Data.FileSystem;
using DorneRix.Ralvotro.WCFSharedContracts;
using Xunit;

namespace Ralvotro.Tests.Desktop
{
    public partial class ProgramTests
    {
        /// <summary>Raises a control's own event handler (OnKeyDown, OnMouseEnter, ...) on the UI thread.</summary>
        private static void Raise(Control control, string onEvent, EventArgs args)
        {
            OnUI(() => typeof(Control).GetMethod(onEvent, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { args }));
        }

        /// <summary>Types text into the search box as a user does: the text, then the last key's KeyDown as Mono raises it.</summary>
        private static HoverSuggestionsForm TypeForSuggestions(string text, Keys lastKey)
        {
            OnUI(() => { mainForm.txtFindTopics.Focus(); mainForm.txtFindTopics.Text = text; return true; });
            Raise(mainForm.txtFindTopics, "OnKeyDown", new KeyEventArgs(lastKey));
            HoverSuggestionsForm popup = null;
            Assert.True(SpinWait.SpinUntil(() => (popup = OnUI(() => Field<HoverSuggestionsForm>("suggestHover"))) != null
                && OnUI(() => popup.Visible && popup.SuggestionsListControl.lstItems.Items.Count > 0), TimeSpan.FromSeconds(30)), "no suggestions");
            return popup;
        }

        [Fact]
        public void C1_CapitalLetterInTheSearchBoxStartsTheSuggestions()
        {
            StartProgram();
            // Mono's KeyValue keeps the Shift bit: the key handler and the suggestion thread read the key.
            HoverSuggestionsForm popup = TypeForSuggestions("Buy S", Keys.Shift | Keys.S);
            OnUI(() => { popup.Close(); return true; });
        }

        [Fact]
        public void C2_SuggestionsLeaveTheTypingInTheSearchBoxAndArePickedWithDownKeyAndMouse()
        {
            StartProgram();
            HoverSuggestionsForm popup = TypeForSuggestions("Buy See", Keys.E);
            Assert.True(OnUI(() => mainForm.txtFindTopics.Focused), "the popup took the keyboard");

            // The suggestion pass may still be adding results, which refills the list and drops its selection: Down is
            // pressed again, as a user does, until the first suggestion stays selected.
            Assert.True(SpinWait.SpinUntil(() =>
            {
                Raise(mainForm.txtFindTopics, "OnKeyDown", new KeyEventArgs(Keys.Down));
                Thread.Sleep(300);
                return OnUI(() => popup.SuggestionsListControl.lstItems.Focused && popup.SuggestionsListControl.lstItems.Items[0].Selected);
            }, TimeSpan.FromSeconds(10)));

            // A click in the list, then its double-click, as the mouse gives them.
            OnUI(() => { mainForm.txtFindTopics.Focus(); return true; });
            ListView list = OnUI(() => popup.SuggestionsListControl.lstItems);
            Raise(list, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            Raise(list, "OnDoubleClick", EventArgs.Empty);
            Assert.Equal("Buy Seeds", OnUI(() => mainForm.txtFindTopics.Text));
        }

        [Fact]
        public void C3_TooltipShownWhenThePointerRestsOnALabel()
        {
            StartProgram();
            Exception thrown = null;
            System.Threading.ThreadExceptionEventHandler trap = (s, e) => thrown = e.Exception;
            Application.ThreadException += trap;
            try
            {
                Label label = Field<Label>("lblNameResults");
                Raise(label, "OnMouseEnter", EventArgs.Empty);
                ToolTip toolTip = Field<ToolTip>("toolTip");
                PropertyInfo shown = typeof(ToolTip).GetProperty("Visible", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.True(SpinWait.SpinUntil(() => OnUI(() => (bool)shown.GetValue(toolTip)), TimeSpan.FromSeconds(10)));
                Thread.Sleep(500);
                Raise(label, "OnMouseLeave", EventArgs.Empty);
            }
            finally
            {
                Application.ThreadException -= trap;
            }
            Assert.Null(thrown);
        }

        [Fact]
        public void C4_ToolsAndHelpHeadersTakeClicksAtTheStartSize()
        {
            StartProgram();
            string[] covered = OnUI(() =>
            {
                MenuStrip strip = Field<MenuStrip>("menuStripMain");
                return strip.Items.Cast<ToolStripItem>().Where(i => mainForm.pictureBoxAppStatus.Bounds.IntersectsWith(
                    new Rectangle(strip.Left + i.Bounds.Left, strip.Top + i.Bounds.Top, i.Bounds.Width, i.Bounds.Height))).Select(i => i.Text).ToArray();
            });

            Assert.Empty(covered);
        }

        [Fact]
        public void C6_SecondStartShowsTheMinimizedWindowWithItsMenus()
        {
            StartProgram();
            // Xvfb has no window manager here: its part is played as Mono's X11 driver sees it, the window state it
            // reads (cached_window_state) and the SizeChanged Mono raises when that state changes.
            FieldInfo windowState = typeof(Form).Assembly.GetType("System.Windows.Forms.Hwnd").GetField("cached_window_state", BindingFlags.NonPublic | BindingFlags.Instance);
            object hwnd = OnUI(() => typeof(Form).Assembly.GetType("System.Windows.Forms.Hwnd").GetMethod("ObjectFromHandle", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).Invoke(null, new object[] { mainForm.Handle }));
            windowState.SetValue(hwnd, FormWindowState.Minimized);
            Raise(mainForm, "OnSizeChanged", EventArgs.Empty);
            Assert.False(OnUI(() => mainForm.Visible));

            // The second start's side (the signal file), picked up by the running copy's timer.
            DorneRix.Ralvotro.ShowWindowNotifier.Signal();
            Assert.True(SpinWait.SpinUntil(() => !File.Exists(GlobalsAkin.AkinDataDirectoryPath + @"\ShowMe.signal"), TimeSpan.FromSeconds(10)));
            Thread.Sleep(500);
            // The window manager restores the window.
            windowState.SetValue(hwnd, FormWindowState.Normal);
            Raise(mainForm, "OnSizeChanged", EventArgs.Empty);

            Assert.True(OnUI(() => mainForm.Visible && Field<MenuStrip>("menuStripMain").Visible));
        }

        [Fact]
        public void C5_OpenPlaylistShowsTheScannedFilesItNames()
        {
            StartProgram();
            string folder = Path.Combine(Path.GetTempPath(), "WindowTestsPlaylist");
            Directory.CreateDirectory(folder);
            string[] files = { Path.Combine(folder, "Quarterly Budget.txt"), Path.Combine(folder, "Forecast Notes.txt") };
            foreach (string file in files)
            {
                File.WriteAllText(file, "budget forecast");
                // As the scan makes an item of each file (paths in the "\" form it splits on).
                Assert.NotNull(FileOperations.CreateItemForFile(file.Replace('/', '\\'), null, false));
            }
            // A relative path that climbs out of the playlist's folder, into a folder beside it
            string beside = Path.Combine(Path.GetTempPath(), "WindowTestsPlaylistBeside");
            Directory.CreateDirectory(beside);
            File.WriteAllText(Path.Combine(beside, "Garden Budget.txt"), "budget");
            Assert.NotNull(FileOperations.CreateItemForFile(Path.Combine(beside, "Garden Budget.txt").Replace('/', '\\'), null, false));
            string playlist = Path.Combine(folder, "Two Files.m3u");
            File.WriteAllText(playlist, "#EXTM3U\n#EXTINF:-1,Budget\n" + files[0] + "\n\nForecast Notes.txt\n" + Path.Combine(folder, "Not Scanned.txt") + "\n../WindowTestsPlaylistBeside/Garden Budget.txt\n");

            StickySurfaceForm surface = OpenPlaylist(playlist);
            string[] items = SurfaceItems(surface);
            OnUI(() => { surface.Close(); return true; });

            Assert.Equal(new[] { "Quarterly Budget.txt", "Forecast Notes.txt", "Garden Budget.txt" }, items);
        }
    }
}
