using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using System.Text;
using System.Diagnostics;
using Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Interop.Outlook;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using System.IO.Pipes;
using DorneRix.Ralvotro.WCFOutlookService;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.CommonTypes;
using System.Windows.Forms;

namespace OutlookAddIn
{
    public class AkinTopPaneControl : UserControl
    {
        public Microsoft.Office.Tools.CustomTaskPane TaskPane { get { return taskPane; } set { taskPane = value; } }

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem createNewTopicToolStripMenuItem;
        private System.Windows.Forms.Button btnChangeTopic;
        private System.Windows.Forms.TextBox txtFindaKin;
        private System.Windows.Forms.Button btnSearch;
        private System.Windows.Forms.CheckBox chkEmail;
        private System.Windows.Forms.CheckBox chkContacts;
        private System.Windows.Forms.CheckBox chkCalendar;
        private System.Windows.Forms.CheckBox chkTasks;
        private System.Windows.Forms.CheckBox chkNotes;
        private System.Windows.Forms.CheckBox chkAnyType;
        private System.Windows.Forms.Label label1;
        

        private const string SearchAkinLabel = "Search Ralvotro";
        
        private Microsoft.Office.Tools.CustomTaskPane taskPane;

        //sets the id of this instance of dynamicTopPane. This gets updated when the class is instantiated.
        private int instId;

        //the currently selected ralvotro topic
        private InfoObjectRalvotro currentTopic;

        public AkinTopPaneControl()
        {
            InitializeComponent();

            //count number of instances of this class, incrementing global count so has unique number
            instId = Globals.ThisAddIn.TopPaneInstCount++;

        }

        private void lblSelectedTopic_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.All;
        }

        public void SetSelectedAkinTopic(InfoObjectRalvotro selectedTopic)
        {

        }

        private void btnExpandCollapse_Click(object sender, EventArgs e)
        {

        }

        private void lblSelectedTopic_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.All;
        }

        
        private void lblSelectedTopic_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("FileGroupDescriptor"))
            {
                Object extMail = e.Data.GetData("FileGroupDescriptor");
            }


            Explorer activeExplorer = Globals.ThisAddIn.Application.ActiveExplorer();
            Selection selection = activeExplorer.Selection;
            int numberOfItemsAdded = 0;
            AddAkinItemResult addItemResult = new AddAkinItemResult();
            if (selection != null)
            {
                for (int i = 1; i <= selection.Count; i++)
                {

                    Microsoft.Office.Interop.Outlook.MailItem selMailItem = selection[i] as Microsoft.Office.Interop.Outlook.MailItem;

                    if (selMailItem != null)
                    {

                        string listItemName = selMailItem.Subject + "-[" + selMailItem.ReceivedTime.ToString() + "]";
                        EmailItemAkin newEmailItem = new EmailItemAkin(0, listItemName, string.Empty, string.Empty, selMailItem.EntryID);

                        newEmailItem.Subject = selMailItem.Subject;
                        if (selMailItem.Sender == null)
                        { newEmailItem.FromName = string.Empty; }
                        else
                        {
                            newEmailItem.FromName = selMailItem.Sender.ToString();
                        }
                        newEmailItem.To = selMailItem.To;
                        newEmailItem.Cc = selMailItem.CC;
                        newEmailItem.Bcc = selMailItem.BCC;


                        if (selMailItem.BodyFormat == OlBodyFormat.olFormatHTML)
                        { 
                            newEmailItem.Body = selMailItem.HTMLBody; 
                            newEmailItem.BodyFormat = "HTML";
                        }
                        else if (selMailItem.BodyFormat == OlBodyFormat.olFormatRichText)
                        {
                            byte[] bytes = ((Byte[])System.Text.Encoding.Convert(
                                       System.Text.Encoding.GetEncoding("iso-8859-1"), System.Text.Encoding.UTF8, selMailItem.RTFBody));
                            newEmailItem.Body = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);

                            newEmailItem.BodyFormat = "RTF";
                        }
                        else if (selMailItem.BodyFormat == OlBodyFormat.olFormatPlain)
                        { 
                            newEmailItem.Body = selMailItem.Body;
                            newEmailItem.BodyFormat = "PLAIN";
                        }
                        else
                        { 
                            newEmailItem.Body = selMailItem.Body;
                            newEmailItem.BodyFormat = "PLAIN";
                        }

                        addItemResult = Globals.ThisAddIn.AkinClient.AddEmailItemToAkinTopic(currentTopic, newEmailItem, 0);

                        if (currentTopic == null && addItemResult.Success && addItemResult.CurrentSelectedTopic != null) { SetSelectedAkinTopic(addItemResult.CurrentSelectedTopic); }

                        if (addItemResult.Success)
                        {
                            numberOfItemsAdded++;
                        }
                    }
                }

                if (numberOfItemsAdded > 0)
                {
                    MessageTransient messageMoved = new MessageTransient(numberOfItemsAdded.ToString() + " items added", 1800, this.PointToScreen(Point.Empty), new Size(0, 0));

                }
            }
        }

        private void lblAutoCategorize_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Move;
        }

        private void btnChangeTopic_Click(object sender, EventArgs e)
        {
            bool alreadyRunning = ProcessStarter.IsProcessRunning("Ralvotro");

            if (!alreadyRunning)
            {
                try
                {
                    if (!ProcessStarter.StartProcess("Ralvotro")) ProcessStarter.StartProcess(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Ralvotro.exe")); // Mono finds no program by its bare name (Windows App Paths)
                }
                catch (System.Exception ex)
                {
                    UserMessage ralvotroStart = new UserMessage("Ralvotro could not start", "Could not start Ralvotro service. " + ex.Message + " " + ex.StackTrace.ToString(), true, false);
                }
            }
            else
            {
                DataAccess.Instance.ShowAkin();
            }

        }

        public static bool IsProcessOpen(string name)
        {
            List<string> itemList = new List<string>();
            foreach (System.Diagnostics.Process Process in System.Diagnostics.Process.GetProcesses())
            {
                if (Process.ProcessName.Contains(name))
                {
                    return true;
                }
                itemList.Add(Process.ProcessName);
            }
            return false;
        }
        private void txtFindaKin_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this.DoAkinSearch();
            }
            else
            {

                if (txtFindaKin.Text == SearchAkinLabel)
                {
                    txtFindaKin.Text = string.Empty;
                    txtFindaKin.Font = new System.Drawing.Font(txtFindaKin.Font.FontFamily, txtFindaKin.Font.Size, System.Drawing.FontStyle.Regular);
                    txtFindaKin.ForeColor = System.Drawing.Color.Black;
                }
            }

        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(txtFindaKin.Text))
            {
                this.DoAkinSearch();
            }
        }

        private void DoAkinSearch()
        {
            if (!string.IsNullOrEmpty(txtFindaKin.Text) && txtFindaKin.Text != SearchAkinLabel)
            {
                bool typesSelected = false;
                string types = string.Empty;
                if (chkAnyType.Checked == false)
                {
                
                    if (!txtFindaKin.Text.Contains("*"))
                    {
                        types += (" *");
                    }
                    else
                    {
                        typesSelected = true;
                    }

                    if (chkContacts.Checked == true)
                    {
                        if (typesSelected == true)
                        {
                            types += (", ");
                        }
                        types += ("person, org");
                        typesSelected = true;
                    }

                    if (chkEmail.Checked == true)
                    {
                        if (typesSelected == true)
                        {
                            types += (", ");
                        }
                        types += ("email");
                        typesSelected = true;
                    }

                    if (chkCalendar.Checked == true)
                    {
                        if (typesSelected == true)
                        {
                            types += (", ");
                        }
                        types += ("cal");
                        typesSelected = true;
                    }

                    if (chkTasks.Checked == true)
                    {
                        if (typesSelected == true)
                        {
                            types += (", ");
                        }
                        types += ("task");
                        typesSelected = true;
                    }

                    if (chkNotes.Checked == true)
                    {
                        if (typesSelected == true)
                        {
                            types += (", ");
                        }
                        types += ("note");
                    }

                }

                string query = txtFindaKin.Text;
                if (types.Length > 2)
                {
                    query += types;
                }

                //get position of search textbox
                Point location = txtFindaKin.PointToScreen(Point.Empty);
                //adds some offset
                location = new Point(location.X + 100, location.Y + 100);
                string resultErrorMessage = Globals.ThisAddIn.AkinClient.SendSearchQueryToAkinUI(query, location.X, location.Y);
                if (!string.IsNullOrEmpty(resultErrorMessage))
                {
                    UserMessage error = new UserMessage("Ralvotro Outlook Addin Error", resultErrorMessage, true,false);
                }
            }
        }

        private void txtTextBoxGeneric_MouseEnter(object sender, EventArgs e)
        {
            TextBox senderBox = sender as TextBox;
            this.TextControlEnterGeneric(senderBox, SearchAkinLabel);
        }

        private void txtTextBoxGeneric_MouseLeave(object sender, EventArgs e)
        {
            TextBox senderBox = sender as TextBox;
            this.TextControlLeaveGeneric(senderBox, SearchAkinLabel);
        }

        private void TextControlLeaveGeneric(TextBox textBox, string controlLabel)
        {
            if (string.IsNullOrEmpty(textBox.Text))
            {
                textBox.Text = controlLabel;
                textBox.ForeColor = System.Drawing.Color.Gray;
                textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Italic);
                textBox.BackColor = System.Drawing.Color.White;
            }
        }

        private void TextControlEnterGeneric(TextBox textBox, string controlLabel)
        {
            //clear entry
            if (textBox.Text == controlLabel)
            {
                textBox.Text = string.Empty;
                textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Regular);
                textBox.ForeColor = System.Drawing.Color.Black;
                textBox.BackColor = GlobalFormOperations.TextBoxFieldEnterColor;
            }
            else
            {
                textBox.SelectAll();
            }
        }

        private void chkAnyType_CheckedChanged(object sender, EventArgs e)
        {
            if (chkAnyType.Checked == true)
            {
                chkContacts.Checked = false;
                chkEmail.Checked = false;
                chkCalendar.Checked = false;
                chkTasks.Checked = false;
                chkNotes.Checked = false;
            }
        }

        private void chkContacts_CheckedChanged(object sender, EventArgs e)
        {
            if (chkContacts.Checked == true)
            {
                chkAnyType.Checked = false;
            }
        }

        private void chkEmail_CheckedChanged(object sender, EventArgs e)
        {
            if (chkEmail.Checked == true)
            {
                chkAnyType.Checked = false;
            }
        }

        private void chkCalendar_CheckedChanged(object sender, EventArgs e)
        {
            if (chkCalendar.Checked == true)
            {
                chkAnyType.Checked = false;
            }
        }

        private void chkTasks_CheckedChanged(object sender, EventArgs e)
        {
            if (chkTasks.Checked == true)
            {
                chkAnyType.Checked = false;
            }
        }

        private void chkNotes_CheckedChanged(object sender, EventArgs e)
        {
            if (chkNotes.Checked == true)
            {
                chkAnyType.Checked = false;
            }
        }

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
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.createNewTopicToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.txtFindaKin = new System.Windows.Forms.TextBox();
            this.btnSearch = new System.Windows.Forms.Button();
            this.btnChangeTopic = new System.Windows.Forms.Button();
            this.chkEmail = new System.Windows.Forms.CheckBox();
            this.chkContacts = new System.Windows.Forms.CheckBox();
            this.chkCalendar = new System.Windows.Forms.CheckBox();
            this.chkTasks = new System.Windows.Forms.CheckBox();
            this.chkNotes = new System.Windows.Forms.CheckBox();
            this.chkAnyType = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.createNewTopicToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(169, 26);
            // 
            // createNewTopicToolStripMenuItem
            // 
            this.createNewTopicToolStripMenuItem.Name = "createNewTopicToolStripMenuItem";
            this.createNewTopicToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.createNewTopicToolStripMenuItem.Text = "Create New Topic";
            // 
            // txtFindaKin
            // 
            this.txtFindaKin.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtFindaKin.ForeColor = System.Drawing.Color.DarkGray;
            this.txtFindaKin.Location = new System.Drawing.Point(31, 3);
            this.txtFindaKin.Name = "txtFindaKin";
            this.txtFindaKin.Size = new System.Drawing.Size(269, 20);
            this.txtFindaKin.TabIndex = 3;
            this.txtFindaKin.Text = "Search Ralvotro";
            this.txtFindaKin.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtFindaKin_KeyDown);
            this.txtFindaKin.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtFindaKin.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // btnSearch
            // 
            this.btnSearch.BackgroundImage = global::OutlookAddIn.Properties.Resources.Search;
            this.btnSearch.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnSearch.Location = new System.Drawing.Point(300, 2);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(26, 22);
            this.btnSearch.TabIndex = 4;
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // btnChangeTopic
            // 
            this.btnChangeTopic.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(238)))), ((int)(((byte)(238)))), ((int)(((byte)(238)))));
            this.btnChangeTopic.BackgroundImage = global::OutlookAddIn.Properties.Resources.aKinIcon;
            this.btnChangeTopic.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnChangeTopic.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnChangeTopic.ForeColor = System.Drawing.Color.Black;
            this.btnChangeTopic.Location = new System.Drawing.Point(-1, -1);
            this.btnChangeTopic.Name = "btnChangeTopic";
            this.btnChangeTopic.Size = new System.Drawing.Size(28, 28);
            this.btnChangeTopic.TabIndex = 2;
            this.btnChangeTopic.UseVisualStyleBackColor = false;
            this.btnChangeTopic.Click += new System.EventHandler(this.btnChangeTopic_Click);
            // 
            // chkEmail
            // 
            this.chkEmail.AutoSize = true;
            this.chkEmail.Location = new System.Drawing.Point(599, 6);
            this.chkEmail.Name = "chkEmail";
            this.chkEmail.Size = new System.Drawing.Size(51, 17);
            this.chkEmail.TabIndex = 5;
            this.chkEmail.Text = "Email";
            this.chkEmail.UseVisualStyleBackColor = true;
            this.chkEmail.CheckedChanged += new System.EventHandler(this.chkEmail_CheckedChanged);
            // 
            // chkContacts
            // 
            this.chkContacts.AutoSize = true;
            this.chkContacts.Location = new System.Drawing.Point(525, 6);
            this.chkContacts.Name = "chkContacts";
            this.chkContacts.Size = new System.Drawing.Size(68, 17);
            this.chkContacts.TabIndex = 6;
            this.chkContacts.Text = "Contacts";
            this.chkContacts.UseVisualStyleBackColor = true;
            this.chkContacts.CheckedChanged += new System.EventHandler(this.chkContacts_CheckedChanged);
            // 
            // chkCalendar
            // 
            this.chkCalendar.AutoSize = true;
            this.chkCalendar.Location = new System.Drawing.Point(656, 6);
            this.chkCalendar.Name = "chkCalendar";
            this.chkCalendar.Size = new System.Drawing.Size(68, 17);
            this.chkCalendar.TabIndex = 7;
            this.chkCalendar.Text = "Calendar";
            this.chkCalendar.UseVisualStyleBackColor = true;
            this.chkCalendar.CheckedChanged += new System.EventHandler(this.chkCalendar_CheckedChanged);
            // 
            // chkTasks
            // 
            this.chkTasks.AutoSize = true;
            this.chkTasks.Location = new System.Drawing.Point(730, 6);
            this.chkTasks.Name = "chkTasks";
            this.chkTasks.Size = new System.Drawing.Size(55, 17);
            this.chkTasks.TabIndex = 8;
            this.chkTasks.Text = "Tasks";
            this.chkTasks.UseVisualStyleBackColor = true;
            this.chkTasks.CheckedChanged += new System.EventHandler(this.chkTasks_CheckedChanged);
            // 
            // chkNotes
            // 
            this.chkNotes.AutoSize = true;
            this.chkNotes.Location = new System.Drawing.Point(791, 6);
            this.chkNotes.Name = "chkNotes";
            this.chkNotes.Size = new System.Drawing.Size(54, 17);
            this.chkNotes.TabIndex = 9;
            this.chkNotes.Text = "Notes";
            this.chkNotes.UseVisualStyleBackColor = true;
            this.chkNotes.CheckedChanged += new System.EventHandler(this.chkNotes_CheckedChanged);
            // 
            // chkAnyType
            // 
            this.chkAnyType.AutoSize = true;
            this.chkAnyType.Checked = true;
            this.chkAnyType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAnyType.Location = new System.Drawing.Point(342, 5);
            this.chkAnyType.Name = "chkAnyType";
            this.chkAnyType.Size = new System.Drawing.Size(71, 17);
            this.chkAnyType.TabIndex = 10;
            this.chkAnyType.Text = "Any Type";
            this.chkAnyType.UseVisualStyleBackColor = true;
            this.chkAnyType.CheckedChanged += new System.EventHandler(this.chkAnyType_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Leelawadee", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.label1.Location = new System.Drawing.Point(433, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(86, 14);
            this.label1.TabIndex = 11;
            this.label1.Text = "Outlook Types:";
            // 
            // AkinTopPaneControl
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(232)))), ((int)(((byte)(253)))));
            this.ContextMenuStrip = this.contextMenuStrip1;
            this.Controls.Add(this.chkAnyType);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtFindaKin);
            this.Controls.Add(this.chkContacts);
            this.Controls.Add(this.btnSearch);
            this.Controls.Add(this.chkNotes);
            this.Controls.Add(this.chkTasks);
            this.Controls.Add(this.chkCalendar);
            this.Controls.Add(this.btnChangeTopic);
            this.Controls.Add(this.chkEmail);
            this.Name = "AkinTopPaneControl";
            this.Size = new System.Drawing.Size(1144, 28);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.lblSelectedTopic_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.lblSelectedTopic_DragEnter);
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.lblSelectedTopic_DragOver);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
