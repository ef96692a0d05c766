namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    partial class PreviewHoverForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.txtPreview = new System.Windows.Forms.RichTextBox();
            this.lblViewMore = new System.Windows.Forms.Label();
            this.txtContextPath = new System.Windows.Forms.TextBox();
            this.webBrowserPreview = new System.Windows.Forms.WebBrowser();
            this.lblLoading = new System.Windows.Forms.Label();
            this.txtCreatedModified = new System.Windows.Forms.TextBox();
            this.panelDivider = new System.Windows.Forms.Panel();
            this.btnStartOutlook = new System.Windows.Forms.Button();
            this.btnPinned = new System.Windows.Forms.Button();
            this.imagePreview = new System.Windows.Forms.PictureBox();
            this.btnOpenOutlookItem = new System.Windows.Forms.Button();
            this.btnShowOutlookItemLoc = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.imagePreview)).BeginInit();
            this.SuspendLayout();
            // 
            // txtPreview
            // 
            this.txtPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPreview.BackColor = System.Drawing.Color.White;
            this.txtPreview.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtPreview.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtPreview.Location = new System.Drawing.Point(-1, 32);
            this.txtPreview.Name = "txtPreview";
            this.txtPreview.ReadOnly = true;
            this.txtPreview.Size = new System.Drawing.Size(546, 213);
            this.txtPreview.TabIndex = 0;
            this.txtPreview.Text = "";
            this.txtPreview.MouseEnter += new System.EventHandler(this.txtPreview_MouseEnter);
            this.txtPreview.MouseLeave += new System.EventHandler(this.txtPreview_MouseLeave);
            this.txtPreview.MouseMove += new System.Windows.Forms.MouseEventHandler(this.txtPreview_MouseMove);
            // 
            // lblViewMore
            // 
            this.lblViewMore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblViewMore.AutoSize = true;
            this.lblViewMore.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.lblViewMore.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(79)))), ((int)(((byte)(115)))));
            this.lblViewMore.Location = new System.Drawing.Point(436, 248);
            this.lblViewMore.Name = "lblViewMore";
            this.lblViewMore.Size = new System.Drawing.Size(66, 13);
            this.lblViewMore.TabIndex = 2;
            this.lblViewMore.Text = "View More...";
            this.lblViewMore.Click += new System.EventHandler(this.lblViewMore_Click);
            this.lblViewMore.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblViewMore_MouseMove);
            // 
            // txtContextPath
            // 
            this.txtContextPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtContextPath.BackColor = System.Drawing.Color.White;
            this.txtContextPath.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtContextPath.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtContextPath.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(90)))), ((int)(((byte)(232)))));
            this.txtContextPath.Location = new System.Drawing.Point(1, 0);
            this.txtContextPath.Multiline = true;
            this.txtContextPath.Name = "txtContextPath";
            this.txtContextPath.Size = new System.Drawing.Size(524, 16);
            this.txtContextPath.TabIndex = 3;
            this.txtContextPath.DoubleClick += new System.EventHandler(this.txtContextPath_DoubleClick);
            this.txtContextPath.MouseMove += new System.Windows.Forms.MouseEventHandler(this.txtContextPath_MouseMove);
            // 
            // webBrowserPreview
            // 
            this.webBrowserPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.webBrowserPreview.Location = new System.Drawing.Point(-1, 20);
            this.webBrowserPreview.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowserPreview.Name = "webBrowserPreview";
            this.webBrowserPreview.Size = new System.Drawing.Size(545, 225);
            this.webBrowserPreview.TabIndex = 4;
            this.webBrowserPreview.Visible = false;
            this.webBrowserPreview.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webBrowserPreview_Navigating_1);
            // 
            // lblLoading
            // 
            this.lblLoading.AutoSize = true;
            this.lblLoading.Font = new System.Drawing.Font("Calisto MT", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLoading.Location = new System.Drawing.Point(163, 78);
            this.lblLoading.Name = "lblLoading";
            this.lblLoading.Size = new System.Drawing.Size(83, 19);
            this.lblLoading.TabIndex = 5;
            this.lblLoading.Text = "Loading...";
            // 
            // txtCreatedModified
            // 
            this.txtCreatedModified.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCreatedModified.BackColor = System.Drawing.Color.White;
            this.txtCreatedModified.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtCreatedModified.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtCreatedModified.Location = new System.Drawing.Point(10, 19);
            this.txtCreatedModified.Name = "txtCreatedModified";
            this.txtCreatedModified.Size = new System.Drawing.Size(533, 13);
            this.txtCreatedModified.TabIndex = 6;
            this.txtCreatedModified.MouseMove += new System.Windows.Forms.MouseEventHandler(this.txtCreatedModified_MouseMove);
            // 
            // panelDivider
            // 
            this.panelDivider.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelDivider.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(71)))), ((int)(((byte)(65)))), ((int)(((byte)(103)))));
            this.panelDivider.Location = new System.Drawing.Point(-1, 32);
            this.panelDivider.Name = "panelDivider";
            this.panelDivider.Size = new System.Drawing.Size(545, 1);
            this.panelDivider.TabIndex = 23;
            // 
            // btnStartOutlook
            // 
            this.btnStartOutlook.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnStartOutlook.Location = new System.Drawing.Point(10, 106);
            this.btnStartOutlook.Name = "btnStartOutlook";
            this.btnStartOutlook.Size = new System.Drawing.Size(83, 23);
            this.btnStartOutlook.TabIndex = 25;
            this.btnStartOutlook.Text = "Start Outlook";
            this.btnStartOutlook.UseVisualStyleBackColor = true;
            this.btnStartOutlook.Visible = false;
            this.btnStartOutlook.Click += new System.EventHandler(this.btnStartOutlook_Click);
            // 
            // btnPinned
            // 
            this.btnPinned.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPinned.BackgroundImage = global::DorneRix.Ralvotro.CommonOperationsAndControls.Properties.Resources.Pinned4848;
            this.btnPinned.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnPinned.Location = new System.Drawing.Point(525, -1);
            this.btnPinned.Name = "btnPinned";
            this.btnPinned.Size = new System.Drawing.Size(20, 20);
            this.btnPinned.TabIndex = 26;
            this.btnPinned.UseVisualStyleBackColor = true;
            this.btnPinned.Click += new System.EventHandler(this.btnPinned_Click);
            // 
            // imagePreview
            // 
            this.imagePreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.imagePreview.Location = new System.Drawing.Point(-1, 39);
            this.imagePreview.Name = "imagePreview";
            this.imagePreview.Size = new System.Drawing.Size(237, 223);
            this.imagePreview.TabIndex = 24;
            this.imagePreview.TabStop = false;
            this.imagePreview.Visible = false;
            this.imagePreview.DoubleClick += new System.EventHandler(this.imagePreview_DoubleClick);
            // 
            // btnOpenOutlookItem
            // 
            this.btnOpenOutlookItem.BackColor = System.Drawing.Color.WhiteSmoke;
            this.btnOpenOutlookItem.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOpenOutlookItem.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOpenOutlookItem.Location = new System.Drawing.Point(0, 32);
            this.btnOpenOutlookItem.Name = "btnOpenOutlookItem";
            this.btnOpenOutlookItem.Size = new System.Drawing.Size(176, 23);
            this.btnOpenOutlookItem.TabIndex = 27;
            this.btnOpenOutlookItem.Text = "Open Outlook Item";
            this.btnOpenOutlookItem.UseVisualStyleBackColor = false;
            this.btnOpenOutlookItem.Visible = false;
            this.btnOpenOutlookItem.Click += new System.EventHandler(this.btnOpenOutlookItem_Click);
            // 
            // btnShowOutlookItemLoc
            // 
            this.btnShowOutlookItemLoc.BackColor = System.Drawing.Color.WhiteSmoke;
            this.btnShowOutlookItemLoc.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnShowOutlookItemLoc.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnShowOutlookItemLoc.Location = new System.Drawing.Point(175, 32);
            this.btnShowOutlookItemLoc.Name = "btnShowOutlookItemLoc";
            this.btnShowOutlookItemLoc.Size = new System.Drawing.Size(176, 23);
            this.btnShowOutlookItemLoc.TabIndex = 28;
            this.btnShowOutlookItemLoc.Text = "Show Outlook Item Location";
            this.btnShowOutlookItemLoc.UseVisualStyleBackColor = false;
            this.btnShowOutlookItemLoc.Visible = false;
            this.btnShowOutlookItemLoc.Click += new System.EventHandler(this.btnShowOutlookItemLoc_Click);
            // 
            // PreviewHoverForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(544, 260);
            this.Controls.Add(this.btnShowOutlookItemLoc);
            this.Controls.Add(this.btnOpenOutlookItem);
            this.Controls.Add(this.btnPinned);
            this.Controls.Add(this.btnStartOutlook);
            this.Controls.Add(this.panelDivider);
            this.Controls.Add(this.txtCreatedModified);
            this.Controls.Add(this.lblLoading);
            this.Controls.Add(this.webBrowserPreview);
            this.Controls.Add(this.txtContextPath);
            this.Controls.Add(this.lblViewMore);
            this.Controls.Add(this.txtPreview);
            this.Controls.Add(this.imagePreview);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "PreviewHoverForm";
            this.Opacity = 0.65D;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PreviewHoverForm_FormClosing);
            this.Load += new System.EventHandler(this.PreviewHoverForm_Load);
            this.ResizeEnd += new System.EventHandler(this.PreviewHoverForm_ResizeEnd);
            this.VisibleChanged += new System.EventHandler(this.PreviewHoverForm_VisibleChanged);
            this.MouseEnter += new System.EventHandler(this.PreviewHoverForm_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.PreviewHoverForm_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PreviewHoverForm_MouseMove);
            this.Move += new System.EventHandler(this.PreviewHoverForm_Move);
            this.Resize += new System.EventHandler(this.PreviewHoverForm_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.imagePreview)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.RichTextBox txtPreview;
        private System.Windows.Forms.Label lblViewMore;
        private System.Windows.Forms.TextBox txtContextPath;
        private System.Windows.Forms.WebBrowser webBrowserPreview;
        private System.Windows.Forms.Label lblLoading;
        private System.Windows.Forms.TextBox txtCreatedModified;
        private System.Windows.Forms.Panel panelDivider;
        public System.Windows.Forms.PictureBox imagePreview;
        private System.Windows.Forms.Button btnStartOutlook;
        private System.Windows.Forms.Button btnPinned;
        private System.Windows.Forms.Button btnOpenOutlookItem;
        private System.Windows.Forms.Button btnShowOutlookItemLoc;
    }
}
