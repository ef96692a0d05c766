/*
 * Implements the main window's event handlers: keeping the search box, pinned surfaces and busy
 * indicator in front when the window activates, shutting the process down after any database save
 * in progress, running product activation and upgrade, and opening help, store, settings and tool
 * windows. Slow or blocking work, such as starting a browser, checking for updates or finishing
 * shutdown, runs on background threads so the UI thread is not held. The shutdown path and
 * ExitAppNowSignalHandler share the shuttingDown and appIsClosing flags with the rest of the
 * class. The result-tab handlers share searchResultControlToMakeVisible and menuTempSelectTimer.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine;
using DorneRix.Ralvotro.Engine.AutomatedScan;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Engine.ProductManagement;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Ralvotro.ProductManagement;
using DorneRix.Ralvotro.SearchMatch.Analysis;
using DorneRix.Ralvotro.WCFAkinService;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.DynamicProcessing;

namespace DorneRix.Ralvotro.Forms
{
  public partial class frmMain : RalvotroFormBase
  {
    private void frmMain_Activated(object sender, EventArgs e)
    {
      // Unhide any pinned but hidden screens
      FlingControlManager.UnhidePinnedStickySurfaces();

      // make sure the search box gets the focus
      Point relativeMouseLoc = GlobalMouseHandler.Instance.MousePosition;
      // The search-box bounds are relative to panelFormBody, so they are converted to screen
      // coordinates before being compared with the global mouse position.
      if (GlobalFormOperations.PointIsWithinBounds(relativeMouseLoc, this.panelFormBody.RectangleToScreen(this.txtFindTopics.Bounds)))
      {
        // SendClick is called first at a point just inside the window's top-left corner and then
        // at the real mouse position, so the search box gets a fresh click at the spot the user
        // pointed to.
        var bogusMouseloc = new Point(this.Left + 1, this.Top + 1);
        SendClick(bogusMouseloc);
        SendClick(relativeMouseLoc);
      }

      // activateRun alternates on each call, so the docked-surface pass and the extra Activate
      // call happen at most every other time this handler runs.
      if (!this.activateRun)
      {
        foreach (StickySurfaceForm item in DorneRix.Ralvotro.CommonOperationsAndControls.FlingControlManager.PinnedStickySurfaces)
        {
          if (item.IsDocked)
          {
            item.BringToFront();
          }
        }
        this.activateRun = true;
        this.Activate();
      }
      else
      {
        this.activateRun = false;
      }

      // Each source is checked for the type it really is (form, topic control or items list) and
      // skipped if disposed or without a handle, because EnsureIsOnTop would otherwise act on a
      // dead window.
      foreach (IFlingControlSource source in DorneRix.Ralvotro.CommonOperationsAndControls.FlingControlManager.FlingControlSources)
      {
        if (source != null)
        {
          var frm = source as Form;
          var tc = source as TopicControl;
          var ilc = source as ItemsListControl;

          if (
              (frm != null && (!frm.IsDisposed && frm.IsHandleCreated))
            ||
              (tc != null && (!tc.IsDisposed && tc.IsHandleCreated))
            ||
              (ilc != null && (!ilc.IsDisposed && ilc.IsHandleCreated))
         )
          {
            source.EnsureIsOnTop();
          }
        }
      }

      // The busy form is made TopMost as well as brought to front so that the main window's own
      // activation cannot cover it.
      if (this.busyWithOperationFrm != null && this.busyWithOperationFrm.IsHandleCreated && !this.busyWithOperationFrm.IsDisposed)
      {
        this.busyWithOperationFrm.BringToFront();
        this.busyWithOperationFrm.TopMost = true;
      }
    }

    private void optionsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      UserOptions uo = new UserOptions();
      uo.Show();
    }

    private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
    {
      frmAbout about = new frmAbout();
      about.ShowDialog();
    }

    private void lblFilters_MouseLeave(object sender, EventArgs e)
    {
    }

    private void lblRecentItems_MouseLeave(object sender, EventArgs e)
    {
    }

    private void btnBrowse_MouseEnter(object sender, EventArgs e)
    {
      this.btnBrowse.ImageIndex = 1;
    }

    private void btnBrowse_MouseLeave(object sender, EventArgs e)
    {
      this.btnBrowse.ImageIndex = 0;
    }

    private void lblFilters_MouseMove(object sender, MouseEventArgs e)
    {

    }

    private void lblRecentItems_MouseMove(object sender, MouseEventArgs e)
    {
      // The menu opens only while the label shows its unselected color; the timer starts with the
      // label and entry mouse position recorded so a short pass over the label does not open the
      // menu at once.
      if (lblRecentItems.BackColor == this.recentItemsNonSelBackColor)
      {
        SetRecentItemsMenu();
        focusFilterRecentTimerShowLabel = lblRecentItems;
        focusFilterRecentMouseEnterPos = GlobalMouseHandler.Instance.MousePosition;
        this.focusFilterRecentOpenMenuTimer.Start();
      }
    }

    private void ShutDownRalvotro()
    {

      // Set before the prompt so other handlers see the shutdown in progress; it is cleared again
      // only if the user declines.
      this.shuttingDown = true;

      var promptResults = DialogResult.Yes;
      if (this.noPromptOnShutdown == false)
      {
        promptResults = MessageBox.Show("The RALVOTRO process is meant to run constantly in order to monitor file directories and Outlook item changes. Shutting it down may cause it to miss some of these changes until the next time it runs an index scan.", "Are you sure?", System.Windows.Forms.MessageBoxButtons.YesNo);
      }

      if (promptResults == DialogResult.Yes)
      {
        GlobalFormOperations.KeepMenuBoxesFromFinalizer();
        // Runs on a background thread because FinalizeApplicationShutdown may wait for a database
        // save, which would freeze the UI thread.
        Thread saveIndexContinueShutdownThread = new Thread(delegate()
        {
          var saveNecessary = false;
          var appIsShuttingdown = false;
          // When a save is already running, the busy indicator is shown and
          // ExitAppNowSignalUICallback is registered so the data layer can end the process once
          // the save finishes.
          if (DataManager.Instance.SavingDatabase)
          {
            appIsShuttingdown = true;
            StartAppBusyWithOperationBlocking("Saving and shutting down.", "Saving database and shutting down...");
            this.appIsClosing = true;
            DataManager.Instance.ExitAppNowSignalUICallback = this.ExitAppNowSignalHandler;
            saveNecessary = true;
          }

          // With no save running, both flags stay false, so this is called as (false, false).
          DataManager.Instance.FinalizeApplicationShutdown(saveNecessary, appIsShuttingdown);

          this.appIsClosing = true;
          if (appIsShuttingdown)
          {
            StopAppBusyWithOperationBlocking();
          }

          // If a save is still running here, the process is not exited now; exit is left to
          // ExitAppNowSignalHandler through the registered callback.
          if (!DataManager.Instance.SavingDatabase)
          {
            this.Invoke(new MethodInvoker(Application.Exit));
          }
        })
        { IsBackground = true };
        saveIndexContinueShutdownThread.Start();
      }
      else
      {
        this.shuttingDown = false;
      }
    }

    /// <summary>
    /// Called through DataManager.Instance.ExitAppNowSignalUICallback, which is set only during
    /// shutdown while a save is running; it removes the busy indicator before exiting.
    /// </summary>
    private void ExitAppNowSignalHandler()
    {
      StopAppBusyWithOperationBlocking();

      this.Invoke(new MethodInvoker(Application.Exit));
    }

    private void shutdownEndsTheAKinProcessToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.ShutDownRalvotro();
    }

    private void checkForUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // The update check runs on a background thread so the menu click returns at once.
      Thread checkForUpdatesThread = new Thread(delegate()
      {
        ProductUpdate.CheckForUpdates(true, true);
      })
      { IsBackground = true };
      checkForUpdatesThread.Start();
    }

    private void activateTheProductToolStripMenuItem_Click(object sender, EventArgs e)
    {
      using (ActivationRegistrationDialog activationRegistrationDlg = new ActivationRegistrationDialog())
      {
        //this appears as a hack, but it's not.
        //in order to get focus on the Activation Registration window
        // we have to first cause lose focus by calling ScanManager.Instance.InterruptScan(),
        //that does things like disable the "FocusButton"
        //then can only call ProductActivation.Instance.StartActivationKeyRegistration
        //and it will work.
        ScanManager.Instance.InterruptScan();
        var activationResults = ProductActivation.Instance.StartActivationKeyRegistration(false);
        if (activationResults == true)
        {
          new UserMessage(ProductManagementStrings.SuccessTitle, ProductManagementStrings.ProductActivated, true);
          // After activation the activate item is hidden; with SuspendEncapsulation the scan
          // settings are reset and a rebuild is started, otherwise the upgrade item is shown
          // instead.
          this.activateTheProductToolStripMenuItem.Visible = false;

          if (GlobalsAkin.SuspendEncapsulation)
          {
            DataManager.Instance.ResetDefaultScanSettingsForPaid();
            new UserMessage("Rebuild Required", "Since RALVOTRO has been upgraded, it will now rebuild the indexes.", true);
            OpenScanSettings(false, true, true);
          }
          else
          {
            this.activateUpgradeToolStripMenuItem.Visible = true;
          }
        }
        else
        {
          new UserMessage(ProductManagementStrings.ErrorTitle, ProductManagementStrings.NotActivactedError, true);
        }
      }
    }

    private void txtFindTopics_Click(object sender, EventArgs e)
    {
      // A zero handle means the global mouse hook is not installed yet, so repeated clicks do not
      // install it twice.
      if (GlobalMouseKeyboardHooker.HookHandle == 0)
      {
        GlobalMouseKeyboardHooker.HookToGlobalMouseEvents();
      }
    }

    private void panelFormBody_Click(object sender, EventArgs e)
    {
      if (GlobalMouseKeyboardHooker.HookHandle == 0)
      {
        GlobalMouseKeyboardHooker.HookToGlobalMouseEvents();
      }
    }

    private void viewDocumentationOnlineToolStripMenuItem_Click(object sender, EventArgs e)
    {
      Thread helpThread = new Thread(delegate()
      {
        ProcessStartInfo sInfo = new ProcessStartInfo();
        // Mono throws Win32Exception when no browser opener is installed; told as Buy Pro tells it.
        try { Process.Start("http://vendor.example/ralvotro/Documentation.aspx"); }
        catch (Win32Exception) { new UserMessage(ProductManagementStrings.ErrorTitle, ProductManagementStrings.NoBrowserError, true).Dispose(); }
      })
      { IsBackground = true };
      helpThread.Start();
    }

    private void chkExpandContract_CheckedChanged(object sender, EventArgs e)
    {
    }

    private void radioSortByDate_CheckedChanged(object sender, EventArgs e)
    {
    }

    private void radioSortBySimilarity_CheckedChanged(object sender, EventArgs e)
    {
    }

    private void btnBrowse2_MouseEnter(object sender, EventArgs e)
    {
      this.btnBrowse.ImageIndex = 1;
    }

    private void btnBrowse2_MouseLeave(object sender, EventArgs e)
    {
      this.btnBrowse.ImageIndex = 0;
    }

    private void btnBrowse2_Click(object sender, EventArgs e)
    {
      // If a scan was paused, the UI thread waits 300 ms before opening the browse window.
      var pausedScan = PauseScanAndStartTimer();
      if (pausedScan)
      {
        Thread.Sleep(new TimeSpan(0, 0, 0, 0, 300));
      }

      var browseTopicsForm = new BrowseTopicsForm();
      browseTopicsForm.Show(this);
    }

    private void panel2_Paint(object sender, PaintEventArgs e)
    {

    }

    private void buyProToolStripMenuItem_Click(object sender, EventArgs e)
    {
      Thread storeThread = new Thread(delegate()
      {
        UserMessage userMessage = null;
        try
        {
          Process.Start("https://www.vendor.example/OnlineStore/Default.aspx");
        }
        catch (System.ComponentModel.Win32Exception winEx)
        {
          // This one Win32 error code is shown as the no-browser message; every other failure,
          // including non-Win32 exceptions, gets the cannot-access-store message.
          if (winEx.ErrorCode == -2147467259)
          {
            userMessage = new UserMessage(ProductManagementStrings.ErrorTitle, ProductManagementStrings.NoBrowserError, true);
            userMessage.Dispose();
          }
          else
          {
            userMessage = new UserMessage(ProductManagementStrings.ErrorTitle, ProductManagementStrings.CannotAccessStoreError, true);
            userMessage.Dispose();
          }
        }
        catch (Exception)
        {
          userMessage = new UserMessage(ProductManagementStrings.ErrorTitle, ProductManagementStrings.CannotAccessStoreError, true);
          userMessage.Dispose();
        }
      })
      { IsBackground = true };
      storeThread.Start();
    }

    private void activateUpgradeToolStripMenuItem_Click(object sender, EventArgs e)
    {
      ScanManager.Instance.InterruptScan();
      // As in Activate Product, the dialog is the engine's key prompt while it exists.
      bool activationResults;
      using (ActivationRegistrationDialog activationRegistrationDlg = new ActivationRegistrationDialog())
      {
        activationResults = ProductActivation.Instance.StartActivationKeyRegistration(true);
      }
      // On success without SuspendEncapsulation nothing visible changes; only with it are the
      // activate, upgrade and buy items hidden and the indexes rebuilt.
      if (activationResults == true)
      {
        if (GlobalsAkin.SuspendEncapsulation)
        {
          new UserMessage(ProductManagementStrings.SuccessTitle, ProductManagementStrings.ProductActivated, true);
          this.activateTheProductToolStripMenuItem.Visible = false;
          this.activateUpgradeToolStripMenuItem.Visible = false;
          this.buyProToolStripMenuItem.Visible = false;
          DataManager.Instance.ResetDefaultScanSettingsForPaid();
          new UserMessage("Rebuild Required", "Since RALVOTRO has been upgraded it will now rebuild the indexes.", true);
          OpenScanSettings(false, true, true);
        }
      }
      else
      {
        new UserMessage(ProductManagementStrings.ErrorTitle, ProductManagementStrings.NotUpgradedError, true);
      }


    }

    private void lblNameResults_MouseEnter(object sender, EventArgs e)
    {
      // Stopping and restarting the timer around each tab entry makes its delay count from the
      // latest tab the mouse entered.
      menuTempSelectTimer.Stop();
      this.searchResultControlToMakeVisible = this.nameSearchResultsControl;
      resultTab_MouseEnter(sender, e);
      menuTempSelectTimer.Start();
    }

    private void lblContentResults_MouseEnter(object sender, EventArgs e)
    {
      menuTempSelectTimer.Stop();
      this.searchResultControlToMakeVisible = this.contentSearchResultsControl;
      resultTab_MouseEnter(sender, e);
      menuTempSelectTimer.Start();
    }

    private void lblEmailResults_MouseEnter(object sender, EventArgs e)
    {
      menuTempSelectTimer.Stop();
      this.searchResultControlToMakeVisible = this.emailToFromSearchResultsControl;
      resultTab_MouseEnter(sender, e);
      menuTempSelectTimer.Start();
    }

    private void lblKeywordResults_MouseEnter(object sender, EventArgs e)
    {
      menuTempSelectTimer.Stop();
      this.searchResultControlToMakeVisible = this.keyWordSearchResultsControl;
      resultTab_MouseEnter(sender, e);
      menuTempSelectTimer.Start();
    }

    /// <summary>
    /// Shows only the pane equal to controlToMakeVisible and hides the rest; a control not in
    /// resultPaneControls, or null, leaves every pane hidden.
    /// </summary>
    private void ToggleVisibleResultsPane(TopicsItemsSplitPanelControl controlToMakeVisible)
    {
      foreach (var itemPanel in this.resultPaneControls)
      {
        if (itemPanel == controlToMakeVisible)
        {
          itemPanel.Visible = true;
        }
        else
        {
          itemPanel.Visible = false;
        }
      }
    }

    private void hangsWhenClickingDocumentToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // The message file is looked for beside the executable first.
      var rtfPath = Application.StartupPath + "\\UserMessageWin8Office2013.rtf";
      if (File.Exists(rtfPath))
      {
        UserMessageRichText userMessage = new UserMessageRichText(new Point(0, 0), rtfPath, "Office 2013 Document Preview Hangs");
        userMessage.Show();
      }
      else
      {
        // Falls back to a second path built from the system drive and the current user name; if
        // neither file exists nothing is shown.
        rtfPath = DataManager.Instance.SystemDrive +"\\Users\\" + Environment.UserName + "\\Documents\\Visual Studio 2013\\Projects\\aKin_2012\\AkinApp\\Forms\\UserMessageWin8Office2013.rtf";

        if (File.Exists(rtfPath))
        {
          UserMessageRichText userMessage = new UserMessageRichText(new Point(0, 0), rtfPath, "Office 2013 Document Preview Hangs");
          userMessage.Show();
        }
      }
    }

    private void applicationCrashesOrWontStartToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.OpenOnlineHelpDoc("http://vendor.example/ralvotro/Documentation.aspx#CrashWontStart");
    }

    private void outlookHangsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.OpenOnlineHelpDoc("http://vendor.example/ralvotro/Documentation.aspx#OutlookHangs");
    }

    private void OpenOnlineHelpDoc(string url)
    {
      // A null or empty url does nothing; otherwise the browser is started on a background thread
      // so the UI does not wait for the launch.
      if (!string.IsNullOrEmpty(url))
      {
        Thread helpThread = new Thread(delegate()
        {
          ProcessStartInfo sInfo = new ProcessStartInfo();
          try { Process.Start(url); }
          catch (Win32Exception) { new UserMessage(ProductManagementStrings.ErrorTitle, ProductManagementStrings.NoBrowserError, true).Dispose(); }
        })
        { IsBackground = true };
        helpThread.Start();
      }
    }

    private void autoupdateNotWorkingToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.OpenOnlineHelpDoc("http://vendor.example/ralvotro/Documentation.aspx#AutoUpdateNotWorking");
    }

    private void fuzzyContentNotIndexingOnAllSupportedFileTypesToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.OpenOnlineHelpDoc("http://vendor.example/ralvotro/Documentation.aspx#CantGetAllFuzzyContent");
    }

    private void pictureBoxAppStatus_Click(object sender, EventArgs e)
    {

    }

    public Point GetAppStatusPanelScreenLocation()
    {
      // pictureBoxAppStatus sits inside panelFormBody, so its location is converted through that
      // panel rather than through the form.
      return this.panelFormBody.PointToScreen(this.pictureBoxAppStatus.Location);
    }

    private void privateCloudSettingsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      PrivateCloudSettings privateCloudSettings = new PrivateCloudSettings();
      privateCloudSettings.Show();
    }

    private void openPlaylistToolStripMenuItem_Click_1(object sender, EventArgs e)
    {
      StickySurfaceForm ssf = new StickySurfaceForm(null, DataAccess.Instance, this.SetSelectedItem, AkinWCFService.GetRegisteredOpenItems, this.ShowInTaskbar);
      // MainForm is set before OpenPlaylistClickHandle runs, so the surface already knows its
      // owner window when the playlist opens.
      ssf.MainForm = this;
      ssf.OpenPlaylistClickHandle();
    }

    private void btnAddSearchSource_Click(object sender, EventArgs e)
    {

      // Processing is paused so the noise analysis and scanning do not run at the same time; it is
      // resumed only after both copies finish.
      ScanManager.Instance.PauseProcessing();
      try
      {
      SampleAnalysisResult noiseAnalysis = SearchIndexManager.SearchIndex.RunNoiseAnalysis(true);

      // Each copy is preceded by a message box, so the user can paste the high-frequency results
      // before the second copy overwrites the clipboard.
      MessageBox.Show("Copying high feq results to clipboard.");
      StringBuilder sb = new StringBuilder(100000);
      sb.Append("TEXT\tDOMAIN\tNoise Score\tOccurrCount\r\n");
      foreach (var sample in noiseAnalysis.HighFrequencyLongTextSamples)
      {
        // Quotes are replaced before spaces and the tokens contain neither, so each sample stays
        // one tab-separated field; for example, a b "c" becomes
        // a[{SPCE}]b[{SPCE}][{DBLQTE}]c[{DBLQTE}].
        sb.Append(sample.Text.Replace("\"", "[{DBLQTE}]").Replace(" ", "[{SPCE}]") + "\t" + sample.SampleDomain + "\t" + sample.ProbableNoiseScore + "\t" + sample.Occurrences.Count + "\r\n");
      }
      Clipboard.SetText(sb.ToString());

      MessageBox.Show("Copying low feq results to clipboard.");
      // The same builder is cleared and reused for the low-frequency table, with the same header
      // and row format.
      sb.Clear();
      sb.Append("TEXT\tDOMAIN\tNoise Score\tOccurrCount\r\n");
      foreach (var sample in noiseAnalysis.LowFrequencyShortTextSamples)
      {
        sb.Append(sample.Text.Replace("\"", "[{DBLQTE}]").Replace(" ", "[{SPCE}]") + "\t" + sample.SampleDomain + "\t" + sample.ProbableNoiseScore + "\t" + sample.Occurrences.Count + "\r\n");
      }
      Clipboard.SetText(sb.ToString());
      }
      finally
      {
        ScanManager.Instance.ResumeProcessing();
      }
    }

    private void scanSettingsNewToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // SaveSettingsHandler is passed in so the settings window can persist database settings when
      // it saves.
      ScanItemsNew scanSettingsForm = new ScanItemsNew(false, false, DataManager.Instance.CoreSettings, Program.AppUISettings, Program.OutlookSettings, Program.webBrowserSettings, null, SaveSettingsHandler);

      scanSettingsForm.Show();
    }

    private void SaveSettingsHandler()
    {
      DataManager.Instance.SaveDatabaseSettings();
    }

    private void directoryCompareToolToolStripMenuItem_Click(object sender, EventArgs e)
    {
      DirectoryAnalysisToolForm daf = new DirectoryAnalysisToolForm();
      daf.ShowDialog();

    }

    private void btnDeepSearch_Click(object sender, EventArgs e)
    {
      DeepDocumentSearchForm ddsf = new DeepDocumentSearchForm(string.Empty, string.Empty, 20, false, string.Empty);
      ddsf.Show();
    }

    protected override void Dispose(bool disposing)
    {
      // Disposes the designer components container only on an explicit dispose, not from a
      // finalizer, and then lets the base form release its own resources.
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
