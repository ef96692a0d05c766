/*
 * Updates a stored info object held by the data manager. UpdateInfoObject checks a rename against
 * the file system and waits for any database save in progress. It then snapshots the original
 * object, fills in missing relations and to-do ordering, and takes one of two rename paths. A
 * topic that is not an item is renamed by deleting its first relation, re-adding the object and
 * re-pointing child relations; an item is renamed on disk and has its item-specific properties and
 * paths updated. Both paths end by writing intrinsic and relation-table properties. The private
 * helpers flatten a live or deserialized relation into the arguments of
 * UpdateOrDeleteInDictionariesAll.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel;
using System.Xml.Serialization;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Engine.Data.FileSystem;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.SearchMatch;
using DorneRix.Ralvotro.WCFOutlookService;
using DorneRix.Ralvotro.WCFSharedContracts;
using System.Windows;

namespace DorneRix.Ralvotro.Engine.Data
{
    public sealed partial class DataManager
    {
        #region Public

        /// <summary>
        /// Message is set only on a cancellation or a failed on-disk rename. Success is set false
        /// explicitly only when the disk rename fails, and set true only after every step has run.
        /// </summary>
        public UpdateInfoObjectResult UpdateInfoObject(InfoObjectRalvotro objToUpdate, ToDoDeadlineTypes todoType, bool updateName, bool isItemToTopic, bool updateKeyWords, bool isUserRequestingData)
        {
            UpdateInfoObjectResult result = new UpdateInfoObjectResult();
            // Ids at or above this limit return the freshly built result at once, with nothing
            // read or changed.
            if (objToUpdate.InfoObjectId >= 2000000000u) {
                return result;
            }

            bool hasPathNameChanged = false;
            string newObjectPath = String.Empty;

            // A copy read before its parent topic was renamed still holds the parent's old path and
            // relation id, so a rename starts from the object's stored context relation.
            DataReference storedDataRef = null;
            Relation storedContextRelation = updateName && dataRefsByIdDict.TryGetValue(objToUpdate.InfoObjectId, out storedDataRef) ? storedDataRef.GetRelationsAsListCopy().Find(r => r.RelationId == objToUpdate.ContextRelationId) : null;
            // This applies only on a rename, and only when the stored reference holds a relation
            // with the object's context relation id; otherwise the incoming path and parent id are
            // kept.
            if (storedContextRelation != null) { objToUpdate.ContextPath = storedContextRelation.ContextPath; objToUpdate.ParentContextRelationId = storedContextRelation.ParentContextRelationId; }

            // These are captured after the stored context is applied, so child relations are later
            // moved from the current path rather than a stale one.
            uint originalItemId = objToUpdate.InfoObjectId;
            uint originalObjectContextRelationId = objToUpdate.ContextRelationId;
            string originalObjectContextPath = objToUpdate.ContextPath;


            InfoObjectRalvotro originalObject = null;

            if(updateName) {
                if (objToUpdate.IsScannedDir || objToUpdate.IsScannedFile) {
                    // The new name is joined to the current parent directory, and a name clash
                    // there cancels the rename before any stored data or file changes.
                    string containingDirectoryPath = StringTransformation.RemoveLastNameFromContextOrFilePath(objToUpdate.FilePath);
                    if (objToUpdate.IsScannedDir) {
                        if (FileOperationsCommon.GetFileDirPathExists(containingDirectoryPath + "\\" + objToUpdate.CurrentValue, false)) {
                            result.Message = "A file directory with that name already exists. Operation cancelled!";
                            return result;
                        }
                    }
                    else if (objToUpdate.IsScannedFile) {

                        if (FileOperationsCommon.GetFileDirPathExists(containingDirectoryPath + "\\" + objToUpdate.CurrentValue, true)) {
                            result.Message = "A file with that name already exists. Operation cancelled!";
                            return result;
                        }
                    }
                }
            }


            // Blocks until a running save finishes, so the changes below are not made while the
            // database is being written.
            if (savingDatabase) {
                WaitForDatabaseSaveToComplete();
            }

            if (updateKeyWords) {
                // The listener is alerted before the change is appended to the keywords file.
                if (AlertKeywordsChangedCallback != null) AlertKeywordsChangedCallback();

                AppendChangeToKeyWordsFile(objToUpdate);
            }

            if (updateName || updateKeyWords || isItemToTopic) 
                //Unfortunately we will all need to get the file properties and set the changed properties to the properties that are to be changed in the database, b/c we need some way to save that the name has changed
            {
                string objContext = objToUpdate.ContextPath;
                // The baseline for the property updates, looked up by id and current context path
                // and then passed through CopyInfoObject. It is only taken when the name, keywords
                // or item-to-topic state change; otherwise originalObject stays null.
                originalObject = GetObjectByContextPath(objToUpdate.InfoObjectId, objContext, isUserRequestingData);
                originalObject = ObjectCloning.CopyInfoObject(originalObject);
            }

            DataReference dataReferenceToUpdate = null;
            // An object arriving without relations borrows them from its stored reference, read in
            // its current context. If the id is unknown, Relations is left as it came in.
            if (objToUpdate.Relations == null || objToUpdate.Relations.Count == 0) {
                dataReferenceToUpdate = null;
                if (dataRefsByIdDict.TryGetValue(objToUpdate.InfoObjectId, out dataReferenceToUpdate)) {
                    var objFromDb = dataReferenceToUpdate.AsInfoObject(objToUpdate.ContextRelationId, objToUpdate.ParentContextRelationId, true, isUserRequestingData);
                    objToUpdate.Relations = objFromDb.Relations;
                }
            }

            if (objToUpdate.IsToDo) {
                //If this is a new ToDo being created and it has a to-do category or priority order that wasn't set by user, then set it to max available or max available plus one
                if (objToUpdate.ToDoPriorityGrouped < 1 && objToUpdate.ParentContextRelationId > 0u) {
                    GetToDoPriorityGroupedBasedOnParent(objToUpdate);
                }
                if (objToUpdate.ToDoPriority < 1) {
                    // Example: if the highest stored priority is 7, a to-do arriving with priority
                    // 0 gets 8.
                    objToUpdate.ToDoPriority = GetMaxToDoPriority() + 1;
                }
            }

            // A positive parent relation id marks the object as having inversions, and zero marks
            // it as a root topic. Neither branch clears the other flag.
            if(objToUpdate.ParentContextRelationId > 0u) {
                objToUpdate.HasInversions = true;
            }
            else {
                objToUpdate.IsRootTopic = true;
            }


            //If the current InfoObject is an item (scanned or not) go through the process of updating the value or other potential action
            Item asItem = objToUpdate as Item;
            bool returnObjectFromUpdating = false;
            // Topic rename. If re-adding assigns a different id, children are moved from the
            // captured original id, path and relation id to the new ones, and the old id is
            // cleaned up.
            if (updateName && objToUpdate.IsTopic && !objToUpdate.IsItem) {
                // This is checked again before the relation is deleted and the object re-added.
                if (savingDatabase) {
                    WaitForDatabaseSaveToComplete();
                }
                // ToList()[0] needs at least one relation. The same first relation then receives
                // the renamed context path, so the re-added object is stored under the new name.
                DeleteRelation(objToUpdate.Relations.ToList()[0], false, false, null, isUserRequestingData);
                objToUpdate.ContextPath = StringTransformation.ChangeNameInContextPath(objToUpdate.CurrentValue, objToUpdate.ContextPath, false, null);
                objToUpdate.Relations.ToList()[0].ContextPath = objToUpdate.ContextPath;
                AddInfoObject(objToUpdate);
                if (originalItemId != objToUpdate.InfoObjectId) {
                    UpdateContextForChildRelations(originalItemId, originalObjectContextPath, originalObjectContextRelationId,
                        objToUpdate.InfoObjectId, objToUpdate.ContextRelationId, objToUpdate.CurrentValue, isUserRequestingData);
                    CleanUpInfoObjectNotHavingRelations(originalItemId);
                    hasPathNameChanged = true;
                }
            }
            else if (asItem != null) {
                // The file on disk is renamed first, so a failed rename returns its message before
                // any stored property changes.
                if (updateName) {
                    if(asItem.IsScannedFile) {
                        // The extension is parsed from the new name and set before the rename
                        // call.
                        string extensionPro = StringParsing.ParseFileExtensionFromItemName(asItem.CurrentValue, true, false);
                        asItem.FileExtension = extensionPro;
                    }
                    var operationResultObj = Data.FileSystem.FileOperations.ChangeFileName(asItem);
                    if (!operationResultObj.Success) {
                        result.Success = false;
                        result.Message = operationResultObj.Message;
                        return result;
                    }
                }

                // This runs for every item, renamed or not. hasPathNameChanged is then set true
                // even when updateName is false.
                UpdateItemSpecificIntrinsicProperties(asItem, originalObject, updateName, isItemToTopic, updateKeyWords, isUserRequestingData);

                returnObjectFromUpdating = true;
                hasPathNameChanged = true;

                if (updateName) {

                    // Paths where the item is the source are updated before its child relations
                    // are moved from the captured original context.
                    UpdateItemContextPathsWhereItemIsSource(asItem);
                    UpdateContextForChildRelations(originalItemId,
                        originalObjectContextPath, originalObjectContextRelationId, objToUpdate.InfoObjectId, objToUpdate.ContextRelationId,
                        objToUpdate.CurrentValue, isUserRequestingData);
                }
            }
            // Every object that was not cancelled gets here, on either rename path or neither,
            // with originalObject possibly null.
            UpdateIntrinsicPropertiesForObject(objToUpdate, originalObject, returnObjectFromUpdating, updateKeyWords, hasPathNameChanged, isUserRequestingData);

            // This is always true here, so the relation-table update below is told to remove all
            // cache properties.
            bool removeAllCacheProperties = true;

            if (objToUpdate != null) {
                UpdateRelationsTablePropertiesForObject(objToUpdate, returnObjectFromUpdating, removeAllCacheProperties);
                if (objToUpdate.UseCustomChildOrdering) {
                    SetCustomOrderForMembersOfTopic(objToUpdate);
                }
                // Objects added during an import, or coming from a scan, are not recorded as
                // recent objects.
                if (!importingItems && !objToUpdate.IsFromScan) {
                    AddRecentObject(objToUpdate, isUserRequestingData);
                }
            }
            else if (asItem != null) {
                UpdateRelationsTablePropertiesForObject(asItem, returnObjectFromUpdating, removeAllCacheProperties);
                if (asItem.UseCustomChildOrdering) {
                    SetCustomOrderForMembersOfTopic(asItem);
                }
            }

            result.Success = true;
            return result;
        }

        public void SetCustomOrderForMembersOfTopic(InfoObjectRalvotro topic) {
            
        }
        #endregion


        #region Private

        /// <summary>
        /// Passes the source and target names, flags, paths and ids of a live relation, the
        /// relation itself, and null in place of a deserialized relation. It returns that method's
        /// result.
        /// </summary>
        private bool UpdateOrDeleteRelationInDictionaries(Relation updatedRelation, bool deleteOnly, string topicDirectoryPath) {
            
            return UpdateOrDeleteInDictionariesAll(updatedRelation.Source.IsScannedDir, updatedRelation.Source.CurrentValue,
                     updatedRelation.Target.CurrentValue, updatedRelation.Source.IsTopic, updatedRelation.Source.IsItem,
                     updatedRelation.Target.IsTopic, updatedRelation.Target.IsItem,
                     updatedRelation.Source.FilePath, updatedRelation.Target.FilePath, updatedRelation.Source.InfoObjectId, updatedRelation.Target.InfoObjectId,
                     updatedRelation.RelationId, updatedRelation.ParentContextRelationId, deleteOnly, topicDirectoryPath, updatedRelation, null);
        }

        /// <summary>
        /// A deserialized relation holds only ids, so both references are looked up first. It
        /// returns false when either id is unknown or the target has neither live relations nor
        /// deserialized source relations.
        /// </summary>
        private bool UpdateOrDeleteDeserializedRelationInDictionaries(DeserializedRelation updatedRelation, bool deleteOnly, string topicDirectoryPath) {
            DataReference sourceRef = null;
            if (dataRefsByIdDict.TryGetValue(updatedRelation.SourceId, out sourceRef)) {

                DataReference targetRef = null;
                Relation relation = null;
                DeserializedRelation deserialRelation = null;
                bool relationFound = false;
                if (dataRefsByIdDict.TryGetValue(updatedRelation.TargetId, out targetRef)) {
                    // Live relations take priority. The parent context relation is searched for
                    // among them as a member-of-topic relation, and the cast yields null for any
                    // other relation type.
                    if (targetRef.Relations != null && targetRef.Relations.Count > 0) {
                        var list = targetRef.GetRelationsAsListCopy();
                        relation = list.Find(item => item.RelationId == updatedRelation.ParentContextRelationId) as RelationMemberOfTopic;
                        // The relation counts as found once the list has been searched, even with
                        // no match. The parent path is then passed as null and both parent flags
                        // as false.
                        relationFound = true;

                    }
                    else if (targetRef.DeserializedAsSourceRelations != null && targetRef.DeserializedAsSourceRelations.Count > 0) {
                        var list = targetRef.DeserializedAsSourceRelations.ToList();
                        deserialRelation = list.Find(item => item.Id == updatedRelation.ParentContextRelationId);
                        relationFound = true;
                    }

                    if (relationFound) {
                        string pathFromParent = null;
                        bool isTopic = false;
                        bool isItem = false;
                        if(relation != null) {
                            pathFromParent = relation.Source.FilePath;
                            isTopic = relation.Source.IsTopic;
                            isItem = relation.Source.IsItem;
                        }
                        else if(deserialRelation != null) {
                            pathFromParent = targetRef.FilePath;
                            isTopic = deserialRelation.IsTopicRelation;
                            isItem = deserialRelation.IsItem;
                        }
                        // The updated relation's flags go in the source slots and the parent
                        // relation's flags in the target slots. Null replaces the live relation,
                        // and the deserialized relation is passed last.
                        return UpdateOrDeleteInDictionariesAll(sourceRef.IsScannedDir, sourceRef.Name, targetRef.Name, updatedRelation.IsTopicRelation, updatedRelation.IsItem, 
                            isTopic, isItem, sourceRef.FilePath, pathFromParent,
                            updatedRelation.SourceId, updatedRelation.TargetId, updatedRelation.Id, updatedRelation.ParentContextRelationId, deleteOnly, topicDirectoryPath, null, updatedRelation);
                    }
                }
            }
            return false;
        }

        #endregion
    }
}
