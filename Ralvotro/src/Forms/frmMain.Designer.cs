namespace DorneRix.Ralvotro.Forms
{
  public partial class frmMain
  {
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
      this.btnSearch = new System.Windows.Forms.Button();
      this.txtFindTopics = new System.Windows.Forms.TextBox();
      this.btnBrowse = new System.Windows.Forms.Button();
      this.imageListBrowse2 = new System.Windows.Forms.ImageList(this.components);
      this.btnFilter = new System.Windows.Forms.Button();
      this.lblKeywordResults = new System.Windows.Forms.Label();
      this.lblEmailResults = new System.Windows.Forms.Label();
      this.lblContentResults = new System.Windows.Forms.Label();
      this.lblNameResults = new System.Windows.Forms.Label();
      this.lblRecentItems = new System.Windows.Forms.Label();
      this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.openPlaylistToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.testModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.scanForNewFilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.scanSettingsNewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.privateCloudSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.shutdownEndsTheAKinProcessToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.viewDocumentationOnlineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.troubleshootingTopicsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.windows8AndMSOffice2013ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.hangsWhenClickingDocumentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.applicationCrashesOrWontStartToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.outlookHangsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.autoupdateNotWorkingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.fuzzyContentNotIndexingOnAllSupportedFileTypesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.checkForUpdatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.activateTheProductToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.activateUpgradeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.buyProToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.menuStripMain = new System.Windows.Forms.MenuStrip();
      this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.directoryCompareToolToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.smallImagesList = new System.Windows.Forms.ImageList(this.components);
      this.menuImagesList = new System.Windows.Forms.ImageList(this.components);
      this.panelResults = new System.Windows.Forms.Panel();
      this.panelBusyWithOperation = new System.Windows.Forms.Panel();
      this.loadingGIF = new System.Windows.Forms.PictureBox();
      this.lblOperationMessage = new System.Windows.Forms.Label();
      this.lblOperationHeader = new System.Windows.Forms.Label();
      this.searchingGif1 = new System.Windows.Forms.PictureBox();
      this.panel1 = new System.Windows.Forms.Panel();
      this.panel2 = new System.Windows.Forms.Panel();
      this.rtfToPlainText = new System.Windows.Forms.RichTextBox();
      this.btnAddSearchSource = new System.Windows.Forms.Button();
      this.txtMouseY = new System.Windows.Forms.TextBox();
      this.txtMouseX = new System.Windows.Forms.TextBox();
      this.cmbSearchSource = new System.Windows.Forms.ComboBox();
      this.pictureBoxAppStatus = new System.Windows.Forms.PictureBox();
      this.searchingGif2 = new System.Windows.Forms.PictureBox();
      this.searchingGif3 = new System.Windows.Forms.PictureBox();
      this.searchingGif4 = new System.Windows.Forms.PictureBox();
      this.panelMenuButtons = new System.Windows.Forms.Panel();
      this.btnDeepSearch = new System.Windows.Forms.Button();
      this.lblEmailSubLabel = new System.Windows.Forms.Label();
      this.panelFormBody.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
      this.panelHeader.SuspendLayout();
      this.menuStripMain.SuspendLayout();
      this.panelBusyWithOperation.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.loadingGIF)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.searchingGif1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAppStatus)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.searchingGif2)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.searchingGif3)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.searchingGif4)).BeginInit();
      this.panelMenuButtons.SuspendLayout();
      this.SuspendLayout();
      // 
      // panelFormBody
      // 
      this.panelFormBody.Controls.Add(this.lblEmailSubLabel);
      this.panelFormBody.Controls.Add(this.panelMenuButtons);
      this.panelFormBody.Controls.Add(this.lblRecentItems);
      this.panelFormBody.Controls.Add(this.searchingGif4);
      this.panelFormBody.Controls.Add(this.searchingGif3);
      this.panelFormBody.Controls.Add(this.searchingGif2);
      this.panelFormBody.Controls.Add(this.searchingGif1);
      this.panelFormBody.Controls.Add(this.btnAddSearchSource);
      this.panelFormBody.Controls.Add(this.pictureBoxAppStatus);
      this.panelFormBody.Controls.Add(this.cmbSearchSource);
      this.panelFormBody.Controls.Add(this.txtMouseY);
      this.panelFormBody.Controls.Add(this.txtMouseX);
      this.panelFormBody.Controls.Add(this.rtfToPlainText);
      this.panelFormBody.Controls.Add(this.panelResults);
      this.panelFormBody.Controls.Add(this.lblKeywordResults);
      this.panelFormBody.Controls.Add(this.lblEmailResults);
      this.panelFormBody.Controls.Add(this.lblContentResults);
      this.panelFormBody.Controls.Add(this.lblNameResults);
      this.panelFormBody.Controls.Add(this.btnSearch);
      this.panelFormBody.Controls.Add(this.txtFindTopics);
      this.panelFormBody.Controls.Add(this.menuStripMain);
      this.panelFormBody.Size = new System.Drawing.Size(1196, 826);
      // 
      // lblFormTitle
      // 
      this.lblFormTitle.Text = "frmNewMain";
      // 
      // btnSearch
      // 
      this.btnSearch.BackgroundImage = global::DorneRix.Ralvotro.Properties.Resources.Search3;
      this.btnSearch.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
      this.btnSearch.Location = new System.Drawing.Point(266, 26);
      this.btnSearch.Name = "btnSearch";
      this.btnSearch.Size = new System.Drawing.Size(26, 22);
      this.btnSearch.TabIndex = 29;
      this.btnSearch.UseVisualStyleBackColor = true;
      this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
      // 
      // txtFindTopics
      // 
      this.txtFindTopics.BackColor = System.Drawing.Color.White;
      this.txtFindTopics.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.txtFindTopics.ForeColor = System.Drawing.Color.Gray;
      this.txtFindTopics.Location = new System.Drawing.Point(3, 27);
      this.txtFindTopics.Name = "txtFindTopics";
      this.txtFindTopics.Size = new System.Drawing.Size(263, 20);
      this.txtFindTopics.TabIndex = 28;
      this.txtFindTopics.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
      this.txtFindTopics.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtFindTopics_KeyDown);
      this.txtFindTopics.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
      this.txtFindTopics.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
      this.txtFindTopics.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
      // 
      // btnBrowse
      // 
      this.btnBrowse.BackColor = System.Drawing.Color.Transparent;
      this.btnBrowse.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
      this.btnBrowse.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
      this.btnBrowse.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(221)))), ((int)(((byte)(226)))), ((int)(((byte)(242)))));
      this.btnBrowse.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnBrowse.Font = new System.Drawing.Font("Calisto MT", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.btnBrowse.ImageIndex = 0;
      this.btnBrowse.ImageList = this.imageListBrowse2;
      this.btnBrowse.Location = new System.Drawing.Point(0, 0);
      this.btnBrowse.Name = "btnBrowse";
      this.btnBrowse.Size = new System.Drawing.Size(26, 26);
      this.btnBrowse.TabIndex = 43;
      this.btnBrowse.UseVisualStyleBackColor = false;
      this.btnBrowse.Click += new System.EventHandler(this.btnBrowse2_Click);
      // 
      // imageListBrowse2
      // 
      this.imageListBrowse2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListBrowse2.ImageStream")));
      this.imageListBrowse2.TransparentColor = System.Drawing.Color.Transparent;
      this.imageListBrowse2.Images.SetKeyName(0, "Inversion3D_25X25.png");
      this.imageListBrowse2.Images.SetKeyName(1, "Inversion3D_25X25_Hover.png");
      this.imageListBrowse2.Images.SetKeyName(2, "FilterIcon.png");
      this.imageListBrowse2.Images.SetKeyName(3, "FilterSelectedIcon.png");
      this.imageListBrowse2.Images.SetKeyName(4, "DeepSearch25X25.png");
      // 
      // btnFilter
      // 
      this.btnFilter.BackColor = System.Drawing.Color.Transparent;
      this.btnFilter.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
      this.btnFilter.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
      this.btnFilter.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(221)))), ((int)(((byte)(226)))), ((int)(((byte)(242)))));
      this.btnFilter.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnFilter.Font = new System.Drawing.Font("Calisto MT", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.btnFilter.ImageIndex = 2;
      this.btnFilter.ImageList = this.imageListBrowse2;
      this.btnFilter.Location = new System.Drawing.Point(24, 0);
      this.btnFilter.Name = "btnFilter";
      this.btnFilter.Size = new System.Drawing.Size(26, 26);
      this.btnFilter.TabIndex = 44;
      this.btnFilter.UseVisualStyleBackColor = false;
      this.btnFilter.Click += new System.EventHandler(this.lblFilters_Click);
      this.btnFilter.MouseEnter += new System.EventHandler(this.lblFilters_MouseEnter);
      this.btnFilter.MouseLeave += new System.EventHandler(this.lblFilters_MouseLeave);
      this.btnFilter.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblFilters_MouseMove);
      // 
      // lblKeywordResults
      // 
      this.lblKeywordResults.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(233)))), ((int)(((byte)(244)))));
      this.lblKeywordResults.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblKeywordResults.Location = new System.Drawing.Point(726, 50);
      this.lblKeywordResults.Name = "lblKeywordResults";
      this.lblKeywordResults.Size = new System.Drawing.Size(240, 28);
      this.lblKeywordResults.TabIndex = 48;
      this.lblKeywordResults.Text = "Keyword Tag Results (  0  )";
      this.lblKeywordResults.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.lblKeywordResults.Click += new System.EventHandler(this.lblKeywordResults_Click);
      this.lblKeywordResults.MouseLeave += new System.EventHandler(this.resultTab_MouseLeave);
      // 
      // lblEmailResults
      // 
      this.lblEmailResults.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(233)))), ((int)(((byte)(244)))));
      this.lblEmailResults.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblEmailResults.Location = new System.Drawing.Point(485, 50);
      this.lblEmailResults.Name = "lblEmailResults";
      this.lblEmailResults.Size = new System.Drawing.Size(240, 28);
      this.lblEmailResults.TabIndex = 47;
      this.lblEmailResults.Text = "Emails-                             (  0  )";
      this.lblEmailResults.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.lblEmailResults.Click += new System.EventHandler(this.lblEmailResults_Click);
      this.lblEmailResults.MouseLeave += new System.EventHandler(this.resultTab_MouseLeave);
      // 
      // lblContentResults
      // 
      this.lblContentResults.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(233)))), ((int)(((byte)(244)))));
      this.lblContentResults.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblContentResults.Location = new System.Drawing.Point(244, 50);
      this.lblContentResults.Name = "lblContentResults";
      this.lblContentResults.Size = new System.Drawing.Size(240, 28);
      this.lblContentResults.TabIndex = 46;
      this.lblContentResults.Text = "Content Results (  0  )";
      this.lblContentResults.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.lblContentResults.Click += new System.EventHandler(this.lblContentResults_Click);
      this.lblContentResults.MouseLeave += new System.EventHandler(this.resultTab_MouseLeave);
      // 
      // lblNameResults
      // 
      this.lblNameResults.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(142)))), ((int)(((byte)(189)))), ((int)(((byte)(240)))));
      this.lblNameResults.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblNameResults.ForeColor = System.Drawing.Color.White;
      this.lblNameResults.Location = new System.Drawing.Point(3, 50);
      this.lblNameResults.Name = "lblNameResults";
      this.lblNameResults.Size = new System.Drawing.Size(240, 28);
      this.lblNameResults.TabIndex = 45;
      this.lblNameResults.Text = "Name && Subject Results (  0  )";
      this.lblNameResults.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.lblNameResults.Click += new System.EventHandler(this.lblNameResults_Click);
      this.lblNameResults.MouseLeave += new System.EventHandler(this.resultTab_MouseLeave);
      // 
      // lblRecentItems
      // 
      this.lblRecentItems.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.lblRecentItems.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(106)))), ((int)(((byte)(166)))), ((int)(((byte)(247)))));
      this.lblRecentItems.Font = new System.Drawing.Font("Leelawadee", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblRecentItems.ForeColor = System.Drawing.Color.White;
      this.lblRecentItems.Location = new System.Drawing.Point(1107, 24);
      this.lblRecentItems.Name = "lblRecentItems";
      this.lblRecentItems.Size = new System.Drawing.Size(89, 22);
      this.lblRecentItems.TabIndex = 49;
      this.lblRecentItems.Text = "Recent";
      this.lblRecentItems.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.lblRecentItems.Click += new System.EventHandler(this.lblRecentItems_Click);
      this.lblRecentItems.MouseEnter += new System.EventHandler(this.lblRecentItems_MouseEnter);
      this.lblRecentItems.MouseLeave += new System.EventHandler(this.lblRecentItems_MouseLeave);
      this.lblRecentItems.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblRecentItems_MouseMove);
      // 
      // settingsToolStripMenuItem
      // 
      this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openPlaylistToolStripMenuItem,
            this.testModeToolStripMenuItem,
            this.scanForNewFilesToolStripMenuItem,
            this.scanSettingsNewToolStripMenuItem,
            this.privateCloudSettingsToolStripMenuItem,
            this.optionsToolStripMenuItem,
            this.shutdownEndsTheAKinProcessToolStripMenuItem});
      this.settingsToolStripMenuItem.Font = new System.Drawing.Font("Calibri", 9F);
      this.settingsToolStripMenuItem.ForeColor = System.Drawing.Color.Black;
      this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
      this.settingsToolStripMenuItem.Size = new System.Drawing.Size(81, 20);
      this.settingsToolStripMenuItem.Text = "Application";
      // 
      // openPlaylistToolStripMenuItem
      // 
      this.openPlaylistToolStripMenuItem.Name = "openPlaylistToolStripMenuItem";
      this.openPlaylistToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
      this.openPlaylistToolStripMenuItem.Text = "Open Playlist";
      this.openPlaylistToolStripMenuItem.Click += new System.EventHandler(this.openPlaylistToolStripMenuItem_Click_1);
      // 
      // testModeToolStripMenuItem
      // 
      this.testModeToolStripMenuItem.CheckOnClick = true;
      this.testModeToolStripMenuItem.Name = "testModeToolStripMenuItem";
      this.testModeToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
      this.testModeToolStripMenuItem.Text = "Test Mode (Test File Dir)";
      this.testModeToolStripMenuItem.Visible = false;
      this.testModeToolStripMenuItem.Click += new System.EventHandler(this.testModeToolStripMenuItem_CheckedChanged);
      // 
      // scanForNewFilesToolStripMenuItem
      // 
      this.scanForNewFilesToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F);
      this.scanForNewFilesToolStripMenuItem.Name = "scanForNewFilesToolStripMenuItem";
      this.scanForNewFilesToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
      this.scanForNewFilesToolStripMenuItem.Text = "Scan Settings";
      this.scanForNewFilesToolStripMenuItem.Click += new System.EventHandler(this.scanForNewFilesToolStripMenuItem_Click);
      // 
      // scanSettingsNewToolStripMenuItem
      // 
      this.scanSettingsNewToolStripMenuItem.Name = "scanSettingsNewToolStripMenuItem";
      this.scanSettingsNewToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
      this.scanSettingsNewToolStripMenuItem.Text = "Scan Settings New";
      this.scanSettingsNewToolStripMenuItem.Visible = false;
      this.scanSettingsNewToolStripMenuItem.Click += new System.EventHandler(this.scanSettingsNewToolStripMenuItem_Click);
      // 
      // privateCloudSettingsToolStripMenuItem
      // 
      this.privateCloudSettingsToolStripMenuItem.Name = "privateCloudSettingsToolStripMenuItem";
      this.privateCloudSettingsToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
      this.privateCloudSettingsToolStripMenuItem.Text = "Private Cloud Settings";
      this.privateCloudSettingsToolStripMenuItem.Visible = false;
      this.privateCloudSettingsToolStripMenuItem.Click += new System.EventHandler(this.privateCloudSettingsToolStripMenuItem_Click);
      // 
      // optionsToolStripMenuItem
      // 
      this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
      this.optionsToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
      this.optionsToolStripMenuItem.Text = "Options";
      this.optionsToolStripMenuItem.Click += new System.EventHandler(this.optionsToolStripMenuItem_Click);
      // 
      // shutdownEndsTheAKinProcessToolStripMenuItem
      // 
      this.shutdownEndsTheAKinProcessToolStripMenuItem.Name = "shutdownEndsTheAKinProcessToolStripMenuItem";
      this.shutdownEndsTheAKinProcessToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
      this.shutdownEndsTheAKinProcessToolStripMenuItem.Text = "Shutdown";
      this.shutdownEndsTheAKinProcessToolStripMenuItem.Click += new System.EventHandler(this.shutdownEndsTheAKinProcessToolStripMenuItem_Click);
      // 
      // toolStripMenuItem1
      // 
      this.toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewDocumentationOnlineToolStripMenuItem,
            this.troubleshootingTopicsToolStripMenuItem,
            this.checkForUpdatesToolStripMenuItem,
            this.activateTheProductToolStripMenuItem,
            this.activateUpgradeToolStripMenuItem,
            this.aboutToolStripMenuItem,
            this.buyProToolStripMenuItem});
      this.toolStripMenuItem1.Font = new System.Drawing.Font("Calibri", 9F);
      this.toolStripMenuItem1.ForeColor = System.Drawing.Color.Black;
      this.toolStripMenuItem1.Name = "toolStripMenuItem1";
      this.toolStripMenuItem1.Size = new System.Drawing.Size(45, 20);
      this.toolStripMenuItem1.Text = "Help";
      // 
      // viewDocumentationOnlineToolStripMenuItem
      // 
      this.viewDocumentationOnlineToolStripMenuItem.Name = "viewDocumentationOnlineToolStripMenuItem";
      this.viewDocumentationOnlineToolStripMenuItem.Size = new System.Drawing.Size(217, 22);
      this.viewDocumentationOnlineToolStripMenuItem.Text = "Online Documentation";
      this.viewDocumentationOnlineToolStripMenuItem.Click += new System.EventHandler(this.viewDocumentationOnlineToolStripMenuItem_Click);
      // 
      // troubleshootingTopicsToolStripMenuItem
      // 
      this.troubleshootingTopicsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.windows8AndMSOffice2013ToolStripMenuItem,
            this.applicationCrashesOrWontStartToolStripMenuItem,
            this.outlookHangsToolStripMenuItem,
            this.autoupdateNotWorkingToolStripMenuItem,
            this.fuzzyContentNotIndexingOnAllSupportedFileTypesToolStripMenuItem});
      this.troubleshootingTopicsToolStripMenuItem.Name = "troubleshootingTopicsToolStripMenuItem";
      this.troubleshootingTopicsToolStripMenuItem.Size = new System.Drawing.Size(217, 22);
      this.troubleshootingTopicsToolStripMenuItem.Text = "Troubleshooting Topics";
      // 
      // windows8AndMSOffice2013ToolStripMenuItem
      // 
      this.windows8AndMSOffice2013ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.hangsWhenClickingDocumentToolStripMenuItem});
      this.windows8AndMSOffice2013ToolStripMenuItem.Name = "windows8AndMSOffice2013ToolStripMenuItem";
      this.windows8AndMSOffice2013ToolStripMenuItem.Size = new System.Drawing.Size(363, 22);
      this.windows8AndMSOffice2013ToolStripMenuItem.Text = "Windows 8/10 and MS Office 2013/2016";
      // 
      // hangsWhenClickingDocumentToolStripMenuItem
      // 
      this.hangsWhenClickingDocumentToolStripMenuItem.Name = "hangsWhenClickingDocumentToolStripMenuItem";
      this.hangsWhenClickingDocumentToolStripMenuItem.Size = new System.Drawing.Size(242, 22);
      this.hangsWhenClickingDocumentToolStripMenuItem.Text = "Hangs when clicking document";
      this.hangsWhenClickingDocumentToolStripMenuItem.Click += new System.EventHandler(this.hangsWhenClickingDocumentToolStripMenuItem_Click);
      // 
      // applicationCrashesOrWontStartToolStripMenuItem
      // 
      this.applicationCrashesOrWontStartToolStripMenuItem.Name = "applicationCrashesOrWontStartToolStripMenuItem";
      this.applicationCrashesOrWontStartToolStripMenuItem.Size = new System.Drawing.Size(363, 22);
      this.applicationCrashesOrWontStartToolStripMenuItem.Text = "Application crashes or wont start";
      this.applicationCrashesOrWontStartToolStripMenuItem.Click += new System.EventHandler(this.applicationCrashesOrWontStartToolStripMenuItem_Click);
      // 
      // outlookHangsToolStripMenuItem
      // 
      this.outlookHangsToolStripMenuItem.Name = "outlookHangsToolStripMenuItem";
      this.outlookHangsToolStripMenuItem.Size = new System.Drawing.Size(363, 22);
      this.outlookHangsToolStripMenuItem.Text = "Outlook hangs";
      this.outlookHangsToolStripMenuItem.Click += new System.EventHandler(this.outlookHangsToolStripMenuItem_Click);
      // 
      // autoupdateNotWorkingToolStripMenuItem
      // 
      this.autoupdateNotWorkingToolStripMenuItem.Name = "autoupdateNotWorkingToolStripMenuItem";
      this.autoupdateNotWorkingToolStripMenuItem.Size = new System.Drawing.Size(363, 22);
      this.autoupdateNotWorkingToolStripMenuItem.Text = "Auto-update not working";
      this.autoupdateNotWorkingToolStripMenuItem.Click += new System.EventHandler(this.autoupdateNotWorkingToolStripMenuItem_Click);
      // 
      // fuzzyContentNotIndexingOnAllSupportedFileTypesToolStripMenuItem
      // 
      this.fuzzyContentNotIndexingOnAllSupportedFileTypesToolStripMenuItem.Name = "fuzzyContentNotIndexingOnAllSupportedFileTypesToolStripMenuItem";
      this.fuzzyContentNotIndexingOnAllSupportedFileTypesToolStripMenuItem.Size = new System.Drawing.Size(363, 22);
      this.fuzzyContentNotIndexingOnAllSupportedFileTypesToolStripMenuItem.Text = "Fuzzy content not indexing on all supported file types";
      this.fuzzyContentNotIndexingOnAllSupportedFileTypesToolStripMenuItem.Click += new System.EventHandler(this.fuzzyContentNotIndexingOnAllSupportedFileTypesToolStripMenuItem_Click);
      // 
      // checkForUpdatesToolStripMenuItem
      // 
      this.checkForUpdatesToolStripMenuItem.Name = "checkForUpdatesToolStripMenuItem";
      this.checkForUpdatesToolStripMenuItem.Size = new System.Drawing.Size(217, 22);
      this.checkForUpdatesToolStripMenuItem.Text = "Check for Updates";
      this.checkForUpdatesToolStripMenuItem.Click += new System.EventHandler(this.checkForUpdatesToolStripMenuItem_Click);
      // 
      // activateTheProductToolStripMenuItem
      // 
      this.activateTheProductToolStripMenuItem.Name = "activateTheProductToolStripMenuItem";
      this.activateTheProductToolStripMenuItem.Size = new System.Drawing.Size(217, 22);
      this.activateTheProductToolStripMenuItem.Text = "Activate Product";
      this.activateTheProductToolStripMenuItem.Click += new System.EventHandler(this.activateTheProductToolStripMenuItem_Click);
      // 
      // activateUpgradeToolStripMenuItem
      // 
      this.activateUpgradeToolStripMenuItem.Name = "activateUpgradeToolStripMenuItem";
      this.activateUpgradeToolStripMenuItem.Size = new System.Drawing.Size(217, 22);
      this.activateUpgradeToolStripMenuItem.Text = "Activate Upgrade";
      this.activateUpgradeToolStripMenuItem.Visible = false;
      this.activateUpgradeToolStripMenuItem.Click += new System.EventHandler(this.activateUpgradeToolStripMenuItem_Click);
      // 
      // aboutToolStripMenuItem
      // 
      this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
      this.aboutToolStripMenuItem.Size = new System.Drawing.Size(217, 22);
      this.aboutToolStripMenuItem.Text = "About";
      this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
      // 
      // buyProToolStripMenuItem
      // 
      this.buyProToolStripMenuItem.Name = "buyProToolStripMenuItem";
      this.buyProToolStripMenuItem.Size = new System.Drawing.Size(217, 22);
      this.buyProToolStripMenuItem.Text = "BUY RALVOTRO HyperSearch Pro";
      this.buyProToolStripMenuItem.Visible = false;
      this.buyProToolStripMenuItem.Click += new System.EventHandler(this.buyProToolStripMenuItem_Click);
      // 
      // menuStripMain
      // 
      this.menuStripMain.BackColor = System.Drawing.Color.WhiteSmoke;
      this.menuStripMain.BackgroundImage = global::DorneRix.Ralvotro.Properties.Resources.SearchBrowsePanelBackground2;
      this.menuStripMain.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
      this.menuStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.settingsToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.toolStripMenuItem1});
      this.menuStripMain.Location = new System.Drawing.Point(0, 0);
      this.menuStripMain.Name = "menuStripMain";
      this.menuStripMain.Size = new System.Drawing.Size(1196, 24);
      this.menuStripMain.TabIndex = 26;
      this.menuStripMain.Text = "menuStrip1";
      // 
      // toolsToolStripMenuItem
      // 
      this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.directoryCompareToolToolStripMenuItem});
      this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
      this.toolsToolStripMenuItem.Size = new System.Drawing.Size(48, 20);
      this.toolsToolStripMenuItem.Text = "Tools";
      // 
      // directoryCompareToolToolStripMenuItem
      // 
      this.directoryCompareToolToolStripMenuItem.Name = "directoryCompareToolToolStripMenuItem";
      this.directoryCompareToolToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
      this.directoryCompareToolToolStripMenuItem.Text = "Directory Compare Tool";
      this.directoryCompareToolToolStripMenuItem.Click += new System.EventHandler(this.directoryCompareToolToolStripMenuItem_Click);
      // 
      // smallImagesList
      // 
      this.smallImagesList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("smallImagesList.ImageStream")));
      this.smallImagesList.TransparentColor = System.Drawing.Color.Transparent;
      this.smallImagesList.Images.SetKeyName(0, "GrayArrowUp_20x17.png");
      this.smallImagesList.Images.SetKeyName(1, "GrayArrowDown_20x17.png");
      this.smallImagesList.Images.SetKeyName(2, "SortBySimilarity_20x17.png");
      this.smallImagesList.Images.SetKeyName(3, "SortByDate_20x17.png");
      // 
      // menuImagesList
      // 
      this.menuImagesList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("menuImagesList.ImageStream")));
      this.menuImagesList.TransparentColor = System.Drawing.Color.Transparent;
      this.menuImagesList.Images.SetKeyName(0, "FiltersMenuTest.png");
      this.menuImagesList.Images.SetKeyName(1, "FiltersActiveMenuTest.png");
      this.menuImagesList.Images.SetKeyName(2, "ContentResultsOnly.jpg");
      this.menuImagesList.Images.SetKeyName(3, "ContentResultsOnlySelected.jpg");
      this.menuImagesList.Images.SetKeyName(4, "FiltersMenuTestHighlight.png");
      this.menuImagesList.Images.SetKeyName(5, "FiltersActiveMenuTestHighlight.png");
      this.menuImagesList.Images.SetKeyName(6, "RecentMenuTest.png");
      this.menuImagesList.Images.SetKeyName(7, "RecentMenuTestHighlight.png");
      // 
      // panelResults
      // 
      this.panelResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.panelResults.Location = new System.Drawing.Point(3, 82);
      this.panelResults.Name = "panelResults";
      this.panelResults.Size = new System.Drawing.Size(1190, 741);
      this.panelResults.TabIndex = 50;
      // 
      // panelBusyWithOperation
      // 
      this.panelBusyWithOperation.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.panelBusyWithOperation.Controls.Add(this.loadingGIF);
      this.panelBusyWithOperation.Controls.Add(this.lblOperationMessage);
      this.panelBusyWithOperation.Controls.Add(this.lblOperationHeader);
      this.panelBusyWithOperation.Location = new System.Drawing.Point(263, 150);
      this.panelBusyWithOperation.Name = "panelBusyWithOperation";
      this.panelBusyWithOperation.Size = new System.Drawing.Size(457, 135);
      this.panelBusyWithOperation.TabIndex = 0;
      this.panelBusyWithOperation.Visible = false;
      // 
      // loadingGIF
      // 
      this.loadingGIF.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
      this.loadingGIF.Image = global::DorneRix.Ralvotro.Properties.Resources.Loading3;
      this.loadingGIF.Location = new System.Drawing.Point(211, 78);
      this.loadingGIF.Name = "loadingGIF";
      this.loadingGIF.Size = new System.Drawing.Size(31, 31);
      this.loadingGIF.TabIndex = 2;
      this.loadingGIF.TabStop = false;
      // 
      // lblOperationMessage
      // 
      this.lblOperationMessage.BackColor = System.Drawing.Color.White;
      this.lblOperationMessage.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblOperationMessage.Location = new System.Drawing.Point(12, 28);
      this.lblOperationMessage.Name = "lblOperationMessage";
      this.lblOperationMessage.Size = new System.Drawing.Size(431, 47);
      this.lblOperationMessage.TabIndex = 1;
      this.lblOperationMessage.Text = "Busy with Operation";
      this.lblOperationMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // lblOperationHeader
      // 
      this.lblOperationHeader.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(190)))), ((int)(((byte)(253)))));
      this.lblOperationHeader.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblOperationHeader.Location = new System.Drawing.Point(0, -3);
      this.lblOperationHeader.Name = "lblOperationHeader";
      this.lblOperationHeader.Size = new System.Drawing.Size(457, 24);
      this.lblOperationHeader.TabIndex = 0;
      this.lblOperationHeader.Text = "Busy with Operation";
      this.lblOperationHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // searchingGif1
      // 
      this.searchingGif1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(142)))), ((int)(((byte)(189)))), ((int)(((byte)(240)))));
      this.searchingGif1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
      this.searchingGif1.Image = global::DorneRix.Ralvotro.Properties.Resources.searching1;
      this.searchingGif1.InitialImage = null;
      this.searchingGif1.Location = new System.Drawing.Point(199, 57);
      this.searchingGif1.Name = "searchingGif1";
      this.searchingGif1.Size = new System.Drawing.Size(16, 16);
      this.searchingGif1.TabIndex = 1;
      this.searchingGif1.TabStop = false;
      this.searchingGif1.Visible = false;
      // 
      // panel1
      // 
      this.panel1.BackgroundImage = global::DorneRix.Ralvotro.Properties.Resources.SearchBrowsePanelBackground2;
      this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
      this.panel1.Location = new System.Drawing.Point(1, 27);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(6, 24);
      this.panel1.TabIndex = 0;
      // 
      // panel2
      // 
      this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.panel2.BackgroundImage = global::DorneRix.Ralvotro.Properties.Resources.SearchBrowsePanelBackground2;
      this.panel2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
      this.panel2.Location = new System.Drawing.Point(1199, 27);
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(6, 24);
      this.panel2.TabIndex = 1;
      // 
      // rtfToPlainText
      // 
      this.rtfToPlainText.Location = new System.Drawing.Point(298, 28);
      this.rtfToPlainText.Name = "rtfToPlainText";
      this.rtfToPlainText.Size = new System.Drawing.Size(14, 19);
      this.rtfToPlainText.TabIndex = 51;
      this.rtfToPlainText.Text = "";
      this.rtfToPlainText.Visible = false;
      // 
      // btnAddSearchSource
      // 
      this.btnAddSearchSource.Location = new System.Drawing.Point(702, 24);
      this.btnAddSearchSource.Name = "btnAddSearchSource";
      this.btnAddSearchSource.Size = new System.Drawing.Size(21, 23);
      this.btnAddSearchSource.TabIndex = 55;
      this.btnAddSearchSource.Text = "+";
      this.btnAddSearchSource.UseVisualStyleBackColor = true;
      this.btnAddSearchSource.Visible = false;
      this.btnAddSearchSource.Click += new System.EventHandler(this.btnAddSearchSource_Click);
      // 
      // txtMouseY
      // 
      this.txtMouseY.Location = new System.Drawing.Point(758, 27);
      this.txtMouseY.Name = "txtMouseY";
      this.txtMouseY.Size = new System.Drawing.Size(23, 20);
      this.txtMouseY.TabIndex = 53;
      this.txtMouseY.Visible = false;
      // 
      // txtMouseX
      // 
      this.txtMouseX.Location = new System.Drawing.Point(729, 27);
      this.txtMouseX.Name = "txtMouseX";
      this.txtMouseX.Size = new System.Drawing.Size(23, 20);
      this.txtMouseX.TabIndex = 52;
      this.txtMouseX.Visible = false;
      // 
      // cmbSearchSource
      // 
      this.cmbSearchSource.FormattingEnabled = true;
      this.cmbSearchSource.Location = new System.Drawing.Point(553, 25);
      this.cmbSearchSource.Name = "cmbSearchSource";
      this.cmbSearchSource.Size = new System.Drawing.Size(143, 21);
      this.cmbSearchSource.TabIndex = 54;
      this.cmbSearchSource.Visible = false;
      // 
      // pictureBoxAppStatus
      // 
      this.pictureBoxAppStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.pictureBoxAppStatus.BackgroundImage = global::DorneRix.Ralvotro.Properties.Resources.SearchBrowsePanelBackground2;
      this.pictureBoxAppStatus.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
      this.pictureBoxAppStatus.Location = new System.Drawing.Point(412, 0);
      this.pictureBoxAppStatus.Name = "pictureBoxAppStatus";
      this.pictureBoxAppStatus.Size = new System.Drawing.Size(625, 24);
      this.pictureBoxAppStatus.TabIndex = 56;
      this.pictureBoxAppStatus.TabStop = false;
      this.pictureBoxAppStatus.Click += new System.EventHandler(this.pictureBoxAppStatus_Click);
      this.pictureBoxAppStatus.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxMenu_Paint);
      // 
      // searchingGif2
      // 
      this.searchingGif2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(233)))), ((int)(((byte)(244)))));
      this.searchingGif2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
      this.searchingGif2.Image = global::DorneRix.Ralvotro.Properties.Resources.searching1;
      this.searchingGif2.InitialImage = null;
      this.searchingGif2.Location = new System.Drawing.Point(412, 57);
      this.searchingGif2.Name = "searchingGif2";
      this.searchingGif2.Size = new System.Drawing.Size(16, 16);
      this.searchingGif2.TabIndex = 57;
      this.searchingGif2.TabStop = false;
      this.searchingGif2.Visible = false;
      // 
      // searchingGif3
      // 
      this.searchingGif3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(233)))), ((int)(((byte)(244)))));
      this.searchingGif3.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
      this.searchingGif3.Image = global::DorneRix.Ralvotro.Properties.Resources.searching1;
      this.searchingGif3.InitialImage = null;
      this.searchingGif3.Location = new System.Drawing.Point(680, 57);
      this.searchingGif3.Name = "searchingGif3";
      this.searchingGif3.Size = new System.Drawing.Size(16, 16);
      this.searchingGif3.TabIndex = 58;
      this.searchingGif3.TabStop = false;
      this.searchingGif3.Visible = false;
      // 
      // searchingGif4
      // 
      this.searchingGif4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(233)))), ((int)(((byte)(244)))));
      this.searchingGif4.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
      this.searchingGif4.Image = global::DorneRix.Ralvotro.Properties.Resources.searching1;
      this.searchingGif4.InitialImage = null;
      this.searchingGif4.Location = new System.Drawing.Point(911, 57);
      this.searchingGif4.Name = "searchingGif4";
      this.searchingGif4.Size = new System.Drawing.Size(16, 16);
      this.searchingGif4.TabIndex = 59;
      this.searchingGif4.TabStop = false;
      this.searchingGif4.Visible = false;
      // 
      // panelMenuButtons
      // 
      this.panelMenuButtons.BackColor = System.Drawing.Color.WhiteSmoke;
      this.panelMenuButtons.Controls.Add(this.btnDeepSearch);
      this.panelMenuButtons.Controls.Add(this.btnFilter);
      this.panelMenuButtons.Controls.Add(this.btnBrowse);
      this.panelMenuButtons.Location = new System.Drawing.Point(460, 24);
      this.panelMenuButtons.Name = "panelMenuButtons";
      this.panelMenuButtons.Size = new System.Drawing.Size(76, 27);
      this.panelMenuButtons.TabIndex = 60;
      // 
      // btnDeepSearch
      // 
      this.btnDeepSearch.BackColor = System.Drawing.Color.Transparent;
      this.btnDeepSearch.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
      this.btnDeepSearch.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
      this.btnDeepSearch.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(221)))), ((int)(((byte)(226)))), ((int)(((byte)(242)))));
      this.btnDeepSearch.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnDeepSearch.Font = new System.Drawing.Font("Calisto MT", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.btnDeepSearch.ImageIndex = 4;
      this.btnDeepSearch.ImageList = this.imageListBrowse2;
      this.btnDeepSearch.Location = new System.Drawing.Point(49, 0);
      this.btnDeepSearch.Name = "btnDeepSearch";
      this.btnDeepSearch.Size = new System.Drawing.Size(26, 26);
      this.btnDeepSearch.TabIndex = 45;
      this.btnDeepSearch.UseVisualStyleBackColor = false;
      this.btnDeepSearch.Click += new System.EventHandler(this.btnDeepSearch_Click);
      // 
      // lblEmailSubLabel
      // 
      this.lblEmailSubLabel.AutoSize = true;
      this.lblEmailSubLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(233)))), ((int)(((byte)(244)))));
      this.lblEmailSubLabel.Font = new System.Drawing.Font("Leelawadee", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblEmailSubLabel.Location = new System.Drawing.Point(554, 58);
      this.lblEmailSubLabel.Name = "lblEmailSubLabel";
      this.lblEmailSubLabel.Size = new System.Drawing.Size(108, 14);
      this.lblEmailSubLabel.TabIndex = 61;
      this.lblEmailSubLabel.Text = "To/From && Keywords";
      this.lblEmailSubLabel.Click += new System.EventHandler(this.lblEmailResults_Click);
      // 
      // frmMain
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = this.ClientSize;
      this.Controls.Add(this.panelBusyWithOperation);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.panel2);
      this.FormTitle = "frmNewMain";
      this.Name = "frmMain";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "frmNewMain";
      this.Activated += new System.EventHandler(this.frmMain_Activated);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
      this.Load += new System.EventHandler(this.frmMain_Load);
      this.LocationChanged += new System.EventHandler(this.frmMain_LocationChanged);
      this.SizeChanged += new System.EventHandler(this.frmMain_SizeChanged);
      this.Move += new System.EventHandler(this.frmMain_Move);
      this.Controls.SetChildIndex(this.panel2, 0);
      this.Controls.SetChildIndex(this.panelLeft, 0);
      this.Controls.SetChildIndex(this.panelRight, 0);
      this.Controls.SetChildIndex(this.panelBottom, 0);
      this.Controls.SetChildIndex(this.panelHeader, 0);
      this.Controls.SetChildIndex(this.panel1, 0);
      this.Controls.SetChildIndex(this.panelFormBody, 0);
      this.Controls.SetChildIndex(this.panelBusyWithOperation, 0);
      this.panelFormBody.ResumeLayout(false);
      this.panelFormBody.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
      this.panelHeader.ResumeLayout(false);
      this.panelHeader.PerformLayout();
      this.menuStripMain.ResumeLayout(false);
      this.menuStripMain.PerformLayout();
      this.panelBusyWithOperation.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.loadingGIF)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.searchingGif1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAppStatus)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.searchingGif2)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.searchingGif3)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.searchingGif4)).EndInit();
      this.panelMenuButtons.ResumeLayout(false);
      this.ResumeLayout(false);

    }
  }
}
