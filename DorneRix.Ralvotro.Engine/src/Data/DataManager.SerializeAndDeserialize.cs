/*
 * Reads and writes the engine's binary data files and builds live relations from stored relation
 * records only when they are asked for. Database settings load into a list, and info-object
 * records load into two dictionaries: one keyed by id and one keyed by name or path. Relation
 * records are then attached as pending lists to their source data references and grouped by parent
 * context relation id. PopulateRelationsForDataReferenceOrObject builds those pending records into
 * relations on demand and removes each one from the pending structures once built. It calls
 * PopulateRelationsForAncestors, which calls it back for each ancestor topic. The info-object
 * dictionaries must be loaded before relations, because relation records are matched to data
 * references through dataRefsByIdDict.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;
using System.Threading;
using System.Reflection;

namespace DorneRix.Ralvotro.Engine.Data
{
    public sealed partial class DataManager
    {
        #region Data Serialization by DataManager
        /// <summary>
        /// Returns true only when the file's leading completeness flag is set and every record was
        /// read. Returns false on an incomplete file or on any exception, which is traced rather
        /// than rethrown.
        /// </summary>
        private bool DeserializeDatabaseSettings(string filePath)
        {
            FileStream fs = null;
            BinaryReader br = null;
            try
            {
                fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                br = new BinaryReader(fs);
                // databaseSettings is replaced before anything is checked, so an incomplete or
                // failing file leaves it as an empty list, not as the previous contents.
                databaseSettings = new List<DatabaseSetting>(50);
                // The header is a completeness flag followed by a stamp string. The stamp is read
                // only to move the reader past it.
                var isComplete = br.ReadBoolean();
                var stamp = br.ReadString();
                if (isComplete)
                {
                    // A count of zero or less leaves the list empty but still counts as a
                    // successful load.
                    var count = br.ReadInt32();
                    if (count > 0)
                    {
                        databaseSettings = new List<DatabaseSetting>(50);
                        for (int i = 0; i < count; i++)
                        {
                            // Each record is four strings followed by two booleans, read in the
                            // order the DatabaseSetting constructor takes them. C# evaluates
                            // arguments left to right, so the stream order is fixed by this
                            // argument order.
                            DatabaseSetting ds = new DatabaseSetting(br.ReadString(), br.ReadString(), br.ReadString(), br.ReadString(), br.ReadBoolean(), br.ReadBoolean());
                            databaseSettings.Add(ds);
                        }
                    }
                }
                else
                {
                    // An incomplete file yields false with databaseSettings already reset to an
                    // empty list.
                    fs.Close();
                    return false;
                }
                fs.Close();
                return true;
            }
            catch (Exception ex)
            {
                // Any read error, including end of stream on a truncated file, ends up here and
                // the method reports failure.
                FileOperationsCommon.TraceException(ex, "Trapped in DeserializeDatabaseSettings");
                return false;
            }
            finally
            {
                // Runs on every path, so the stream is closed even after an exception.
                if (fs != null)
                    fs.Close();
            }
        }

        /// <summary>
        /// Builds a text dump with one line per setting: six space-separated fields, each record
        /// ending in a bare carriage return. For example, two settings give "K1 S1 V1 A1 True
        /// False\rK2 S2 V2 A2 True True\r". An empty list gives an empty string.
        /// </summary>
        private string GetAllDbSettingsAsString()
        {
            var builder = string.Empty;
            foreach (var dbSetting in databaseSettings)
            {
                // Booleans print as "True" or "False" through bool.ToString.
                builder += dbSetting.Key + " " + dbSetting.SecondaryKey + " " + dbSetting.Value + " " + dbSetting.ValueAlias + " " + dbSetting.IsActive.ToString() + " " +
                           dbSetting.IsPrimary.ToString() + "\r";
            }
            return builder;
        }

        /// <summary>
        /// Writes the info-object file: a header, then one record per entry in dataRefsByIdDict. It
        /// does nothing when outStream is null. The stream must be seekable, because the method
        /// rewinds to patch the header flag.
        /// </summary>
        private void SerializeInfoObjects(Stream outStream, string timeStamp)
        {
            if (outStream != null)
            {
                // The writer is never disposed, so outStream stays open and remains the caller's
                // to close.
                var writer = new BinaryWriter(outStream);
                writer.Write(false); //serialize as incomplete first to be sure file  is not corrupt by the time we get here.
                writer.Write(timeStamp);
                // The header order is flag, timestamp, product version, max info-object id, max
                // relation id, record count. DeserializeInfoObjectDataRefsFromStream reads the
                // header in this same order.
                writer.Write(GlobalsAkin.ProductVersion);
                writer.Write(maxInfoObjectId);
                writer.Write(maxRelationId);
                // The count written here is the number of records that follow, including entries
                // flagged IsDeleted. Filtering of deleted entries happens only when the file is
                // read.
                writer.Write(dataRefsByIdDict.Count);

                foreach (DataReference dr in dataRefsByIdDict.Values)
                {
                    writer.Write(DataRefRecMarker); //needs to be read with ReadString()
                    writer.Write(dr.InfoObjectId);
                    writer.Write(dr.IsDeleted);
                    writer.Write(dr.HasIndexedContent);
                    writer.Write(dr.Name);
                    // BinaryWriter.Write(string) throws on null, so null text fields are replaced
                    // with empty strings on the live DataReference itself before being written.
                    if (dr.Description == null)
                        dr.Description = string.Empty;
                    writer.Write(dr.Description);
                    if (dr.KeyWords == null)
                        dr.KeyWords = string.Empty;
                    writer.Write(dr.KeyWords);
                    writer.Write(dr.IsRootTopic);
                    writer.Write(dr.IsRootItem);
                    writer.Write(dr.HasInversions);
                    writer.Write(dr.IsTopicOnly);
                    // A missing date is stored as an empty string, which the reader treats as no
                    // value. A present date is stored as text in the current culture's format, and
                    // Convert.ToDateTime parses it back with the current culture.
                    if (!dr.CreateDateTime.HasValue)
                        writer.Write(string.Empty);
                    else
                        writer.Write(dr.CreateDateTime.ToString());
                    if (!dr.ModifiedDateTime.HasValue)
                        writer.Write(string.Empty);
                    else
                        writer.Write(dr.ModifiedDateTime.ToString());
                    if (dr.FilePath == null)
                        dr.FilePath = string.Empty;
                    writer.Write(dr.FilePath);
                    if (dr.FileExtension == null)
                        dr.FileExtension = string.Empty;
                    writer.Write(dr.FileExtension);
                    writer.Write(dr.IsScannedFile);
                    writer.Write(dr.IsScannedDir);
                    if (dr.ObjPreview == null)
                        dr.ObjPreview = string.Empty;
                    writer.Write(dr.ObjPreview);
                    writer.Write(dr.IsTopic);
                    writer.Write(dr.IsItem);
                    writer.Write(dr.HasAttachements);
                    writer.Write(dr.IsPerson);
                    writer.Write(dr.IsOrganization);
                    writer.Write(dr.IsLocation);
                    writer.Write(dr.IsAddress);
                    writer.Write(dr.IsPhoneNumber);
                    writer.Write(dr.IsNote);
                    writer.Write(dr.IsTask);
                    writer.Write(dr.IsEvent);
                    writer.Write(dr.IsEmail);
                    writer.Write(dr.IsEmailAddress);
                    writer.Write(dr.OutlookEntryId);
                    writer.Write(dr.IsImage);
                    writer.Write(dr.IsVideo);
                    writer.Write(dr.IsMusic);
                    writer.Write(dr.IsWebSite);
                    writer.Write(dr.WebUrl);
                    writer.Write(dr.IsWord);
                    writer.Write(dr.IsExcel);
                    writer.Write(dr.IsPowerPoint);
                    writer.Write(dr.IsOneNote);
                    writer.Write(dr.IsEvernote);
                }
                // Everything must be flushed before rewinding, or the buffered records could be
                // written after the flag patch.
                writer.Flush();
                // A boolean takes one byte in BinaryWriter, so rewriting at position 0 replaces
                // only the leading flag and leaves the rest of the file intact.
                writer.BaseStream.Position = 0;
                writer.Write(true); //serialize as complete to prevent loading of corrupt files on next load of producs
                writer.Flush();
            } 
        }

        /// <summary>
        /// Loads the info-object file named infoObjectsFileName plus ".dat" into the two
        /// data-reference dictionaries. Returns true only when the safety check allowed reading.
        /// Otherwise it warns the user, if a callback is set, starts DeployAkinDatabase and returns
        /// false.
        /// </summary>
        public bool DeserializeInfoObjectDataReferencesToDictionaries()
        {
            var result = false;
            string fileName = infoObjectsFileName + ".dat";
            // The check is given the base name and extension separately. Its result decides
            // whether the file is read at all.
            SafeFileDeserializeCheckResult safeResult = FileOperationsCommon.SafeFileDeserializationCheck(infoObjectsFileName, ".dat");
            if (safeResult.IsOkToDeserialize)
            {
                // Opened only after the check passes. An exception thrown while reading still
                // closes the stream through the finally, but the exception propagates to the
                // caller.
                var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                try
                {
                    DeserializeInfoObjectDataRefsFromStream(fs);
                }
                finally
                {
                    fs.Close();
                }
                // Reached only when reading finished without throwing.
                result = true;
            }
            else
            {
                // The message goes out only when a UI callback is registered, but the database is
                // redeployed either way.
                if (SendUIMessageToUserCallback != null)
                    SendUIMessageToUserCallback("Rebuild of Data File Required",
                                      "One of the main data files needs to be re-built. This means AKIN will need to quickly re-index your items. You can continue to use AKIN during this process, but all your items may not show up immediately until indexing is complete.");
                DeployAkinDatabase();
            }
            return result;
        }

        /// <summary>
        /// Replaces both data-reference dictionaries with the contents of fs. A null stream leaves
        /// everything untouched. Records flagged as deleted are read past but not stored, so a file
        /// of three records with one deleted yields two entries by id.
        /// </summary>
        public void DeserializeInfoObjectDataRefsFromStream(FileStream fs)
        {
            if (fs != null)
            {
                var br = new BinaryReader(fs);
                // Both dictionaries are dropped before reading starts. If reading throws partway,
                // they stay null or partly filled.
                dataRefsByIdDict = null;
                dataRefsByNameOrPathDict = null;

                // The header fields are read in the order the writer emits them. The flag,
                // timestamp and product version are kept only in locals.
                Boolean complete = br.ReadBoolean();
                string timeStamp = br.ReadString();
                string productVersion = br.ReadString();
                maxInfoObjectId = br.ReadUInt32();
                maxRelationId = br.ReadUInt32();
                int dictElementCount = br.ReadInt32();
                // Both dictionaries are pre-sized to the record count from the header, so they
                // avoid regrowth while loading.
                dataRefsByIdDict = new Dictionary<uint, DataReference>(dictElementCount);
                dataRefsByNameOrPathDict = new Dictionary<AkinString, DataReference>(dictElementCount);
                string name = null;
                string filePath = null;
                string fileExtension = null;
                bool isTopic = false;
                bool isRootItem = false;
                bool isItem = false;
                bool isOutlookItem = false;
                for (int i = 0; i < dictElementCount; i++)
                {
                    // The record marker string is read to advance the stream and is otherwise
                    // ignored.
                    string marker = br.ReadString();
                    uint infoObjId = br.ReadUInt32();
                    bool isDeleted = br.ReadBoolean();
                    bool hasIndexedContent = br.ReadBoolean();
                    name = br.ReadString();
                    filePath = br.ReadString();
                    fileExtension = br.ReadString();
                    isTopic = br.ReadBoolean();
                    isRootItem = br.ReadBoolean();
                    isItem = br.ReadBoolean();
                    isOutlookItem = br.ReadBoolean();
                    // The constructor receives the first path and extension strings of the record.
                    // The later reads replace FilePath and FileExtension with the record's second
                    // pair of strings.
                    DataReference dr = new DataReference(infoObjId, name, filePath, fileExtension, isTopic, isItem, isOutlookItem);
                    dr.IsRootItem = isRootItem;
                    dr.IsDeleted = isDeleted;
                    dr.HasIndexedContent = hasIndexedContent;
                    // Empty date strings leave the nullable dates unset. A non-empty string that
                    // is not a valid date makes Convert.ToDateTime throw, which aborts the whole
                    // load.
                    string dateTimeStr = br.ReadString();
                    if (!string.IsNullOrEmpty(dateTimeStr))
                        dr.CreateDateTime = Convert.ToDateTime(dateTimeStr);
                    dateTimeStr = br.ReadString();
                    if (!string.IsNullOrEmpty(dateTimeStr))
                        dr.ModifiedDateTime = Convert.ToDateTime(dateTimeStr);
                    dr.FilePath = br.ReadString();
                    dr.FileExtension = br.ReadString();
                    dr.IsScannedFile = br.ReadBoolean();
                    dr.IsScannedDir = br.ReadBoolean();
                    dr.ObjPreview = br.ReadString();
                    dr.IsTopic = br.ReadBoolean();
                    dr.IsItem = br.ReadBoolean();
                    dr.HasAttachements = br.ReadBoolean();
                    dr.IsPerson = br.ReadBoolean();
                    dr.IsOrganization = br.ReadBoolean();
                    dr.IsLocation = br.ReadBoolean();
                    dr.IsAddress = br.ReadBoolean();
                    dr.IsPhoneNumber = br.ReadBoolean();
                    dr.IsNote = br.ReadBoolean();
                    dr.IsTask = br.ReadBoolean();
                    dr.IsEvent = br.ReadBoolean();
                    dr.IsEmail = br.ReadBoolean();
                    dr.IsEmailAddress = br.ReadBoolean();
                    dr.OutlookEntryId = br.ReadString();
                    dr.IsImage = br.ReadBoolean();
                    dr.IsVideo = br.ReadBoolean();
                    dr.IsMusic = br.ReadBoolean();
                    dr.IsWebSite = br.ReadBoolean();
                    dr.WebUrl = br.ReadString();
                    dr.IsWord = br.ReadBoolean();
                    dr.IsExcel = br.ReadBoolean();
                    dr.IsPowerPoint = br.ReadBoolean();
                    dr.IsOneNote = br.ReadBoolean();
                    dr.IsEvernote = br.ReadBoolean();
                    
                    // Dictionary.Add throws on a duplicate key, so two live records with the same
                    // id, or the same lookup name or path, stop the load at that record.
                    if (!dr.IsDeleted)
                    {
                        dataRefsByIdDict.Add(dr.InfoObjectId, dr);
                        // Topics that are not items are keyed by the name returned from
                        // GetDataRefDictionaryLookupKeyName. Items are keyed by their FilePath as
                        // read at this point. A reference that is neither goes only into the id
                        // dictionary.
                        if (dr.IsTopic && !dr.IsItem) // root topics and sub topics are dirs. Items only point to dirs, so no point in having non-topic items in the Topic dictionary
                            dataRefsByNameOrPathDict.Add(new AkinString(GetDataRefDictionaryLookupKeyName(topicObj: null, topicRef: dr)), dr);
                        else if (dr.IsItem) // just because an item has no children, it could still be an item that serves as a destination for inversions and we want THAT dictionary to be populated even if this one doesn't return a result for a file name lookup
                            dataRefsByNameOrPathDict.Add(new AkinString(dr.FilePath), dr);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the relation file into pending DeserializedRelation lists and settles the root
        /// flags of their source data references. dataRefsByIdDict must already be loaded.
        /// Processing stops early if GlobalsAkin.TerminateAllProcessing is set.
        /// </summary>
        public void DeserializeRelationsToDictionaries()
        {
            string filePath = relationsFileName + ".dat";
            DeserializedRelation dr = null;

            SafeFileDeserializeCheckResult safeResult = FileOperationsCommon.SafeFileDeserializationCheck(relationsFileName, ".dat");
            if (safeResult.IsOkToDeserialize)
            {
                // DeserializeRelationFromBinaryStream is handed over as the per-record reader.
                // RelationItemDeserializer supplies Count, NextItemPos and GetNextItem for the
                // loop below.
                var relationFileDeserializer = new RelationItemDeserializer(filePath, DeserializeRelationFromBinaryStream);
                relationFileDeserializer.Open();
                // The live relation index starts empty on every load. It is filled only later, by
                // PopulateRelationsForDataReferenceOrObject.
                relationsByParentContextIdDict = new Dictionary<uint, ICollection<Relation>>(InitialInfoObjDictSize);
                // The pending index is sized by the record count. It maps a parent context
                // relation id to the pending relations under that parent.
                relationsByParentContextIdDeserializedDict = new Dictionary<uint, ICollection<DeserializedRelation>>(relationFileDeserializer.Count);
                var isBeyondTempData = false;
                var hasSelfDirRelation = false;
                DataReference lastDataReference = null;
                DataReference dataReference = null;
                // Root flags are settled for each run of consecutive records that share a source
                // id. lastDataReference is the source of the previous record, and
                // hasSelfDirRelation tracks whether that run had a self-relation.
                while (!GlobalsAkin.TerminateAllProcessing && relationFileDeserializer.NextItemPos < relationFileDeserializer.Count)
                {
                    isBeyondTempData = false;
                    dr = (DeserializedRelation)relationFileDeserializer.GetNextItem();
                    // A change of source id closes the previous run. A topic or item that had no
                    // self-relation in its run loses its root flag.
                    if (dr != null && lastDataReference != null && dr.SourceId != lastDataReference.InfoObjectId)
                    {
                        if (lastDataReference.IsTopic && !hasSelfDirRelation)
                            lastDataReference.IsRootTopic = false;
                        // a file item may itself be a list of items, and so will never have a self-relation,
                        //   so we need to tell if this dataref has IsItem == true or not.
                        if (lastDataReference.IsItem && !hasSelfDirRelation)
                            lastDataReference.IsRootItem = false;
                        // The flag is reset so the new run starts without a self-relation.
                        hasSelfDirRelation = false;
                    }

                    if (dr != null)
                    {
                        // A self-relation has the same source and target id and no parent context.
                        // Only such a record keeps its source marked as a root.
                        if (dr.SourceId == dr.TargetId && dr.ParentContextRelationId == 0)
                            hasSelfDirRelation = true;
                        // Records in the same run reuse the previous reference and skip the
                        // dictionary lookup.
                        if (lastDataReference != null && dr.SourceId == lastDataReference.InfoObjectId)
                        {
                            if (lastDataReference.DeserializedAsSourceRelations == null)
                                lastDataReference.DeserializedAsSourceRelations = new List<DeserializedRelation>();
                            lastDataReference.DeserializedAsSourceRelations.Add(dr);
                        }
                        else if (dataRefsByIdDict.TryGetValue(dr.SourceId, out dataReference))
                        {
                            if (dataReference.DeserializedAsSourceRelations == null)
                                dataReference.DeserializedAsSourceRelations = new List<DeserializedRelation>();
                            dataReference.DeserializedAsSourceRelations.Add(dr);
                        }
                        else //could not find dataref with source info object id so it is a residual relation because source object was deleted
                        {
                            // Such a record is neither attached to a source nor indexed by parent
                            // context.
                            isBeyondTempData = true; 
                        }

                        if (!isBeyondTempData)
                        {
                            ICollection<DeserializedRelation> deserializedRelations = null;
                            // Only records with a parent context are grouped. Records with parent
                            // id 0 stay reachable only through their source's pending list.
                            if (dr.ParentContextRelationId != 0)
                            {
                                if (!relationsByParentContextIdDeserializedDict.TryGetValue(dr.ParentContextRelationId, out deserializedRelations))
                                {
                                    deserializedRelations = new List<DeserializedRelation>();
                                    deserializedRelations.Add(dr);
                                    relationsByParentContextIdDeserializedDict.Add(dr.ParentContextRelationId, deserializedRelations);
                                }
                                else if (deserializedRelations == null)
                                {
                                    deserializedRelations = new List<DeserializedRelation>();
                                    deserializedRelations.Add(dr);
                                    relationsByParentContextIdDeserializedDict.Add(dr.ParentContextRelationId, deserializedRelations);
                                }
                                else
                                {
                                    deserializedRelations.Add(dr);
                                }
                            }
                        }
                    }
                    // If the lookup failed, dataReference is null here. The next record then
                    // starts a fresh run without closing the failed one.
                    lastDataReference = dataReference;
                }

                // The last run has no following record to close it, so its root flags are settled
                // here. Example: records 5→5 (parent 0), 5→9, 7→8. Source 5 keeps its root flag
                // because of its self-relation. Source 7 has none, so if it is a topic,
                // IsRootTopic becomes false here.
                if (lastDataReference != null)
                {
                    if (lastDataReference.IsTopic && !hasSelfDirRelation)
                        lastDataReference.IsRootTopic = false;
                    if (lastDataReference.IsItem && !hasSelfDirRelation)
                        lastDataReference.IsRootItem = false;
                }

                // The reader is closed before any cleanup runs.
                relationFileDeserializer.Close();
                // When the safety check reports a corrupt temporary file, data references that
                // ended up without relations are removed.
                if (safeResult.TempFileFoundButCorrupt) 
                    RemoveAllDataRefsWithoutRelations();
            }
            else
            {
                // The message goes out only when a UI callback is registered, but the database is
                // redeployed either way.
                if (SendUIMessageToUserCallback != null)
                SendUIMessageToUserCallback("Rebuild of Data File Required",
                                            "One of the main data files needs to be re-built. This means AKIN will need to quickly re-index your items. You can continue to use " +
                                            "AKIN during this process, but all your items may not show up immediately until indexing is complete.");
                DeployAkinDatabase();
            }
        }
        #endregion

        #region Data Query by DataManager

        /// <summary>
        /// Builds live Relation objects from a data reference's pending DeserializedRelation
        /// records. Each built record is removed from the pending structures so it is never loaded
        /// twice. dr may be null if infoObjectID is at least 1. baseContext narrows the work to one
        /// context path, contextRelationId narrows it to one relation, firstRelationOnly stops
        /// after the first match, and getAllChildRelationsExplicit keeps loading children after a
        /// match is found.
        /// </summary>
        public void PopulateRelationsForDataReferenceOrObject(DataReference dr, uint infoObjectID, string baseContext,bool firstRelationOnly, uint contextRelationId,  bool getAllChildRelationsExplicit, bool isUserRequestingData)
        {
            bool skipParentRecursion = false;
            bool targetRelationFound = false;
            int removed = 0;
            // Another thread holding threadWritingDataID makes this call wait. Nested calls from
            // the same thread skip the wait because the id matches, and they re-enter lockObj
            // because Monitor locks are reentrant.
            if (threadWritingDataID > 0 && threadWritingDataID != Thread.CurrentThread.ManagedThreadId)
                WaitWhileThreadWritingData();
            threadWritingDataID = Thread.CurrentThread.ManagedThreadId;
            // Context comparisons in this method run on upper-cased paths, matching the
            // upper-cased keys stored in populatedParentRelationContextPaths.
            if (!string.IsNullOrEmpty(baseContext))
                baseContext = baseContext.ToUpperInvariant();
            try
            {
            lock (lockObj)
            {
                if (string.IsNullOrEmpty(baseContext) && contextRelationId == 0)
                    skipParentRecursion = true; //want to conserve time it takes to load up a data if we aren't looking for relations somewhere in its hierarchy

                // With neither a reference nor an id there is nothing to look up. The call is
                // traced and returns without throwing.
                if (dr == null && infoObjectID < 1)
                {
                    FileOperationsCommon.TraceException(new Exception("DataReference dr OR a valid infoObjectID must be supplied to the method!"), MethodBase.GetCurrentMethod().Name);
                    threadWritingDataID = 0;
                    return;
                }

                var contextRelationIds = new List<uint>(2);
                var seenRelationIds = new HashSet<uint>();
                var seenContexts = new HashSet<string>();
                if (populatedParentRelationContextPaths == null)
                    populatedParentRelationContextPaths = new HashSet<string>();

                // The lookup leaves dr null when the id is unknown, and the check below then
                // returns.
                if (dr == null)
                    dataRefsByIdDict.TryGetValue(infoObjectID, out dr);
                // Returns early when dr is unknown or already fully populated, or when the pending
                // index was never loaded. It also returns when baseContext was already populated
                // and children were not explicitly asked for; for example, a second call with
                // "WORK\PROJECTS" and explicit false does nothing.
                if (dr == null || dr.RelationsArePopulated || 
                    ((!string.IsNullOrEmpty(baseContext) && populatedParentRelationContextPaths != null && populatedParentRelationContextPaths.Contains(baseContext) &&
                     !getAllChildRelationsExplicit) ||
                        relationsByParentContextIdDeserializedDict == null))
                {
                    threadWritingDataID = 0;
                    return; //return if dataReference is already populated or if one of the conditions at the end is true
                }
                
                // The live index is created on first use if it is missing.
                if (relationsByParentContextIdDict == null)
                    relationsByParentContextIdDict = new Dictionary<uint, ICollection<Relation>>(InitialInfoObjDictSize); 

                if (dr != null)
                    infoObjectID = dr.InfoObjectId;
                var deserializedRelations = new List<DeserializedRelation>(2); //deserialized relations that match the dr; these are removed from the dictionary so that no duplicate relations are loaded in the datamanager
                var baseContextSingleTokenOnly = false;
                // A baseContext without a backslash is a single top-level name. That case skips
                // both ancestor loading and the parent-context indexing below.
                if (!string.IsNullOrEmpty(baseContext) && !baseContext.Contains("\\"))
                    baseContextSingleTokenOnly = true;
                string contextLcase = null;
                // First phase: the pending relations in which dr is the source.
                if (dr.DeserializedAsSourceRelations != null) 
                {
                    // A copy is iterated because nested calls made from inside this loop can
                    // change pending lists while it runs.
                    foreach (var drSrc in dr.DeserializedAsSourceRelations.ToList()) // relations as source
                    {
                        contextLcase = string.Empty;
                        if (drSrc.ContextPath != null)
                            contextLcase = drSrc.ContextPath.ToUpperInvariant();
                        // Every own relation id is recorded before any filtering. These ids are
                        // the parent context ids searched for children in the second phase.
                        if (drSrc.SourceId == dr.InfoObjectId)
                        {
                            contextRelationIds.Add(drSrc.Id);
                            seenRelationIds.Add(drSrc.Id);
                        }
                        // Only relations matching baseContext are considered, or all of them when
                        // no baseContext is given.
                        if (string.IsNullOrEmpty(baseContext) || contextLcase == baseContext)
                        {

                            var checkSkipRelation = false;
                            // A relation whose context was already populated is not rebuilt, but
                            // it is still queued for removal from the pending list.
                            if (populatedParentRelationContextPaths.Contains(contextLcase))
                            {
                                checkSkipRelation = true;
                                deserializedRelations.Add(drSrc);
                            }

                            // Finding the requested relation lets the loop and the child phase
                            // stop early.
                            if (contextRelationId > 0 && drSrc.Id == contextRelationId)
                                    targetRelationFound = true;
                            // A relation is built when its context was not already populated and
                            // one of three conditions holds: no filter is given at all, its
                            // context equals baseContext, or its id equals contextRelationId.
                            if (!checkSkipRelation && (string.IsNullOrEmpty(baseContext) && contextRelationId == 0 || (!string.IsNullOrEmpty(baseContext) && contextLcase == baseContext) || (contextRelationId > 0 && drSrc.Id == contextRelationId)))
                            {
                                if (!baseContextSingleTokenOnly)
                                {
                                    // For a relation that is not a self-relation, the parent path
                                    // comes from
                                    // StringTransformation.RemoveLastNameFromContextOrFilePath.
                                    // Ancestors are loaded for that path when it is unpopulated,
                                    // contains a backslash and is not already part of baseContext.
                                    // skipParentRecursion is passed as rootOnly, so a call with
                                    // neither baseContext nor contextRelationId populates only the
                                    // first segment's topic.
                                    string parentContext = drSrc.ContextPath;
                                    if (drSrc.SourceId != drSrc.TargetId) 
                                    {
                                        parentContext = StringTransformation.RemoveLastNameFromContextOrFilePath(parentContext);
                                        if (!populatedParentRelationContextPaths.Contains(parentContext.ToUpperInvariant()))
                                        {
                                            if (parentContext.Contains(@"\"))
                                            {
                                                if (string.IsNullOrEmpty(baseContext) || !baseContext.Contains(parentContext.ToUpperInvariant()))
                                                {
                                                    PopulateRelationsForAncestors(parentContext, skipParentRecursion, isUserRequestingData);
                                                }
                                            }
                                        }
                                    }
                                }
                                // The relation is built from the pending record before any
                                // indexing happens.
                                var relation = GetInfoObjectRelationFromDeserializedRelation(drSrc, false, isUserRequestingData);
                                // No relation comes back when its target is missing; it stays pending.
                                if (relation == null)
                                    continue;
                                // The relation is added to its source only when the source's list
                                // is null or empty, so an existing non-empty list is left
                                // unchanged.
                                if (relation.Source.Relations == null || relation.Source.Relations.Count == 0) //make sure object has relation list added so that list and relation types can come along in a WCF call
                                {
                                    if (relation.Source.Relations == null)
                                        relation.Source.Relations = new List<Relation>();
                                    relation.Source.Relations.Add(relation);
                                }

                                if (!baseContextSingleTokenOnly) //don't allow discovery of distant relationships for this initial base context level dataref to prevent errors. 
                                {
                                    ICollection<Relation> relations = null;
                                    // A relation is indexed under its parent context id only the
                                    // first time its context is populated. The stored list is
                                    // created when the id is absent or maps to null.
                                    if (relation.ParentContextRelationId != 0 && !populatedParentRelationContextPaths.Contains(contextLcase)) // if this context was already populated we don't re-populate it
                                        if (!relationsByParentContextIdDict.TryGetValue(relation.ParentContextRelationId, out relations) || relations == null)
                                        {
                                            relations = new List<Relation>();
                                            relations.Add(relation);
                                            relationsByParentContextIdDict[drSrc.ParentContextRelationId] = relations; 
                                        }
                                        else
                                        {
                                            relations.Add(relation);
                                        }

                                    // The built record is taken out of its parent's pending family
                                    // so the child phase cannot build it again.
                                    ICollection<DeserializedRelation> relatedRelationFamily = null;
                                    if (drSrc.ParentContextRelationId != 0 && relationsByParentContextIdDeserializedDict.TryGetValue(relation.ParentContextRelationId, out relatedRelationFamily))
                                        if (relatedRelationFamily != null)
                                            relatedRelationFamily.Remove(drSrc);
                                }
                                seenContexts.Add(relation.ContextPath.ToUpperInvariant());
                                // The context is marked as populated, and the record is queued for
                                // removal from dr's pending list.
                                if (!populatedParentRelationContextPaths.Contains(contextLcase))
                                    populatedParentRelationContextPaths.Add(contextLcase);
                                deserializedRelations.Add(drSrc);
                                // firstRelationOnly ends the loop after one relation has been
                                // built.
                                if (firstRelationOnly)
                                    break;
                            }
                            // An exact baseContext match ends the loop, so at most one matching
                            // relation is handled per call.
                            if (!string.IsNullOrEmpty(baseContext) && contextLcase == baseContext)
                            {
                                break;
                            }
                        }
                        // When a specific relation is wanted, the loop stops once it has been
                        // seen, whether or not it was built.
                        if (contextRelationId > 0) //only one relation is wanted here
                        {//break out of this loop early once the target relation has been found
                            if (targetRelationFound) 
                                break;
                        }
                    }

                    // Queued records are removed from dr's pending list. An empty list is set to
                    // null, which DeserializedRelationsExistForDataReference reads as nothing
                    // pending.
                    if (dr.DeserializedAsSourceRelations != null) 
                    { 
                        if (dr.DeserializedAsSourceRelations.Count == 0)
                            dr.DeserializedAsSourceRelations = null;
                        else if (deserializedRelations.Count > 0)
                        {
                            foreach (var drSrcFound in deserializedRelations)
                            {
                                dr.DeserializedAsSourceRelations.Remove(drSrcFound);
                            }
                        }
                        if (dr.DeserializedAsSourceRelations != null && dr.DeserializedAsSourceRelations.Count == 0)
                            dr.DeserializedAsSourceRelations = null; 
                    }
                } //deserialized relations where it's sources in dict

                // Relations already built on dr also contribute their ids as parent contexts, so
                // their children can still be loaded. Ids recorded in the first phase are skipped
                // so none appears twice.
                if (dr.Relations != null && dr.Relations.Count > 0)
                {
                    foreach (Relation relation in dr.GetRelationsAsListCopy())
                    {
                        if (contextRelationId > 0 && relation.RelationId == contextRelationId)
                            targetRelationFound = true;
                            if (relation.Source.InfoObjectId == dr.InfoObjectId && !seenRelationIds.Contains(relation.RelationId))
                            {
                                    contextRelationIds.Add(relation.RelationId);
                            }
                           
                    }
                }
                // Second phase: loads children whose parent context is one of dr's relation ids.
                // It is skipped when skipParentRecursion is set or only the first relation was
                // asked for.
                if (!skipParentRecursion && !firstRelationOnly)
                {//there's no reason to hunt for more relations if we already found the root relation by looking at its source relations above; also parentID of source relations is always 0
                    
                        // With the requested relation already found and children not wanted,
                        // setting skipParentRecursion skips the child phase.
                        if (contextRelationId > 0 && targetRelationFound && !getAllChildRelationsExplicit) 
                            skipParentRecursion = true;
                        else
                        {
                            // The removal queue is reused for children. It is cleared once here
                            // and then accumulates across all parent ids.
                            deserializedRelations.Clear();
                            ICollection<DeserializedRelation> deserializedInfofObjRelations = null;
                            
                            foreach (var contextId in contextRelationIds)
                            {
                                removed = 0;
                                deserializedInfofObjRelations = null;
                                // When contextRelationId is set, only that parent id is searched.
                                // Otherwise every collected id is searched.
                                if (contextRelationId == 0 || contextId == contextRelationId)
                                    if (relationsByParentContextIdDeserializedDict.TryGetValue(contextId, out deserializedInfofObjRelations) && deserializedInfofObjRelations != null)
                                    {
                                        // A copy is iterated because the family list is pruned
                                        // after this loop.
                                        foreach (var drContextUnpopulatedInfo in deserializedInfofObjRelations.ToList())
                                        {
                                            if (contextRelationId > 0 && drContextUnpopulatedInfo.Id == contextRelationId)
                                                targetRelationFound = true;
                                            // A child qualifies when no baseContext is given or
                                            // when its upper-cased path contains baseContext
                                            // anywhere. The test is containment, not equality, so
                                            // "WORK" matches both "WORK\A" and "HOMEWORK\B".
                                            if (string.IsNullOrEmpty(baseContext) || drContextUnpopulatedInfo.ContextPath.ToUpperInvariant().Contains(baseContext) || (string.IsNullOrEmpty(baseContext) || drContextUnpopulatedInfo.ContextPath.ToUpperInvariant().Contains(baseContext) && getAllChildRelationsExplicit != false))
                                            {
                                                // Children whose context was already populated are
                                                // left pending and untouched.
                                                if (!populatedParentRelationContextPaths.Contains(drContextUnpopulatedInfo.ContextPath.ToUpperInvariant()))
                                                {
                                                    Relation relatedObject = GetInfoObjectRelationFromDeserializedRelation(drContextUnpopulatedInfo, false, isUserRequestingData);
                                                    if (relatedObject != null)
                                                    {
                                                        if (relatedObject.Source.Relations == null || relatedObject.Source.Relations.Count == 0)
                                                        {
                                                            if (relatedObject.Source.Relations == null)
                                                                relatedObject.Source.Relations = new List<Relation>();
                                                            relatedObject.Source.Relations.Add(relatedObject);
                                                        }
                                                        ICollection<Relation> relations = null;
                                                        // A built child is indexed under its parent context
                                                        // id, with the list created on first use. A child
                                                        // that could not be built still has its context
                                                        // marked and is queued for removal.
                                                        if (relatedObject.ParentContextRelationId != 0)
                                                            if (!relationsByParentContextIdDict.TryGetValue(relatedObject.ParentContextRelationId, out relations) || relations == null)
                                                            {
                                                                relations = new List<Relation>();
                                                                relations.Add(relatedObject);
                                                                relationsByParentContextIdDict[drContextUnpopulatedInfo.ParentContextRelationId] = relations;
                                                            }
                                                            else
                                                            {
                                                                relations.Add(relatedObject);
                                                            }
                                                    }
                                                    // Marking the context stops later calls from
                                                    // building children under it again.
                                                    populatedParentRelationContextPaths.Add(drContextUnpopulatedInfo.ContextPath.ToUpperInvariant());
                                                    deserializedRelations.Add(drContextUnpopulatedInfo);
                                                }
                                            }

                                            if (contextRelationId > 0)
                                            {
                                                if (targetRelationFound && !getAllChildRelationsExplicit)
                                                {
                                                    //the target relation has been found and not all child relations are wanted
                                                    break;
                                                }
                                            }


                                        }

                                        // Each queued child is removed from this family and from
                                        // its source reference's pending list, so neither path can
                                        // load it again.
                                        if (deserializedRelations.Count > 0)
                                        {
                                            foreach (var drPopulated in deserializedRelations)
                                            {
                                                deserializedInfofObjRelations.Remove(drPopulated);
                                                DataReference assureDRIDead;
                                                if (dataRefsByIdDict.TryGetValue(drPopulated.SourceId, out assureDRIDead))
                                                    if (assureDRIDead.DeserializedAsSourceRelations != null && assureDRIDead.DeserializedAsSourceRelations.Count > 0)
                                                        assureDRIDead.DeserializedAsSourceRelations.Remove(drPopulated);
                                            }
                                        }
                                        // An emptied family is replaced by null, but its key stays
                                        // in the dictionary. Lookups must therefore check the list
                                        // for null as well as the TryGetValue result.
                                        removed += deserializedInfofObjRelations.Count;
                                        if (deserializedInfofObjRelations.Count == 0)
                                            relationsByParentContextIdDeserializedDict[contextId] = null;
                                    }
                            }
                            // dr is marked fully populated only when no pending records remain on
                            // it or under any of its context ids. Later calls then return at the
                            // early check.
                            if (!DeserializedRelationsExistForDataReference(dr, contextRelationIds))
                                dr.RelationsArePopulated = true;
                        }
                    
                }
            }
            }
            finally
            {
                // Runs on every exit, including exceptions, so a failed call does not leave other
                // threads waiting.
                threadWritingDataID = 0;
            }
        }
        /// <summary>
        /// Returns true while anything for dr is still pending: either its own source list is
        /// non-empty, or any id in contextIds maps to a non-empty family. Example: ids {12, 15}
        /// where 12 maps to null and 15 maps to one record gives true.
        /// </summary>
        private bool DeserializedRelationsExistForDataReference(DataReference dr, List<uint> contextIds)
        {
            // An empty or null id list is traced but not treated as fatal. The method still checks
            // dr's own pending list.
            if (contextIds == null || contextIds.Count == 0) { var e = new Exception("contextIds cannot be null for DataReference!");
                FileOperationsCommon.TraceException(e, MethodBase.GetCurrentMethod().Name);
            }
            // Pending source relations alone are enough to report that work remains.
            if (dr.DeserializedAsSourceRelations != null && dr.DeserializedAsSourceRelations.Count > 0)
                return true;
            // Families set to null after being emptied count as nothing pending.
            if (contextIds != null && contextIds.Count > 0)
            {
                foreach (var id in contextIds)
                {
                    ICollection<DeserializedRelation> drs = null;
                    if (
                        relationsByParentContextIdDeserializedDict.TryGetValue(id, out drs)
                        && drs != null && drs.Count > 0)
                    {
                        return true;
                    }
                }
            }
            // Reached only when dr and every given context id have nothing left to load.
            return false;
        }



        /// <summary>
        /// Populates relations for each topic along a backslash-separated context path and can
        /// return a topic for it. A path that is empty or has no backslash returns null at once.
        /// With rootOnly only the first segment is processed.
        /// </summary>
        private InfoObjectRalvotro PopulateRelationsForAncestors(string contextPath, bool rootOnly, bool isUserRequestingData)
        {
            // A single name has no ancestors to load.
            if (string.IsNullOrEmpty(contextPath) || !contextPath.Contains(@"\"))
                return null;
            InfoObjectRalvotro rootTopic = null;
            DataReference dataRef = null;
            if (relationsByParentContextIdDict == null)
                relationsByParentContextIdDict = new Dictionary<uint, ICollection<Relation>>(InitialInfoObjDictSize); 
            // Empty tokens from leading, trailing or doubled backslashes are skipped, so they
            // never add an extra separator to the growing path.
            string[] tokens = contextPath.Split('\\');
            if (tokens != null && tokens.Length > 0)
            {
                string baseContext = string.Empty;
                foreach (var token in tokens)
                {
                    // baseContext grows one segment at a time. For "Work\Projects" the first pass
                    // uses "Work" and the second uses "Work\Projects".
                    if (!string.IsNullOrEmpty(token))
                    {
                        if (!string.IsNullOrEmpty(baseContext))
                            baseContext += @"\";
                        baseContext += token;
                        // Each topic is looked up by its own segment name, not by the cumulative
                        // path.
                        var lookupKey = GetDataRefDictionaryLookupKeyName(token, isTopic: true);
                        if (dataRefsByNameOrPathDict.TryGetValue(new AkinString(lookupKey), out dataRef))
                        {
                            // Only unpopulated topics are loaded. A topic that is already
                            // populated is simply returned as a topic.
                            if (!dataRef.RelationsArePopulated)
                            {
                                // getAllChildRelationsExplicit is true so that children are loaded
                                // even if this context was already recorded as populated. This
                                // call re-enters PopulateRelationsForDataReferenceOrObject on the
                                // same thread.
                                PopulateRelationsForDataReferenceOrObject(dataRef, infoObjectID: 0, baseContext: baseContext, firstRelationOnly: false, contextRelationId: 0, getAllChildRelationsExplicit: true, isUserRequestingData: isUserRequestingData);
                                if (populatedParentRelationContextPaths == null)
                                    populatedParentRelationContextPaths = new HashSet<string>();
                                populatedParentRelationContextPaths.Add(baseContext.ToUpperInvariant());
                                // After loading, a topic is returned only in rootOnly mode.
                                // Otherwise the result comes solely from segments that were
                                // already populated.
                                if (rootOnly)
                                    rootTopic = dataRef.AsTopic(0, getTargetOfRelation: false, tryPopulateRelations:false, isUserRequestingData:isUserRequestingData);
                            }
                            else
                                rootTopic = dataRef.AsTopic(0, getTargetOfRelation: false, tryPopulateRelations:false, isUserRequestingData:isUserRequestingData);
                        }
                        // In rootOnly mode the loop stops after the first non-empty segment,
                        // whether or not its topic was found.
                        if (rootOnly)
                            break;
                    }
                }
            }
            // Without rootOnly this is the topic of the last already-populated segment, or null if
            // there was none.
            return rootTopic;
        }
        #endregion

    }
}
