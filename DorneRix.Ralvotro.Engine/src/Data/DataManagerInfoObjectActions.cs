using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.AutomatedScan;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.SearchMatch;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.Engine.Data
{
    public sealed partial class DataManager
    {
        /// <summary>
        /// Adds one info object to the in-memory store and returns the result; it returns null only
        /// if the new id cannot be added to the id dictionary. An object whose lookup key (topic
        /// key name or file path) already exists is not stored twice: it reuses the existing record
        /// and its id, merges flags and keywords, and only gets a new relation.
        /// </summary>
        public AddInfoObjectResult AddInfoObject(InfoObjectRalvotro infoObjectToAdd)
        {
            //BLOCK (saving database) - don't need to wait here for backup to complete
            //AKIN_ENCRYPTION code should never get called in here, should only be saved once every minute.

            if (savingDatabase)
            {
                // The wait is repeated before nearly every dictionary read or write because a save
                // can start at any point during this method; a single check at the top would not
                // keep later steps from racing the save.
                WaitForDatabaseSaveToComplete();
            }

            // Zero unless tracing is on, so the elapsed time at the end is only meaningful when
            // tracing is enabled.
            var startTime = (long)0;
            if (GlobalsAkin.TracingEnabled)
            {
                startTime = DateTime.Now.Ticks;
            }

            var retVal = new AddInfoObjectResult();
            retVal.InfoObject = infoObjectToAdd;

            //The root topic is always set as the first relation in the item
            infoObjectToAdd.IsFirstRelation = false; //Default
            // Taken before the null check below, so a null Relations collection throws here rather
            // than being treated as "no relations".
            var relations = infoObjectToAdd.Relations.ToList();

            // Only the first relation counts. Source equal to target, by reference or by same id
            // and same context relation id, marks the source object of a root topic; that case and
            // the empty case go through the root branch.
            if (infoObjectToAdd.Relations == null || infoObjectToAdd.Relations.Count == 0 || relations[0].Source == relations[0].Target ||
                (relations[0].Source.InfoObjectId == relations[0].Target.InfoObjectId && relations[0].Source.ContextRelationId == relations[0].Target.ContextRelationId))
            {
                //Item has no relations, or is the source object for a root topic.
                if (infoObjectToAdd.Relations.Count == 0)
                {
                    //Distinguishes root topics with no children from items that have no parent topics linked
                    //Not a first association since it's not attached to any relations
                    var selfRelation = new RelationMemberOfTopic(0, RelationTypes.OutgoingPrimary, infoObjectToAdd,
                        infoObjectToAdd, infoObjectToAdd.CurrentValue, false, false, 0);
                    // A self-relation with id 0 is added so the object always has exactly one
                    // relation when it reaches the "Add relation" step; that step then gives it a
                    // real relation id.
                    infoObjectToAdd.Relations.Add(selfRelation);
                }

                // An item with no parent, or with only a self-relation, is marked as a root item;
                // the flag is copied onto the data reference if a new record is made.
                if (infoObjectToAdd.IsItem)
                {
                    //A root topic that is an item.
                    infoObjectToAdd.IsRootItem = true;
                }
            }
            else
            {
                // Every object with a real parent relation is flagged for inversions. Context tags
                // from the parent name are skipped during import, so imported objects keep the
                // flags they came with.
                infoObjectToAdd.HasInversions = true; //Should always be true if the item is a relation
                if (!importingItems)
                {
                    SetContextProperties(infoObjectToAdd);
                }
            }

            // A to-do takes the next rank after the highest rank in the store. Example: if the
            // highest is 7, the new one gets 8, and the first to-do ever gets 1.
            if (infoObjectToAdd.IsToDo)
            {
                //A to-do priority entered version 26 of the database; root topics only received to-do priority in version 36
                if (infoObjectToAdd.ParentContextRelationId > 0)
                {
                    // With a parent context, the grouped rank under that parent is set first; the
                    // global rank is then numbered the same way as for a root to-do.
                    GetToDoPriorityGroupedBasedOnParent(infoObjectToAdd);
                    infoObjectToAdd.ToDoPriority = GetMaxToDoPriority() + 1;
                }
                else
                {
                    infoObjectToAdd.ToDoPriority = GetMaxToDoPriority() + 1;
                }
            }

            // Set before anything else can fail, so it is true even if the add returns null later.
            ItemsWereAdded = true;

            var dataRef = GetDataReferenceFromInfoObject(infoObjectToAdd);

            uint newItemId = 0;
            uint newRelationId = 0;

            // Stays empty when the object is neither a topic nor an item, so all such objects
            // share the empty-string lookup key.
            var dataRefName = string.Empty;

            // A topic that is also an item is keyed by its file path, not by its topic key name.
            if (infoObjectToAdd.IsTopic && !infoObjectToAdd.IsItem)
            {
                //Topic
                dataRefName = GetDataRefDictionaryLookupKeyName(infoObjectToAdd, null);
            }
            else if (infoObjectToAdd.IsItem)
            {
                // Items with no path get a generated one, so the path can serve as the lookup key.
                // Phone numbers, addresses, locations, e-mail addresses, web sites, music and
                // video are created without a unique instance.
                if (String.IsNullOrEmpty(infoObjectToAdd.FilePath))
                {
                    var uniqueInstance = GetShouldCreateUniqueInstance(infoObjectToAdd);
                    CreateFilePathForNewItem(infoObjectToAdd, uniqueInstance, retVal, false);
                }

                dataRefName = infoObjectToAdd.FilePath;
            }

            //The database record should not exist for items or topics

            //BLOCK (saving database) - don't need to wait here for backup to complete
            //AKIN_ENCRYPTION code should never get called in here, should only be saved once every minute.
            if (savingDatabase)
            {
                WaitForDatabaseSaveToComplete();
            }

            DataReference foundDataRef = null;

            // E-mails arriving during a running scan always take the new-record branch without a
            // lookup. Because foundDataRef then stays null, the Add on the key dictionary below
            // throws if a record with that key already exists.
            if ((ScanManager.Instance.ScanStatus.StatusType == ScanStatusTypes.InProgress
                 && infoObjectToAdd.IsEmail && infoObjectToAdd.IsFromScan)
                || !dataRefsByNameOrPathDict.TryGetValue(new AkinString(dataRefName), out foundDataRef))
            {
                //DataRef did not exist in dictionary, insert new record into database
                retVal.WasAdded = true;

                if (infoObjectToAdd.IsRootItem)
                {
                    dataRef.IsRootItem = true;
                }

                var now = DateTime.Now;

                // An incoming creation time is kept. The modified time is only set when the
                // creation time was missing. The association time is always reset to now.
                if (!infoObjectToAdd.CreateDateTime.HasValue)
                {
                    infoObjectToAdd.CreateDateTime = now;
                    infoObjectToAdd.ModifiedDateTime = now;
                }

                infoObjectToAdd.AssociationDateTime = now;
                if (!String.IsNullOrEmpty(infoObjectToAdd.KeyWords))
                {
                    infoObjectToAdd.KeyWords = StringTransformation.DeduplicateAndSortKeyWordsText(infoObjectToAdd.KeyWords);
                }

                // Only a newly created record marks its relation as the first one. An existing
                // record keeps false, which was set at the top of the method.
                infoObjectToAdd.IsFirstRelation = true;

                // A path already on the data reference is kept; otherwise the object's path and
                // extension are copied.
                if (String.IsNullOrEmpty(dataRef.FilePath))
                {
                    dataRef.FilePath = infoObjectToAdd.FilePath;
                    dataRef.FileExtension = infoObjectToAdd.FileExtension;
                }

                //BLOCK (saving database) - don't need to wait here for backup to complete
                //AKIN_ENCRYPTION code should never get called in here, should only be saved once every minute.
                if (savingDatabase)
                {
                    WaitForDatabaseSaveToComplete();
                }

                // The name key is registered before the id is given out. If the id insert below
                // fails, the name key stays in the dictionary while the method returns null.
                dataRefsByNameOrPathDict.Add(new AkinString(dataRefName), dataRef);

                // Ids are handed out by incrementing the in-memory maximum, so ids only grow and
                // are not reused within this store.
                maxInfoObjectId += 1;
                newItemId = maxInfoObjectId;
                infoObjectToAdd.InfoObjectId = newItemId;
                dataRef.InfoObjectId = newItemId;
                try
                {
                    //BLOCK (saving database) - don't need to wait here for backup to complete
                    //AKIN_ENCRYPTION code should never get called in here, should only be saved once every minute.
                    if (savingDatabase)
                    {
                        WaitForDatabaseSaveToComplete();
                    }

                    dataRefsByIdDict.Add(newItemId, dataRef);
                }
                catch (Exception ex)
                {
                    FileOperationsCommon.TraceException(ex, "Trapped in DataManager.AddInfoObject DataRefsByIdDict.Add(newItemId, dataRef)", "Error adding to dictionary");
                    return null;
                }

                // The first record to claim an Outlook entry id keeps it; later duplicates are not
                // mapped.
                if (!String.IsNullOrEmpty(dataRef.OutlookEntryId))
                {
                    uint entryValue;
                    if (!outlookEntryIdDict.TryGetValue(dataRef.OutlookEntryId, out entryValue))
                    {
                        outlookEntryIdDict.Add(dataRef.OutlookEntryId, dataRef.InfoObjectId);
                    }
                }

                foundDataRef = dataRef;
                retVal.DataReferenceObject = dataRef;
                //BLOCK (saving database) - don't need to wait here for backup to complete
                //AKIN_ENCRYPTION code should never get called in here, should only be saved once every minute.
                if (savingDatabase)
                {
                    WaitForDatabaseSaveToComplete();
                }

                //Sets the info type map
                if (infoObjectToAdd != null && infoObjectToAdd.GeneralItemTypes != null && infoObjectToAdd.GeneralItemTypes.InfoTypesMap == null)
                {
                    infoObjectToAdd.GeneralItemTypes.InfoTypesMap = GlobalsAkin.InfoTypesMap;
                }

                SearchIndexManager.AddItemToSearchIndex(infoObjectToAdd);
                SearchIndexManager.AddItemToKeyWordSearchIndex(infoObjectToAdd);

                if (infoObjectToAdd.IsPerson)
                {
                    //BLOCK (saving database) - don't need to wait here for backup to complete
                    //AKIN_ENCRYPTION code should never get called in here, should only be saved once every minute.
                    if (savingDatabase)
                    {
                        WaitForDatabaseSaveToComplete();
                    }

                    // The cast relies on IsPerson meaning the object is a PersonItem.
                    SearchIndexManager.AddPersonToNamesIndex((PersonItem)infoObjectToAdd);
                }

                if (infoObjectToAdd.IsItem)
                {
                    ProcessExtendedItemType(infoObjectToAdd);
                }
            }
            else
            {
                //DataRef exists in dictionary, but relation needs to be inserted
                retVal.DataReferenceObject = foundDataRef;
                // From here on the caller's object takes the stored id and indexed-content flag,
                // so later code treats it as the existing record.
                retVal.HasIndexedContent = foundDataRef.HasIndexedContent;
                newItemId = foundDataRef.InfoObjectId;
                infoObjectToAdd.InfoObjectId = foundDataRef.InfoObjectId;
                infoObjectToAdd.HasIndexedContent = foundDataRef.HasIndexedContent;
                //Item record already in database, just update flags in record if change in status
                if (infoObjectToAdd.HasInversions)
                {
                    foundDataRef.HasInversions = true;
                }

                if (infoObjectToAdd.IsRootTopic)
                {
                    foundDataRef.IsRootTopic = true;
                    //Change root topic flag in all relations as necessary
                }

                if (infoObjectToAdd.IsRootItem)
                {
                    foundDataRef.IsRootItem = true;
                }

                if (infoObjectToAdd.IsRootItem)
                {
                    foundDataRef.IsRootItem = true;
                }

                if (infoObjectToAdd.IsScannedDir)
                {
                    foundDataRef.IsScannedDir = true;
                }

                //New object has different formatting or more correct spelling than object in database (title case correction)
                if (infoObjectToAdd.CurrentValue != foundDataRef.Name &&
                    infoObjectToAdd.CurrentValue == StringTransformation.ToProperTitleCase(infoObjectToAdd.CurrentValue))
                {
                    foundDataRef.Name = infoObjectToAdd.CurrentValue;
                }

                //BLOCK (saving database) - don't need to wait here for backup to complete
                //AKIN_ENCRYPTION code should never get called in here, should only be saved once every minute.
                if (savingDatabase)
                {
                    WaitForDatabaseSaveToComplete();
                }

                if (deletingData)
                {
                    WaitForDataDeleteToFinish();
                }

                // New keywords are appended with ", " and then deduplicated and sorted, and
                // listeners are told the keywords changed. An empty incoming keyword string leaves
                // the stored keywords alone.
                if (!string.IsNullOrEmpty(infoObjectToAdd.KeyWords) && infoObjectToAdd.KeyWords != foundDataRef.KeyWords)
                {
                    if (!string.IsNullOrEmpty(foundDataRef.KeyWords))
                    {
                        foundDataRef.KeyWords += ", ";
                    }

                    foundDataRef.KeyWords += infoObjectToAdd.KeyWords;
                    foundDataRef.KeyWords = StringTransformation.DeduplicateAndSortKeyWordsText(foundDataRef.KeyWords);

                    if (AlertKeywordsChangedCallback != null)
                    {
                        AlertKeywordsChangedCallback.Invoke();
                    }
                }

                // Only relations where this record is the source get the merged flags. The loop
                // works on a copy, so other threads can change the original list meanwhile.
                if (foundDataRef.Relations != null && foundDataRef.Relations.Count > 0)
                {
                    foreach (var relation in foundDataRef.GetRelationsAsListCopy())
                    {
                        //BLOCK (saving database) - don't need to wait here for backup to complete
                        //AKIN_ENCRYPTION code should never get called in here, should only be saved once every minute.
                        if (savingDatabase)
                        {
                            WaitForDatabaseSaveToComplete();
                        }

                        if (relation.Source.InfoObjectId == foundDataRef.InfoObjectId)
                        {
                            relation.Source.HasInversions = foundDataRef.HasInversions;
                            relation.Source.IsRootTopic = foundDataRef.IsRootTopic;

                            relation.Source.IsScannedDir = foundDataRef.IsScannedDir;
                        }
                    }
                }
            }

            //Add relation
            if (infoObjectToAdd.Relations.Count > 0)
            {
                // Only the first relation is stored. Extra relations are only traced, not added.
                var rel = infoObjectToAdd.Relations.ToList()[0];

                if (rel.Source.IsTopic)
                {
                    ((RelationMemberOfTopic)rel).IsTopicRelation = true;
                }

                if (infoObjectToAdd.Relations.Count > 1)
                {
                    FileOperationsCommon.TraceException(new Exception("There should only be one relation!"), "DataManager.AddInfoObject");
                }

                if (foundDataRef != null)
                {
                    //BLOCK (saving database) - don't need to wait here for backup to complete
                    //AKIN_ENCRYPTION code should never get called in here, should only be saved once every minute.
                    if (savingDatabase)
                    {
                        WaitForDatabaseSaveToComplete();
                    }

                    // A relation id of 0 back from AddUniqueRelation means the relation was not a
                    // duplicate and needs a new id. A non-zero id means it already existed, and
                    // that id is reused.
                    var addCheck = foundDataRef.AddUniqueRelation(rel);
                    newRelationId = addCheck.RelationId;
                    if (infoObjectToAdd.IsFirstRelation)
                    {
                        rel.IsFirstRelation = true;
                        rel.Source.IsFirstRelation = true;
                    }

                    if (newRelationId == 0)
                    {
                        //BLOCK (saving database) - don't need to wait here for backup to complete
                        //AKIN_ENCRYPTION code should never get called in here, should only be saved once every minute.
                        if (savingDatabase)
                        {
                            WaitForDatabaseSaveToComplete();
                        }

                        // The next relation id is the incremented in-memory maximum. It is written
                        // to the object, the relation and its source so all three agree.
                        rel.Source.InfoObjectId = newItemId;
                        maxRelationId += 1;
                        newRelationId = maxRelationId;
                        infoObjectToAdd.ContextRelationId = newRelationId;
                        rel.Source.ContextRelationId = newRelationId;
                        rel.RelationId = newRelationId;

                        /*************OBJECT ADDED TO OTHER PARENTS**************/
                        //BLOCK (saving database) - don't need to wait here for backup to complete
                        //AKIN_ENCRYPTION code should never get called in here, should only be saved once every minute.
                        if (savingDatabase)
                        {
                            WaitForDatabaseSaveToComplete();
                        }

                        // A relation whose source and target share a context id is a root
                        // self-relation, so it is not added to a parent record.
                        if (rel.Source.ContextRelationId != rel.Target.ContextRelationId)
                        {
                            DataReference dataRefFound = null;
                            var dataRefTargetName = string.Empty;
                            if (rel.Target.IsItem)
                            {
                                dataRefTargetName = rel.Target.FilePath;
                            }
                            else
                            {
                                //BLOCK (saving database) - don't need to wait here for backup to complete
                                //AKIN_ENCRYPTION code should never get called in here, should only be saved once every minute.
                                if (savingDatabase)
                                {
                                    WaitForDatabaseSaveToComplete();
                                }

                                dataRefTargetName = GetDataRefDictionaryLookupKeyName(rel.Target, null);
                            }

                            //BLOCK (saving database) - don't need to wait here for backup to complete
                            //AKIN_ENCRYPTION code should never get called in here, should only be saved once every minute.
                            if (savingDatabase)
                            {
                                WaitForDatabaseSaveToComplete();
                            }

                            // The parent record gets the relation too. A first relation is cloned
                            // with the first-relation flag off, because relations are shared by
                            // reference and changing the flag on the shared object would reorder
                            // the child's own list.
                            if (dataRefsByNameOrPathDict.TryGetValue(new AkinString(dataRefTargetName), out dataRefFound))
                            {
                                //Copy relation for this data ref, since we are going to make the source value false!
                                //otherwise sort will get screwed up since relations are by reference.

                                //This needs to happen before we add to data reference as
                                //the object actually being added is being converted to first relation false

                                if (rel.IsFirstRelation)
                                {
                                    var tempCopy = ObjectCloning.CopyRelation(rel);
                                    tempCopy.IsFirstRelation = false;

                                    dataRefFound.AddUniqueRelation(tempCopy);
                                }
                                else
                                {
                                    dataRefFound.AddUniqueRelation(rel);
                                }
                            }

                            // This runs only when the parent key was found.
                            if (dataRefFound != null)
                            {
                                dataRefsByIdDict[rel.Target.InfoObjectId].Relations = dataRefFound.Relations;
                            }
                        }

                        // The relation is indexed under its parent context id. The deserialized
                        // index is used when it holds a collection for that parent; otherwise the
                        // relation goes into the live index, which creates the parent's list the
                        // first time one is needed.
                        if (rel.ParentContextRelationId > 0)
                        {
                            bool added = false;
                            if (relationsByParentContextIdDeserializedDict != null)
                            {
                                ICollection<DeserializedRelation> parentRelationIdCollectionDeserialized = null;
                                //BLOCK (saving database) - don't need to wait here for backup to complete
                                //AKIN_ENCRYPTION code should never get called in here, should only be saved once every minute.
                                if (savingDatabase)
                                {
                                    WaitForDatabaseSaveToComplete();
                                }

                                if (relationsByParentContextIdDeserializedDict.TryGetValue(rel.ParentContextRelationId,
                                    out parentRelationIdCollectionDeserialized) && parentRelationIdCollectionDeserialized != null)
                                {
                                    var newRelation = GetDeserializedRelationFromRelation(rel);
                                    parentRelationIdCollectionDeserialized.Add(newRelation);
                                    added = true;
                                }
                            }

                            if (!added && relationsByParentContextIdDict != null)
                            {
                                ICollection<Relation> pCol = null;
                                //BLOCK (saving database) - don't need to wait here for backup to complete
                                //AKIN_ENCRYPTION code should never get called in here, should only be saved once every minute.
                                if (savingDatabase)
                                {
                                    WaitForDatabaseSaveToComplete();
                                }

                                if (relationsByParentContextIdDict.TryGetValue(rel.ParentContextRelationId, out pCol))
                                {
                                    if (pCol != null)
                                    {
                                        pCol.Add(rel);
                                    }
                                }
                                else
                                {
                                    pCol = new List<Relation>();
                                    pCol.Add(rel);

                                    //BLOCK (saving database) - don't need to wait here for backup to complete
                                    //AKIN_ENCRYPTION code should never get called in here, should only be saved once every minute.
                                    if (savingDatabase)
                                    {
                                        WaitForDatabaseSaveToComplete();
                                    }

                                    relationsByParentContextIdDict.Add(rel.ParentContextRelationId, pCol);
                                }
                            }
                        }
                        /*************END OBJECT ADDED TO OTHER PARENTS**************/

                        retVal.NewRelationCreated = true;
                    }
                    else
                    {
                        //BLOCK (saving database) - don't need to wait here for backup to complete
                        //AKIN_ENCRYPTION code should never get called in here, should only be saved once every minute.
                        if (savingDatabase)
                        {
                            WaitForDatabaseSaveToComplete();
                        }

                        // An existing relation keeps its id, and the caller's object and relation
                        // are pointed at it.
                        infoObjectToAdd.ContextRelationId = newRelationId;
                        rel.Source.ContextRelationId = newRelationId;
                        rel.RelationId = newRelationId;

                        // Adding an already-known scanned directory topic only adds its new
                        // directory path to the matching relation, and only when that path is not
                        // already there. Only the first path of the incoming object is considered.
                        if (infoObjectToAdd.IsScannedDir && infoObjectToAdd.IsTopic && !infoObjectToAdd.IsItem)
                        {
                            //scan directory paths are added here to already added dirs
                            var addedScanDir = false;
                            var path = infoObjectToAdd.TopicDirectoryPaths.ToList()[0];

                            //BLOCK (saving database) - don't need to wait here for backup to complete
                            //AKIN_ENCRYPTION code should never get called in here, should only be saved once every minute.
                            if (savingDatabase)
                            {
                                WaitForDatabaseSaveToComplete();
                            }

                            if (deletingData)
                            {
                                WaitForDataDeleteToFinish();
                            }

                            // Never set to true, so the deserialized relations are always checked
                            // as well.
                            bool retValTemp = false;
                            if (foundDataRef.Relations != null)
                            {
                                foreach (var relation in foundDataRef.GetRelationsAsListCopy())
                                {
                                    if (relation.RelationId == newRelationId)
                                    {
                                        //BLOCK (saving database) - don't need to wait here for backup to complete
                                        //AKIN_ENCRYPTION code should never get called in here, should only be saved once every minute.
                                        if (savingDatabase)
                                        {
                                            WaitForDatabaseSaveToComplete();
                                        }

                                        bool sourceHasPath = false;

                                        if (deletingData)
                                        {
                                            WaitForDataDeleteToFinish();
                                        }

                                        foreach (var currentPath in relation.Source.TopicDirectoryPaths.ToList())
                                        {
                                            if (currentPath == path)
                                            {
                                                sourceHasPath = true;
                                            }
                                        }

                                        if (sourceHasPath)
                                        {
                                            break;
                                        }

                                        //BLOCK (saving database) - don't need to wait here for backup to complete
                                        //AKIN_ENCRYPTION code should never get called in here, should only be saved once every minute.
                                        if (savingDatabase)
                                        {
                                            WaitForDatabaseSaveToComplete();
                                        }

                                        relation.Source.TopicDirectoryPaths.Add(infoObjectToAdd.TopicDirectoryPaths.ToList()[0]);
                                        addedScanDir = true;
                                        break;
                                    }
                                }
                            }

                            //Deserialized Related Code
                            if (!retValTemp && foundDataRef.DeserializedAsSourceRelations != null && foundDataRef.DeserializedAsSourceRelations.Count > 0)
                            {
                                foreach (var relationDeserialized in foundDataRef.DeserializedAsSourceRelations.ToList())
                                {
                                    if (relationDeserialized.Id == newRelationId)
                                    {
                                        //BLOCK (saving database) - don't need to wait here for backup to complete
                                        //AKIN_ENCRYPTION code should never get called in here, should only be saved once every minute.
                                        if (savingDatabase)
                                        {
                                            WaitForDatabaseSaveToComplete();
                                        }

                                        bool sourceHasPath = false;

                                        if (deletingData)
                                        {
                                            WaitForDataDeleteToFinish();
                                        }

                                        foreach (var currentPath in relationDeserialized.TopicDirectoryPaths.ToList())
                                        {
                                            if (currentPath == path)
                                            {
                                                sourceHasPath = true;
                                            }
                                        }

                                        if (sourceHasPath)
                                        {
                                            break;
                                        }

                                        //BLOCK (saving database) - don't need to wait here for backup to complete
                                        //AKIN_ENCRYPTION code should never get called in here, should only be saved once every minute.
                                        if (savingDatabase)
                                        {
                                            WaitForDatabaseSaveToComplete();
                                        }

                                        relationDeserialized.TopicDirectoryPaths
                                            .Add(infoObjectToAdd.TopicDirectoryPaths.ToList()[0]);
                                        addedScanDir = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    FileOperationsCommon.TraceException(new Exception("objFound should not be null!"), "DataManager.AddInfoObject");
                }
            }

            //This should free up locks between scan manager and data manager
            //BLOCK (saving database) - don't need to wait here for backup to complete
            //AKIN_ENCRYPTION code should never get called in here, should only be saved once every minute.
            if (savingDatabase)
            {
                WaitForDatabaseSaveToComplete();
            }

            //Ensures that only one item will be imported when added and it saved normally
            //(this also allows the UI to update if this import was proceeded by another application attempting to open this file.
            if (!importingItems && !infoObjectToAdd.IsFromScan)
            {
                //not imported, not from a scan
                AddRecentObject(infoObjectToAdd, false);
            }


            if (GlobalsAkin.TracingEnabled)
            {
                var endTime = DateTime.Now.Ticks;
                var totalTime = endTime - startTime;
                // The elapsed time is computed, but the result is not stored or returned.
                TimeTransformsForForms.TimeFromTicks(totalTime);
            }

            return retVal;
        }

        /// <summary>
        /// Tags an object from its parent's name. Returns true when a tag was set. It only acts on
        /// objects with exactly one relation, a parent context id above 0, and a context id
        /// different from the target's.
        /// </summary>
        public bool SetContextProperties(InfoObjectRalvotro infoObject)
        {
            var retVal = false;

            if (infoObject.Relations != null && infoObject.Relations.Count == 1)
            {
                var infoObjectTarget = infoObject.Relations.ToList()[0].Target;

                if (infoObject.ParentContextRelationId > 0)
                {
                    if (infoObject.ContextRelationId != infoObjectTarget.ContextRelationId)
                    {
                        //new context object
                        var infoUpper = infoObject.CurrentValue.ToUpperInvariant().Replace(" ", "");
                        var infoOpTargetUpper = infoObjectTarget.CurrentValue.ToUpperInvariant().Replace(" ", "");
                        switch (infoOpTargetUpper)
                        {
                            case "TODO":
                                infoObject.IsToDo = true;
                                retVal = true;
                                break;

                            case "TASKS":
                                infoObject.IsToDo = true;
                                retVal = true;
                                break;

                            case "ISSUES":
                                infoObject.IsIssueBug = true;
                                retVal = true;
                                break;

                            case "RESEARCH":
                                infoObject.IsResearch = true;
                                retVal = true;
                                break;

                            case "AGREEMENTS":
                                infoObject.IsAgreement = true;
                                retVal = true;
                                break;

                            case "TEAMS":
                                infoObject.IsTeam = true;
                                retVal = true;
                                break;

                            case "PROJECTS":
                                infoObject.IsProject = true;
                                retVal = true;
                                break;

                            case "STAKEHOLDERS":
                                infoObject.IsStakeholder = true;
                                retVal = true;
                                break;

                            case "CUSTOMERS":
                                infoObject.IsCustomer = true;
                                retVal = true;
                                break;
                        }

                        // A name that ends in "TEAM" marks the object itself as a team. Example:
                        // "Sales Team" becomes "SALESTEAM"; "TEAM" is found at index 5, 5 + 4 = 9
                        // = length, so it is a team. A name where "TEAM" only appears in the
                        // middle does not count.
                        var index = infoUpper.IndexOf("TEAM");
                        if (index > -1)
                        {
                            if (index + 4 == infoUpper.Length)
                            {
                                infoObject.IsTeam = true;
                                retVal = true;
                            }
                        }

                        //Only done after check above
                        if (!infoObject.IsToDo)
                        {
                            index = infoOpTargetUpper.IndexOf("TODO"); //"Todo" in english check replaces all to do, tasks, todo checks
                            if (index > -1)
                            {
                                if (index + 4 == infoOpTargetUpper.Length)
                                {
                                    infoObject.IsToDo = true;
                                    retVal = true;
                                }
                            }
                            else
                            {
                                index = infoOpTargetUpper.IndexOf("TASKS");
                                if (index > -1)
                                {
                                    if (index + 5 == infoOpTargetUpper.Length)
                                    {
                                        infoObject.IsToDo = true;
                                        retVal = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Scans every record's source-side relations for the highest to-do rank. Returns 0 when
        /// there are none.
        /// </summary>
        public int GetMaxToDoPriority()
        {
            var max = 0;

            if (deletingData)
            {
                WaitForDataDeleteToFinish();
            }

            try
            {
                foreach (var item in dataRefsByIdDict.Values)
                {
                    if (item.Relations != null)
                    {
                        foreach (var objRel in item.GetRelationsAsListCopy())
                        {
                            if (objRel.Source.InfoObjectId == item.InfoObjectId)
                            {
                                if (objRel.Source.ToDoPriority > max)
                                {
                                    max = objRel.Source.ToDoPriority;
                                }
                            }
                        }
                    }
                }
            }
            catch (InvalidOperationException ioEx)
            {
                // A collection changed during the scan throws InvalidOperationException. The scan
                // waits a second, waits for any delete to finish, and starts over. This recursion
                // has no limit.
                Thread.Sleep(TimeSpan.FromSeconds(1));
                WaitForDataDeleteToFinish();
                return GetMaxToDoPriority();
            }

            return max;
        }

        /// <summary>
        /// Same scan and retry rule as GetMaxToDoPriority, but over the grouped ranks.
        /// </summary>
        public int GetMaxToDoPriorityGrouped()
        {
            var max = 0;

            if (deletingData)
            {
                WaitForDataDeleteToFinish();
            }

            try
            {
                foreach (var item in dataRefsByIdDict.Values)
                {
                    if (item.Relations != null)
                    {
                        foreach (var objRel in item.GetRelationsAsListCopy())
                        {
                            if (objRel.Source.InfoObjectId == item.InfoObjectId)
                            {
                                if (objRel.Source.ToDoPriorityGrouped > max)
                                {
                                    max = objRel.Source.ToDoPriorityGrouped;
                                }
                            }
                        }
                    }
                }
            }
            catch (InvalidOperationException ioEx)
            {
                Thread.Sleep(TimeSpan.FromSeconds(1));
                WaitForDataDeleteToFinish();
                return GetMaxToDoPriorityGrouped();
            }

            return max;
        }

        /// <summary>
        /// Sets the grouped rank to the highest grouped rank among the parent topic's children,
        /// only when the parent itself has a grouped rank above 0. Otherwise the rank is left as it
        /// was.
        /// </summary>
        private void GetToDoPriorityGroupedBasedOnParent(InfoObjectRalvotro infoObj)
        {
            //Get the highest level of this topic (todoGroupedPriority)
            InfoObjectRalvotro infoObjRoot = null;

            if (deletingData)
            {
                WaitForDataDeleteToFinish();
            }

            foreach (var rel in infoObj.Relations)
            {
                // The parent is taken from the relation whose id equals the object's own context
                // id. If none matches, infoObjRoot stays null and the lookup below throws.
                if (rel.RelationId == infoObj.ContextRelationId)
                {
                    //Set topic being searched to parent topic
                    infoObjRoot = rel.Target;
                    break;
                }
            }

            //Get the grouped priority of this topic
            infoObjRoot = GetTopicById(infoObjRoot.InfoObjectId,
                infoObjRoot.ContextRelationId,
                0,
                false,
                true, false);

            {
                if (infoObjRoot.ToDoPriorityGrouped > 0)
                {
                    var maxToDoPriority = 0;
                    ICollection<Relation> pCol = null;
                    if (relationsByParentContextIdDict.TryGetValue(infoObjRoot.ContextRelationId, out pCol))
                    {
                        if (deletingData)
                        {
                            WaitForDataDeleteToFinish();
                        }

                        if (pCol != null)
                        {
                            foreach (var rel in pCol.ToList())
                            {
                                // Only children whose target is this parent are counted, so the
                                // result is the highest existing grouped rank, not that rank plus
                                // one.
                                if (rel.Target.InfoObjectId == infoObjRoot.InfoObjectId)
                                {
                                    if (rel.Source.ToDoPriorityGrouped > maxToDoPriority)
                                    {
                                        maxToDoPriority = rel.Source.ToDoPriorityGrouped;
                                    }
                                }
                            }
                        }
                    }

                    infoObj.ToDoPriorityGrouped = maxToDoPriority;
                }
            }
        }

        /// <summary>
        /// Returns false only for the listed contact and media types, so those items are created
        /// without a unique instance. All others, and so all other items, get a unique one.
        /// </summary>
        private bool GetShouldCreateUniqueInstance(InfoObjectRalvotro infoObject)
        {
            var retVal = true;

            //special cases that don't use a unique instance
            if (infoObject.IsPhoneNumber || infoObject.IsAddress || infoObject.IsLocation
                || infoObject.IsEmailAddress || infoObject.IsWebSite
                || infoObject.IsMusic || infoObject.IsVideo)
            {
                retVal = false;
            }

            return retVal;
        }
    }
}
