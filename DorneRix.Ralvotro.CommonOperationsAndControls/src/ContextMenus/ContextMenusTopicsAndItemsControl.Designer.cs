namespace DorneRix.Ralvotro.CommonOperationsAndControls.ContextMenus
{
    public partial class ContextMenusTopicsAndItemsControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuItems = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.showMeHowTheseAreRelatedToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.mergeItemsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.associateToOpenItemsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripCmbAssociateOpenItems = new System.Windows.Forms.ToolStripComboBox();
            this.sendEmailToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.keywordsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripTextBoxKeyWordsItem = new System.Windows.Forms.ToolStripTextBox();
            this.viewItemContextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sortingGroupingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupByTypeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.useCustomOrderingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sortByEventDateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.soonestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.latestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sortByDateCreatedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.descendingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ascendingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.orderByDateModifiedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ascendingToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.ascendingToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.orderByDateAssociatedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.descendingToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.ascendingToolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.byNameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.descendingToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.ascendingToolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
            this.itemPropertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.isToDoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.isCompletedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.isIssueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.isAgreementToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.isTeamMemberToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.isStakeholderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.isCustomerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.isPartnerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.isLeadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.isOpportunityToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyItemNamesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cutToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.hereToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.asMoveToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.asCopyToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.asNewStickyWorkSurfaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileLocationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.changeNameToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.txtChangeItemName = new System.Windows.Forms.ToolStripTextBox();
            this.renameFilesToCommonNameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.moreActionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.makeThisItemASummaryItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.makeThisItemATopicToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createCompositeDocumentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.makeThisDocDissectibleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deriveCopyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.itemToPersonToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.itemToOrganizationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.convertToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toOrganizationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toPersonToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuTopics = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.showMeHowTheseAreRelatedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mergeTopicsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newTopicToolStripMenuItem = new System.Windows.Forms.ToolStripTextBox();
            this.newItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemNote = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemToDo = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripNewDoc = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripTxtNewPerson = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripTxtNewOrganization = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
            this.valueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.keywordsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripTextBoxKeyWordsTopic = new System.Windows.Forms.ToolStripTextBox();
            this.openInNewWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showHiddenSubTopicsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewContextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.topicPropertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.isToDoTopicToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.isCompletedToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.isProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.isPublicationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.isAgreementToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.isIssueToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileDirectoryLocationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileDirectoriesLocationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripCmbOpenTopicFileDirs = new System.Windows.Forms.ToolStripComboBox();
            this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteHereToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.asMoveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.asCopyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.intoNewStickyWorkSurfaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyItemInfoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.generateTopicToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dateGenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dateTimeGenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.numericIdToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.numericLargeIdToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gUIDToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.changeNameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.txtChangeTopicName = new System.Windows.Forms.ToolStripTextBox();
            this.actionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.emailPeopleOrgsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.convertToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.convertToPersonToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.convertToOrganizationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setAsTopicClassAndPropertiesTemplateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pinToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.searchContentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuItems.SuspendLayout();
            this.contextMenuTopics.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuItems
            // 
            this.contextMenuItems.BackColor = System.Drawing.Color.White;
            this.contextMenuItems.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showMeHowTheseAreRelatedToolStripMenuItem1,
            this.mergeItemsToolStripMenuItem,
            this.associateToOpenItemsToolStripMenuItem,
            this.sendEmailToolStripMenuItem,
            this.searchContentToolStripMenuItem,
            this.keywordsToolStripMenuItem1,
            this.viewItemContextToolStripMenuItem,
            this.sortingGroupingToolStripMenuItem,
            this.itemPropertiesToolStripMenuItem,
            this.copyItemNamesToolStripMenuItem,
            this.cutToolStripMenuItem1,
            this.copyToolStripMenuItem1,
            this.pasteToolStripMenuItem1,
            this.openFileLocationToolStripMenuItem,
            this.changeNameToolStripMenuItem1,
            this.renameFilesToCommonNameToolStripMenuItem,
            this.moreActionsToolStripMenuItem,
            this.convertToolStripMenuItem1});
            this.contextMenuItems.Name = "contextMenuItems";
            this.contextMenuItems.Size = new System.Drawing.Size(288, 422);
            this.contextMenuItems.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuItems_Opening);
            this.contextMenuItems.Opened += new System.EventHandler(this.contextMenuItems_Opened);
            this.contextMenuItems.VisibleChanged += new System.EventHandler(this.contextMenuItems_VisibleChanged);
            // 
            // showMeHowTheseAreRelatedToolStripMenuItem1
            // 
            this.showMeHowTheseAreRelatedToolStripMenuItem1.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.showMeHowTheseAreRelatedToolStripMenuItem1.Name = "showMeHowTheseAreRelatedToolStripMenuItem1";
            this.showMeHowTheseAreRelatedToolStripMenuItem1.Size = new System.Drawing.Size(287, 22);
            this.showMeHowTheseAreRelatedToolStripMenuItem1.Text = "Show me how these are related";
            this.showMeHowTheseAreRelatedToolStripMenuItem1.Visible = false;
            // 
            // mergeItemsToolStripMenuItem
            // 
            this.mergeItemsToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.mergeItemsToolStripMenuItem.Name = "mergeItemsToolStripMenuItem";
            this.mergeItemsToolStripMenuItem.Size = new System.Drawing.Size(287, 22);
            this.mergeItemsToolStripMenuItem.Text = "Merge";
            this.mergeItemsToolStripMenuItem.Visible = false;
            this.mergeItemsToolStripMenuItem.Click += new System.EventHandler(this.mergeItemsToolStripMenuItem_Click);
            // 
            // associateToOpenItemsToolStripMenuItem
            // 
            this.associateToOpenItemsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripCmbAssociateOpenItems});
            this.associateToOpenItemsToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.associateToOpenItemsToolStripMenuItem.Name = "associateToOpenItemsToolStripMenuItem";
            this.associateToOpenItemsToolStripMenuItem.Size = new System.Drawing.Size(287, 22);
            this.associateToOpenItemsToolStripMenuItem.Text = "Associate to Open Items";
            this.associateToOpenItemsToolStripMenuItem.Visible = false;
            // 
            // toolStripCmbAssociateOpenItems
            // 
            this.toolStripCmbAssociateOpenItems.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripCmbAssociateOpenItems.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.toolStripCmbAssociateOpenItems.Name = "toolStripCmbAssociateOpenItems";
            this.toolStripCmbAssociateOpenItems.Size = new System.Drawing.Size(400, 25);
            this.toolStripCmbAssociateOpenItems.SelectedIndexChanged += new System.EventHandler(this.toolStripCmbAssociateOpenItems_SelectedIndexChanged);
            // 
            // sendEmailToolStripMenuItem
            // 
            this.sendEmailToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.sendEmailToolStripMenuItem.Name = "sendEmailToolStripMenuItem";
            this.sendEmailToolStripMenuItem.Size = new System.Drawing.Size(287, 22);
            this.sendEmailToolStripMenuItem.Text = "Send Email";
            this.sendEmailToolStripMenuItem.Visible = false;
            // 
            // keywordsToolStripMenuItem1
            // 
            this.keywordsToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripTextBoxKeyWordsItem});
            this.keywordsToolStripMenuItem1.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.keywordsToolStripMenuItem1.Name = "keywordsToolStripMenuItem1";
            this.keywordsToolStripMenuItem1.Size = new System.Drawing.Size(287, 22);
            this.keywordsToolStripMenuItem1.Text = "Keywords Tag";
            this.keywordsToolStripMenuItem1.MouseEnter += new System.EventHandler(this.keywordsToolStripMenuItem1_MouseEnter);
            // 
            // toolStripTextBoxKeyWordsItem
            // 
            this.toolStripTextBoxKeyWordsItem.Name = "toolStripTextBoxKeyWordsItem";
            this.toolStripTextBoxKeyWordsItem.Size = new System.Drawing.Size(400, 23);
            this.toolStripTextBoxKeyWordsItem.KeyDown += new System.Windows.Forms.KeyEventHandler(this.toolStripTextBoxKeyWordsItem_KeyDown);
            this.toolStripTextBoxKeyWordsItem.MouseEnter += new System.EventHandler(this.toolStripTextBoxKeyWordsItem_MouseEnter);
            // 
            // viewItemContextToolStripMenuItem
            // 
            this.viewItemContextToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.viewItemContextToolStripMenuItem.Name = "viewItemContextToolStripMenuItem";
            this.viewItemContextToolStripMenuItem.Size = new System.Drawing.Size(287, 22);
            this.viewItemContextToolStripMenuItem.Text = "View Context";
            this.viewItemContextToolStripMenuItem.Click += new System.EventHandler(this.viewItemContextToolStripMenuItem_Click);
            // 
            // sortingGroupingToolStripMenuItem
            // 
            this.sortingGroupingToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.groupByTypeToolStripMenuItem,
            this.useCustomOrderingToolStripMenuItem,
            this.sortByEventDateToolStripMenuItem,
            this.sortByDateCreatedToolStripMenuItem,
            this.orderByDateModifiedToolStripMenuItem,
            this.orderByDateAssociatedToolStripMenuItem,
            this.byNameToolStripMenuItem});
            this.sortingGroupingToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.sortingGroupingToolStripMenuItem.Name = "sortingGroupingToolStripMenuItem";
            this.sortingGroupingToolStripMenuItem.Size = new System.Drawing.Size(287, 22);
            this.sortingGroupingToolStripMenuItem.Text = "Sort Items";
            // 
            // groupByTypeToolStripMenuItem
            // 
            this.groupByTypeToolStripMenuItem.Name = "groupByTypeToolStripMenuItem";
            this.groupByTypeToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
            this.groupByTypeToolStripMenuItem.Text = "Group By Type";
            this.groupByTypeToolStripMenuItem.Visible = false;
            // 
            // useCustomOrderingToolStripMenuItem
            // 
            this.useCustomOrderingToolStripMenuItem.CheckOnClick = true;
            this.useCustomOrderingToolStripMenuItem.Name = "useCustomOrderingToolStripMenuItem";
            this.useCustomOrderingToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
            this.useCustomOrderingToolStripMenuItem.Text = "Use Custom Ordering";
            this.useCustomOrderingToolStripMenuItem.Visible = false;
            this.useCustomOrderingToolStripMenuItem.CheckedChanged += new System.EventHandler(this.useCustomOrderingToolStripMenuItem_CheckedChanged);
            // 
            // sortByEventDateToolStripMenuItem
            // 
            this.sortByEventDateToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.soonestToolStripMenuItem,
            this.latestToolStripMenuItem});
            this.sortByEventDateToolStripMenuItem.Name = "sortByEventDateToolStripMenuItem";
            this.sortByEventDateToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
            this.sortByEventDateToolStripMenuItem.Text = "By Event Date";
            this.sortByEventDateToolStripMenuItem.Visible = false;
            // 
            // soonestToolStripMenuItem
            // 
            this.soonestToolStripMenuItem.Name = "soonestToolStripMenuItem";
            this.soonestToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
            this.soonestToolStripMenuItem.Text = "Descending";
            this.soonestToolStripMenuItem.Click += new System.EventHandler(this.soonestToolStripMenuItem_Click);
            // 
            // latestToolStripMenuItem
            // 
            this.latestToolStripMenuItem.Name = "latestToolStripMenuItem";
            this.latestToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
            this.latestToolStripMenuItem.Text = "Ascending";
            this.latestToolStripMenuItem.Click += new System.EventHandler(this.latestToolStripMenuItem_Click);
            // 
            // sortByDateCreatedToolStripMenuItem
            // 
            this.sortByDateCreatedToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.descendingToolStripMenuItem,
            this.ascendingToolStripMenuItem});
            this.sortByDateCreatedToolStripMenuItem.Name = "sortByDateCreatedToolStripMenuItem";
            this.sortByDateCreatedToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
            this.sortByDateCreatedToolStripMenuItem.Text = "By Date Created";
            // 
            // descendingToolStripMenuItem
            // 
            this.descendingToolStripMenuItem.Name = "descendingToolStripMenuItem";
            this.descendingToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
            this.descendingToolStripMenuItem.Text = "Descending";
            this.descendingToolStripMenuItem.Click += new System.EventHandler(this.descendingToolStripMenuItem_Click);
            // 
            // ascendingToolStripMenuItem
            // 
            this.ascendingToolStripMenuItem.Name = "ascendingToolStripMenuItem";
            this.ascendingToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
            this.ascendingToolStripMenuItem.Text = "Ascending";
            this.ascendingToolStripMenuItem.Click += new System.EventHandler(this.ascendingToolStripMenuItem_Click);
            // 
            // orderByDateModifiedToolStripMenuItem
            // 
            this.orderByDateModifiedToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ascendingToolStripMenuItem1,
            this.ascendingToolStripMenuItem2});
            this.orderByDateModifiedToolStripMenuItem.Name = "orderByDateModifiedToolStripMenuItem";
            this.orderByDateModifiedToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
            this.orderByDateModifiedToolStripMenuItem.Text = "By Date Modified";
            // 
            // ascendingToolStripMenuItem1
            // 
            this.ascendingToolStripMenuItem1.Name = "ascendingToolStripMenuItem1";
            this.ascendingToolStripMenuItem1.Size = new System.Drawing.Size(150, 22);
            this.ascendingToolStripMenuItem1.Text = "Descending";
            this.ascendingToolStripMenuItem1.Click += new System.EventHandler(this.ascendingToolStripMenuItem1_Click);
            // 
            // ascendingToolStripMenuItem2
            // 
            this.ascendingToolStripMenuItem2.Name = "ascendingToolStripMenuItem2";
            this.ascendingToolStripMenuItem2.Size = new System.Drawing.Size(150, 22);
            this.ascendingToolStripMenuItem2.Text = "Ascending";
            this.ascendingToolStripMenuItem2.Click += new System.EventHandler(this.ascendingToolStripMenuItem2_Click);
            // 
            // orderByDateAssociatedToolStripMenuItem
            // 
            this.orderByDateAssociatedToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.descendingToolStripMenuItem1,
            this.ascendingToolStripMenuItem3});
            this.orderByDateAssociatedToolStripMenuItem.Name = "orderByDateAssociatedToolStripMenuItem";
            this.orderByDateAssociatedToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
            this.orderByDateAssociatedToolStripMenuItem.Text = "By Date Associated";
            this.orderByDateAssociatedToolStripMenuItem.Visible = false;
            // 
            // descendingToolStripMenuItem1
            // 
            this.descendingToolStripMenuItem1.Name = "descendingToolStripMenuItem1";
            this.descendingToolStripMenuItem1.Size = new System.Drawing.Size(150, 22);
            this.descendingToolStripMenuItem1.Text = "Descending";
            // 
            // ascendingToolStripMenuItem3
            // 
            this.ascendingToolStripMenuItem3.Name = "ascendingToolStripMenuItem3";
            this.ascendingToolStripMenuItem3.Size = new System.Drawing.Size(150, 22);
            this.ascendingToolStripMenuItem3.Text = "Ascending";
            // 
            // byNameToolStripMenuItem
            // 
            this.byNameToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.descendingToolStripMenuItem2,
            this.ascendingToolStripMenuItem4});
            this.byNameToolStripMenuItem.Name = "byNameToolStripMenuItem";
            this.byNameToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
            this.byNameToolStripMenuItem.Text = "By Name";
            // 
            // descendingToolStripMenuItem2
            // 
            this.descendingToolStripMenuItem2.Name = "descendingToolStripMenuItem2";
            this.descendingToolStripMenuItem2.Size = new System.Drawing.Size(150, 22);
            this.descendingToolStripMenuItem2.Text = "Descending";
            this.descendingToolStripMenuItem2.Click += new System.EventHandler(this.descendingToolStripMenuItem2_Click);
            // 
            // ascendingToolStripMenuItem4
            // 
            this.ascendingToolStripMenuItem4.Name = "ascendingToolStripMenuItem4";
            this.ascendingToolStripMenuItem4.Size = new System.Drawing.Size(150, 22);
            this.ascendingToolStripMenuItem4.Text = "Ascending";
            this.ascendingToolStripMenuItem4.Click += new System.EventHandler(this.ascendingToolStripMenuItem4_Click);
            // 
            // itemPropertiesToolStripMenuItem
            // 
            this.itemPropertiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.isToDoToolStripMenuItem,
            this.isCompletedToolStripMenuItem,
            this.isIssueToolStripMenuItem,
            this.isAgreementToolStripMenuItem,
            this.isTeamMemberToolStripMenuItem,
            this.isStakeholderToolStripMenuItem,
            this.isCustomerToolStripMenuItem,
            this.isPartnerToolStripMenuItem,
            this.isLeadToolStripMenuItem,
            this.isOpportunityToolStripMenuItem});
            this.itemPropertiesToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.itemPropertiesToolStripMenuItem.Name = "itemPropertiesToolStripMenuItem";
            this.itemPropertiesToolStripMenuItem.Size = new System.Drawing.Size(287, 22);
            this.itemPropertiesToolStripMenuItem.Text = "Set Properties";
            this.itemPropertiesToolStripMenuItem.Visible = false;
            // 
            // isToDoToolStripMenuItem
            // 
            this.isToDoToolStripMenuItem.CheckOnClick = true;
            this.isToDoToolStripMenuItem.Name = "isToDoToolStripMenuItem";
            this.isToDoToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.isToDoToolStripMenuItem.Text = "Is To Do";
            this.isToDoToolStripMenuItem.CheckedChanged += new System.EventHandler(this.isToDoToolStripMenuItem_CheckedChanged);
            // 
            // isCompletedToolStripMenuItem
            // 
            this.isCompletedToolStripMenuItem.Name = "isCompletedToolStripMenuItem";
            this.isCompletedToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.isCompletedToolStripMenuItem.Text = "Is Completed";
            // 
            // isIssueToolStripMenuItem
            // 
            this.isIssueToolStripMenuItem.Name = "isIssueToolStripMenuItem";
            this.isIssueToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.isIssueToolStripMenuItem.Text = "Is Issue";
            // 
            // isAgreementToolStripMenuItem
            // 
            this.isAgreementToolStripMenuItem.Name = "isAgreementToolStripMenuItem";
            this.isAgreementToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.isAgreementToolStripMenuItem.Text = "Is Agreement";
            // 
            // isTeamMemberToolStripMenuItem
            // 
            this.isTeamMemberToolStripMenuItem.Name = "isTeamMemberToolStripMenuItem";
            this.isTeamMemberToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.isTeamMemberToolStripMenuItem.Text = "Is Team Member";
            // 
            // isStakeholderToolStripMenuItem
            // 
            this.isStakeholderToolStripMenuItem.Name = "isStakeholderToolStripMenuItem";
            this.isStakeholderToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.isStakeholderToolStripMenuItem.Text = "Is Stakeholder";
            // 
            // isCustomerToolStripMenuItem
            // 
            this.isCustomerToolStripMenuItem.Name = "isCustomerToolStripMenuItem";
            this.isCustomerToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.isCustomerToolStripMenuItem.Text = "Is Customer";
            // 
            // isPartnerToolStripMenuItem
            // 
            this.isPartnerToolStripMenuItem.Name = "isPartnerToolStripMenuItem";
            this.isPartnerToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.isPartnerToolStripMenuItem.Text = "Is Partner";
            // 
            // isLeadToolStripMenuItem
            // 
            this.isLeadToolStripMenuItem.Name = "isLeadToolStripMenuItem";
            this.isLeadToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.isLeadToolStripMenuItem.Text = "Is Lead";
            // 
            // isOpportunityToolStripMenuItem
            // 
            this.isOpportunityToolStripMenuItem.Name = "isOpportunityToolStripMenuItem";
            this.isOpportunityToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.isOpportunityToolStripMenuItem.Text = "Is Opportunity";
            // 
            // copyItemNamesToolStripMenuItem
            // 
            this.copyItemNamesToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.copyItemNamesToolStripMenuItem.Name = "copyItemNamesToolStripMenuItem";
            this.copyItemNamesToolStripMenuItem.Size = new System.Drawing.Size(287, 22);
            this.copyItemNamesToolStripMenuItem.Text = "Copy Item Info";
            this.copyItemNamesToolStripMenuItem.Click += new System.EventHandler(this.copyItemNamesToolStripMenuItem_Click);
            // 
            // cutToolStripMenuItem1
            // 
            this.cutToolStripMenuItem1.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.cutToolStripMenuItem1.Name = "cutToolStripMenuItem1";
            this.cutToolStripMenuItem1.Size = new System.Drawing.Size(287, 22);
            this.cutToolStripMenuItem1.Text = "Cut";
            this.cutToolStripMenuItem1.Visible = false;
            // 
            // copyToolStripMenuItem1
            // 
            this.copyToolStripMenuItem1.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.copyToolStripMenuItem1.Name = "copyToolStripMenuItem1";
            this.copyToolStripMenuItem1.Size = new System.Drawing.Size(287, 22);
            this.copyToolStripMenuItem1.Text = "Copy";
            this.copyToolStripMenuItem1.Visible = false;
            // 
            // pasteToolStripMenuItem1
            // 
            this.pasteToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.hereToolStripMenuItem,
            this.asMoveToolStripMenuItem1,
            this.asCopyToolStripMenuItem1,
            this.asNewStickyWorkSurfaceToolStripMenuItem});
            this.pasteToolStripMenuItem1.Enabled = false;
            this.pasteToolStripMenuItem1.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.pasteToolStripMenuItem1.Name = "pasteToolStripMenuItem1";
            this.pasteToolStripMenuItem1.Size = new System.Drawing.Size(287, 22);
            this.pasteToolStripMenuItem1.Text = "Paste";
            this.pasteToolStripMenuItem1.Visible = false;
            // 
            // hereToolStripMenuItem
            // 
            this.hereToolStripMenuItem.Name = "hereToolStripMenuItem";
            this.hereToolStripMenuItem.Size = new System.Drawing.Size(279, 22);
            this.hereToolStripMenuItem.Text = "As Association";
            // 
            // asMoveToolStripMenuItem1
            // 
            this.asMoveToolStripMenuItem1.Name = "asMoveToolStripMenuItem1";
            this.asMoveToolStripMenuItem1.Size = new System.Drawing.Size(279, 22);
            this.asMoveToolStripMenuItem1.Text = "As Move";
            // 
            // asCopyToolStripMenuItem1
            // 
            this.asCopyToolStripMenuItem1.Name = "asCopyToolStripMenuItem1";
            this.asCopyToolStripMenuItem1.Size = new System.Drawing.Size(279, 22);
            this.asCopyToolStripMenuItem1.Text = "As Copy";
            // 
            // asNewStickyWorkSurfaceToolStripMenuItem
            // 
            this.asNewStickyWorkSurfaceToolStripMenuItem.Name = "asNewStickyWorkSurfaceToolStripMenuItem";
            this.asNewStickyWorkSurfaceToolStripMenuItem.Size = new System.Drawing.Size(279, 22);
            this.asNewStickyWorkSurfaceToolStripMenuItem.Text = "Onto New Sticky Work Surface";
            // 
            // openFileLocationToolStripMenuItem
            // 
            this.openFileLocationToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.openFileLocationToolStripMenuItem.Name = "openFileLocationToolStripMenuItem";
            this.openFileLocationToolStripMenuItem.Size = new System.Drawing.Size(287, 22);
            this.openFileLocationToolStripMenuItem.Text = "Open File Location";
            this.openFileLocationToolStripMenuItem.Visible = false;
            this.openFileLocationToolStripMenuItem.Click += new System.EventHandler(this.openFileLocationToolStripMenuItem_Click);
            // 
            // changeNameToolStripMenuItem1
            // 
            this.changeNameToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.txtChangeItemName});
            this.changeNameToolStripMenuItem1.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.changeNameToolStripMenuItem1.Name = "changeNameToolStripMenuItem1";
            this.changeNameToolStripMenuItem1.Size = new System.Drawing.Size(287, 22);
            this.changeNameToolStripMenuItem1.Text = "Change Name";
            this.changeNameToolStripMenuItem1.Visible = false;
            this.changeNameToolStripMenuItem1.Click += new System.EventHandler(this.changeNameToolStripMenuItem1_Click);
            this.changeNameToolStripMenuItem1.MouseEnter += new System.EventHandler(this.changeNameToolStripMenuItem1_MouseEnter);
            // 
            // txtChangeItemName
            // 
            this.txtChangeItemName.Name = "txtChangeItemName";
            this.txtChangeItemName.Size = new System.Drawing.Size(200, 23);
            this.txtChangeItemName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtChangeItemName_KeyDown);
            // 
            // renameFilesToCommonNameToolStripMenuItem
            // 
            this.renameFilesToCommonNameToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.renameFilesToCommonNameToolStripMenuItem.Name = "renameFilesToCommonNameToolStripMenuItem";
            this.renameFilesToCommonNameToolStripMenuItem.Size = new System.Drawing.Size(287, 22);
            this.renameFilesToCommonNameToolStripMenuItem.Text = "Rename Files to Common Name";
            this.renameFilesToCommonNameToolStripMenuItem.Visible = false;
            this.renameFilesToCommonNameToolStripMenuItem.Click += new System.EventHandler(this.renameFilesToCommonNameToolStripMenuItem_Click);
            // 
            // moreActionsToolStripMenuItem
            // 
            this.moreActionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.makeThisItemASummaryItemToolStripMenuItem,
            this.makeThisItemATopicToolStripMenuItem,
            this.createCompositeDocumentToolStripMenuItem,
            this.makeThisDocDissectibleToolStripMenuItem,
            this.deriveCopyToolStripMenuItem});
            this.moreActionsToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.moreActionsToolStripMenuItem.Name = "moreActionsToolStripMenuItem";
            this.moreActionsToolStripMenuItem.Size = new System.Drawing.Size(287, 22);
            this.moreActionsToolStripMenuItem.Text = "More Actions";
            this.moreActionsToolStripMenuItem.Visible = false;
            // 
            // makeThisItemASummaryItemToolStripMenuItem
            // 
            this.makeThisItemASummaryItemToolStripMenuItem.Name = "makeThisItemASummaryItemToolStripMenuItem";
            this.makeThisItemASummaryItemToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
            this.makeThisItemASummaryItemToolStripMenuItem.Text = "Make Summary Item";
            this.makeThisItemASummaryItemToolStripMenuItem.Visible = false;
            this.makeThisItemASummaryItemToolStripMenuItem.Click += new System.EventHandler(this.makeThisItemASummaryItemToolStripMenuItem_Click);
            // 
            // makeThisItemATopicToolStripMenuItem
            // 
            this.makeThisItemATopicToolStripMenuItem.Name = "makeThisItemATopicToolStripMenuItem";
            this.makeThisItemATopicToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
            this.makeThisItemATopicToolStripMenuItem.Text = "Item as Topic";
            this.makeThisItemATopicToolStripMenuItem.Visible = false;
            this.makeThisItemATopicToolStripMenuItem.Click += new System.EventHandler(this.makeThisItemATopicToolStripMenuItem_Click);
            // 
            // createCompositeDocumentToolStripMenuItem
            // 
            this.createCompositeDocumentToolStripMenuItem.Name = "createCompositeDocumentToolStripMenuItem";
            this.createCompositeDocumentToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
            this.createCompositeDocumentToolStripMenuItem.Text = "Make Composite Document";
            this.createCompositeDocumentToolStripMenuItem.Visible = false;
            this.createCompositeDocumentToolStripMenuItem.Click += new System.EventHandler(this.createCompositeDocumentToolStripMenuItem_Click);
            // 
            // makeThisDocDissectibleToolStripMenuItem
            // 
            this.makeThisDocDissectibleToolStripMenuItem.Name = "makeThisDocDissectibleToolStripMenuItem";
            this.makeThisDocDissectibleToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
            this.makeThisDocDissectibleToolStripMenuItem.Text = "Dissect Document";
            this.makeThisDocDissectibleToolStripMenuItem.Visible = false;
            // 
            // deriveCopyToolStripMenuItem
            // 
            this.deriveCopyToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.itemToPersonToolStripMenuItem,
            this.itemToOrganizationToolStripMenuItem});
            this.deriveCopyToolStripMenuItem.Name = "deriveCopyToolStripMenuItem";
            this.deriveCopyToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
            this.deriveCopyToolStripMenuItem.Text = "Convert";
            // 
            // itemToPersonToolStripMenuItem
            // 
            this.itemToPersonToolStripMenuItem.Name = "itemToPersonToolStripMenuItem";
            this.itemToPersonToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.itemToPersonToolStripMenuItem.Text = "To Person";
            this.itemToPersonToolStripMenuItem.Click += new System.EventHandler(this.itemToPersonToolStripMenuItem_Click);
            // 
            // itemToOrganizationToolStripMenuItem
            // 
            this.itemToOrganizationToolStripMenuItem.Name = "itemToOrganizationToolStripMenuItem";
            this.itemToOrganizationToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.itemToOrganizationToolStripMenuItem.Text = "To Organization";
            this.itemToOrganizationToolStripMenuItem.Click += new System.EventHandler(this.itemToOrganizationToolStripMenuItem_Click);
            // 
            // convertToolStripMenuItem1
            // 
            this.convertToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toOrganizationToolStripMenuItem,
            this.toPersonToolStripMenuItem});
            this.convertToolStripMenuItem1.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.convertToolStripMenuItem1.Name = "convertToolStripMenuItem1";
            this.convertToolStripMenuItem1.Size = new System.Drawing.Size(287, 22);
            this.convertToolStripMenuItem1.Text = "Convert";
            this.convertToolStripMenuItem1.Visible = false;
            // 
            // toOrganizationToolStripMenuItem
            // 
            this.toOrganizationToolStripMenuItem.Name = "toOrganizationToolStripMenuItem";
            this.toOrganizationToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.toOrganizationToolStripMenuItem.Text = "To Organization";
            this.toOrganizationToolStripMenuItem.Click += new System.EventHandler(this.toOrganizationToolStripMenuItem_Click);
            // 
            // toPersonToolStripMenuItem
            // 
            this.toPersonToolStripMenuItem.Name = "toPersonToolStripMenuItem";
            this.toPersonToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.toPersonToolStripMenuItem.Text = "To Person";
            this.toPersonToolStripMenuItem.Click += new System.EventHandler(this.toPersonToolStripMenuItem_Click);
            // 
            // contextMenuTopics
            // 
            this.contextMenuTopics.BackColor = System.Drawing.Color.White;
            this.contextMenuTopics.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showMeHowTheseAreRelatedToolStripMenuItem,
            this.mergeTopicsToolStripMenuItem,
            this.newTopicToolStripMenuItem,
            this.newItemToolStripMenuItem,
            this.keywordsToolStripMenuItem,
            this.openInNewWindowToolStripMenuItem,
            this.showHiddenSubTopicsToolStripMenuItem,
            this.viewContextToolStripMenuItem,
            this.topicPropertiesToolStripMenuItem,
            this.openFileDirectoryLocationToolStripMenuItem,
            this.openFileDirectoriesLocationToolStripMenuItem,
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.copyItemInfoToolStripMenuItem,
            this.generateTopicToolStripMenuItem,
            this.changeNameToolStripMenuItem,
            this.actionsToolStripMenuItem,
            this.pinToolStripMenuItem});
            this.contextMenuTopics.Name = "contextMenuTopics";
            this.contextMenuTopics.Size = new System.Drawing.Size(273, 426);
            this.contextMenuTopics.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.contextMenuTopics_Closing);
            this.contextMenuTopics.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuTopics_Opening);
            this.contextMenuTopics.Opened += new System.EventHandler(this.contextMenuTopics_Opened);
            this.contextMenuTopics.VisibleChanged += new System.EventHandler(this.contextMenuTopics_VisibleChanged);
            // 
            // showMeHowTheseAreRelatedToolStripMenuItem
            // 
            this.showMeHowTheseAreRelatedToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.showMeHowTheseAreRelatedToolStripMenuItem.Name = "showMeHowTheseAreRelatedToolStripMenuItem";
            this.showMeHowTheseAreRelatedToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.showMeHowTheseAreRelatedToolStripMenuItem.Text = "Show me how these are related";
            this.showMeHowTheseAreRelatedToolStripMenuItem.Visible = false;
            this.showMeHowTheseAreRelatedToolStripMenuItem.Click += new System.EventHandler(this.showMeHowTheseAreRelatedToolStripMenuItem_Click);
            // 
            // mergeTopicsToolStripMenuItem
            // 
            this.mergeTopicsToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.mergeTopicsToolStripMenuItem.Name = "mergeTopicsToolStripMenuItem";
            this.mergeTopicsToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.mergeTopicsToolStripMenuItem.Text = "Merge";
            this.mergeTopicsToolStripMenuItem.Visible = false;
            // 
            // newTopicToolStripMenuItem
            // 
            this.newTopicToolStripMenuItem.BackColor = System.Drawing.Color.White;
            this.newTopicToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F, System.Drawing.FontStyle.Italic);
            this.newTopicToolStripMenuItem.ForeColor = System.Drawing.Color.DarkGray;
            this.newTopicToolStripMenuItem.Name = "newTopicToolStripMenuItem";
            this.newTopicToolStripMenuItem.Size = new System.Drawing.Size(200, 24);
            this.newTopicToolStripMenuItem.Text = "New Topic";
            this.newTopicToolStripMenuItem.Visible = false;
            this.newTopicToolStripMenuItem.AcceptsTabChanged += new System.EventHandler(this.newTopicFactToolStripMenuItem_AcceptsTabChanged);
            this.newTopicToolStripMenuItem.KeyDown += new System.Windows.Forms.KeyEventHandler(this.toolStripNewTopicTextBox_KeyDown);
            this.newTopicToolStripMenuItem.MouseEnter += new System.EventHandler(this.newTopicFactToolStripMenuItem_MouseEnter);
            // 
            // newItemToolStripMenuItem
            // 
            this.newItemToolStripMenuItem.BackColor = System.Drawing.Color.White;
            this.newItemToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemNote,
            this.toolStripMenuItemToDo,
            this.toolStripNewDoc,
            this.toolStripTxtNewPerson,
            this.toolStripTxtNewOrganization,
            this.toolStripMenuItem5,
            this.toolStripMenuItem6,
            this.valueToolStripMenuItem});
            this.newItemToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.newItemToolStripMenuItem.Name = "newItemToolStripMenuItem";
            this.newItemToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.newItemToolStripMenuItem.Text = "New Item";
            this.newItemToolStripMenuItem.Visible = false;
            this.newItemToolStripMenuItem.DropDownOpened += new System.EventHandler(this.newItemToolStripMenuItem_DropDownOpened);
            this.newItemToolStripMenuItem.MouseEnter += new System.EventHandler(this.newItemToolStripMenuItem_MouseEnter);
            // 
            // toolStripMenuItemNote
            // 
            this.toolStripMenuItemNote.BackColor = System.Drawing.Color.White;
            this.toolStripMenuItemNote.Name = "toolStripMenuItemNote";
            this.toolStripMenuItemNote.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItemNote.Text = "Note";
            this.toolStripMenuItemNote.Click += new System.EventHandler(this.toolStripMenuItemNote_Click);
            // 
            // toolStripMenuItemToDo
            // 
            this.toolStripMenuItemToDo.BackColor = System.Drawing.Color.White;
            this.toolStripMenuItemToDo.Name = "toolStripMenuItemToDo";
            this.toolStripMenuItemToDo.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItemToDo.Text = "Task";
            this.toolStripMenuItemToDo.Click += new System.EventHandler(this.toolStripMenuItemToDo_Click);
            // 
            // toolStripNewDoc
            // 
            this.toolStripNewDoc.BackColor = System.Drawing.Color.White;
            this.toolStripNewDoc.Name = "toolStripNewDoc";
            this.toolStripNewDoc.Size = new System.Drawing.Size(260, 22);
            this.toolStripNewDoc.Text = "Document";
            this.toolStripNewDoc.Click += new System.EventHandler(this.toolStripNewDoc_Click);
            this.toolStripNewDoc.MouseEnter += new System.EventHandler(this.toolStripMenuItem4_MouseEnter);
            // 
            // toolStripTxtNewPerson
            // 
            this.toolStripTxtNewPerson.Font = new System.Drawing.Font("Calisto MT", 11F, System.Drawing.FontStyle.Italic);
            this.toolStripTxtNewPerson.ForeColor = System.Drawing.Color.DarkGray;
            this.toolStripTxtNewPerson.Name = "toolStripTxtNewPerson";
            this.toolStripTxtNewPerson.Size = new System.Drawing.Size(200, 24);
            this.toolStripTxtNewPerson.Text = "New/Lookup Person";
            this.toolStripTxtNewPerson.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.toolStripTxtNewPerson.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.toolStripTxtNewPerson.KeyDown += new System.Windows.Forms.KeyEventHandler(this.toolStripTxtNewPerson_KeyDown);
            this.toolStripTxtNewPerson.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.toolStripTxtNewPerson.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // toolStripTxtNewOrganization
            // 
            this.toolStripTxtNewOrganization.Font = new System.Drawing.Font("Calisto MT", 11F, System.Drawing.FontStyle.Italic);
            this.toolStripTxtNewOrganization.ForeColor = System.Drawing.Color.DarkGray;
            this.toolStripTxtNewOrganization.Name = "toolStripTxtNewOrganization";
            this.toolStripTxtNewOrganization.Size = new System.Drawing.Size(200, 24);
            this.toolStripTxtNewOrganization.Text = "New/Lookup Organization";
            this.toolStripTxtNewOrganization.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.toolStripTxtNewOrganization.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.toolStripTxtNewOrganization.KeyDown += new System.Windows.Forms.KeyEventHandler(this.toolStripTxtNewOrganization_KeyDown);
            this.toolStripTxtNewOrganization.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.toolStripTxtNewOrganization.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.BackColor = System.Drawing.Color.White;
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItem5.Text = "Research Item";
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.BackColor = System.Drawing.Color.White;
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItem6.Text = "Issue";
            // 
            // valueToolStripMenuItem
            // 
            this.valueToolStripMenuItem.Name = "valueToolStripMenuItem";
            this.valueToolStripMenuItem.Size = new System.Drawing.Size(260, 22);
            this.valueToolStripMenuItem.Text = "Value";
            // 
            // keywordsToolStripMenuItem
            // 
            this.keywordsToolStripMenuItem.BackColor = System.Drawing.Color.Transparent;
            this.keywordsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripTextBoxKeyWordsTopic});
            this.keywordsToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.keywordsToolStripMenuItem.Name = "keywordsToolStripMenuItem";
            this.keywordsToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.keywordsToolStripMenuItem.Text = "Keywords Tag";
            this.keywordsToolStripMenuItem.MouseEnter += new System.EventHandler(this.keywordsToolStripMenuItem_MouseEnter);
            // 
            // toolStripTextBoxKeyWordsTopic
            // 
            this.toolStripTextBoxKeyWordsTopic.Name = "toolStripTextBoxKeyWordsTopic";
            this.toolStripTextBoxKeyWordsTopic.Size = new System.Drawing.Size(400, 23);
            this.toolStripTextBoxKeyWordsTopic.KeyDown += new System.Windows.Forms.KeyEventHandler(this.toolStripTextBoxKeyWordsTopic_KeyDown);
            this.toolStripTextBoxKeyWordsTopic.MouseEnter += new System.EventHandler(this.toolStripTextBoxKeyWordsTopic_MouseEnter);
            // 
            // openInNewWindowToolStripMenuItem
            // 
            this.openInNewWindowToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.openInNewWindowToolStripMenuItem.Name = "openInNewWindowToolStripMenuItem";
            this.openInNewWindowToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.openInNewWindowToolStripMenuItem.Text = "Open In New Window";
            this.openInNewWindowToolStripMenuItem.Visible = false;
            this.openInNewWindowToolStripMenuItem.Click += new System.EventHandler(this.openInNewWindowToolStripMenuItem_Click);
            // 
            // showHiddenSubTopicsToolStripMenuItem
            // 
            this.showHiddenSubTopicsToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.showHiddenSubTopicsToolStripMenuItem.Name = "showHiddenSubTopicsToolStripMenuItem";
            this.showHiddenSubTopicsToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.showHiddenSubTopicsToolStripMenuItem.Text = "Show Hidden Sub-Topics";
            this.showHiddenSubTopicsToolStripMenuItem.Visible = false;
            this.showHiddenSubTopicsToolStripMenuItem.Click += new System.EventHandler(this.showHiddenSubTopicsToolStripMenuItem_Click);
            // 
            // viewContextToolStripMenuItem
            // 
            this.viewContextToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.viewContextToolStripMenuItem.Name = "viewContextToolStripMenuItem";
            this.viewContextToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.viewContextToolStripMenuItem.Text = "View Context";
            this.viewContextToolStripMenuItem.Visible = false;
            this.viewContextToolStripMenuItem.Click += new System.EventHandler(this.viewContextToolStripMenuItem_Click);
            // 
            // topicPropertiesToolStripMenuItem
            // 
            this.topicPropertiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator1,
            this.isToDoTopicToolStripMenuItem1,
            this.isCompletedToolStripMenuItem1,
            this.isProjectToolStripMenuItem,
            this.isPublicationToolStripMenuItem,
            this.isAgreementToolStripMenuItem1,
            this.isIssueToolStripMenuItem1});
            this.topicPropertiesToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.topicPropertiesToolStripMenuItem.Name = "topicPropertiesToolStripMenuItem";
            this.topicPropertiesToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.topicPropertiesToolStripMenuItem.Text = "Set Properties";
            this.topicPropertiesToolStripMenuItem.Visible = false;
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(160, 6);
            // 
            // isToDoTopicToolStripMenuItem1
            // 
            this.isToDoTopicToolStripMenuItem1.CheckOnClick = true;
            this.isToDoTopicToolStripMenuItem1.Name = "isToDoTopicToolStripMenuItem1";
            this.isToDoTopicToolStripMenuItem1.Size = new System.Drawing.Size(163, 22);
            this.isToDoTopicToolStripMenuItem1.Text = "Is To Do";
            this.isToDoTopicToolStripMenuItem1.CheckStateChanged += new System.EventHandler(this.isToDoTopicToolStripMenuItem1_CheckStateChanged);
            // 
            // isCompletedToolStripMenuItem1
            // 
            this.isCompletedToolStripMenuItem1.Name = "isCompletedToolStripMenuItem1";
            this.isCompletedToolStripMenuItem1.Size = new System.Drawing.Size(163, 22);
            this.isCompletedToolStripMenuItem1.Text = "Is Completed";
            // 
            // isProjectToolStripMenuItem
            // 
            this.isProjectToolStripMenuItem.Name = "isProjectToolStripMenuItem";
            this.isProjectToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.isProjectToolStripMenuItem.Text = "Is Project";
            // 
            // isPublicationToolStripMenuItem
            // 
            this.isPublicationToolStripMenuItem.Name = "isPublicationToolStripMenuItem";
            this.isPublicationToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.isPublicationToolStripMenuItem.Text = "Is Publication";
            // 
            // isAgreementToolStripMenuItem1
            // 
            this.isAgreementToolStripMenuItem1.Name = "isAgreementToolStripMenuItem1";
            this.isAgreementToolStripMenuItem1.Size = new System.Drawing.Size(163, 22);
            this.isAgreementToolStripMenuItem1.Text = "Is Agreement";
            // 
            // isIssueToolStripMenuItem1
            // 
            this.isIssueToolStripMenuItem1.Name = "isIssueToolStripMenuItem1";
            this.isIssueToolStripMenuItem1.Size = new System.Drawing.Size(163, 22);
            this.isIssueToolStripMenuItem1.Text = "Is Issue";
            // 
            // openFileDirectoryLocationToolStripMenuItem
            // 
            this.openFileDirectoryLocationToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.openFileDirectoryLocationToolStripMenuItem.Name = "openFileDirectoryLocationToolStripMenuItem";
            this.openFileDirectoryLocationToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.openFileDirectoryLocationToolStripMenuItem.Text = "Open File Directory Location";
            this.openFileDirectoryLocationToolStripMenuItem.Click += new System.EventHandler(this.openFileDirectoryLocationToolStripMenuItem_Click);
            // 
            // openFileDirectoriesLocationToolStripMenuItem
            // 
            this.openFileDirectoriesLocationToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripCmbOpenTopicFileDirs});
            this.openFileDirectoriesLocationToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.openFileDirectoriesLocationToolStripMenuItem.Name = "openFileDirectoriesLocationToolStripMenuItem";
            this.openFileDirectoriesLocationToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.openFileDirectoriesLocationToolStripMenuItem.Text = "Open File Directory Locations";
            this.openFileDirectoriesLocationToolStripMenuItem.Visible = false;
            // 
            // toolStripCmbOpenTopicFileDirs
            // 
            this.toolStripCmbOpenTopicFileDirs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripCmbOpenTopicFileDirs.Name = "toolStripCmbOpenTopicFileDirs";
            this.toolStripCmbOpenTopicFileDirs.Size = new System.Drawing.Size(600, 23);
            this.toolStripCmbOpenTopicFileDirs.SelectedIndexChanged += new System.EventHandler(this.toolStripCmbOpenTopicFileDirs_SelectedIndexChanged);
            // 
            // cutToolStripMenuItem
            // 
            this.cutToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
            this.cutToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.cutToolStripMenuItem.Text = "Cut";
            this.cutToolStripMenuItem.Visible = false;
            this.cutToolStripMenuItem.Click += new System.EventHandler(this.cutToolStripMenuItem_Click);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Visible = false;
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pasteHereToolStripMenuItem,
            this.asMoveToolStripMenuItem,
            this.asCopyToolStripMenuItem,
            this.intoNewStickyWorkSurfaceToolStripMenuItem});
            this.pasteToolStripMenuItem.Enabled = false;
            this.pasteToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.pasteToolStripMenuItem.Text = "Paste";
            this.pasteToolStripMenuItem.Visible = false;
            // 
            // pasteHereToolStripMenuItem
            // 
            this.pasteHereToolStripMenuItem.Name = "pasteHereToolStripMenuItem";
            this.pasteHereToolStripMenuItem.Size = new System.Drawing.Size(279, 22);
            this.pasteHereToolStripMenuItem.Text = "As Association";
            this.pasteHereToolStripMenuItem.Click += new System.EventHandler(this.pasteHereToolStripMenuItem_Click);
            // 
            // asMoveToolStripMenuItem
            // 
            this.asMoveToolStripMenuItem.Name = "asMoveToolStripMenuItem";
            this.asMoveToolStripMenuItem.Size = new System.Drawing.Size(279, 22);
            this.asMoveToolStripMenuItem.Text = "As Move";
            // 
            // asCopyToolStripMenuItem
            // 
            this.asCopyToolStripMenuItem.Name = "asCopyToolStripMenuItem";
            this.asCopyToolStripMenuItem.Size = new System.Drawing.Size(279, 22);
            this.asCopyToolStripMenuItem.Text = "As Copy";
            // 
            // intoNewStickyWorkSurfaceToolStripMenuItem
            // 
            this.intoNewStickyWorkSurfaceToolStripMenuItem.Name = "intoNewStickyWorkSurfaceToolStripMenuItem";
            this.intoNewStickyWorkSurfaceToolStripMenuItem.Size = new System.Drawing.Size(279, 22);
            this.intoNewStickyWorkSurfaceToolStripMenuItem.Text = "Onto New Sticky Work Surface";
            // 
            // copyItemInfoToolStripMenuItem
            // 
            this.copyItemInfoToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.copyItemInfoToolStripMenuItem.Name = "copyItemInfoToolStripMenuItem";
            this.copyItemInfoToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.copyItemInfoToolStripMenuItem.Text = "Copy Item Info";
            this.copyItemInfoToolStripMenuItem.Visible = false;
            this.copyItemInfoToolStripMenuItem.Click += new System.EventHandler(this.copyItemInfoToolStripMenuItem_Click);
            // 
            // generateTopicToolStripMenuItem
            // 
            this.generateTopicToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dateGenToolStripMenuItem,
            this.dateTimeGenToolStripMenuItem,
            this.numericIdToolStripMenuItem,
            this.numericLargeIdToolStripMenuItem,
            this.gUIDToolStripMenuItem});
            this.generateTopicToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.generateTopicToolStripMenuItem.Name = "generateTopicToolStripMenuItem";
            this.generateTopicToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.generateTopicToolStripMenuItem.Text = "Generate Topic";
            this.generateTopicToolStripMenuItem.Visible = false;
            this.generateTopicToolStripMenuItem.MouseEnter += new System.EventHandler(this.generateNumberToolStripMenuItem_MouseEnter);
            // 
            // dateGenToolStripMenuItem
            // 
            this.dateGenToolStripMenuItem.Name = "dateGenToolStripMenuItem";
            this.dateGenToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.dateGenToolStripMenuItem.Text = "Date";
            this.dateGenToolStripMenuItem.Click += new System.EventHandler(this.dateGenToolStripMenuItem_Click);
            // 
            // dateTimeGenToolStripMenuItem
            // 
            this.dateTimeGenToolStripMenuItem.Name = "dateTimeGenToolStripMenuItem";
            this.dateTimeGenToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.dateTimeGenToolStripMenuItem.Text = "Date + Time";
            this.dateTimeGenToolStripMenuItem.Click += new System.EventHandler(this.dateTimeGenToolStripMenuItem_Click);
            // 
            // numericIdToolStripMenuItem
            // 
            this.numericIdToolStripMenuItem.Name = "numericIdToolStripMenuItem";
            this.numericIdToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.numericIdToolStripMenuItem.Text = "ID as Numeric";
            this.numericIdToolStripMenuItem.Click += new System.EventHandler(this.numericIdToolStripMenuItem_Click);
            // 
            // numericLargeIdToolStripMenuItem
            // 
            this.numericLargeIdToolStripMenuItem.Name = "numericLargeIdToolStripMenuItem";
            this.numericLargeIdToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.numericLargeIdToolStripMenuItem.Text = "ID as Numeric Large";
            this.numericLargeIdToolStripMenuItem.Click += new System.EventHandler(this.numericLargeIdToolStripMenuItem_Click);
            // 
            // gUIDToolStripMenuItem
            // 
            this.gUIDToolStripMenuItem.Name = "gUIDToolStripMenuItem";
            this.gUIDToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.gUIDToolStripMenuItem.Text = "GUID";
            // 
            // changeNameToolStripMenuItem
            // 
            this.changeNameToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.txtChangeTopicName});
            this.changeNameToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.changeNameToolStripMenuItem.Name = "changeNameToolStripMenuItem";
            this.changeNameToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.changeNameToolStripMenuItem.Text = "Change Name";
            this.changeNameToolStripMenuItem.Visible = false;
            this.changeNameToolStripMenuItem.Click += new System.EventHandler(this.changeNameToolStripMenuItem_Click);
            this.changeNameToolStripMenuItem.MouseEnter += new System.EventHandler(this.changeNameToolStripMenuItem_MouseEnter);
            // 
            // txtChangeTopicName
            // 
            this.txtChangeTopicName.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.txtChangeTopicName.Name = "txtChangeTopicName";
            this.txtChangeTopicName.Size = new System.Drawing.Size(200, 24);
            this.txtChangeTopicName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtChangeTopicName_KeyDown);
            // 
            // actionsToolStripMenuItem
            // 
            this.actionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.emailPeopleOrgsToolStripMenuItem,
            this.convertToolStripMenuItem,
            this.cToolStripMenuItem,
            this.setAsTopicClassAndPropertiesTemplateToolStripMenuItem});
            this.actionsToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.actionsToolStripMenuItem.Name = "actionsToolStripMenuItem";
            this.actionsToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.actionsToolStripMenuItem.Text = "More Actions";
            this.actionsToolStripMenuItem.Visible = false;
            // 
            // emailPeopleOrgsToolStripMenuItem
            // 
            this.emailPeopleOrgsToolStripMenuItem.Name = "emailPeopleOrgsToolStripMenuItem";
            this.emailPeopleOrgsToolStripMenuItem.Size = new System.Drawing.Size(352, 22);
            this.emailPeopleOrgsToolStripMenuItem.Text = "Email People/Orgs";
            // 
            // convertToolStripMenuItem
            // 
            this.convertToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.convertToPersonToolStripMenuItem,
            this.convertToOrganizationToolStripMenuItem});
            this.convertToolStripMenuItem.Name = "convertToolStripMenuItem";
            this.convertToolStripMenuItem.Size = new System.Drawing.Size(352, 22);
            this.convertToolStripMenuItem.Text = "Convert";
            // 
            // convertToPersonToolStripMenuItem
            // 
            this.convertToPersonToolStripMenuItem.Name = "convertToPersonToolStripMenuItem";
            this.convertToPersonToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.convertToPersonToolStripMenuItem.Text = "To Person";
            this.convertToPersonToolStripMenuItem.Click += new System.EventHandler(this.convertToPersonToolStripMenuItem_Click);
            // 
            // convertToOrganizationToolStripMenuItem
            // 
            this.convertToOrganizationToolStripMenuItem.Name = "convertToOrganizationToolStripMenuItem";
            this.convertToOrganizationToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.convertToOrganizationToolStripMenuItem.Text = "To Organization";
            this.convertToOrganizationToolStripMenuItem.Click += new System.EventHandler(this.convertToOrganizationToolStripMenuItem_Click);
            // 
            // cToolStripMenuItem
            // 
            this.cToolStripMenuItem.Name = "cToolStripMenuItem";
            this.cToolStripMenuItem.Size = new System.Drawing.Size(352, 22);
            this.cToolStripMenuItem.Text = "Create Playlist";
            // 
            // setAsTopicClassAndPropertiesTemplateToolStripMenuItem
            // 
            this.setAsTopicClassAndPropertiesTemplateToolStripMenuItem.Name = "setAsTopicClassAndPropertiesTemplateToolStripMenuItem";
            this.setAsTopicClassAndPropertiesTemplateToolStripMenuItem.Size = new System.Drawing.Size(352, 22);
            this.setAsTopicClassAndPropertiesTemplateToolStripMenuItem.Text = "Make Topic Class and Properties Template";
            // 
            // pinToolStripMenuItem
            // 
            this.pinToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.pinToolStripMenuItem.Name = "pinToolStripMenuItem";
            this.pinToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.pinToolStripMenuItem.Text = "Pin";
            this.pinToolStripMenuItem.Visible = false;
            this.pinToolStripMenuItem.Click += new System.EventHandler(this.pinToolStripMenuItem_Click);
            // 
            // searchContentToolStripMenuItem
            // 
            this.searchContentToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.searchContentToolStripMenuItem.Name = "searchContentToolStripMenuItem";
            this.searchContentToolStripMenuItem.Size = new System.Drawing.Size(287, 22);
            this.searchContentToolStripMenuItem.Text = "Search Content";
            this.searchContentToolStripMenuItem.Visible = false;
            this.searchContentToolStripMenuItem.Click += new System.EventHandler(this.searchContentToolStripMenuItem_Click);
            // 
            // ContextMenusTopicsAndItemsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ContextMenusTopicsAndItemsControl";
            this.Load += new System.EventHandler(this.ContextMenusTopicsAndItemsControl_Load);
            this.VisibleChanged += new System.EventHandler(this.ContextMenusTopicsAndItemsControl_VisibleChanged);
            this.contextMenuItems.ResumeLayout(false);
            this.contextMenuTopics.ResumeLayout(false);
            this.contextMenuTopics.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        public System.Windows.Forms.ContextMenuStrip contextMenuItems;
        public System.Windows.Forms.ContextMenuStrip contextMenuTopics;
        private System.Windows.Forms.ToolStripTextBox newTopicToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newItemToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemToDo;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemNote;
        private System.Windows.Forms.ToolStripMenuItem toolStripNewDoc;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem keywordsToolStripMenuItem;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBoxKeyWordsTopic;
        private System.Windows.Forms.ToolStripMenuItem itemPropertiesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem isToDoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem isCompletedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem changeNameToolStripMenuItem;
        private System.Windows.Forms.ToolStripTextBox txtChangeTopicName;
        private System.Windows.Forms.ToolStripMenuItem keywordsToolStripMenuItem1;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBoxKeyWordsItem;
        private System.Windows.Forms.ToolStripMenuItem changeNameToolStripMenuItem1;
        private System.Windows.Forms.ToolStripTextBox txtChangeItemName;
        private System.Windows.Forms.ToolStripMenuItem topicPropertiesToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem isToDoTopicToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem isCompletedToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem moreActionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem createCompositeDocumentToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem makeThisItemASummaryItemToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem makeThisDocDissectibleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem actionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem emailPeopleOrgsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openFileLocationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sortingGroupingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupByTypeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem useCustomOrderingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem makeThisItemATopicToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deriveCopyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem convertToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem convertToPersonToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem convertToOrganizationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem itemToPersonToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem itemToOrganizationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem generateTopicToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem numericIdToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem numericLargeIdToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dateGenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dateTimeGenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem gUIDToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sortByDateCreatedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem descendingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ascendingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem orderByDateModifiedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ascendingToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem ascendingToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem associateToOpenItemsToolStripMenuItem;
        private System.Windows.Forms.ToolStripComboBox toolStripCmbAssociateOpenItems;
        private System.Windows.Forms.ToolStripTextBox toolStripTxtNewPerson;
        private System.Windows.Forms.ToolStripTextBox toolStripTxtNewOrganization;
        private System.Windows.Forms.ToolStripMenuItem isIssueToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem isAgreementToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem isStakeholderToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem isCustomerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem isPartnerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem isLeadToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem isOpportunityToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem isTeamMemberToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem isProjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem isPublicationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem isAgreementToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem pasteHereToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem intoNewStickyWorkSurfaceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem hereToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem asNewStickyWorkSurfaceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mergeItemsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mergeTopicsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem isIssueToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem orderByDateAssociatedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem descendingToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem ascendingToolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem asMoveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem asCopyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem asMoveToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem asCopyToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem cToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sendEmailToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showMeHowTheseAreRelatedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showMeHowTheseAreRelatedToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem pinToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewItemContextToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewContextToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem valueToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setAsTopicClassAndPropertiesTemplateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openFileDirectoryLocationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openFileDirectoriesLocationToolStripMenuItem;
        private System.Windows.Forms.ToolStripComboBox toolStripCmbOpenTopicFileDirs;
        private System.Windows.Forms.ToolStripMenuItem renameFilesToCommonNameToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sortByEventDateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem soonestToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem latestToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem convertToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem toOrganizationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toPersonToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyItemNamesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openInNewWindowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showHiddenSubTopicsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem byNameToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem descendingToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem ascendingToolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem copyItemInfoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem searchContentToolStripMenuItem;
    }
}
