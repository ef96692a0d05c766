using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Tools.Ribbon;

namespace OutlookAddIn
{
	[DebuggerNonUserCode(), GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
	internal sealed partial class ThisRibbonCollection : RibbonCollectionBase
	{
		internal RibbonAkin RibbonAkin
		{
			get
			{
				return GetRibbon<RibbonAkin>();
			}
		}
		internal ThisRibbonCollection this[Inspector inspector]
		{
			get
			{
				return GetRibbonContextCollection<ThisRibbonCollection>(inspector);
			}
		}
		internal ThisRibbonCollection this[Explorer explorer]
		{
			get
			{
				return GetRibbonContextCollection<ThisRibbonCollection>(explorer);
			}
		}
	}

	public class RibbonAkin : Microsoft.Office.Tools.Ribbon.RibbonBase
	{
		private IContainer components = null;
		internal RibbonTab AKIN;
		internal RibbonGroup group1;
		internal RibbonButton btnStartAkin;
		internal RibbonButton btnGetServiceState;
		internal RibbonButton btnShowSearch;
		internal RibbonGroup group2;
		internal RibbonEditBox txtSearch;
		internal RibbonCheckBox chkContacts;
		internal RibbonCheckBox chkEmail;
		internal RibbonCheckBox chkCalendar;
		internal RibbonCheckBox chkTasks;
		internal RibbonCheckBox chkNotes;
		internal RibbonBox box1;
		internal RibbonBox box2;
		internal RibbonButton btnSearch;
		internal RibbonGroup group3;
		internal RibbonButton btnCloudSyncOptions;
		internal RibbonButton btnVersion;
		internal RibbonCheckBox chkAnyType;
		internal RibbonGroup group4;
		internal RibbonLabel label1;
		internal RibbonLabel label2;
		internal RibbonBox box3;
		internal RibbonBox box5;
		internal RibbonLabel label4;
		internal RibbonCheckBox chkFastest;
		internal RibbonCheckBox chkFaster;
		internal RibbonCheckBox chkFast;
		internal RibbonCheckBox chkMedium;
		internal RibbonCheckBox chkSlower;
		internal RibbonCheckBox chkSlowest;
		internal RibbonButton btnPauseRun;
		internal RibbonSeparator separator1;
		internal RibbonButton btnReCache;
		private void RibbonAkin_Load(object sender, RibbonUIEventArgs e)
		{
		}
		private void OpenTestForm()
		{
			frmTest TestFrm = new frmTest();
			TestFrm.Show();
		}
		private void btnGetServiceState_Click(object sender, RibbonControlEventArgs e)
		{
			System.Windows.Forms.MessageBox.Show(Globals.ThisAddIn.GetWCFServiceState());
		}
		private void button1_Click(object sender, RibbonControlEventArgs e)
		{
			bool AkinProcessRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");
			if(AkinProcessRunning == false)
			{
				try
				{
					if (!DorneRix.Ralvotro.ProcessManagement.ProcessStarter.StartProcess("Ralvotro")) DorneRix.Ralvotro.ProcessManagement.ProcessStarter.StartProcess(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Ralvotro.exe")); // Mono finds no program by its bare name (Windows App Paths)
				}
				catch(System.Exception Ex)
				{
					DorneRix.Ralvotro.CommonOperationsAndControls.UserMessage Usr = new DorneRix.Ralvotro.CommonOperationsAndControls.UserMessage("AKIN could not start", "Could not start AKIN service. " + Ex.Message + " " + Ex.StackTrace.ToString(), true, false);
				}
			}
			else
			{
				DataAccess.Instance.ShowAkin();
			}
		}
		private void btnShowSearch_Click(object sender, RibbonControlEventArgs e)
		{
			Globals.ThisAddIn.ShowRalvotroTopTaskPane();
		}
		private void btnSearch_Click(object sender, RibbonControlEventArgs e)
		{
			DoAkinSearch();
		}
		private void txtSearch_TextChanged(object sender, RibbonControlEventArgs e)
		{
			DoAkinSearch();
		}
		private void DoAkinSearch()
		{
			if(!string.IsNullOrEmpty(txtSearch.Text))
			{
				bool TypesExist = false;
				string TypesString = string.Empty;
				if(!chkAnyType.Checked)
				{
					if(!txtSearch.Text.Contains(" -"))
					{
						TypesString += " -";
					}
					else
					{
						TypesExist = true;
					}
					if(chkContacts.Checked == true)
					{
						if(TypesExist)
						{
							TypesString += ",";
						}
						TypesString += "person, org";
						TypesExist = true;
					}
					if(chkEmail.Checked == true)
					{
						if(TypesExist)
						{
							TypesString += ",";
						}
						TypesString += "email";
						TypesExist = true;
					}
					if(chkCalendar.Checked == true)
					{
						if(TypesExist)
						{
							TypesString += ",";
						}
						TypesString += "cal";
						TypesExist = true;
					}
					if(chkTasks.Checked == true)
					{
						if(TypesExist)
						{
							TypesString += ",";
						}
						TypesString += "task";
						TypesExist = true;
					}
					if(chkNotes.Checked == true)
					{
						if(TypesExist)
						{
							TypesString += ",";
						}
						TypesString += "note";
					}
				}
				string SearchString = string.Empty;
				if(TypesString.Length > 2)
				{
					SearchString = txtSearch.Text + TypesString;
				}
				else
				{
					SearchString = txtSearch.Text;
				}
				System.Drawing.Point p = new System.Drawing.Point(Globals.ThisAddIn.Application.ActiveExplorer().Left, Globals.ThisAddIn.Application.ActiveExplorer().Top);
				p = new System.Drawing.Point(p.X + 100, p.Y + 100);
				string Success = Globals.ThisAddIn.AkinClient.SendSearchQueryToAkinUI(SearchString, p.X, p.Y);
				if(!string.IsNullOrEmpty(Success))
				{
					DorneRix.Ralvotro.CommonOperationsAndControls.UserMessage Usr = new DorneRix.Ralvotro.CommonOperationsAndControls.UserMessage("AKIN Outlook Addin Error", Success, true, false);
				}
			}
		}
		private void btnVersion_Click(object sender, RibbonControlEventArgs e)
		{
			System.Windows.Forms.MessageBox.Show("Version=" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
		}
		private void chkAnyType_Click(object sender, RibbonControlEventArgs e)
		{
			if(chkAnyType.Checked == true)
			{
				chkContacts.Checked = false;
				chkEmail.Checked = false;
				chkCalendar.Checked = false;
				chkTasks.Checked = false;
				chkNotes.Checked = false;
			}
		}
		private void chkContacts_Click(object sender, RibbonControlEventArgs e)
		{
			if(chkContacts.Checked == true)
			{
				chkAnyType.Checked = false;
			}
		}
		private void chkEmail_Click(object sender, RibbonControlEventArgs e)
		{
			if(chkEmail.Checked == true)
			{
				chkAnyType.Checked = false;
			}
		}
		private void chkCalendar_Click(object sender, RibbonControlEventArgs e)
		{
			if(chkCalendar.Checked == true)
			{
				chkAnyType.Checked = false;
			}
		}
		private void chkTasks_Click(object sender, RibbonControlEventArgs e)
		{
			if(chkTasks.Checked == true)
			{
				chkAnyType.Checked = false;
			}
		}
		private void chkNotes_Click(object sender, RibbonControlEventArgs e)
		{
			if(chkNotes.Checked == true)
			{
				chkAnyType.Checked = false;
			}
		}
		private void btnReCache_Click(object sender, RibbonControlEventArgs e)
		{
			Globals.ThisAddIn.InitiateOutlookItemsContentFileOutput(0, 500, true, false);
			System.Windows.Forms.MessageBox.Show("The re-cache process has been started.");
		}
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			AKIN = Factory.CreateRibbonTab();
			group1 = Factory.CreateRibbonGroup();
			btnShowSearch = Factory.CreateRibbonButton();
			btnStartAkin = Factory.CreateRibbonButton();
			btnGetServiceState = Factory.CreateRibbonButton();
			btnVersion = Factory.CreateRibbonButton();
			group2 = Factory.CreateRibbonGroup();
			box2 = Factory.CreateRibbonBox();
			txtSearch = Factory.CreateRibbonEditBox();
			btnSearch = Factory.CreateRibbonButton();
			box1 = Factory.CreateRibbonBox();
			chkAnyType = Factory.CreateRibbonCheckBox();
			chkContacts = Factory.CreateRibbonCheckBox();
			chkEmail = Factory.CreateRibbonCheckBox();
			chkCalendar = Factory.CreateRibbonCheckBox();
			chkTasks = Factory.CreateRibbonCheckBox();
			chkNotes = Factory.CreateRibbonCheckBox();
			group3 = Factory.CreateRibbonGroup();
			btnCloudSyncOptions = Factory.CreateRibbonButton();
			group4 = Factory.CreateRibbonGroup();
			box3 = Factory.CreateRibbonBox();
			label1 = Factory.CreateRibbonLabel();
			label2 = Factory.CreateRibbonLabel();
			btnPauseRun = Factory.CreateRibbonButton();
			box5 = Factory.CreateRibbonBox();
			label4 = Factory.CreateRibbonLabel();
			chkFastest = Factory.CreateRibbonCheckBox();
			chkFaster = Factory.CreateRibbonCheckBox();
			chkFast = Factory.CreateRibbonCheckBox();
			chkMedium = Factory.CreateRibbonCheckBox();
			chkSlower = Factory.CreateRibbonCheckBox();
			chkSlowest = Factory.CreateRibbonCheckBox();
			separator1 = Factory.CreateRibbonSeparator();
			btnReCache = Factory.CreateRibbonButton();
			AKIN.SuspendLayout();
			group1.SuspendLayout();
			group2.SuspendLayout();
			box2.SuspendLayout();
			box1.SuspendLayout();
			group3.SuspendLayout();
			group4.SuspendLayout();
			box3.SuspendLayout();
			box5.SuspendLayout();
			AKIN.Groups.Add(group1);
			AKIN.Groups.Add(group2);
			AKIN.Groups.Add(group3);
			AKIN.Groups.Add(group4);
			AKIN.Label = "AKIN";
			AKIN.Name = "AKIN";
			group1.Items.Add(btnShowSearch);
			group1.Items.Add(btnStartAkin);
			group1.Items.Add(btnGetServiceState);
			group1.Items.Add(btnVersion);
			group1.Items.Add(btnReCache);
			group1.Label = "AKIN";
			group1.Name = "group1";
			btnShowSearch.Label = "Show AKIN Search Pane";
			btnShowSearch.Name = "btnShowSearch";
			btnShowSearch.Click += new RibbonControlEventHandler(btnShowSearch_Click);
			btnStartAkin.Label = "Start AKIN";
			btnStartAkin.Name = "btnStartAkin";
			btnStartAkin.Click += new RibbonControlEventHandler(button1_Click);
			btnGetServiceState.Label = "Service Communication State";
			btnGetServiceState.Name = "btnGetServiceState";
			btnGetServiceState.Click += new RibbonControlEventHandler(btnGetServiceState_Click);
			btnVersion.Label = "Version";
			btnVersion.Name = "btnVersion";
			btnVersion.Click += new RibbonControlEventHandler(btnVersion_Click);
			group2.Items.Add(box2);
			group2.Items.Add(box1);
			group2.Label = "Search";
			group2.Name = "group2";
			box2.Items.Add(txtSearch);
			box2.Items.Add(btnSearch);
			box2.Name = "box2";
			txtSearch.Label = "Search AKIN:";
			txtSearch.Name = "txtSearch";
			txtSearch.SizeString = "This is an example of the length of string we might expect";
			txtSearch.Text = null;
			txtSearch.TextChanged += new RibbonControlEventHandler(txtSearch_TextChanged);
			btnSearch.Image = global::OutlookAddIn.Properties.Resources.Search;
			btnSearch.Label = "Search";
			btnSearch.Name = "btnSearch";
			btnSearch.ShowImage = true;
			btnSearch.ShowLabel = false;
			btnSearch.Click += new RibbonControlEventHandler(btnSearch_Click);
			box1.Items.Add(chkAnyType);
			box1.Items.Add(chkContacts);
			box1.Items.Add(chkEmail);
			box1.Items.Add(chkCalendar);
			box1.Items.Add(chkTasks);
			box1.Items.Add(chkNotes);
			box1.Name = "box1";
			chkAnyType.Checked = true;
			chkAnyType.Label = "Any Type";
			chkAnyType.Name = "chkAnyType";
			chkAnyType.Click += new RibbonControlEventHandler(chkAnyType_Click);
			chkContacts.Label = "Contacts";
			chkContacts.Name = "chkContacts";
			chkContacts.Click += new RibbonControlEventHandler(chkContacts_Click);
			chkEmail.Label = "Email";
			chkEmail.Name = "chkEmail";
			chkEmail.Click += new RibbonControlEventHandler(chkEmail_Click);
			chkCalendar.Label = "Calendar";
			chkCalendar.Name = "chkCalendar";
			chkCalendar.Click += new RibbonControlEventHandler(chkCalendar_Click);
			chkTasks.Label = "Tasks";
			chkTasks.Name = "chkTasks";
			chkTasks.Click += new RibbonControlEventHandler(chkTasks_Click);
			chkNotes.Label = "Notes";
			chkNotes.Name = "chkNotes";
			chkNotes.Click += new RibbonControlEventHandler(chkNotes_Click);
			group3.Items.Add(btnCloudSyncOptions);
			group3.Label = "Cloud";
			group3.Name = "group3";
			group3.Visible = false;
			btnCloudSyncOptions.Label = "Cloud Sync Options";
			btnCloudSyncOptions.Name = "btnCloudSyncOptions";
			btnCloudSyncOptions.Visible = false;
			group4.Items.Add(box3);
			group4.Items.Add(box5);
			group4.Items.Add(separator1);
			group4.Label = "Indexing Control";
			group4.Name = "group4";
			group4.Visible = false;
			box3.Items.Add(label1);
			box3.Items.Add(label2);
			box3.Items.Add(btnPauseRun);
			box3.Name = "box3";
			label1.Label = "Status: ";
			label1.Name = "label1";
			label2.Label = "Not Currently Indexing Email";
			label2.Name = "label2";
			btnPauseRun.Label = "Pause";
			btnPauseRun.Name = "btnPauseRun";
			box5.Items.Add(label4);
			box5.Items.Add(chkFastest);
			box5.Items.Add(chkFaster);
			box5.Items.Add(chkFast);
			box5.Items.Add(chkMedium);
			box5.Items.Add(chkSlower);
			box5.Items.Add(chkSlowest);
			box5.Name = "box5";
			label4.Label = "Indexing Speed:";
			label4.Name = "label4";
			chkFastest.Label = "Fastest";
			chkFastest.Name = "chkFastest";
			chkFaster.Label = "Faster";
			chkFaster.Name = "chkFaster";
			chkFast.Checked = true;
			chkFast.Label = "Fast";
			chkFast.Name = "chkFast";
			chkMedium.Label = "Medium";
			chkMedium.Name = "chkMedium";
			chkSlower.Label = "Slower";
			chkSlower.Name = "chkSlower";
			chkSlowest.Label = "Slowest";
			chkSlowest.Name = "chkSlowest";
			separator1.Name = "separator1";
			btnReCache.Label = "Re-Cache Email";
			btnReCache.Name = "btnReCache";
			btnReCache.Click += new RibbonControlEventHandler(btnReCache_Click);
			Name = "RibbonAkin";
			RibbonType = "Microsoft.Outlook.Explorer";
			Tabs.Add(AKIN);
			Load += new RibbonUIEventHandler(RibbonAkin_Load);
			AKIN.ResumeLayout(false);
			AKIN.PerformLayout();
			group1.ResumeLayout(false);
			group1.PerformLayout();
			group2.ResumeLayout(false);
			group2.PerformLayout();
			box2.ResumeLayout(false);
			box2.PerformLayout();
			box1.ResumeLayout(false);
			box1.PerformLayout();
			group3.ResumeLayout(false);
			group3.PerformLayout();
			group4.ResumeLayout(false);
			group4.PerformLayout();
			box3.ResumeLayout(false);
			box3.PerformLayout();
			box5.ResumeLayout(false);
			box5.PerformLayout();
		}
		public RibbonAkin() : base(Globals.Factory.GetRibbonFactory())
		{
			InitializeComponent();
		}
	}
}
