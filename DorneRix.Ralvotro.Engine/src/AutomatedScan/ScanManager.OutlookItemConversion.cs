/*
 * Reads two serialized binary caches, one of tasks and one of e-mails, and turns each record into
 * objects added through DataManager.Instance; the static fields hold cache paths and callback
 * slots for the scan manager. Both readers follow the same path. They wait out a pause when the
 * synchroniser asks for PauseAndCancel, throw if cancelled, read a record count and register that
 * many progress steps. They then read records in a fixed field order and mark one step complete
 * per record. Records already seen, tracked in per-instance hash sets keyed by entry id or hash,
 * are read but not stored again.
 */
#region Using Directives

using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.WCFOutlookService;
using DorneRix.Ralvotro.Engine.Data;

using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using System.IO;



#endregion

namespace DorneRix.Ralvotro.Engine.AutomatedScan
{
    public sealed partial class ScanManager	
    {
        #region Properties

        private static string ClassId = "2";

        private static readonly object lockObj = new object();

        /// <summary>
        /// The three e-mail cache paths sit in the same data directory; only the first has an
        /// extension, and the temp and ready names differ by suffix.
        /// </summary>
        public static string EmailCacheFilePath = GlobalsAkin.AkinDataDirectoryPath + "\\OLCONTDMP.akn";
        public static string EmailCacheFileTempPath = GlobalsAkin.AkinDataDirectoryPath + "\\OLCONTDMPTEMP";
        public static string EmailCacheFileReadyPath = GlobalsAkin.AkinDataDirectoryPath + "\\OLCONTDMPREADY";

        /// <summary>
        /// These callback slots start null and are assigned from outside; invoking one while it is
        /// still null throws a NullReferenceException.
        /// </summary>
        public static Action NotifyScanActivityCallback = null;

        public static GetLastUIActivityTicksDelegate GetLastUIActivityTicksCallback = null;

        public static SendMessageTransientToUIFromEngineDelegate SendMessageTransientToUICallback = null;

        public static SendUIMessageToUserFromEngineDelegate SendUIMessageToUserCallback = null;
                            
        public static SetScanProcessSynchronizerDelegate SetScanProcessSynchronizerCallback = null;

        public static Action CancelWCFOperationsCallback = null;
        
        public static SetScanProcessSynchronizerDelegate ResetHostWCFServiceInterfaceCallback = null;
	
        #endregion

        #region Private Methods

        /// <summary>
        /// Precondition: scanProcessSynchronizer, scanProgress and tasksAlreadyAddedHashset are
        /// set, and the task cache file exists, since File.Open with FileMode.Open throws when it
        /// does not.
        /// </summary>
        private void GetOutlookTasksOld(CancellationToken cancelToken)
        {
            // Checking for a pause before the first read lets a paused scan hold off opening the
            // file.
            if (this.scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.PauseAndCancel)
            {
                WaitForProcessingToContinue();
            }

            cancelToken.ThrowIfCancellationRequested();

            string dataFile = Globals.AppDirectory + "\\OutlookTasksSerialized.gem";

            BinaryReader br = new BinaryReader(File.Open(dataFile, FileMode.Open));
            try
            {
            // The file starts with a record count, and every later read depends on that exact
            // layout, so the field order below must match the format the file was written in.
            int numLines = br.ReadInt32();

            scanProgress.AddSteps(numLines);

            // Cancellation ends the loop without throwing; the throw after br.Close reports it
            // instead, so a cancelled scan still closes the file.
            for (int i = 0; i < numLines && (!cancelToken.IsCancellationRequested); i++)
            {
                #region PauseAndWait or PauseAndCancel

                if (this.scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.PauseAndCancel)
                {
                    WaitForProcessingToContinue();
                }

                #endregion

                string entryId = br.ReadString();

                string hashOfTask = br.ReadString();

                // Dates are stored as strings and parsed by Convert.ToDateTime under the current
                // culture; a value that cannot be parsed throws and ends the scan.
                DateTime createdOn = Convert.ToDateTime(br.ReadString());

                string subject = br.ReadString();

                DateTime dueDate = Convert.ToDateTime(br.ReadString());

                string preview = br.ReadString();

                // Reading the length-prefixed bytes moves the reader past the payload so that the
                // fields after it line up.
                int fileSize = br.ReadInt32();
                byte[] bytes = br.ReadBytes(fileSize);

                string company = br.ReadString();
                string categories = br.ReadString();
                int importance = br.ReadInt32();
                string parentFolderFullPath = br.ReadString();
                bool taskIsComplete = br.ReadBoolean();
                string messageClass = br.ReadString();
                DateTime lastModifiedTime = Convert.ToDateTime(br.ReadString());
                bool taskIsNote = br.ReadBoolean();
                int sizeofTask = br.ReadInt32();
                string tagStrCombined = br.ReadString();

                // Tags arrive comma-joined; for example, "Work, urgent," splits into "Work", "
                // urgent" and "", and blank pieces are skipped below after trimming.
                string[] tagStrArr = tagStrCombined.Split(',');

                // Duplicate entry ids are still read in full to keep the stream aligned, but only
                // the first occurrence creates objects.
                if (!this.tasksAlreadyAddedHashset.Contains(entryId))
                {
                    this.tasksAlreadyAddedHashset.Add(entryId);

                    InfoObjectRalvotro todoCategory = DataManager.Instance.GetRootTopicByName("ToDo", false);

                    List<InfoObjectRalvotro> tagTopics = new List<InfoObjectRalvotro>(tagStrArr.Length);

                    foreach (string ts in tagStrArr)
                    {
                        if (!String.IsNullOrEmpty(ts.Trim()))
                        {
                            InfoObjectRalvotro newTopic = DataManager.Instance.CreateNewTopicObject(StringNormalization.NormalizeToTitleCaseLongString(ts.Trim()
                                ), todoCategory);

                            DataManager.Instance.AddInfoObject(newTopic);
                            tagTopics.Add(newTopic);
                        }
                    }
                   

                    Item outlookTaskObj = new Item(0, subject, String.Empty, String.Empty, InfoObjectTypes.Todo);

                    outlookTaskObj.IsToDo = true;
                    outlookTaskObj.IsTask = true;

                    // A due date whose string form contains 4501 is stored as no deadline; any
                    // other date is kept as it is.
                    if (dueDate.ToString().Contains("4501"))
                    {
                        outlookTaskObj.ToDoDeadline = null;
                    }
                    else
                    {
                        outlookTaskObj.ToDoDeadline = dueDate;
                    }
                    outlookTaskObj.OutlookEntryId = entryId;
                    outlookTaskObj.ObjPreview = preview;
                    outlookTaskObj.IsNote = taskIsNote;
                    outlookTaskObj.HasInversions = true;

                    RelationMemberOfTopic to_root_tag_Relation = null;

                    if (tagTopics == null || tagTopics.Count == 0)
                    {
                        to_root_tag_Relation = new RelationMemberOfTopic(0, RelationTypes.MemberOfTopic,
                        outlookTaskObj, todoCategory, todoCategory.ContextPath + "\\" + outlookTaskObj.CurrentValue,
                        false, false, todoCategory.ContextRelationId);

                        outlookTaskObj.Relations.Add(to_root_tag_Relation);
                    }
                    else
                    {
                        to_root_tag_Relation = new RelationMemberOfTopic(0, RelationTypes.MemberOfTopic,
                        outlookTaskObj, tagTopics[0], tagTopics[0].ContextPath + "\\" + outlookTaskObj.CurrentValue,
                        false, false, tagTopics[0].ContextRelationId);

                        outlookTaskObj.Relations.Add(to_root_tag_Relation);
                    }

                    outlookTaskObj.IsFromScan = true;

                    // The task is added to the store before its remaining tags are associated with
                    // it.
                    DataManager.Instance.AddInfoObject(outlookTaskObj);

                    // Tags after the first are linked through AssociateObject rather than a
                    // relation on the object; with three tags, index 0 is the primary topic and
                    // indexes 1 and 2 are associated here.
                    if (tagTopics.Count > 1)
                    {
                        for (int j = 1; j < tagTopics.Count; j++)
                        {
                            InfoObjectRalvotro tagTopic = tagTopics[j];
                            DataManager.Instance.AssociateObject(outlookTaskObj, tagTopic, false, true, false, false);
                        }
                    }
                }

                // Progress advances once per record, duplicates included, so completed steps reach
                // the count read at the start.
                this.scanProgress.AddStepsComplete(1);
            }
            }
            finally
            {
                br.Close();
            }

            cancelToken.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Splits the title on spaces and punctuation and tests each upper-cased token as a
        /// substring of the designation list. For example, "Senior VP, Sales" gives the tokens
        /// Senior, VP, an empty token and Sales; VP is found, so the result is true. Empty tokens
        /// from adjacent separators are skipped, and a null title throws on Split.
        /// </summary>
        private bool JobTitleContainsOfficerDesignation(string jobTitle)
        {
            string officerDesignationsString = "CEO, COO, CFO, CTO, CIO, CCO, CDO, PRESIDENT, VP, TREASURY";
            string[] jobTitleSplit = jobTitle.Split(new char[] { ' ', '.', ',', '\\', '/', '&' });

            foreach (string str in jobTitleSplit)
            {
                if (!String.IsNullOrEmpty(str) && officerDesignationsString.Contains(str.ToUpperInvariant()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates at most one address item, owned by the person when one is given and otherwise by
        /// the organization; with neither owner, or with an empty address, nothing is added.
        /// </summary>
        private void CreateEmailAddrObjectFromOutlookEmail(string emailAddress, PersonItem person, OrganizationItem organization)
        {
            EmailAddressItem emailAddrObj = null;

            if (!String.IsNullOrEmpty(emailAddress))
            {
                if (person != null)
                {
                    emailAddrObj = DataManager.Instance.CreateNewEmailAddressItem(emailAddress, person, false);

                    DataManager.Instance.AddInfoObject(emailAddrObj);
                }

                if (emailAddrObj == null && organization != null)
                {
                    emailAddrObj = DataManager.Instance.CreateNewEmailAddressItem(emailAddress, organization, false);

                    DataManager.Instance.AddInfoObject(emailAddrObj);
                }

                emailAddrObj = null;
            } 

        }

        /// <summary>
        /// Follows the same pause, cancel and progress pattern as the task reader over the e-mail
        /// cache; each record is thirteen length-prefixed strings in a fixed order.
        /// </summary>
        private void GetOutlookEmailOld(CancellationToken cancelToken)
        {
            if (this.scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.PauseAndCancel)
            {
                WaitForProcessingToContinue();
            }

            cancelToken.ThrowIfCancellationRequested();

            string dataFile = Globals.AppDirectory + "\\OutlookEmailSerialized.gem";

            BinaryReader br = new BinaryReader(File.Open(dataFile, FileMode.Open));
            try
            {
            int numLines = br.ReadInt32();

            this.scanProgress.AddSteps(numLines);

            for (int i = 0; i < numLines && (!cancelToken.IsCancellationRequested); i++)
            {
                #region PauseAndWait or PauseAndCancel

                if (this.scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.PauseAndCancel)
                {
                    WaitForProcessingToContinue();
                }

                #endregion

                string hash = br.ReadString();

                // The hash identifies the e-mail for the duplicate check; the remaining fields are
                // filled from the stream below.
                EmailItemAkin emailObj = new EmailItemAkin(0, String.Empty, String.Empty, String.Empty, hash);

                string srcFolderFlatId = br.ReadString();

                emailObj.SentOn = Convert.ToDateTime(br.ReadString());
                emailObj.ReceivedOn = Convert.ToDateTime(br.ReadString());
                emailObj.Subject = br.ReadString();
                // The display value joins subject and received time, so subject Budget gives
                // Budget-[received time as text] in the current culture's format. The context path
                // is then the source folder id, a backslash and that value.
                emailObj.CurrentValue = emailObj.Subject + "-[" + emailObj.ReceivedOn.ToString() + "]";
                srcFolderFlatId = srcFolderFlatId + "\\" + emailObj.CurrentValue;
                emailObj.ContextPath = srcFolderFlatId;
                emailObj.FromName = br.ReadString();
                emailObj.FromEmail = br.ReadString();
                emailObj.SentOnBehalfOfName = br.ReadString();
                emailObj.To = br.ReadString();
                emailObj.Cc = br.ReadString();
                emailObj.Bcc = br.ReadString();
                emailObj.TaskSubject = br.ReadString();
                emailObj.Companies = br.ReadString();

                // The whole record is read and built before this check so the stream stays
                // aligned; duplicates are then dropped.
                if (!this.emailsAlreadyAddedHashset.Contains(hash))
                {
                    this.emailsAlreadyAddedHashset.Add(hash);

                    emailObj.IsFromScan = true;

                    DataManager.Instance.AddInfoObject(emailObj);
                }

                this.scanProgress.AddStepsComplete(1);
            }
            }
            finally
            {
                br.Close();
            }

            cancelToken.ThrowIfCancellationRequested();
        }

        #endregion
    }
}
