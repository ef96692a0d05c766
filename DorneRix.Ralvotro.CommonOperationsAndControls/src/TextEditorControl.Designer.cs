namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    partial class TextEditorControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextEditorControl));
            this.txtTextBody = new System.Windows.Forms.RichTextBox();
            this.contextMenuStripEditor = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.pasteNormalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteHTMLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearHTMLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonBold = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonItalics = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonUnderline = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonHighlight = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonPickHighlightColor = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonForeColor = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonPickForeColor = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonBullets = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonNumbers = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonLeftIndent = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonRightIndent = new System.Windows.Forms.ToolStripButton();
            this.toolStripCmbFont = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripCmbFontSize = new System.Windows.Forms.ToolStripComboBox();
            this.webBrowserControl = new System.Windows.Forms.WebBrowser();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.bingSearchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.googleSearchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripEditor.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtTextBody
            // 
            this.txtTextBody.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTextBody.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtTextBody.ContextMenuStrip = this.contextMenuStripEditor;
            this.txtTextBody.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtTextBody.HideSelection = false;
            this.txtTextBody.Location = new System.Drawing.Point(0, 31);
            this.txtTextBody.Name = "txtTextBody";
            this.txtTextBody.Size = new System.Drawing.Size(581, 363);
            this.txtTextBody.TabIndex = 0;
            this.txtTextBody.Text = "";
            this.txtTextBody.SelectionChanged += new System.EventHandler(this.txtTextBody_SelectionChanged);
            this.txtTextBody.TextChanged += new System.EventHandler(this.txtTextBody_TextChanged);
            this.txtTextBody.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBody_KeyDown);
            // 
            // contextMenuStripEditor
            // 
            this.contextMenuStripEditor.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.contextMenuStripEditor.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pasteNormalToolStripMenuItem,
            this.pasteHTMLToolStripMenuItem,
            this.pasteImageToolStripMenuItem,
            this.clearHTMLToolStripMenuItem,
            this.bingSearchToolStripMenuItem,
            this.googleSearchToolStripMenuItem});
            this.contextMenuStripEditor.Name = "contextMenuStripEditor";
            this.contextMenuStripEditor.Size = new System.Drawing.Size(169, 158);
            // 
            // pasteNormalToolStripMenuItem
            // 
            this.pasteNormalToolStripMenuItem.Name = "pasteNormalToolStripMenuItem";
            this.pasteNormalToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.pasteNormalToolStripMenuItem.Text = "Paste Normal";
            this.pasteNormalToolStripMenuItem.Click += new System.EventHandler(this.pasteNormalToolStripMenuItem_Click);
            // 
            // pasteHTMLToolStripMenuItem
            // 
            this.pasteHTMLToolStripMenuItem.Name = "pasteHTMLToolStripMenuItem";
            this.pasteHTMLToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.pasteHTMLToolStripMenuItem.Text = "Paste HTML";
            this.pasteHTMLToolStripMenuItem.Click += new System.EventHandler(this.pasteHTMLToolStripMenuItem_Click);
            // 
            // pasteImageToolStripMenuItem
            // 
            this.pasteImageToolStripMenuItem.Name = "pasteImageToolStripMenuItem";
            this.pasteImageToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.pasteImageToolStripMenuItem.Text = "Paste Image";
            // 
            // clearHTMLToolStripMenuItem
            // 
            this.clearHTMLToolStripMenuItem.Name = "clearHTMLToolStripMenuItem";
            this.clearHTMLToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.clearHTMLToolStripMenuItem.Text = "Clear HTML";
            this.clearHTMLToolStripMenuItem.Click += new System.EventHandler(this.clearHTMLToolStripMenuItem_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.AutoSize = false;
            this.toolStrip1.BackColor = System.Drawing.Color.White;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(25, 25);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonBold,
            this.toolStripButtonItalics,
            this.toolStripButtonUnderline,
            this.toolStripSeparator1,
            this.toolStripButtonHighlight,
            this.toolStripButtonPickHighlightColor,
            this.toolStripSeparator2,
            this.toolStripButtonForeColor,
            this.toolStripButtonPickForeColor,
            this.toolStripSeparator3,
            this.toolStripButtonBullets,
            this.toolStripButtonNumbers,
            this.toolStripButtonLeftIndent,
            this.toolStripButtonRightIndent,
            this.toolStripCmbFont,
            this.toolStripCmbFontSize});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(581, 32);
            this.toolStrip1.TabIndex = 11;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButtonBold
            // 
            this.toolStripButtonBold.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonBold.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonBold.Image")));
            this.toolStripButtonBold.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonBold.Name = "toolStripButtonBold";
            this.toolStripButtonBold.Size = new System.Drawing.Size(29, 29);
            this.toolStripButtonBold.Text = "Bold";
            this.toolStripButtonBold.Click += new System.EventHandler(this.toolStripButtonBold_Click);
            // 
            // toolStripButtonItalics
            // 
            this.toolStripButtonItalics.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonItalics.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonItalics.Image")));
            this.toolStripButtonItalics.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonItalics.Name = "toolStripButtonItalics";
            this.toolStripButtonItalics.Size = new System.Drawing.Size(29, 29);
            this.toolStripButtonItalics.Text = "Italic";
            this.toolStripButtonItalics.Click += new System.EventHandler(this.toolStripButtonItalics_Click);
            // 
            // toolStripButtonUnderline
            // 
            this.toolStripButtonUnderline.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonUnderline.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonUnderline.Image")));
            this.toolStripButtonUnderline.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonUnderline.Name = "toolStripButtonUnderline";
            this.toolStripButtonUnderline.Size = new System.Drawing.Size(29, 29);
            this.toolStripButtonUnderline.Text = "Underline";
            this.toolStripButtonUnderline.Click += new System.EventHandler(this.toolStripButtonUnderline_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 32);
            // 
            // toolStripButtonHighlight
            // 
            this.toolStripButtonHighlight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonHighlight.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonHighlight.Image")));
            this.toolStripButtonHighlight.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonHighlight.Name = "toolStripButtonHighlight";
            this.toolStripButtonHighlight.Size = new System.Drawing.Size(29, 29);
            this.toolStripButtonHighlight.Text = "Highlight Selected Text";
            this.toolStripButtonHighlight.Click += new System.EventHandler(this.toolStripButtonHighlight_Click);
            // 
            // toolStripButtonPickHighlightColor
            // 
            this.toolStripButtonPickHighlightColor.AutoSize = false;
            this.toolStripButtonPickHighlightColor.BackColor = System.Drawing.Color.Yellow;
            this.toolStripButtonPickHighlightColor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.None;
            this.toolStripButtonPickHighlightColor.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonPickHighlightColor.Image")));
            this.toolStripButtonPickHighlightColor.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonPickHighlightColor.Name = "toolStripButtonPickHighlightColor";
            this.toolStripButtonPickHighlightColor.Size = new System.Drawing.Size(20, 20);
            this.toolStripButtonPickHighlightColor.Text = "Highlight Color";
            this.toolStripButtonPickHighlightColor.Click += new System.EventHandler(this.toolStripButtonPickHighlightColor_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 32);
            // 
            // toolStripButtonForeColor
            // 
            this.toolStripButtonForeColor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonForeColor.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonForeColor.Image")));
            this.toolStripButtonForeColor.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonForeColor.Name = "toolStripButtonForeColor";
            this.toolStripButtonForeColor.Size = new System.Drawing.Size(29, 29);
            this.toolStripButtonForeColor.Text = "Set Font Color of Selected Text";
            this.toolStripButtonForeColor.Click += new System.EventHandler(this.toolStripButtonForeColor_Click);
            // 
            // toolStripButtonPickForeColor
            // 
            this.toolStripButtonPickForeColor.AutoSize = false;
            this.toolStripButtonPickForeColor.BackColor = System.Drawing.Color.Blue;
            this.toolStripButtonPickForeColor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.None;
            this.toolStripButtonPickForeColor.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonPickForeColor.Image")));
            this.toolStripButtonPickForeColor.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonPickForeColor.Name = "toolStripButtonPickForeColor";
            this.toolStripButtonPickForeColor.Size = new System.Drawing.Size(20, 20);
            this.toolStripButtonPickForeColor.Text = "Font Color";
            this.toolStripButtonPickForeColor.Click += new System.EventHandler(this.toolStripButtonPickForeColor_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 32);
            // 
            // toolStripButtonBullets
            // 
            this.toolStripButtonBullets.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonBullets.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonBullets.Image")));
            this.toolStripButtonBullets.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonBullets.Name = "toolStripButtonBullets";
            this.toolStripButtonBullets.Size = new System.Drawing.Size(29, 29);
            this.toolStripButtonBullets.Text = "Bullets";
            this.toolStripButtonBullets.Click += new System.EventHandler(this.toolStripButtonBullets_Click);
            // 
            // toolStripButtonNumbers
            // 
            this.toolStripButtonNumbers.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonNumbers.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonNumbers.Image")));
            this.toolStripButtonNumbers.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonNumbers.Name = "toolStripButtonNumbers";
            this.toolStripButtonNumbers.Size = new System.Drawing.Size(29, 29);
            this.toolStripButtonNumbers.Text = "Numbering";
            this.toolStripButtonNumbers.Click += new System.EventHandler(this.toolStripButtonNumbers_Click);
            // 
            // toolStripButtonLeftIndent
            // 
            this.toolStripButtonLeftIndent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonLeftIndent.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonLeftIndent.Image")));
            this.toolStripButtonLeftIndent.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonLeftIndent.Name = "toolStripButtonLeftIndent";
            this.toolStripButtonLeftIndent.Size = new System.Drawing.Size(29, 29);
            this.toolStripButtonLeftIndent.Text = "Decrease Indent";
            this.toolStripButtonLeftIndent.Click += new System.EventHandler(this.toolStripButtonLeftIndent_Click);
            // 
            // toolStripButtonRightIndent
            // 
            this.toolStripButtonRightIndent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonRightIndent.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonRightIndent.Image")));
            this.toolStripButtonRightIndent.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonRightIndent.Name = "toolStripButtonRightIndent";
            this.toolStripButtonRightIndent.Size = new System.Drawing.Size(29, 29);
            this.toolStripButtonRightIndent.Text = "Increase Indent";
            this.toolStripButtonRightIndent.Click += new System.EventHandler(this.toolStripButtonRightIndent_Click);
            // 
            // toolStripCmbFont
            // 
            this.toolStripCmbFont.AutoSize = false;
            this.toolStripCmbFont.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripCmbFont.Name = "toolStripCmbFont";
            this.toolStripCmbFont.Size = new System.Drawing.Size(160, 23);
            this.toolStripCmbFont.SelectedIndexChanged += new System.EventHandler(this.toolStripCmbFont_SelectedIndexChanged);
            // 
            // toolStripCmbFontSize
            // 
            this.toolStripCmbFontSize.AutoSize = false;
            this.toolStripCmbFontSize.Name = "toolStripCmbFontSize";
            this.toolStripCmbFontSize.Size = new System.Drawing.Size(45, 23);
            this.toolStripCmbFontSize.Leave += new System.EventHandler(this.toolStripCmbFontSize_Leave);
            this.toolStripCmbFontSize.Click += new System.EventHandler(this.toolStripCmbFontSize_Click);
            this.toolStripCmbFontSize.MouseLeave += new System.EventHandler(this.toolStripCmbFontSize_MouseLeave);
            // 
            // webBrowserControl
            // 
            this.webBrowserControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.webBrowserControl.ContextMenuStrip = this.contextMenuStripEditor;
            this.webBrowserControl.IsWebBrowserContextMenuEnabled = false;
            this.webBrowserControl.Location = new System.Drawing.Point(0, 0);
            this.webBrowserControl.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowserControl.Name = "webBrowserControl";
            this.webBrowserControl.Size = new System.Drawing.Size(581, 394);
            this.webBrowserControl.TabIndex = 12;
            this.webBrowserControl.Visible = false;
            this.webBrowserControl.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.webBrowserControl_PreviewKeyDown);
            // 
            // bingSearchToolStripMenuItem
            // 
            this.bingSearchToolStripMenuItem.Name = "bingSearchToolStripMenuItem";
            this.bingSearchToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.bingSearchToolStripMenuItem.Text = "Bing Search";
            // 
            // googleSearchToolStripMenuItem
            // 
            this.googleSearchToolStripMenuItem.Name = "googleSearchToolStripMenuItem";
            this.googleSearchToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.googleSearchToolStripMenuItem.Text = "Google Search";
            // 
            // TextEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.txtTextBody);
            this.Controls.Add(this.webBrowserControl);
            this.Name = "TextEditorControl";
            this.Size = new System.Drawing.Size(581, 397);
            this.Load += new System.EventHandler(this.TextEditorControl_Load);
            this.contextMenuStripEditor.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButtonBold;
        private System.Windows.Forms.ToolStripButton toolStripButtonItalics;
        private System.Windows.Forms.ToolStripButton toolStripButtonUnderline;
        private System.Windows.Forms.ToolStripButton toolStripButtonHighlight;
        private System.Windows.Forms.ToolStripButton toolStripButtonForeColor;
        private System.Windows.Forms.ToolStripButton toolStripButtonBullets;
        private System.Windows.Forms.ToolStripButton toolStripButtonNumbers;
        private System.Windows.Forms.ToolStripButton toolStripButtonLeftIndent;
        private System.Windows.Forms.ToolStripButton toolStripButtonRightIndent;
        public System.Windows.Forms.RichTextBox txtTextBody;
        private System.Windows.Forms.ToolStripButton toolStripButtonPickHighlightColor;
        private System.Windows.Forms.ToolStripButton toolStripButtonPickForeColor;
        private System.Windows.Forms.ColorDialog colorDialog1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripComboBox toolStripCmbFontSize;
        private System.Windows.Forms.ToolStripComboBox toolStripCmbFont;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripEditor;
        private System.Windows.Forms.ToolStripMenuItem pasteHTMLToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteImageToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteNormalToolStripMenuItem;
        public System.Windows.Forms.WebBrowser webBrowserControl;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem clearHTMLToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem bingSearchToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem googleSearchToolStripMenuItem;
    }
}
