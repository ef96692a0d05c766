/*
 * Exports items from the user's mailbox into three binary files, one per item kind. Each button
 * runs a walk over a folder tree: a stack holds the folders still to visit, and each popped folder
 * first pushes its subfolders and then has its items filtered by type. Each matching item goes to
 * a serializer that appends one record to the shared BinaryWriter. Each file begins with a
 * four-byte count that is written as a placeholder and overwritten when the walk ends, so a file
 * is only complete after the export returns. Records carry no field tags, so a reader must follow
 * the exact write order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Windows.Forms;

// Ralvotro namespaces
using DorneRix.Ralvotro.Client;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFOutlookService;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.CommonOperationsAndControls;

using Outlook = Microsoft.Office.Interop.Outlook;


namespace OutlookAddIn
{
    /// <summary>
    /// Keeps no export state in fields; each export opens, fills and closes its own writer and
    /// folder stack, so repeated clicks do not affect each other.
    /// </summary>
    public class frmTest : Form
    {
        /// <summary>
        /// Designer container released in Dispose; the shown layout code never assigns it, so it
        /// stays null and the disposal branch is skipped.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.RichTextBox txtResults;
        private System.Windows.Forms.Button btnGetEmails;
        private System.Windows.Forms.Button btnGetContacts;
        private System.Windows.Forms.Button btnGetTasks;

        public frmTest()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each handler runs its export synchronously on the UI thread, so the window stops
        /// responding until the closing message box appears.
        /// </summary>
        private void btnGetEmails_Click(object sender, EventArgs e)
        {
            GetEmailToFile();
        }

        private void btnGetContacts_Click(object sender, EventArgs e)
        {
            GetContactsToFile();
        }

        private void btnGetTasks_Click(object sender, EventArgs e)
        {
            GetTasksToFile();
        }

        /// <summary>
        /// Writes every task in the default tasks folder and in all of its nested subfolders to one
        /// file, then shows how many records were counted.
        /// </summary>
        private void GetTasksToFile()
        {
            Outlook.MAPIFolder tasksFolder;

            int newTaskItemsCount = 0;

            string inputAddInsPath = @"C:\Users\devuser\Documents\Visual Studio 2010\Projects\aKin_2012\Ralvotro\bin\Debug\OutlookTasksSerialized.gem";

            // FileMode.Create makes a new file or truncates an existing one, so each run replaces
            // the previous export completely.
            System.IO.BinaryWriter binWriter = new System.IO.BinaryWriter(System.IO.File.Open(inputAddInsPath, System.IO.FileMode.Create));
            try
            {

            System.Collections.Generic.Stack<Outlook.MAPIFolder> outlookFolders = new System.Collections.Generic.Stack<Outlook.MAPIFolder>
            (100); // initialize the stack with the capacity of 100 folders

            Outlook.MAPIFolder workFolderFound = null;
            // The walk starts only at the session's default tasks folder; task folders in other
            // stores are not visited.
            tasksFolder = Globals.ThisAddIn.Application.ActiveExplorer().Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderTasks);

            // push the tasks folder to the stack
            outlookFolders.Push(tasksFolder);

            // Reserves the first four bytes. Only the size of this Int32 matters, because the real
            // count overwrites it after the walk.
            binWriter.Write(100000);  //This is a dummy value that we will get back and change later with the actual number in the file

            // using foreach folder in the stack
            while (outlookFolders.Count > 0)
            {
                // Popping before pushing the children gives depth-first order. If a folder has
                // subfolders A then B, B is pushed last and is visited next, with its whole
                // subtree, before A.
                workFolderFound = outlookFolders.Pop();

                // push the folders to the stack
                foreach(Outlook.MAPIFolder folder in workFolderFound.Folders)
                {
                    outlookFolders.Push(folder);
                }

                // Outlook item collections are 1-based, so the loop runs from 1 to Count
                // inclusive, and Count is read again on each pass.
                for (int i = 1; i <= workFolderFound.Items.Count; i++)
                {
                    // The cast gives null for items of any other type in the folder; those are
                    // skipped but still reach the release call below.
                    Outlook.TaskItem taskItem = workFolderFound.Items[i] as Outlook.TaskItem;
                    if (taskItem != null)
                    {
                        bool successfulSerialize = SerializeTaskItemToFile(taskItem, binWriter, workFolderFound);
                        if (successfulSerialize)
                        {
                            // Only records whose serializer returned true are counted, so the
                            // header reflects serializer success rather than the number of items
                            // seen.
                            newTaskItemsCount++;
                        }
                    }
                    // Asks the interop runtime to release the COM wrapper for the item at this
                    // index once it has been handled.
                    Marshal.ReleaseComObject(workFolderFound.Items[i]);
                }
            }

            // Rewinds and overwrites the placeholder with the real count. Both values are Int32,
            // so exactly four bytes are replaced and no record moves; after 12 tasks the file
            // begins with the little-endian bytes 0C 00 00 00.
            binWriter.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
            binWriter.Write(newTaskItemsCount);
            }
            finally
            {
            // Closing flushes the buffered bytes and closes the underlying FileStream; until then
            // the corrected count may not be on disk.
            binWriter.Close();
            }
            MessageBox.Show("finished writing " + newTaskItemsCount.ToString() + " task items to file");            
        }

        /// <summary>
        /// Same walk as the task export, applied to the default contacts folder and its subfolders,
        /// writing contact records to a separate file.
        /// </summary>
        private void GetContactsToFile()
        {
            Outlook.MAPIFolder contactsFolder;

            int newContactItemsCount = 0;

            string inputAddInsPath = @"C:\Users\devuser\Documents\Visual Studio 2010\Projects\aKin_2012\Ralvotro\bin\Debug\OutlookContactsSerialized.gem";

            System.IO.BinaryWriter binWriter = new System.IO.BinaryWriter(System.IO.File.Open(inputAddInsPath, System.IO.FileMode.Create));
            try
            {

            System.Collections.Generic.Stack<Outlook.MAPIFolder> outlookFolders = new System.Collections.Generic.Stack<Outlook.MAPIFolder>
            (100); // initialize the stack with the capacity of 100 folders

            Outlook.MAPIFolder workFolderFound = null;
            // Only the session's default contacts folder is the root; other address books are not
            // walked.
            contactsFolder = Globals.ThisAddIn.Application.ActiveExplorer().Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderContacts);
            
            // push the contacts folder to the stack
            outlookFolders.Push(contactsFolder);

            binWriter.Write(100000);  //This is a dummy value that we will get back and change later with the actual number in the file

            // using foreach folder in the stack
            while (outlookFolders.Count > 0)
            {
                workFolderFound = outlookFolders.Pop();

                // push the folders to the stack
                foreach(Outlook.MAPIFolder folder in workFolderFound.Folders)
                {
                    outlookFolders.Push(folder);
                }

                // Indexing is 1-based here as well, and non-contact entries such as distribution
                // lists fail the cast below and are skipped.
                for (int i = 1; i <= workFolderFound.Items.Count; i++)
                {
                    Outlook.ContactItem contactItem = workFolderFound.Items[i] as Outlook.ContactItem;
                    if (contactItem != null)
                    {
                        bool successfulSerialize = SerializeContactItemToFile(contactItem, binWriter, workFolderFound);
                        if (successfulSerialize)
                        {
                            newContactItemsCount++;
                        }
                    }

                    // see http://www.slipstick.com/dev/com-interop/memory-usage-question-about-releasecomobject-and-other-items/
                    Marshal.ReleaseComObject(workFolderFound.Items[i]);
                }
            }
            // Replaces the four placeholder bytes with the number of contact records counted
            // during the walk.
            binWriter.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
            binWriter.Write(newContactItemsCount);
            }
            finally
            {
            binWriter.Close();
            }
            MessageBox.Show("finished writing " + newContactItemsCount.ToString() + " contact items to file"); 
        }

        /// <summary>
        /// Walks two roots into one file: the default inbox and a top-level folder of the session.
        /// Every mail item found under either root is appended as a record.
        /// </summary>
        private void GetEmailToFile()
        {
            Outlook.MAPIFolder outlookFolder;
            
            int newEmailItemsCount = 0;

            string inputAddInsPath = @"C:\Users\devuser\Documents\Visual Studio 2010\Projects\aKin_2012\Ralvotro\bin\Debug\OutlookEmailSerialized.gem";

            System.IO.BinaryWriter binWriter = new System.IO.BinaryWriter(System.IO.File.Open(inputAddInsPath, System.IO.FileMode.Create));
            try
            {

            System.Collections.Generic.Stack<Outlook.MAPIFolder> outlookFolders = new System.Collections.Generic.Stack<Outlook.MAPIFolder>
            (100); // initialize the stack with the capacity of 100 folders

            Outlook.MAPIFolder workFolderFound = null;
            int numFolders = Globals.ThisAddIn.Application.ActiveExplorer().Session.Folders.Count;
            outlookFolder = Globals.ThisAddIn.Application.ActiveExplorer().Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox);

            // push the inbox to the stack
            outlookFolders.Push(outlookFolder);

            // The loop body runs at most once, with p = 2, and pushes the session's second top-level
            // folder (Folders is 1-based) as the second root when the session has one.
            for (int p = 2; p <= numFolders && p <= 2; p++)
            {

                outlookFolder = Globals.ThisAddIn.Application.ActiveExplorer().Session.Folders[p];

                // push the top-level folder to the stack
                outlookFolders.Push(outlookFolder);
            }

            binWriter.Write(100000);  //This is a dummy value that we will get back and change later with the actual number in the file

            // using foreach folder in the stack
            while (outlookFolders.Count > 0)
            {
                // The top-level folder was pushed after the inbox, so it and its entire subtree
                // are exported before the inbox is popped.
                workFolderFound = outlookFolders.Pop();

                // push the folders to the stack
                foreach(Outlook.MAPIFolder folder in workFolderFound.Folders)
                {
                    outlookFolders.Push(folder);
                }

                for (int i = 1; i <= workFolderFound.Items.Count; i++)
                {
                    // Only MailItem entries are written; meeting requests, reports and other item
                    // kinds in these folders fail the cast and are skipped.
                    Outlook.MailItem emailItem = workFolderFound.Items[i] as Outlook.MailItem;
                    if (emailItem != null)
                    {
                        bool successfulSerialize = SerializeEmailItemToFile(emailItem, binWriter, workFolderFound);
                        if (successfulSerialize)
                        {
                            newEmailItemsCount++;
                        }
                    }

                    // see http://www.slipstick.com/dev/com-interop/memory-usage-question-about-releasecomobject-and-other-items/

                    Marshal.ReleaseComObject(workFolderFound.Items[i]);
                }
            }
            // Overwrites the header with the number of mail records counted across both roots.
            binWriter.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
            binWriter.Write(newEmailItemsCount);
            }
            finally
            {
            binWriter.Close();
            }
            MessageBox.Show("finished writing " + newEmailItemsCount.ToString() + " email items to file");            
        }

        /// <summary>
        /// Appends one task record: the EntryID and the folder name, then the task fields in fixed
        /// order. Strings use BinaryWriter's length-prefixed format, and dates and enums are stored
        /// as their ToString text. Ordinal, IsRecurring, TeamTask and TotalWork are stored as raw
        /// int and bool values. Returns true when no SEHException interrupts the writes, and false
        /// when one is caught.
        /// </summary>
        private bool SerializeTaskItemToFile(Outlook.TaskItem taskItem, System.IO.BinaryWriter binWriter, Outlook.MAPIFolder folder)
        {
            bool rtnValue = false;
            long startPosition = binWriter.BaseStream.Position;

            try
            {
                binWriter.Write(taskItem.EntryID);
                binWriter.Write(folder.Name);
                // Dates are stored as text in the current culture's format, so a reader must parse
                // them with the same culture to get the values back.
                binWriter.Write(CheckNullStringSerializeValue(taskItem.CreationTime.ToString()));
                binWriter.Write(CheckNullStringSerializeValue(taskItem.Subject));
                binWriter.Write(CheckNullStringSerializeValue(taskItem.DueDate.ToString()));              
                binWriter.Write(CheckNullStringSerializeValue(taskItem.Body));                        
                // The RTF body is stored as its length followed by the raw bytes, because
                // BinaryWriter writes a byte array with no length prefix of its own.
                binWriter.Write(taskItem.RTFBody.Length);
                binWriter.Write(taskItem.RTFBody);
                binWriter.Write(CheckNullStringSerializeValue(taskItem.Owner));
                binWriter.Write(CheckNullStringSerializeValue(taskItem.Ownership.ToString()));
                // Ordinal takes four bytes as an integer, unlike Ownership, Importance and Status,
                // which are stored as enum names.
                binWriter.Write(taskItem.Ordinal);
                binWriter.Write(CheckNullStringSerializeValue(taskItem.Importance.ToString()));                
                // Booleans take one byte each in BinaryWriter's format.
                binWriter.Write(taskItem.IsRecurring);
                binWriter.Write(CheckNullStringSerializeValue(taskItem.Status.ToString()));
                binWriter.Write(CheckNullStringSerializeValue(taskItem.StartDate.ToString()));
                binWriter.Write(taskItem.TeamTask);
                binWriter.Write(taskItem.TotalWork);
                binWriter.Write(CheckNullStringSerializeValue(taskItem.Categories));

                rtnValue = true;
            }
            catch (System.Runtime.InteropServices.SEHException)
            {                 
                binWriter.BaseStream.SetLength(startPosition);
            }
            return rtnValue;

        }
        /// <summary>
        /// Appends one contact record of 44 strings: the EntryID and the folder name first, then
        /// the name parts, three email addresses, phone and fax numbers, the home and business
        /// addresses and the web page. Returns false when an SEHException is caught.
        /// </summary>
        private bool SerializeContactItemToFile(Outlook.ContactItem contactItem, System.IO.BinaryWriter binWriter, Outlook.MAPIFolder folder)
        {
            bool rtnValue = false;
            long startPosition = binWriter.BaseStream.Position;

            try
            {
                binWriter.Write(contactItem.EntryID);
                binWriter.Write(folder.Name);
                // Every optional field passes through CheckNullStringSerializeValue, so an empty
                // string in the file stands for both an empty field and an unset one.
                binWriter.Write(CheckNullStringSerializeValue(contactItem.Title));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.FirstName));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.MiddleName));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.LastName));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.Suffix));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.YomiFirstName));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.YomiLastName));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.Email1Address));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.Email2Address));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.Email3Address));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.HomeTelephoneNumber));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.Home2TelephoneNumber));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.HomeFaxNumber));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.HomeAddress));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.HomeAddressStreet));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.HomeAddressPostOfficeBox));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.HomeAddressCity));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.HomeAddressState));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.HomeAddressPostalCode));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.HomeAddressCountry));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.JobTitle));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.CompanyName));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.YomiCompanyName));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.CompanyMainTelephoneNumber));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.BusinessTelephoneNumber));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.Business2TelephoneNumber));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.BusinessFaxNumber));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.MobileTelephoneNumber));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.CarTelephoneNumber));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.OtherFaxNumber));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.OtherTelephoneNumber));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.PagerNumber));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.AssistantName));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.AssistantTelephoneNumber));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.BusinessAddress));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.BusinessAddressStreet));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.BusinessAddressPostOfficeBox));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.BusinessAddressCity));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.BusinessAddressState));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.BusinessAddressPostalCode));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.BusinessAddressCountry));
                binWriter.Write(CheckNullStringSerializeValue(contactItem.WebPage));
                
                rtnValue = true;
            }
            catch (System.Runtime.InteropServices.SEHException)
            {                 
                binWriter.BaseStream.SetLength(startPosition);
            }
            return rtnValue;
        }

        /// <summary>
        /// Appends one mail record of 13 strings: the EntryID and the folder name, the sent and
        /// received times as text, then the subject, the sender fields, the recipients, TaskSubject
        /// and Companies. Returns false when an SEHException is caught.
        /// </summary>
        private bool SerializeEmailItemToFile(Outlook.MailItem emailItem, System.IO.BinaryWriter binWriter, Outlook.MAPIFolder folder)
        {
            bool rtnValue = false;
            long startPosition = binWriter.BaseStream.Position;

            try
            {
                binWriter.Write(emailItem.EntryID);
                binWriter.Write(folder.Name);
                binWriter.Write(CheckNullStringSerializeValue(emailItem.SentOn.ToString()));
                binWriter.Write(CheckNullStringSerializeValue(emailItem.ReceivedTime.ToString()));
                binWriter.Write(CheckNullStringSerializeValue(emailItem.Subject));
                binWriter.Write(CheckNullStringSerializeValue(emailItem.SenderName));
                binWriter.Write(CheckNullStringSerializeValue(emailItem.SenderEmailAddress));
                binWriter.Write(CheckNullStringSerializeValue(emailItem.SentOnBehalfOfName));
                binWriter.Write(CheckNullStringSerializeValue(emailItem.To));
                binWriter.Write(CheckNullStringSerializeValue(emailItem.CC));
                binWriter.Write(CheckNullStringSerializeValue(emailItem.BCC));
                binWriter.Write(CheckNullStringSerializeValue(emailItem.TaskSubject));
                binWriter.Write(CheckNullStringSerializeValue(emailItem.Companies));
                
                rtnValue = true;
            }
            catch (System.Runtime.InteropServices.SEHException)
            {                 
                binWriter.BaseStream.SetLength(startPosition);
            }
            return rtnValue;
        }
        /// <summary>
        /// Maps null to an empty string, because BinaryWriter.Write(string) throws
        /// ArgumentNullException for null. Any non-null input, including an empty string, is
        /// returned unchanged.
        /// </summary>
        private string CheckNullStringSerializeValue(string valueToSerialize)
        {
            if (valueToSerialize == null)
            {
                return String.Empty;
            }
            return valueToSerialize;
        }

        private void TestAkinQueryAPI()
        {

        }
        private void ClientServiceInstanceIdChangedHandler(ClientServiceInstanceManager clientId)
        {

        }

        /// <summary>
        /// Standard form disposal: the container is disposed only when disposing is true, not on
        /// the finalizer path, and then the base form releases its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the results box and the three buttons, gives them fixed pixel positions and
        /// sizes, and wires each Click event to its handler. SuspendLayout defers layout until all
        /// the changes are made.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtResults = new System.Windows.Forms.RichTextBox();
            this.btnGetEmails = new System.Windows.Forms.Button();
            this.btnGetContacts = new System.Windows.Forms.Button();
            this.btnGetTasks = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtResults
            // 
            this.txtResults.Location = new System.Drawing.Point(12, 37);
            this.txtResults.Name = "txtResults";
            this.txtResults.Size = new System.Drawing.Size(600, 353);
            this.txtResults.TabIndex = 3;
            this.txtResults.Text = "";
            // 
            // btnGetEmails
            // 
            this.btnGetEmails.Location = new System.Drawing.Point(12, 8);
            this.btnGetEmails.Name = "btnGetEmails";
            this.btnGetEmails.Size = new System.Drawing.Size(118, 23);
            this.btnGetEmails.TabIndex = 2;
            this.btnGetEmails.Text = "Get Emails To File";
            this.btnGetEmails.UseVisualStyleBackColor = true;
            this.btnGetEmails.Click += new System.EventHandler(this.btnGetEmails_Click);
            // 
            // btnGetContacts
            // 
            this.btnGetContacts.Location = new System.Drawing.Point(145, 8);
            this.btnGetContacts.Name = "btnGetContacts";
            this.btnGetContacts.Size = new System.Drawing.Size(118, 23);
            this.btnGetContacts.TabIndex = 4;
            this.btnGetContacts.Text = "Get Contacts To File";
            this.btnGetContacts.UseVisualStyleBackColor = true;
            this.btnGetContacts.Click += new System.EventHandler(this.btnGetContacts_Click);
            // 
            // btnGetTasks
            // 
            this.btnGetTasks.Location = new System.Drawing.Point(269, 8);
            this.btnGetTasks.Name = "btnGetTasks";
            this.btnGetTasks.Size = new System.Drawing.Size(118, 23);
            this.btnGetTasks.TabIndex = 5;
            this.btnGetTasks.Text = "Get Tasks To File";
            this.btnGetTasks.UseVisualStyleBackColor = true;
            this.btnGetTasks.Click += new System.EventHandler(this.btnGetTasks_Click);
            // 
            // frmTest
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(681, 548);
            this.Controls.Add(this.btnGetTasks);
            this.Controls.Add(this.btnGetContacts);
            this.Controls.Add(this.txtResults);
            this.Controls.Add(this.btnGetEmails);
            this.Name = "frmTest";
            this.Text = "frmTest";
            this.ResumeLayout(false);
        }
    }
}
