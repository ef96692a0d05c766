using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.Engine.Data
{
    /// <summary>
    /// This class is the main interface for the Data service and will handle query the Data Repository and search indexes.
    /// It will only be used by the Akin Engine service 
    /// </summary>
    public sealed partial class DataManager
    {
        /// <summary>
        /// Handles a rename for every relation whose context path lies under origContextPath. Each
        /// one gets the original name segment swapped for newName, is moved under
        /// newContextRelationId, is re-targeted at newInfoObjectId, and is filed again in the
        /// parent-context dictionaries.
        /// </summary>
        private void UpdateContextForChildRelations(uint origInfoObjectId, string origContextPath, uint origContextRelationId, 
            uint newInfoObjectId, uint newContextRelationId, string newName, bool isUserRequestingData)
        {
            string origName = StringParsing.ParseObjectNameFromItsContextPath(origContextPath);

            List<Relation> allRelevantRelations = new List<Relation>(20);
            //first, find all objects with a context path that starts like our original object we need to delete!

            foreach (var outerValue in relationsByParentContextIdDict.Values)
            {
                foreach (var innerValue in outerValue)
                {
                    //we also need to make sure that we delete any relations that match the context that we are inserting,
                    //because those will be deleted as part of our context updating and new relations need to be added!
                    if ((origContextPath.Length < innerValue.ContextPath.Length &&
                        (innerValue.ContextPath.Substring(0, origContextPath.Length) == origContextPath))
                        && innerValue.ContextPath != origContextPath && innerValue.RelationId != newContextRelationId)
                    {
                        allRelevantRelations.Add(innerValue);
                    }


                }
            }


            //we will only delete one at a time, since each time we delete a relation some of the parent context 
            //relation ids will change, which will mean we will need to see if we have additional relevant relations
            //to handle!
            List<ChildContextChangeItem> listOfChildContextChangeItems = new List<ChildContextChangeItem>(allRelevantRelations.Count);
            // The fields are copied out now because the loop below edits these same relation
            // objects and the dictionaries that hold them.
            foreach (Relation r in allRelevantRelations)
            {

                if (GlobalsAkin.TerminateAllProcessing)
                {
                    return;
                }

                //we need to copy out the values because we will potentially edit the relations that are being enumerated through
                ChildContextChangeItem newChildContext = new ChildContextChangeItem();
                newChildContext.RelationId = r.RelationId;
                newChildContext.ContextPath = r.ContextPath;
                newChildContext.TargetId = r.Target.InfoObjectId;
                newChildContext.SourceId = r.Source.InfoObjectId;
                newChildContext.IsTopicRel = ((RelationMemberOfTopic)r).IsTopicRelation;
                newChildContext.KeyWords = r.Source.KeyWords;

                if (r.Source.TopicDirectoryPaths != null)
                {
                    List<string> tempDirPaths = new List<string>(r.Source.TopicDirectoryPaths);

                    // At most five topic directory paths are copied into the change item. Any
                    // further paths are not carried along.
                    for (int i = 0; i < 5; i++)
                    {
                        if (i >= r.Source.TopicDirectoryPaths.Count)
                        {
                            break;
                        }
                        
                        newChildContext.TopDirPathsArr[i] = tempDirPaths[i];
                    }
                }

             
                // The backslash count serves as the depth that the sorter below orders by. For
                // example, "A\B\C" has depth 2 and "A\B" has depth 1.
                newChildContext.BackSlashesCount = StringFeatures.GetCountOfBackSlashesInPath(newChildContext.ContextPath);

                listOfChildContextChangeItems.Add(newChildContext);

            }

            //the big thing we need to do is sort the items here in order of their depth.
            //that way, we always modify the ancestor first, hopefully fixing all the relation ids that we need to fix
            //for all the rest of the items without asynchronous loops of things
            listOfChildContextChangeItems.Sort(new ChildContextChangeItemSorter());

            List<KeyValuePair<uint, uint>> listOfRelationsToUpdateContext = new List<KeyValuePair<uint, uint>>(100);

            foreach (ChildContextChangeItem ci in listOfChildContextChangeItems)
            {

                if (GlobalsAkin.TerminateAllProcessing)
                {
                    continue;
                }

                // The key is the source info object id, used to find the data reference. The value
                // is the relation id, used to pick the relation inside it.
                KeyValuePair<uint, uint> relPair = new KeyValuePair<uint, uint>(ci.SourceId, ci.RelationId);
                listOfRelationsToUpdateContext.Add(relPair);

            }


            foreach (KeyValuePair<uint, uint> relPair in listOfRelationsToUpdateContext)
            {
               
                #region Update the context

                DataReference dataRef = null;

                if (dataRefsByIdDict.TryGetValue(relPair.Key, out dataRef))
                {
                    // A copy is iterated because the relation is removed from data references and
                    // re-added to others inside this loop.
                    foreach (Relation childRel in dataRef.GetRelationsAsListCopy())
                    {
                        if (childRel.RelationId == relPair.Value)
                        {
                            // The path is renamed before the parent check below, so a matching
                            // relation with a different parent still gets its context path
                            // rewritten, even though it is not moved.
                            childRel.ContextPath = StringTransformation.ChangeNameInContextPath(newName, childRel.ContextPath, true, origName);

                            //these need to be synced when changes are made
                            childRel.Source.ContextPath = childRel.ContextPath;

                            //Stop for loop traversal through all the relations if the ParentContextRelationId differs
                            if (childRel.ParentContextRelationId != origContextRelationId)
                            {
                                break;
                            }

                            //we need to remove the relation from here before we cange things!
                            UpdateOrDeleteRelationInDictionaries(childRel, false, null);

                            //now delete the relation in the data reference
                            bool success = false;
                            // The relation is removed from the renamed object's data reference. A
                            // failure is only traced, so the remaining children are still
                            // processed.
                            success = DeleteChildOfRelationFromSpecificDataReference(origInfoObjectId, childRel);
                            if (!success)
                            {
                                FileOperationsCommon.TraceException(
                                    new Exception(
                                        "Error in UpdateContextForChildRelations. The method DeleteChildOfRelationFromSpecificDataReference did not complete successfully."),
                                    "DataManager.UpdateContextForChildRelations", null, false, GlobalsAkin.ProductVersion);
                            }


                            //target is the file/folder item/topic
                            //update the context relation id to the newly added context info object id
                            childRel.ParentContextRelationId = newContextRelationId;
                            childRel.Source.ParentContextRelationId = childRel.ParentContextRelationId;
                            DataReference targetDataRef = null;
                            uint infoObjIdToLookUpAndAssignAsTarget = 0u;
                            infoObjIdToLookUpAndAssignAsTarget = newInfoObjectId;
                            if (dataRefsByIdDict.TryGetValue(infoObjIdToLookUpAndAssignAsTarget, out targetDataRef))
                            {
                                // A pure topic is wrapped as a topic. Anything that is also an
                                // item is wrapped as an item under the new parent context id.
                                if (targetDataRef.IsTopic && !targetDataRef.IsItem)
                                {
                                    childRel.Target = targetDataRef.AsTopic(0u, true, true, isUserRequestingData);
                                }
                                else
                                {
                                    childRel.Target = targetDataRef.AsItem(childRel.ParentContextRelationId, 0u, false);
                                }

                                // AddUniqueRelation keeps the target from holding the same
                                // relation twice if it already has it.
                                targetDataRef.AddUniqueRelation(childRel);
                            }
                            else
                            {
                                FileOperationsCommon.TraceException(
                                    new Exception("Could not find the data reference when it should exist."),
                                    "DataManager.UpdateContextForChildRelations", null, false, GlobalsAkin.ProductVersion);
                            }


                            //find out if the data reference and the relation are in the deserialized dictionary
                            //if so, add the child rel item to the dictionary otherwise just add it to the other dictionary
                            bool addedToRelationsByParentContextIdDeserializedDict = false;
                            ICollection<DeserializedRelation> parentContextDesRels = null;
                            // When the new parent already has a deserialized bucket, the relation
                            // is stored only there, in deserialized form, and not in the live
                            // dictionary.
                            if (relationsByParentContextIdDeserializedDict != null &&
                                relationsByParentContextIdDeserializedDict.TryGetValue(
                                    childRel.ParentContextRelationId, out parentContextDesRels) && parentContextDesRels != null)
                            {
                                DeserializedRelation desRel = GetDeserializedRelationFromRelation(childRel);
                                parentContextDesRels.Add(desRel);
                                addedToRelationsByParentContextIdDeserializedDict = true;
                            }

                            // Once the relation has been stored in the deserialized bucket, or
                            // there is no live dictionary, handling of this relation ends here.
                            if (addedToRelationsByParentContextIdDeserializedDict || relationsByParentContextIdDict == null)
                            {
                                break;
                            }
                            //NOTE: the data has not loaded if we reach here...
                            ICollection<Relation> secondTempCollection = null;

                            // If the new parent has no live bucket yet, one is created holding
                            // just this relation.
                            if (!relationsByParentContextIdDict.TryGetValue(childRel.ParentContextRelationId,
                                out secondTempCollection))
                            {
                                //this is more data that hasn't been loaded.  Make sure to point out that the data hasn't been loaded.
                                //loading may not be a good idea at this point. Perhaps mark this topic as being deserialized only
                                //with additional fields that need to be loaded in a "VERIFY CONTEXT" mode check to perform before using it

                                secondTempCollection = new List<Relation>();
                                secondTempCollection.Add(childRel);
                                relationsByParentContextIdDict.Add(childRel.ParentContextRelationId, secondTempCollection);
                            }
                            else if (secondTempCollection == null)
                            {
                                secondTempCollection = new List<Relation>();
                                secondTempCollection.Add(childRel);
                                relationsByParentContextIdDict[childRel.ParentContextRelationId] = secondTempCollection;
                            }
                            else
                            {
                                secondTempCollection.Add(childRel);
                            }


                            // Each pair names exactly one relation, so the search stops after the
                            // first match.
                            break;
                        }
                    }
                }

                #endregion
            }
            
            
        }

        /// <summary>
        /// Removes one topic directory path from the object's own source relation. Live relations
        /// are searched first, then deserialized ones. A live relation left with no paths has its
        /// keywords transferred and is then deleted. A matching deserialized relation is passed on
        /// to DeleteDeserializedRelation.
        /// </summary>
        public bool DeleteTopicDirectoryPathFromRelation(string directoryPathToDelete, uint infoObjectId, bool isUserRequestingData)
        {
            // wait for database save if one is in progress
            if (this.savingDatabase)
            {
                WaitForDatabaseSaveToComplete();
            }

            bool success = false;
            // check inputs
            if (string.IsNullOrEmpty(directoryPathToDelete))
            {
                throw new ArgumentNullException("directoryPath");
            }

            // Id 0 is rejected as an info object id.
            if (infoObjectId < 1)
            {
                throw new ArgumentException("infoObjectId must be greater than 0");
            }

            // init members
            DataReference dataReference = null;
            Relation relationToDeleteTopicDiredtoryPathFrom = null;
            DeserializedRelation desRel = null;

            if (this.savingDatabase)
            {
                WaitForDatabaseSaveToComplete();
            }

            // find the relation with the matching InfoObjectId and check for a top
            // level topic dir path that matches the specified one to delete
            if (dataRefsByIdDict.TryGetValue(infoObjectId, out dataReference))
            {
                if (dataReference.Relations != null && dataReference.Relations.Count > 0)
                {
                    foreach (Relation r in dataReference.GetRelationsAsListCopy())
                    {

                        if (this.savingDatabase)
                        {
                            WaitForDatabaseSaveToComplete();
                        }

                        // Only the relation in which this object is the source, under its current
                        // name, is considered.
                        if (r.Source.CurrentValue == dataReference.Name && r.Source.InfoObjectId == dataReference.InfoObjectId)
                        {
                            foreach (string dirPath in r.Source.TopicDirectoryPaths)
                            {
                                if (dirPath == directoryPathToDelete)
                                {
                                    relationToDeleteTopicDiredtoryPathFrom = r;
                                    break;
                                }
                            }
                        }

                        if (relationToDeleteTopicDiredtoryPathFrom != null)
                        {
                            break;
                        }
                    }
                }

                // can't find topic dir path in top level relations so search in 
                // deserialized relations
                if (relationToDeleteTopicDiredtoryPathFrom == null &&
                    dataReference.DeserializedAsSourceRelations != null && dataReference.DeserializedAsSourceRelations.Count > 0)
                {
                    foreach (DeserializedRelation dr in dataReference.DeserializedAsSourceRelations.ToList())
                    {
                        if (this.savingDatabase)
                        {
                            WaitForDatabaseSaveToComplete();
                        }

                        if (dr.SourceId == dataReference.InfoObjectId)
                        {
                            foreach (string dirPath in dr.TopicDirectoryPaths)
                            {
                                if (dirPath == directoryPathToDelete)
                                {
                                    desRel = dr;
                                    break;
                                }
                            }
                        }

                        if (desRel != null)
                        {
                            break;
                        }
                    }
                }
            }

            if (relationToDeleteTopicDiredtoryPathFrom != null || desRel != null)
            {
                // deletingData is raised only for the duration of the list mutation.
                this.deletingData = true;

                // remove topic directory path from list 
                if (relationToDeleteTopicDiredtoryPathFrom != null)
                {
                    success = relationToDeleteTopicDiredtoryPathFrom.Source.TopicDirectoryPaths.Remove(directoryPathToDelete);
                }
                else if (desRel != null)
                {
                    success = desRel.TopicDirectoryPaths.Remove(directoryPathToDelete);
                }

                this.deletingData = false;

                if (relationToDeleteTopicDiredtoryPathFrom != null)
                {
                    // delete relation if it has no more topic paths 
                    if (relationToDeleteTopicDiredtoryPathFrom.Source.TopicDirectoryPaths.Count == 0)
                    {
                        if (this.savingDatabase)
                        {
                            WaitForDatabaseSaveToComplete();
                        }

                        // attempt to transfer keywords to another relation because we're about to delete the object
                        CheckObjectForKeywordsToTransferAndAutoRepair(relationToDeleteTopicDiredtoryPathFrom.Source, directoryPathToDelete);
                        
                        if (this.savingDatabase)
                        {
                            WaitForDatabaseSaveToComplete();
                        }
                        DeleteRelation(relationToDeleteTopicDiredtoryPathFrom, false, true, directoryPathToDelete, isUserRequestingData);
                    }
                }
                else if (desRel != null)
                {
                    DeleteDeserializedRelation(desRel, false, true, directoryPathToDelete, isUserRequestingData);
                }
            }

            return success;
        }

        /// <summary>
        /// Removes relToRemove in two stages. First it is removed from the data reference of
        /// infoObjId, trying live relations and then deserialized ones by relation id. Then it is
        /// removed from the parent-context dictionaries under its ParentContextRelationId, again
        /// trying live and then deserialized. The result is true only when the second stage removes
        /// something, and the second stage runs only after the first succeeded.
        /// </summary>
        public bool DeleteChildOfRelationFromSpecificDataReference(uint infoObjId, Relation relToRemove)
        {
            bool success = false;

            this.deletingData = true;

            if (this.savingDatabase)
            {
                WaitForDatabaseSaveToComplete();
            }

            DataReference dataRef = null;
            
            if (dataRefsByIdDict.TryGetValue(infoObjId, out dataRef))
            {
                if (dataRef.Relations != null && dataRef.Relations.Count > 0)
                {
                    // Success is judged by comparing the counts before and after, not by the
                    // result of the remove call.
                    int cntBefore = dataRef.Relations.Count;

                    if (this.savingDatabase)
                    {
                        WaitForDatabaseSaveToComplete();
                    }

                    // A parent holds a copy of its child's first relation, so it is found by id.
                    dataRef.RemoveRelation(dataRef.GetRelationsAsListCopy().Find(r => r.RelationId == relToRemove.RelationId));

                    if (dataRef.Relations.Count < cntBefore)
                    {
                        success = true;
                    }
                }

                if (!success)
                {
                    if (dataRef.DeserializedAsSourceRelations != null && dataRef.DeserializedAsSourceRelations.Count > 0)
                    {
                        // This cast requires the collection to be a List<DeserializedRelation>;
                        // any other collection type throws InvalidCastException.
                        List<DeserializedRelation> rels = (List<DeserializedRelation>)dataRef.DeserializedAsSourceRelations;
                        var desRel = rels.Find(item => item.Id == relToRemove.RelationId);
                        if (desRel != null)
                        {
                            if (this.savingDatabase)
                            {
                                WaitForDatabaseSaveToComplete();
                            }

                            dataRef.DeserializedAsSourceRelations.Remove(desRel);
                            success = true;
                        }
                    }
                }
            }

            if (success)
            {
                // The flag is reset so the result reflects whether the dictionary stage removed
                // the relation.
                success = false;

                ICollection<Relation> relsByParentContextId = null;

                if (this.relationsByParentContextIdDict.TryGetValue(relToRemove.ParentContextRelationId,
                    out relsByParentContextId) &&
                    relsByParentContextId != null && relsByParentContextId.Count > 0)
                {
                    if (this.savingDatabase)
                    {
                        WaitForDatabaseSaveToComplete();
                    }

                    int cntBefore = relsByParentContextId.Count;

                    relsByParentContextId.Remove(relToRemove);

                    if (relsByParentContextId.Count < cntBefore)
                    {
                        success = true;
                    }
                }

                if (!success)
                {
                    if (this.relationsByParentContextIdDeserializedDict != null && this.relationsByParentContextIdDeserializedDict.Count > 0)
                    {
                        ICollection<DeserializedRelation> deserializedRelsByParentContextId = null;

                        if (this.relationsByParentContextIdDeserializedDict.TryGetValue(relToRemove.ParentContextRelationId, out deserializedRelsByParentContextId) && deserializedRelsByParentContextId != null && deserializedRelsByParentContextId.Count > 0)
                        {
                            List<DeserializedRelation> desRels = (List<DeserializedRelation>)deserializedRelsByParentContextId;
                            var desRel = desRels.Find(item => item.Id == relToRemove.RelationId);
                            if (desRel != null)
                            {
                                if (this.savingDatabase)
                                {
                                    WaitForDatabaseSaveToComplete();
                                }

                                int cntBefore = deserializedRelsByParentContextId.Count;

                                deserializedRelsByParentContextId.Remove(desRel);

                                if (deserializedRelsByParentContextId.Count < cntBefore)
                                {
                                    success = true;
                                }
                            }
                        }
                    }
                }
            }

            // Reached on every path, so deletingData is always cleared before returning.
            deletingData = false;

            return success;
        }

	   /// <summary>
	   /// Deletes a live relation. When requested, the topic's descendants are deleted first. Then
	   /// the relation is removed from the dictionaries, and then from the search indexes. An
	   /// original file or folder that still exists is kept unless allowFileTopicItemDeletion is
	   /// set, in which case AllItemsDeletedSuccessfully comes back false.
	   /// </summary>
	   public DeleteRelationResult DeleteRelation(Relation relationToDelete, bool deleteDescendants, 
		bool allowFileTopicItemDeletion, string topicDirectoryPath, bool isUserRequestingData)
        {
            if (this.savingDatabase)
            {
                WaitForDatabaseSaveToComplete();
            }

            DeleteRelationResult result = new DeleteRelationResult();
            result.AllItemsDeletedSuccessfully = true;
            // The id is read before any deletion, because the inversion recount below needs it
            // after the relation has been removed.
            uint infoObjectIdToProcess = relationToDelete.Source.InfoObjectId;

            if (relationToDelete == null)
            {
                throw new ArgumentNullException("relationToDelete");
            }

            //first, perform some sort of check to see if the relation is the first time a particular file structure path item was added.
            //If it is the first time, it means it represents a real file, so other type file relations will not point to this file anywhere 
            //else in the hierarchy, excluding the same file  structure item which WAS a child.  In those cases, we don't want to delete the file.
            bool isFirstRelationAndPartOfFileSystem = false;

            //if the file / folder was inserted with the remote client remote id, check to see that the file exists.
            //if it doesn't, only then delete it!
            if (relationToDelete.IsFirstRelation && relationToDelete.Source.IsFirstRelation)
            {
                // The protection applies only when both the relation and its source are marked as
                // the first relation for the object.
                isFirstRelationAndPartOfFileSystem = CheckIsOriginalFileOrFolder(relationToDelete.Source.InfoObjectId, relationToDelete.Source.FilePath, relationToDelete.ContextPath, relationToDelete.Source.IsItem, isUserRequestingData);
            }

            // allowFileTopicItemDeletion overrides the on-disk protection.
            if (!isFirstRelationAndPartOfFileSystem || allowFileTopicItemDeletion)
            {

                //now process the deletion.  If we need to delete a topic, we also need to delete
                //all objects in it and add the relations to the no longer have relations queue
                bool isFirstRelationWithSourceTopic = false;

                // A topic that relates to itself with no parent context is the root relation of
                // that topic.
                if (relationToDelete.Source.IsTopic && relationToDelete.Source.InfoObjectId == relationToDelete.Target.InfoObjectId
                        && relationToDelete.ParentContextRelationId == 0)
                {

                    // this is the main relation for the topic to which we are deleting everything below it
                    isFirstRelationWithSourceTopic = true;
                }

                if (deleteDescendants && relationToDelete.Source.IsTopic)
                {
                    if (this.savingDatabase)
                    {
                        WaitForDatabaseSaveToComplete();
                    }

                    DeleteDescendants(relationToDelete.Source, result, allowFileTopicItemDeletion, topicDirectoryPath, isUserRequestingData);
                }

                if (this.savingDatabase)
                {
                    WaitForDatabaseSaveToComplete();
                }

                //now delete the relation from the class members
                bool success = UpdateOrDeleteRelationInDictionaries(relationToDelete, true, topicDirectoryPath);

                if (success)
                {
                    if (this.savingDatabase)
                    {
                        WaitForDatabaseSaveToComplete();
                    }

                    SearchIndexManager.DeleteObjectFromSearchIndex(relationToDelete.Source.CurrentValue, relationToDelete.Source.InfoObjectId, relationToDelete.Source.IsTopic, relationToDelete.Source.IsItem);
                    SearchIndexManager.DeleteObjectFromKeyWordSearchIndex(relationToDelete.Source.InfoObjectId, relationToDelete.Source.KeyWords, relationToDelete.Source.IsTopic, relationToDelete.Source.IsItem);

                }

                //If we had an isFirst relation, we have no more relations going down this path.  
                //We need to specify the reversal of inversions.
                if (!isFirstRelationWithSourceTopic)
                {
                    DataReference sourceDataRef = null;
                    if (dataRefsByIdDict.TryGetValue(infoObjectIdToProcess, out sourceDataRef))
                    {

                        int relationsCount = 0;
                        if (sourceDataRef.Relations != null && sourceDataRef.Relations.Count > 0)
                        {
                            foreach (Relation r in sourceDataRef.GetRelationsAsListCopy())
                            {

                                if (this.savingDatabase)
                                {
                                    WaitForDatabaseSaveToComplete();
                                }

                                if (r.Source.InfoObjectId == infoObjectIdToProcess && r.Target.InfoObjectId != r.Source.InfoObjectId)
                                {
                                    relationsCount++;
                                }
                            }
                        }

                        if (sourceDataRef.DeserializedAsSourceRelations != null && sourceDataRef.DeserializedAsSourceRelations.Count > 0)
                        {
                            foreach (DeserializedRelation dr in sourceDataRef.DeserializedAsSourceRelations.ToList())
                            {
                                if (this.savingDatabase)
                                {
                                    WaitForDatabaseSaveToComplete();
                                }

                                if (dr.SourceId == infoObjectIdToProcess && dr.SourceId != dr.TargetId)
                                {
                                    relationsCount++;
                                }
                            }
                        }

                        if (relationsCount == 0)
                        {
                            sourceDataRef.HasInversions = false;

                            if (sourceDataRef.Relations != null && sourceDataRef.Relations.Count > 0)
                            {
                                var tempList = sourceDataRef.GetRelationsAsListCopy();
                                tempList[0].Source.HasInversions = false;
                                tempList[0].Target.HasInversions = false;
                            }

                        }
                    }   
                }
                
            }
            else
            {
                result.AllItemsDeletedSuccessfully = false;
            }

            return result;
        }

        /// <summary>
        /// The deserialized counterpart of DeleteRelation. It returns null when the source id has
        /// no data reference.
        /// </summary>
        public DeleteRelationResult DeleteDeserializedRelation(DeserializedRelation relationToDelete, bool deleteDescendants, bool allowFileTopicItemDeletion, string topicDirectoryPath, bool isUserRequestingData)
        {
            if (this.savingDatabase)
            {
                WaitForDatabaseSaveToComplete();
            }

            DeleteRelationResult result = new DeleteRelationResult();
            result.AllItemsDeletedSuccessfully = true;
            uint infoObjectIdToProcess = relationToDelete.SourceId;

            if (relationToDelete == null)
            {
                throw new ArgumentNullException("relationToDelete");
            }

            DataReference dataRef = null;
            if (!dataRefsByIdDict.TryGetValue(relationToDelete.SourceId, out dataRef))
            {
                return null;
            }

            //first, perform some sort of check to see if the relation is the first time a particular file structure path item was added.
            //If it is the first time, it means it represents a real file, so other type file relations will not point to this file anywhere 
            //else in the hierarchy, excluding the same file  structure item which WAS a child.  In those cases, we don't want to delete the file.
            bool isFirstRelationAndPartOfFileSystem = false;

            //if the file / folder was inserted with the remote client remote id, check to see that the file exists.
            //if it doesn't, only then delete it!
            if (relationToDelete.IsFirstRelation)
            {
                isFirstRelationAndPartOfFileSystem = CheckIsOriginalFileOrFolder(relationToDelete.SourceId, dataRef.FilePath, relationToDelete.ContextPath, dataRef.IsItem, isUserRequestingData);
            }

            if (!isFirstRelationAndPartOfFileSystem || allowFileTopicItemDeletion)
            {

                //now process the deletion.  If we need to delete a topic, we also need to delete
                //all objects in it and add the relations to the no longer have relations queue
                bool isFirstRelationWithSourceTopic = false;

                // The root test compares the source id with TargetId, since the deserialized form
                // holds ids instead of objects.
                if (dataRef.IsTopic && dataRef.InfoObjectId == relationToDelete.TargetId
                        && relationToDelete.ParentContextRelationId == 0)
                {

                    // this is the main relation for the topic to which we are deleting everything below it
                    isFirstRelationWithSourceTopic = true;
                }

                if (deleteDescendants && dataRef.IsTopic)
                {
                    if (this.savingDatabase)
                    {
                        WaitForDatabaseSaveToComplete();
                    }

                    // The relation's own id is passed on as the parent context id of its children.
                    DeleteDeserializedDescendants(relationToDelete.SourceId, relationToDelete.Id, result, allowFileTopicItemDeletion, topicDirectoryPath, isUserRequestingData);
                }

                if (this.savingDatabase)
                {
                    WaitForDatabaseSaveToComplete();
                }

                //now delete the relation from the class members
                bool success = UpdateOrDeleteDeserializedRelationInDictionaries(relationToDelete, true, topicDirectoryPath);

                if (success)
                {
                    if (this.savingDatabase)
                    {
                        WaitForDatabaseSaveToComplete();
                    }

                    SearchIndexManager.DeleteObjectFromSearchIndex(dataRef.Name, dataRef.InfoObjectId, dataRef.IsTopic, dataRef.IsItem);
                    SearchIndexManager.DeleteObjectFromKeyWordSearchIndex(dataRef.InfoObjectId, relationToDelete.KeyWords, dataRef.IsTopic, dataRef.IsItem);
                }

                //If we had an isFirst relation, we have no more relations going down this path.  
                //We need to specify the reversal of inversions.
                if (!isFirstRelationWithSourceTopic)
                {
                    DataReference sourceDataRef = null;
                    if (dataRefsByIdDict.TryGetValue(infoObjectIdToProcess, out sourceDataRef))
                    {

                        int relationsCount = 0;
                        if (sourceDataRef.Relations != null && sourceDataRef.Relations.Count > 0)
                        {
                            foreach (Relation r in sourceDataRef.GetRelationsAsListCopy())
                            {
                                if (this.savingDatabase)
                                {
                                    WaitForDatabaseSaveToComplete();
                                }

                                if (r.Source.InfoObjectId == infoObjectIdToProcess)
                                {
                                    relationsCount++;
                                }
                            }
                        }

                        // This count includes self-relations, which is why the check here is
                        // against 1 and not 0.
                        if (relationsCount == 1)
                        {
                            sourceDataRef.HasInversions = false;
                            var tempList = sourceDataRef.GetRelationsAsListCopy();
                            tempList[0].Source.HasInversions = false;
                            tempList[0].Target.HasInversions = false;

                        }
                    }    

                }
            }
            else
            {
                result.AllItemsDeletedSuccessfully = false;
            }

            return result;
        }

        /// <summary>
        /// Depth-first deletion. Each child topic's descendants are removed before the child itself
        /// is removed from the indexes and dictionaries.
        /// </summary>
        private void DeleteDescendants(InfoObjectRalvotro parentTopic, DeleteRelationResult result, bool allowFileTopicItemDeletion, string topicDirectoryPath, bool isUserRequestingData)
        {
            //NOTE: since the DataManager's member variables do not hold data relating to where all TextInfoString objects are used,
            //these could be any type of object including TopicDictionaryItem objects when it gets here
            InfoObjectRalvotro checkCurrentRelationId = null;
            ICollection<InfoObjectRalvotro> children = GetAllMembersOfTopic(parentTopic, false, false, false, out checkCurrentRelationId, isUserRequestingData);

            if (checkCurrentRelationId != null)
            {
                // The member lookup can return a version of the parent holding its current context
                // relation id, and that version is used for the matching below.
                parentTopic = checkCurrentRelationId;
            }

            if (this.savingDatabase)
            {
                WaitForDatabaseSaveToComplete();
            }

            foreach (InfoObjectRalvotro info in children)
            {

                if (this.savingDatabase)
                {
                    WaitForDatabaseSaveToComplete();
                }

                if (info.Relations.Count > 0)
                {
                    Relation firstRelation = info.Relations.ToList()[0];

                    // A child is deleted only when its first relation targets this parent's
                    // context, so members reached through other contexts are left alone.
                    if (firstRelation.Target.ContextRelationId == parentTopic.ContextRelationId)
                    {
                        //If the file structure item is part of a topic or item that is linked to from another topic, 
                        //and it was added via remote client push action, this is only the first time the remote client
                        //pushed data up. 
                        //Therefore, so long as our file structure still exists, we should not delete it
                        //even when deleting a topic!
                        bool isFirstRelationAndPartOfFileSystem = false;

                        // A linked relation without a linked context id skips the on-disk check
                        // and is treated as deletable.
                        if (!info.IsLinkedRelation || info.LinkedContextRelationId > 0)
                        {
                            isFirstRelationAndPartOfFileSystem =
                                CheckIsOriginalFileOrFolder(info.InfoObjectId, info.FilePath, info.ContextPath,
                                    info.IsItem, isUserRequestingData);
                        }

                        if (!isFirstRelationAndPartOfFileSystem || allowFileTopicItemDeletion)
                        {
                            //Delete any child relations
                            if (info.IsTopic)
                            {
                                DeleteDescendants(info, result, allowFileTopicItemDeletion, topicDirectoryPath, isUserRequestingData);
                            }

                            // NOTE: even with the check in place it still can gives errors messages from time to time.
                            //Remove this object from our indexes
                            if (this.savingDatabase)
                            {
                                WaitForDatabaseSaveToComplete();
                            }

                            SearchIndexManager.DeleteObjectFromSearchIndex(info.CurrentValue, info.InfoObjectId, info.IsTopic, info.IsItem);
                            SearchIndexManager.DeleteObjectFromKeyWordSearchIndex(info.InfoObjectId, info.KeyWords,
                                                                                  info.IsTopic, info.IsItem);

                            //remove the topic (if specified) and all relations in the 
                            //DataReferences (ALSO deleting any references that have no more relations left)
                            // and the relationsByParentContextId dictionary            

                            // NOTE: this line is also throwing errors occasionally when the file structure that was added and subseqently deleted and then deletedLocal 
                            // wasn't put in the Relations variable anywhere (e.g. perhaps it wasn't associated with a topic) but was included in a file type
                            // when the deleteLocalFile function was called.
                            if (this.savingDatabase)
                            {
                                WaitForDatabaseSaveToComplete();
                            }

                            UpdateOrDeleteRelationInDictionaries(firstRelation, true, topicDirectoryPath);
                        }
                        else
                        {
                            // A protected child is kept, and the overall result is marked as not
                            // fully deleted.
                            result.AllItemsDeletedSuccessfully = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The deserialized counterpart of DeleteDescendants. Children are looked up by parent
        /// context relation id, and each topic child recurses with its own relation id.
        /// </summary>
        private void DeleteDeserializedDescendants(uint parentInfoObjectId, uint parentContextRelationId, DeleteRelationResult result, bool allowFileTopicItemDeletion, string topicDirectoryPath, bool isUserRequestingData)
        {
            ICollection<DeserializedRelation> children = null;

            if (this.relationsByParentContextIdDeserializedDict.TryGetValue(parentContextRelationId,
                out children) && children != null)
            {
                if (this.savingDatabase)
                {
                    WaitForDatabaseSaveToComplete();
                }

                foreach (DeserializedRelation rel in children.ToList()) //NOTE: the to list copies the relations so we can delete the ones actually in the ICollections
                {
                    if (this.savingDatabase)
                    {
                        WaitForDatabaseSaveToComplete();
                    }

                    DataReference dataRef = null;
                    dataRefsByIdDict.TryGetValue(rel.SourceId, out dataRef);

                    // When there is no data reference, an empty path is passed to the on-disk
                    // check.
                    string filePath = string.Empty;

                    // if datareference doesn't exist it means it has no relations
                    if (dataRef != null)
                    {
                        filePath = dataRef.FilePath;
                    }

                    //If the file structure item is part of a topic or item that is linked to from another topic, 
                    //and it was added via remote client push action, this is only the first time the remote client
                    //pushed data up. 
                    //Therefore, so long as our file structure still exists, we should not delete it
                    //even when deleting a topic!
                    bool isFirstRelationAndPartOfFileSystem = false;
                    if (!rel.IsLinkedRelation || rel.LinkedContextRelationId > 0)
                    {
                        isFirstRelationAndPartOfFileSystem = CheckIsOriginalFileOrFolder(rel.SourceId, filePath,
                            rel.ContextPath, rel.IsItem, isUserRequestingData);
                    }

                    if (!isFirstRelationAndPartOfFileSystem || allowFileTopicItemDeletion)
                    {
                        //Delete any child relations
                        if (rel.IsTopicRelation)
                        {
                            this.DeleteDeserializedDescendants(rel.SourceId, rel.Id, result, allowFileTopicItemDeletion, topicDirectoryPath, isUserRequestingData);
                        }

                        // NOTE: even with the check in place it still can gives errors messages from time to time.
                        //Remove this object from our indexes
                        if (this.savingDatabase)
                        {
                            WaitForDatabaseSaveToComplete();
                        }

                        if (dataRef != null)
                        {
                            SearchIndexManager.DeleteObjectFromSearchIndex(dataRef.Name, rel.SourceId, rel.IsTopicRelation, rel.IsItem);
                        }
                        SearchIndexManager.DeleteObjectFromKeyWordSearchIndex(rel.SourceId, rel.KeyWords, rel.IsTopicRelation, rel.IsItem);
                        if (this.savingDatabase)
                        {
                            WaitForDatabaseSaveToComplete();
                        }
                        
                        UpdateOrDeleteDeserializedRelationInDictionaries(rel, true, topicDirectoryPath);
                    }
                    else
                    {
                        result.AllItemsDeletedSuccessfully = false;
                    }
                }
            }
        }


        /// <summary>
        /// Returns true only when the file, or the folder when isItem is false, exists on disk and
        /// the stored object's context path equals contextPath. The same object reached through
        /// another context path is not treated as the original.
        /// </summary>
        private bool CheckIsOriginalFileOrFolder(uint infoObjectId, string filePath, string contextPath, bool isItem, bool isUserRequestingData)
        {
            bool isOriginalItem = false;
            bool result = false;

            // The object is fetched before the disk check, and its ContextPath is read below.
            InfoObjectRalvotro infoObj = GetObjectByKeyOrId(infoObjectId, null, 0u, false, isUserRequestingData);
            if (isItem)
            {
                isOriginalItem = File.Exists(filePath);
            }
            else
            {
                isOriginalItem = Directory.Exists(filePath);
            }

            //if the item is indeed the original item in the context, then report the result
            //that no further items can be deleted!
            if (isOriginalItem && infoObj.ContextPath == contextPath)
            {
                result = true;
            }



            return result;

        }



        
    }
}
