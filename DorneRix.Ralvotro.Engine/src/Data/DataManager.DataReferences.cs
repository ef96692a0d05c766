/*
 * Converts between in-memory info objects, stored data references and flattened relations, and
 * names the files that back new items. CreateFilePathForNewItem picks a category folder under
 * myDocumentsDir and gets a free name from CheckExistingNameInst, except for emails, which replace
 * the entry already at that path. Data references are built either from a live info object or from
 * a SqlDataReader row read by fixed column ordinals. Relations are flattened by
 * GetDeserializedRelationFromRelation and rebuilt by
 * GetInfoObjectRelationFromDeserializedRelation. The rebuild resolves both ends through
 * dataRefsByIdDict, materializes them with GetInfoObjectFromDataReference and registers the
 * relation on each end. Name lookups go through dataRefsByNameOrPathDict and id lookups through
 * dataRefsByIdDict, both shared with the rest of DataManager.
 */
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.Data.FileSystem;
using DorneRix.Ralvotro.WCFSharedContracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;

namespace DorneRix.Ralvotro.Engine.Data
{
    public sealed partial class DataManager
    {
        #region Create File Path
        /// <summary>
        /// Sets infoObject.FilePath and infoObject.FileExtension for a new item. The folder comes
        /// from the first type flag that is set, tested in the order Email, Person, Organization,
        /// Location, PhoneNumber, EmailAddress, Task, Note, Event, with Items as the fallback. An
        /// object carrying several flags therefore lands in the earliest one. For example, a person
        /// whose CurrentValue is "Ann Lee" and who has no extension gets myDocumentsDir plus
        /// "\AkinData\AkinItemFiles\People\Ann Lee.AKN", if stripping leaves that name unchanged.
        /// </summary>
        public void CreateFilePathForNewItem(InfoObjectRalvotro infoObject, bool createUniqueInstance, AddInfoObjectResult rslt, bool isUserRequestingData)
        {
            var userName = System.Environment.UserName;
            string filePath = myDocumentsDir + @"\AkinData\AkinItemFiles\";

            // The dot is kept apart and joined in front of the extension in every branch, so
            // FileExtension is used exactly as stored after this dot.
            string fileExt = ".";
            string defaultExt = "AKN";
            // A null or empty extension falls back to "AKN". The chosen value is written back to
            // the object below, so the stored extension always matches the one in the path.
            if (!string.IsNullOrEmpty(infoObject.FileExtension))
            {
                defaultExt = infoObject.FileExtension;
            }

            if (!string.IsNullOrEmpty(filePath))
            {
                infoObject.FileExtension = defaultExt;

                if (infoObject.IsEmail)
                {
                    // Emails never get numbered names. When a unique instance is wanted and a
                    // reference is already registered at this exact path, that entry is deleted
                    // fully and its Outlook entry id is reported through rslt. The new email then
                    // reuses the same path. rslt is written only in this branch.
                    filePath += @"Email\" + FileOperations.StripUnallowedFilePathCharacters(infoObject.CurrentValue) + fileExt + defaultExt;
                    if (createUniqueInstance)
                    {
                        DataReference replacedDataReference = null;
                        if (this.dataRefsByNameOrPathDict.TryGetValue(new AkinString(filePath), out replacedDataReference))
                        {
                            rslt.PrevEmailInstanceDeletedEntryId = replacedDataReference.OutlookEntryId;

                            this.DeleteItemFully(filePath, isUserRequestingData);
                        }
                    }
                }
                else if (infoObject.IsPerson)
                {
                    filePath += @"People\" + FileOperations.StripUnallowedFilePathCharacters(infoObject.CurrentValue) + fileExt + defaultExt;
                    if (createUniqueInstance)
                    {
                        // Person, organization, location, phone number and email address items
                        // pass a null Outlook entry id. A clash is then treated as the same object
                        // only when InfoObjectId matches; otherwise a numbered name comes back.
                        filePath = CheckExistingNameInst(filePath, infoObject.InfoObjectId, null);
                    }
                }
                else if (infoObject.IsOrganization)
                {
                    filePath += @"Organizations\" + FileOperations.StripUnallowedFilePathCharacters(infoObject.CurrentValue) + fileExt + defaultExt;
                    if (createUniqueInstance)
                    {
                        filePath = CheckExistingNameInst(filePath, infoObject.InfoObjectId, null);
                    }
                }
                else if (infoObject.IsLocation)
                {
                    filePath += @"Locations\" + FileOperations.StripUnallowedFilePathCharacters(infoObject.CurrentValue) + fileExt + defaultExt;
                    if (createUniqueInstance)
                    {
                        filePath = CheckExistingNameInst(filePath, infoObject.InfoObjectId, null);
                    }
                }
                else if (infoObject.IsPhoneNumber)
                {
                    filePath += @"PhoneNumbers\" + FileOperations.StripUnallowedFilePathCharacters(infoObject.CurrentValue) + fileExt + defaultExt;
                    if (createUniqueInstance)
                    {
                        filePath = CheckExistingNameInst(filePath, infoObject.InfoObjectId, null);
                    }
                }
                else if (infoObject.IsEmailAddress)
                {
                    filePath += @"EmailAddresses\" + FileOperations.StripUnallowedFilePathCharacters(infoObject.CurrentValue) + fileExt + defaultExt;
                    if (createUniqueInstance)
                    {
                        filePath = CheckExistingNameInst(filePath, infoObject.InfoObjectId, null);
                    }
                }
                else if (infoObject.IsTask)
                {
                    filePath += @"Tasks\" + FileOperations.StripUnallowedFilePathCharacters(infoObject.CurrentValue) + fileExt + defaultExt;
                    if (createUniqueInstance)
                    {
                        // Tasks, notes, events and the fallback items also pass their Outlook
                        // entry id. An existing entry created from the same Outlook item then
                        // keeps its path instead of getting a number.
                        filePath = CheckExistingNameInst(filePath, infoObject.InfoObjectId, infoObject.OutlookEntryId);
                    }
                }
                else if (infoObject.IsNote)
                {
                    filePath += @"Notes\" + FileOperations.StripUnallowedFilePathCharacters(infoObject.CurrentValue) + fileExt + defaultExt;
                    if (createUniqueInstance)
                    {
                        filePath = CheckExistingNameInst(filePath, infoObject.InfoObjectId, infoObject.OutlookEntryId);
                    }
                }
                else if (infoObject.IsEvent)
                {
                    filePath += @"Events\" + FileOperations.StripUnallowedFilePathCharacters(infoObject.CurrentValue) + fileExt + defaultExt;
                    if (createUniqueInstance)
                    {
                        filePath = CheckExistingNameInst(filePath, infoObject.InfoObjectId, infoObject.OutlookEntryId);
                    }
                }
                else
                {
                    filePath += @"Items\" + FileOperations.StripUnallowedFilePathCharacters(infoObject.CurrentValue) + fileExt + defaultExt;
                    if (createUniqueInstance)
                    {
                        filePath = CheckExistingNameInst(filePath, infoObject.InfoObjectId, infoObject.OutlookEntryId);
                    }
                }

                // Assigned whether or not createUniqueInstance was set; without it, the path may
                // equal one that is already registered.
                infoObject.FilePath = filePath;
            }
        }

        //This allows another end-user entity to pass in a file name
        //so that this system does not “already have a file with that name” error
        // Try to create file with unique name and if there are collisions add auto-number to the file name
        public string CheckExistingNameInst(string name, long infoObjectId, string outlookEntryId)
        {
            // Returns the first name not registered in dataRefsByNameOrPathDict, or a registered
            // name whose entry has the same InfoObjectId or, when outlookEntryId is non-empty, the
            // same Outlook entry id. Trace for "X\Plan.AKN" held by another object: the first pass
            // strips ".AKN", raises counter to 2 and gives "X\Plan 2.AKN". If that is also taken,
            // the second pass strips " 2" and gives "X\Plan 3.AKN".
            int counter = 1;
            DataReference dataRef = null;

            while (this.dataRefsByNameOrPathDict.TryGetValue(new AkinString(name), out dataRef))
            {
                // The ownership check runs on every pass. A numbered name this object already
                // owns, such as "Plan 2.AKN", is therefore returned as is rather than numbered
                // again.
                if (dataRef.InfoObjectId == infoObjectId || (!string.IsNullOrEmpty(outlookEntryId) && dataRef.OutlookEntryId == outlookEntryId))
                {
                    return name;
                }

                // The name's own extension is stripped and re-added after the counter.
                string ext = name.Substring(name.LastIndexOf('.'));
                // The name must contain a dot, since LastIndexOf returning -1 would make the
                // Substring above throw ArgumentOutOfRangeException. The callers in this class
                // always append one.
                name = name.Substring(0, name.Length - ext.Length);
                string counterStr = counter.ToString();
                // Looks for the previous counter near the end of the name so that "Plan 2" becomes
                // "Plan 3" rather than "Plan 2 3". Only a counter added by an earlier pass is
                // removed, so a name that itself ends in a digit keeps it.
                if (counter > 1 && name.IndexOf(counterStr, name.Length - 1 - counterStr.Length) > 0)
                {
                    // Removes the old counter and the space before it, which is counterStr.Length
                    // + 1 characters: two for " 2", three for " 10". counterStr equals the suffix
                    // added on the previous pass because counter is incremented only after this
                    // check.
                    name = name.Substring(0, name.Length - (counterStr.Length + 1));
                }
                counter++;
                // Incrementing before appending makes the first numbered name use 2, and the space
                // keeps the number apart from the base name.
                name = name + " " + counter + ext;
            }

            return name;
        }
        #endregion

        #region GetDataReferenceFromInfoObject
        /// <summary>
        /// Builds a DataReference from an in-memory info object, copying its type flags, dates,
        /// file location and Outlook entry id. For emails, the copied ObjPreview is replaced by a
        /// generated RTF header. Person and organization objects also get their extra fields as
        /// key/value lists.
        /// </summary>
        private DataReference GetDataReferenceFromInfoObject(InfoObjectRalvotro infoObject)
        {
            DataReference dataRef = null;

            // A reference counts as a file only for a pure topic, meaning IsTopic is true and
            // IsItem is false. An object flagged as both, or as neither, gets false. The
            // reader-row builder applies the same rule.
            bool isFile = true;
            if (!infoObject.IsTopic || infoObject.IsItem)
            {
                isFile = false;
            }

            dataRef = new DataReference(infoObject.InfoObjectId, infoObject.CurrentValue, infoObject.Description, infoObject.KeyWords, infoObject.IsRootTopic, infoObject.HasInversions, isFile);
            dataRef.ObjPreview = infoObject.ObjPreview;
            dataRef.Description = infoObject.Description;
            dataRef.KeyWords = infoObject.KeyWords;

            dataRef.IsTopic = infoObject.IsTopic;
            dataRef.IsItem = infoObject.IsItem;
            dataRef.IsRootItem = infoObject.IsRootItem;

            if (infoObject.IsItem)
            {
                // The cast uses "as", so an object flagged IsItem that is not an Item leaves
                // HasAttachements at its default.
                Item itemObject = infoObject as Item;
                if (itemObject != null)
                {
                    dataRef.HasAttachements = itemObject.HasAttachements;
                }
            }

            dataRef.IsNote = infoObject.IsNote;
            dataRef.IsPerson = infoObject.IsPerson;
            dataRef.IsOrganization = infoObject.IsOrganization;
            dataRef.IsAddress = infoObject.IsAddress;
            dataRef.IsLocation = infoObject.IsLocation;
            dataRef.IsPhoneNumber = infoObject.IsPhoneNumber;

            dataRef.IsEmail = infoObject.IsEmail;
            dataRef.IsImage = infoObject.IsImage;
            dataRef.IsVideo = infoObject.IsVideo;
            dataRef.IsMusic = infoObject.IsMusic;
            dataRef.IsWebSite = infoObject.IsWebSite;
            dataRef.WebUrl = infoObject.WebUrl;

            dataRef.IsEmailAddress = infoObject.IsEmailAddress;
            dataRef.IsWord = infoObject.IsWord;
            dataRef.IsExcel = infoObject.IsExcel;
            dataRef.IsPowerPoint = infoObject.IsPowerPoint;
            dataRef.IsOneNote = infoObject.IsOneNote;
            dataRef.IsEvernote = infoObject.IsEvernote;
            dataRef.IsTask = infoObject.IsTask;

            dataRef.CreateDateTime = infoObject.CreateDateTime;
            dataRef.ModifiedDateTime = infoObject.ModifiedDateTime;
            dataRef.IsScannedFile = infoObject.IsScannedFile;
            dataRef.IsScannedDir = infoObject.IsScannedDir;
            dataRef.IsEvent = infoObject.IsEvent;

            dataRef.FileExtension = infoObject.FileExtension;
            dataRef.FilePath = infoObject.FilePath;

            dataRef.OutlookEntryId = infoObject.OutlookEntryId;

            // Runs after ObjPreview was copied above, so an email's own preview is always
            // overwritten by the header text.
            if (infoObject.IsEmail)
            {
                GetHeaderEmailInfoForDataRef(infoObject, dataRef);
            }

            GetExtendedItemDataFromInfoObject(dataRef, infoObject);

            return dataRef;
        }

        private void GetExtendedItemDataFromInfoObject(DataReference dataRef, InfoObjectRalvotro infoObject)
        {
            // The two checks are independent and the casts are direct. An object flagged IsPerson
            // must be a PersonItem, and one flagged IsOrganization an OrganizationItem, or
            // InvalidCastException is thrown. An object with both flags gets both lists.
            if (infoObject.IsPerson)
            {
                GetPersonDataFromInfoObjectForDataRef(dataRef, (PersonItem)infoObject);
            }
            if (infoObject.IsOrganization)
            {
                GetOrganizationDataFromInfoObjectForDataRef(dataRef, (OrganizationItem)infoObject);
            }
        }

        private void GetPersonDataFromInfoObjectForDataRef(DataReference dataRef, PersonItem person)
        {
            // Each call replaces any earlier list. Keys are fixed strings, and values pass through
            // as they stand, including null.
            dataRef.PersonProperties = new List<KeyValuePair<string, string>>(11);
            dataRef.PersonProperties.Add(CreateKeyValuePair("PeopleId", person.PeopleId.ToString()));
            dataRef.PersonProperties.Add(CreateKeyValuePair("Prefix", person.Prefix));
            dataRef.PersonProperties.Add(CreateKeyValuePair("FirstName", person.FirstName));
            dataRef.PersonProperties.Add(CreateKeyValuePair("MiddleName", person.MiddleName));
            dataRef.PersonProperties.Add(CreateKeyValuePair("LastName", person.LastName));
            dataRef.PersonProperties.Add(CreateKeyValuePair("Suffix", person.Suffix));
            dataRef.PersonProperties.Add(CreateKeyValuePair("LastName2", person.LastName2));
            dataRef.PersonProperties.Add(CreateKeyValuePair("LastName3", person.LastName3));
            dataRef.PersonProperties.Add(CreateKeyValuePair("UniqueId", person.UniqueId));
        }

        private void GetOrganizationDataFromInfoObjectForDataRef(DataReference dataRef, OrganizationItem org)
        {
            dataRef.OrganizationProperties = new List<KeyValuePair<string, string>>(10);
            // Numeric fields are turned into strings with ToString, so an OrganizationId of 42 is
            // stored as "42". Text fields such as the EIN are stored unchanged.
            dataRef.OrganizationProperties.Add(CreateKeyValuePair("OrganizationId", org.OrganizationId.ToString()));
            dataRef.OrganizationProperties.Add(CreateKeyValuePair("OrgName", org.OrgName));
            dataRef.OrganizationProperties.Add(CreateKeyValuePair("DBAName", org.DbaName));
            dataRef.OrganizationProperties.Add(CreateKeyValuePair("EIN", org.EmployerIdNum));
            dataRef.OrganizationProperties.Add(CreateKeyValuePair("EmployeeCount", org.EmployeeCount.ToString()));
            dataRef.OrganizationProperties.Add(CreateKeyValuePair("ComputerCount", org.ComputerCount.ToString()));
            dataRef.OrganizationProperties.Add(CreateKeyValuePair("IndustryCode1", org.IndustryCode1));
            dataRef.OrganizationProperties.Add(CreateKeyValuePair("IndustryCode2", org.IndustryCode2));
            dataRef.OrganizationProperties.Add(CreateKeyValuePair("IndustryCode3", org.IndustryCode3));
        }

        private void GetHeaderEmailInfoForDataRef(InfoObjectRalvotro infoObject, DataReference dataRef)
        {
            // Direct cast, so any object flagged IsEmail must be an EmailItemAkin or
            // InvalidCastException is thrown.
            string objPreview = GetObjPreviewTextForEmail((EmailItemAkin)infoObject);
            dataRef.ObjPreview = objPreview;
        }

        private string GetObjPreviewTextForEmail(EmailItemAkin email)
        {
            // RTF header with a Calibri font table, left-to-right paragraphs and 11 pt text (fs22
            // is in half-points). Braces and backslashes in field values are escaped.
            string objPrev = @"{\rtf1\fbidis\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fswiss\fprq2\fcharset0 Calibri;}{\f1\fnil\fcharset0 Microsoft Sans Serif;}}" + "\r\n" + @"\viewkind4\uc1\pard\ltrpar\sl276\slmult1\f0\fs22";

            string from = email.FromName;
            string to = email.To;

            // From and To are cut to their first 200 characters before escaping. A 350-character
            // recipient list thus keeps only 200 characters in the preview; escaping may lengthen
            // the result again.
            if (from != null && from.Length > 200)
            {
                from = from.Substring(0, 200);
            }
            if (to != null && to.Length > 200)
            {
                to = to.Substring(0, 200);
            }

            // SentOn is formatted with the parameterless ToString, which follows the current
            // culture. From, To and Subject go through RichTextListItem.EscapeRtf. Each bracketed
            // field ends in \par, an RTF paragraph break, and two empty paragraphs follow the
            // subject.
            objPrev = objPrev + @"---------------------------" + "Email" + @"-------------------------\par[From: " + RichTextListItem.EscapeRtf(from) + @"]\par" + "[Sent: " + email.SentOn.ToString() + @"]\par[To: " + RichTextListItem.EscapeRtf(to) + @"]\par" + "\r\n" + @"[Subject: " + RichTextListItem.EscapeRtf(email.Subject) + @"]\par" + "\r\n" + @"\par" + "\r\n" + @"\par";
            return objPrev;
        }

        /// <summary>
        /// Builds a DataReference from one SqlDataReader row by fixed column ordinals 0 to 33, so
        /// the query feeding it must select its columns in exactly that order. GetString and
        /// GetBoolean throw on a database null for every column except 29 and 30, the two dates.
        /// Those two are compared with DBNull and left unset when null.
        /// </summary>
        private DataReference GetDataReferenceFromDataReaderRow(SqlDataReader reader)
        {
            DataReference dataRef = null;

            string val = reader.GetString(1);
            // Column 0 is read as a 64-bit integer and narrowed with Convert.ToUInt32. That throws
            // OverflowException for a negative id or one above uint.MaxValue.
            uint infoObjectId = Convert.ToUInt32(reader.GetInt64(0));
            bool isTopic = reader.GetBoolean(3);
            bool isItem = reader.GetBoolean(4);

            bool isFile = true;
            // Same pure-topic rule as GetDataReferenceFromInfoObject: true only when the row is a
            // topic and not an item.
            if (!isTopic || isItem)
            {
                isFile = false;
            }

            bool isRootTopic = reader.GetBoolean(20);
            bool hasInversions = reader.GetBoolean(21);
            dataRef = new DataReference(infoObjectId, val, reader.GetString(2), reader.GetString(5), isRootTopic, hasInversions, isFile);
            dataRef.ObjPreview = reader.GetString(8);
            dataRef.FilePath = reader.GetString(6);
            dataRef.FileExtension = reader.GetString(7);
            dataRef.IsTopic = isTopic;
            dataRef.IsItem = isItem;
            dataRef.IsPerson = reader.GetBoolean(9);
            dataRef.IsOrganization = reader.GetBoolean(10);
            dataRef.IsLocation = reader.GetBoolean(11);
            dataRef.IsAddress = reader.GetBoolean(12);
            dataRef.IsPhoneNumber = reader.GetBoolean(13);
            dataRef.IsNote = reader.GetBoolean(14);
            dataRef.IsEmail = reader.GetBoolean(15);
            dataRef.IsImage = reader.GetBoolean(16);
            dataRef.IsVideo = reader.GetBoolean(17);
            dataRef.IsMusic = reader.GetBoolean(18);
            dataRef.IsWebSite = reader.GetBoolean(19);
            // Unlike the info-object builder, this path sets no IsOneNote, IsEvernote or
            // HasAttachements and generates no email header. An email's ObjPreview is whatever
            // column 8 holds.
            dataRef.OutlookEntryId = reader.GetString(22);
            dataRef.IsEmailAddress = reader.GetBoolean(23);
            dataRef.IsWord = reader.GetBoolean(24);
            dataRef.IsExcel = reader.GetBoolean(25);
            dataRef.IsPowerPoint = reader.GetBoolean(26);
            dataRef.IsTask = reader.GetBoolean(27);
            dataRef.WebUrl = reader.GetString(28);

            if (DBNull.Value != reader.GetValue(29))
            {
                dataRef.CreateDateTime = reader.GetDateTime(29);
            }
            if (DBNull.Value != reader.GetValue(30))
            {
                dataRef.ModifiedDateTime = reader.GetDateTime(30);
            }
            dataRef.IsScannedFile = reader.GetBoolean(31);
            dataRef.IsScannedDir = reader.GetBoolean(32);
            dataRef.IsEvent = reader.GetBoolean(33);

            // Only items go on to the extended lookup; pure topics return with just the row's
            // fields.
            if (dataRef.IsItem)//means it is not a Topic
            {
                GetExtendedItemDataFromDatabase(dataRef);
            }

            return dataRef;
        }

        /// <summary>
        /// The type flags are not exclusive, so a reference flagged as both person and organization
        /// runs both steps, in the order written. The IsItem test repeats the caller's check, so
        /// any other caller is held to the same rule.
        /// </summary>
        private void GetExtendedItemDataFromDatabase(DataReference dataRef)
        {
            if (dataRef.IsItem)
            {
                if (dataRef.IsPerson)
                {
                    PopulateDataRefWithPersonData(dataRef);
                }
                if (dataRef.IsOrganization)
                {
                    PopulateDataRefWithOrganizationData(dataRef);
                }
                if (dataRef.IsLocation)
                {
                    PopulateDataRefWithLocationData(dataRef);
                }
                if (dataRef.IsEmailAddress)
                {
                    PopulateDataRefWithEmailAddressData(dataRef);
                }
                if (dataRef.IsPhoneNumber)
                {
                    PopulateDataRefWithPhoneNumberData(dataRef);
                }
            }
        }

        private void PopulateDataRefWithPersonData(DataReference dataRef)
        {
        }

        private void PopulateDataRefWithOrganizationData(DataReference dataRef)
        {
        }

        private void PopulateDataRefWithLocationData(DataReference dataRef)
        {
        }

        private void PopulateDataRefWithEmailAddressData(DataReference dataRef)
        {
        }

        private void PopulateDataRefWithPhoneNumberData(DataReference dataRef)
        {
        }

        private KeyValuePair<string, string> CreateKeyValuePair(string key, string value)
        {
            return new KeyValuePair<string, string>(key, value);
        }
        #endregion

        #region Deserialize Relation
        /// <summary>
        /// Flattens a relation into a DeserializedRelation for storage. The relation must be a
        /// RelationMemberOfTopic, or the cast throws InvalidCastException. Source and target ids
        /// come from the two ends' InfoObjectIds, while ordering, dates and directory paths come
        /// from the source object.
        /// </summary>
        private DeserializedRelation GetDeserializedRelationFromRelation(Relation relation)
        {
            RelationMemberOfTopic realationToTopic = (RelationMemberOfTopic)relation;

            DeserializedRelation dsRel = new DeserializedRelation();
            dsRel.Id = realationToTopic.RelationId;
            dsRel.SourceId = realationToTopic.Source.InfoObjectId;
            dsRel.TargetId = realationToTopic.Target.InfoObjectId;
            dsRel.ContextPath = realationToTopic.ContextPath;
            dsRel.IsFirstRelation = realationToTopic.IsFirstRelation;
            dsRel.IsTopicRelation = realationToTopic.IsTopicRelation;
            dsRel.LinkedContextRelationId = realationToTopic.LinkedContextRelationId;
            dsRel.ParentContextRelationId = realationToTopic.ParentContextRelationId;
            dsRel.RelationType = realationToTopic.RelationType;

            // Status and type codes exist only on Item sources; for topic sources they stay at
            // their defaults.
            Item itemObject = realationToTopic.Source as Item;
            if (itemObject != null)
            {
                dsRel.StatusWithinContextCode = itemObject.StatusWithinContextCode;
                dsRel.TypeWithinContextCode = itemObject.TypeWithinContextCode;
            }

            // A cast does not copy, so the stored relation and the source share one list and see
            // each other's changes. The cast throws InvalidCastException if the collection is not
            // a List<string>.
            dsRel.TopicDirectoryPaths = (List<string>)realationToTopic.Source.TopicDirectoryPaths;

            dsRel.UseCustomChildOrdering = relation.Source.UseCustomChildOrdering;

            dsRel.AssociationDateTime = relation.Source.AssociationDateTime;
            dsRel.CompletedDate = relation.Source.CompletedDate;
            dsRel.CustomOrderPosition = relation.Source.CustomOrderPosition;
            dsRel.IsItem = relation.Source.IsItem;

            return dsRel;
        }

        /// <summary>
        /// Rebuilds a relation from stored data, copying the stored per-relation flags onto the
        /// source object and registering the relation with both ends. It returns null for deleted
        /// relations, missing sources, deleted sources and missing targets.
        /// </summary>
        private Relation GetInfoObjectRelationFromDeserializedRelation(DeserializedRelation dsRel, bool tryPopulateRelations, bool isUserRequestingData)
        {
            Relation relation = null;
            DataReference sourceDataRef = null;
            DataReference targetDataRef = null;

            if (!dsRel.IsDeleted)
            {
                // A source id missing from dataRefsByIdDict is traced and yields null. A source
                // that is found but marked deleted returns null without a trace.
                if (dataRefsByIdDict.TryGetValue(dsRel.SourceId, out sourceDataRef))
                {
                    if (!sourceDataRef.IsDeleted)
                    {
                        InfoObjectRalvotro sourceObject = GetInfoObjectFromDataReference(sourceDataRef, dsRel.Id, dsRel.ParentContextRelationId, false, tryPopulateRelations, isUserRequestingData);
                        // ContextRelationId is filled only when materializing produced none, so a
                        // context set by AsTopic or AsItem is kept.
                        if (sourceObject.ContextRelationId == 0)
                        {
                            sourceObject.ContextRelationId = dsRel.Id;
                        }

                        // These relation-level values overwrite whatever the object carried. The
                        // same underlying object can therefore show different to-do, type and
                        // ordering flags depending on which relation loaded it.
                        sourceObject.IsToDo = dsRel.IsToDo;
                        sourceObject.KeyWords = dsRel.KeyWords;
                        sourceObject.IsProject = dsRel.IsProject;
                        sourceObject.IsPerson = dsRel.IsPerson;
                        sourceObject.IsOrganization = dsRel.IsOrg;
                        sourceObject.IsLocation = dsRel.IsLocation;
                        sourceObject.CompletedDate = dsRel.CompletedDate;
                        sourceObject.IsIssueBug = dsRel.IsIssueBug;
                        sourceObject.IsResearch = dsRel.IsResearch;
                        sourceObject.IsTeam = dsRel.IsTeam;
                        sourceObject.IsStakeholder = dsRel.IsStakeholder;
                        sourceObject.IsAgreement = dsRel.IsAgreement;
                        sourceObject.IsCustomer = dsRel.IsCustomer;
                        sourceObject.IsProduct = dsRel.IsProduct;
                        sourceObject.ToDoTimeRequiredHours = dsRel.ToDoTimeRequiredHours;
                        sourceObject.ToDoDeadline = dsRel.ToDoDeadline;
                        sourceObject.ToDoPriority = dsRel.ToDoPriority;
                        sourceObject.ToDoPriorityGrouped = dsRel.ToDoPriorityGrouped;
                        sourceObject.LinkedContextRelationId = dsRel.LinkedContextRelationId;
                        sourceObject.IsFirstRelation = dsRel.IsFirstRelation;
                        sourceObject.IsLinkedRelation = dsRel.IsLinkedRelation;
                        sourceObject.ParentContextRelationId = dsRel.ParentContextRelationId;
                        sourceObject.ToDoNote = dsRel.ToDoNote;
                        Item item = sourceObject as Item;
                        if (item != null)
                        {
                            item.IsSummaryItem = dsRel.IsSummaryItem;
                            item.StatusWithinContextCode = dsRel.StatusWithinContextCode;
                            item.TypeWithinContextCode = dsRel.TypeWithinContextCode;
                        }

                        sourceObject.IsBuiltInObject = dsRel.IsBuiltInObject;
                        sourceObject.NumericValue1 = dsRel.NumericValue1;
                        sourceObject.ValueMultiplier1 = dsRel.ValueMultiplier1;
                        sourceObject.NumericValue2 = dsRel.NumericValue2;
                        sourceObject.ValueMultiplier2 = dsRel.ValueMultiplier2;

                        sourceObject.UseCustomChildOrdering = dsRel.UseCustomChildOrdering;
                        sourceObject.CustomOrderPosition = dsRel.CustomOrderPosition;
                        sourceObject.AssociationDateTime = dsRel.AssociationDateTime;

                        sourceObject.TopicDirectoryPaths = dsRel.TopicDirectoryPaths;

                        InfoObjectRalvotro targetObject = null;
                        // Resolves a separate target unless the relation points from an object to
                        // itself with no parent context. A missing target id yields no relation.
                        if (dsRel.ParentContextRelationId != 0 || dsRel.TargetId != dsRel.SourceId)
                        {
                            if (!this.dataRefsByIdDict.TryGetValue(dsRel.TargetId, out targetDataRef))
                            {
                                return null;
                            }
                            // The target is first requested as the target of the parent context.
                            // If that yields no ContextRelationId, it is requested again with the
                            // parent id as its own context and no parent. For an item target with
                            // parent 7, this is AsItem(0, 7, true) followed, if needed, by
                            // AsItem(7, 0, false).
                            targetObject = GetInfoObjectFromDataReference(targetDataRef, 0, dsRel.ParentContextRelationId, true, tryPopulateRelations, isUserRequestingData);
                            if (targetObject.ContextRelationId == 0)
                            {
                                targetObject = GetInfoObjectFromDataReference(targetDataRef, dsRel.ParentContextRelationId, 0, false, tryPopulateRelations, isUserRequestingData);
                            }
                        }
                        else
                        {
                            // Self relation with no parent context, e.g. SourceId 5, TargetId 5,
                            // ParentContextRelationId 0. targetDataRef stays null on this path,
                            // and the registration below skips the target because the two ids
                            // match.
                            targetObject = sourceObject;
                        }

                        bool isTopicRelation = false;
                        // Whether the relation is a topic relation is decided by the source
                        // object's IsTopic, not by dsRel.IsTopicRelation.
                        if (sourceObject.IsTopic)
                        {
                            isTopicRelation = true;
                        }

                        relation = new RelationMemberOfTopic(dsRel.Id, dsRel.RelationType, sourceObject, targetObject, dsRel.ContextPath, dsRel.IsSummaryItem, isTopicRelation, dsRel.ParentContextRelationId);

                        relation.IsFirstRelation = dsRel.IsFirstRelation;

                        // Registered on the source and, when the ends differ, also on the target,
                        // so a self relation is added only once.
                        sourceDataRef.AddRelation(relation);

                        if (sourceObject.InfoObjectId != targetObject.InfoObjectId)
                        {
                            targetDataRef.AddRelation(relation);
                        }
                    }
                }
                else
                {
                    FileOperationsCommon.TraceException(new Exception("DataReference object could not be found!"), "DataManager.GetInfoObjectRelationFromDeserializedRelation", null, false, GlobalsAkin.ProductVersion);
                }
            }

            return relation;
        }

        /// <summary>
        /// Chooses how a data reference is materialized. A pure topic goes through AsTopic.
        /// Everything else, including objects flagged both topic and item, goes through AsItem with
        /// both ids passed unchanged. For topics: (context 0, parent 7) calls AsTopic(7, false);
        /// (12, 0) calls AsTopic(0, isTargetOfRelation); (12, 7) calls AsTopic(12,
        /// isTargetOfRelation).
        /// </summary>
        private InfoObjectRalvotro GetInfoObjectFromDataReference(DataReference dataRef, uint contextRelationId, uint parentContextRelationId, bool isTargetOfRelation, bool tryPopulateRelations, bool isUserRequestingData)
        {
            InfoObjectRalvotro infoObject = null;
            if (dataRef.IsTopic && !dataRef.IsItem)
            {
                if (contextRelationId == 0 && parentContextRelationId > 0)
                {
                    infoObject = dataRef.AsTopic(parentContextRelationId, false, tryPopulateRelations, isUserRequestingData);
                }
                else
                {
                    uint contextRelId = contextRelationId;
                    if (parentContextRelationId == 0)
                    {
                        // Without a parent context, a topic is loaded at the top level, so any
                        // context id passed in is dropped.
                        contextRelId = 0;
                    }
                    infoObject = dataRef.AsTopic(contextRelId, isTargetOfRelation, tryPopulateRelations, isUserRequestingData);
                }
            }
            else
            {
                infoObject = dataRef.AsItem(contextRelationId, parentContextRelationId, isTargetOfRelation);
            }
            return infoObject;
        }
        #endregion

        #region ItemObjExistsInDb
        /// <summary>
        /// Returns true when any of eleven flags is set: customer, email, location, email address,
        /// note, phone number, organization, person, product, stakeholder or web site. Task, event
        /// and document-type flags are not tested, so an item whose only flag is IsTask returns
        /// false.
        /// </summary>
        private bool IsAkinItem(Item itemToCheck)
        {
            if (itemToCheck.IsCustomer || itemToCheck.IsEmail || itemToCheck.IsLocation || itemToCheck.IsEmailAddress || itemToCheck.IsNote || itemToCheck.IsPhoneNumber || itemToCheck.IsOrganization || itemToCheck.IsPerson || itemToCheck.IsProduct || itemToCheck.IsStakeholder || itemToCheck.IsWebSite)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}
