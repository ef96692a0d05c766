/*
 * Read-side lookups of the DataManager, which turn cached data references into topic and item
 * objects by id, lookup key, context path, directory path or parent relation. The lookups read
 * from three dictionaries: dataRefsByIdDict, dataRefsByNameOrPathDict and
 * relationsByParentContextIdDict. Relations that are only held in their deserialized form are
 * populated on demand before searching. Many lookups also check scanned files and folders against
 * the disk, remove entries that no longer exist, and queue an existing ancestor folder for
 * rescanning. Calls flagged as user requests raise a shared user request count and must lower it
 * on every exit, while background calls wait for user requests to finish; most lookups also wait
 * while a data delete is running.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.CommonOperationsAndControls.SortingCompare;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.SearchMatch;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.WCFOutlookService;

#endregion

namespace DorneRix.Ralvotro.Engine.Data
{
    public sealed partial class DataManager
    {
        #region Methods


        #region GetObject



        /// <summary>
        /// Builds a topic or item for the id from dataRefsByIdDict, or returns null if the id is
        /// unknown. Scanned folder topics are checked against the disk, and a scanned folder with
        /// no folder path left yields null. An exception in the disk checks is traced and not
        /// rethrown, so the caller gets whatever object had been built up to that point.
        /// </summary>
        public InfoObjectRalvotro GetTopicById(uint infoObjectId, uint contextRelationId, uint parentContextRelationId,
            bool isTargetOfRelation, bool tryPopulateRelations, bool isUserRequestingData)
        {
            InfoObjectRalvotro infoObject = null;
            bool deleteRelationDoNotScanFolder = false;

            DataReference dataRef = null;
            if (dataRefsByIdDict.TryGetValue(infoObjectId, out dataRef))
            {
                if (!dataRef.IsItem)
                {
                    infoObject = dataRef.AsTopic(contextRelationId, isTargetOfRelation, tryPopulateRelations,
                        isUserRequestingData);
                }
                else
                {
                    infoObject = dataRef.AsItem(contextRelationId, parentContextRelationId, isTargetOfRelation);
                }
            }

            bool objectNeedsRehydration = false;

            // A root topic that has a first relation whose context path equals its own current
            // value skips the disk check completely.
            if (infoObject != null && infoObject.IsRootTopic && infoObject.Relations != null && infoObject.Relations.Count > 0)
            {
                foreach (Relation rel in infoObject.Relations)
                {
                    if (rel.IsFirstRelation && rel.ContextPath == infoObject.CurrentValue)
                    {
                        deleteRelationDoNotScanFolder = true;
                        break;
                    }
                }
            }

            try
            {
                // The loop ends once objectNeedsRehydration is set or the object stops being a
                // scanned folder. For example, with paths {A, B} where only A is gone, A is
                // deleted and B remains, so the flag is set and the object is returned with [B].
                // If every path is gone, the object is rebuilt from dataRef and checked again.
                while (!objectNeedsRehydration && infoObject != null && !deleteRelationDoNotScanFolder && infoObject.IsScannedDir)
                {
                    if (infoObject.TopicDirectoryPaths != null && infoObject.TopicDirectoryPaths.Count > 0)
                    {
                        // Paths are removed from relations below, so a running delete must finish
                        // first.
                        if (deletingData)
                        {
                            WaitForDataDeleteToFinish();
                        }

                        // The loop runs over a copy because the same list is changed inside it.
                        foreach (string path in infoObject.TopicDirectoryPaths.ToList())
                        {
                            if (!FileOperationsCommon.GetFileDirPathExists(path, false))
                            {
                                // The missing folder is dropped from the stored relation and from
                                // this object's own list, and its nearest existing ancestor is
                                // queued for a rescan.
                                AddExistingAncestorDirectoryToScanJob(path, false);
                                DeleteTopicDirectoryPathFromRelation(path, infoObject.InfoObjectId, isUserRequestingData);

                                if (infoObject.TopicDirectoryPaths != null)
                                {
                                    infoObject.TopicDirectoryPaths.Remove(path);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A scanned folder with no paths is rebuilt once more below, and this flag
                        // then stops the loop.
                        objectNeedsRehydration = true;
                    }

                    // When no path is left, the object is rebuilt from the data reference so that
                    // the paths still stored are picked up. Otherwise the paths that remain are
                    // all known to exist.
                    if (infoObject.TopicDirectoryPaths == null || infoObject.TopicDirectoryPaths.Count == 0)
                    {
                        if (!dataRef.IsItem)
                        {
                            infoObject = dataRef.AsTopic(contextRelationId, isTargetOfRelation, tryPopulateRelations,
                                isUserRequestingData);
                        }
                        else
                        {
                            infoObject = dataRef.AsItem(contextRelationId, parentContextRelationId, isTargetOfRelation);
                        }
                    }
                    else
                    {
                        objectNeedsRehydration = true;
                    }
                }

                // A scanned folder that still has no paths after the rebuild no longer points to
                // anything on disk, so the caller gets null.
                if (infoObject != null && infoObject.IsScannedDir && !deleteRelationDoNotScanFolder
                    && (infoObject.TopicDirectoryPaths == null || infoObject.TopicDirectoryPaths.Count == 0))
                {
                    infoObject = null;
                }
            }
            catch (Exception exc)
            {
                // The error is only traced. The method still returns normally, with the current
                // value of infoObject.
                FileOperationsCommon.TraceException(exc, MethodInfo.GetCurrentMethod().Name, null, true,
                    GlobalsAkin.ProductVersion);
            }

            return infoObject;
        }

        /// <summary>
        /// Returns the items for the given ids in the order of the ids. Ids that are not in the
        /// cache are skipped without notice. Items of excluded types are left out, and so are
        /// scanned files that are missing on disk; those are also deleted from the data. A null id
        /// collection throws before any user count is taken.
        /// </summary>
        public ICollection<Item> GetItemsBasedOnIdList(ICollection<uint> infoObjectIds, uint parentContextRelationId,
            InformationTypesSpecification excludedItemTypes, bool tryPopulateRelations, bool isUserRequestingData)
        {
            var returnList = new List<Item>(infoObjectIds.Count);

            bool flushTraceQueue = false;

            try
            {
                // This check returns an empty list before the user request count is raised, so no
                // decrement is owed on that path. The finally block does not flush either, because
                // no item was deleted yet.
                if (!String.IsNullOrEmpty(StatCode_K))
                {
                    string decryp = GlobalsAkin.InvertString_K(StatCode_K);
                    if (String.Compare(decryp, "NOG" + ClassId, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return returnList;
                    }
                }

                // A user request raises the shared count, which must be lowered on both the normal
                // path and the exception path below. A background call instead blocks until no
                // user is reading.
                if (isUserRequestingData)
                {
                    Instance.IncrementUserDataRequests();
                }
                else
                {
                    Instance.WaitWhileUsersGetData();
                }

                foreach (uint itemId in infoObjectIds)
                {
                    DataReference dataRef = null;
                    if (dataRefsByIdDict.TryGetValue(itemId, out dataRef))
                    {
                        bool isDirectItemQuery = false;
                        if (parentContextRelationId == 0)
                        {
                            // It only is a direct item query if there is no parent relation id. Otherwise this is a related query. The parent ID is secondary to the item id
                            isDirectItemQuery = true;
                        }

                        // Only get the relations for this information object if we were asked to and if they haven't already cached
                        if (!dataRef.RelationsArePopulated)
                        {
                            if (tryPopulateRelations)
                            {
                                // Relations are populated by the item id, with no context path and
                                // no context relation, and they are populated only once per data
                                // reference.
                                PopulateRelationsForDataReferenceOrObject(dataRef, itemId, String.Empty,
                                    isDirectItemQuery, 0,
                                    false, isUserRequestingData);
                            }
                        }

                        // Items are built with no own context relation, and only the caller's
                        // parent context relation id is passed in.
                        Item item = dataRef.AsItem(0, parentContextRelationId, false);
                        bool addItemToReturnList = true;

                        if (dataRef.DeserializedAsSourceRelations != null && dataRef.DeserializedAsSourceRelations.Count > 0)
                        {
                            item.HasDeserializedRelations = true;
                        }

                        if (item == null)
                        {
                            addItemToReturnList = false;
                        }
                        else
                        {
                            // An empty exclusion set excludes nothing. Otherwise, an item is
                            // dropped when any of its general types is in the set.
                            if (!excludedItemTypes.IsNone && excludedItemTypes.ContainsAnyTypes(item.GeneralItemTypes))
                            {
                                addItemToReturnList = false;
                            }

                            // When a scanned file is gone from disk, its keywords are handed on
                            // for repair, the item is removed under its dictionary lookup key, and
                            // the trace is flushed once at the end.
                            if (item.IsScannedFile && !FileOperationsCommon.GetFileDirPathExists(item.FilePath, true))
                            {
                                CheckObjectForKeywordsToTransferAndAutoRepair(item, null);
                                DeleteItemFully(GetDataRefDictionaryLookupKeyName(item, null), isUserRequestingData);
                                flushTraceQueue = true;
                                addItemToReturnList = false;
                            }
                        }

                        if (addItemToReturnList)
                        {
                            returnList.Add(item);
                        }
                    }
                }

                if (isUserRequestingData)
                {
                    // The count is lowered here on success and again in the catch block on
                    // failure, so each entry is matched by exactly one decrement.
                    Instance.DecramentUserDataRequests();
                }
            }
            catch (Exception exc)
            {
                if (isUserRequestingData)
                {
                    Instance.DecramentUserDataRequests();
                }

                throw exc;
            }
            finally
            {
                if (flushTraceQueue)
                {
                    // The flush runs in finally, so deletions are traced even when a later id
                    // throws.
                    Trace.Flush();
                }
            }

            return returnList;
        }

        /// <summary>
        /// Collects every root item that is not an email, person, organization, note, task or event
        /// and that has either populated or deserialized relations. The items are built without any
        /// context relation.
        /// </summary>
        public ICollection<InfoObjectRalvotro> GetNonCategorizedItems()
        {
            var returnList = new List<InfoObjectRalvotro>(100);

            if (deletingData)
            {
                WaitForDataDeleteToFinish();
            }

            try
            {
                foreach (DataReference dataRef in dataRefsByIdDict.Values)
                {
                    if (dataRef.IsRootItem && !dataRef.IsEmail && !dataRef.IsPerson && !dataRef.IsOrganization &&
                        !dataRef.IsNote &&
                        !dataRef.IsTask && !dataRef.IsEvent && (dataRef.Relations != null || dataRef.DeserializedAsSourceRelations != null))
                    {
                        var newItem = dataRef.AsItem(0, 0, false);
                        returnList.Add(newItem);
                    }
                }
            }
            catch (InvalidOperationException exc)
            {
                // An InvalidOperationException, such as one raised when the dictionary changes
                // during enumeration, leads to a one second pause and a wait for any delete. The
                // whole scan then starts over from an empty list.
                Thread.Sleep(TimeSpan.FromSeconds(1));
                WaitForDataDeleteToFinish();
                return GetNonCategorizedItems();
            }


            return returnList;
        }

        /// <summary>
        /// Returns the members of a topic: pure subtopics first, sorted by name, and then items,
        /// sorted by name or by custom order. When getCustomOrdering is set, subtopics are mixed in
        /// with the items and use the same custom order. The newTopicInst output gives the caller
        /// the refreshed topic whenever one was built.
        /// </summary>
        public ICollection<InfoObjectRalvotro> GetAllMembersOfTopic(InfoObjectRalvotro topic, bool getCustomOrdering, bool itemsOnly,
            bool addTopicItemHybridAsSelfMember, out InfoObjectRalvotro newTopicInst, bool isUserRequestingData)
        {
            var returnList = new List<InfoObjectRalvotro>(100);
            newTopicInst = null;

            if (isUserRequestingData)
            {
                Instance.IncrementUserDataRequests();
            }
            else
            {
                Instance.WaitWhileUsersGetData();
            }

            DataReference topicDataRef = null;
            // A topic that is not in the id dictionary is an error. The user count is released
            // before the throw, because the try block below has not started yet.
            if (!dataRefsByIdDict.TryGetValue(topic.InfoObjectId, out topicDataRef))
            {
                // If this gets thrown, there's a serious problem and we have to bail
                if (isUserRequestingData)
                {
                    Instance.DecramentUserDataRequests();
                }

                var exc = new Exception(String.Empty);
                FileOperationsCommon.TraceException(exc, MethodInfo.GetCurrentMethod().Name, null, true,
                    GlobalsAkin.ProductVersion);
                throw exc;
            }

            try
            {
            // Once relations are populated, the passed topic may be stale, so it is looked up
            // again. The lookup uses the id when neither a context relation nor a context path is
            // known, the context relation when one is set, and the context path otherwise.
            if (!topicDataRef.RelationsArePopulated)
            {
                PopulateRelationsForDataReferenceOrObject(topicDataRef, 0, topic.ContextPath, false, topic.ContextRelationId, true,
                    isUserRequestingData);

                if (topic.ContextRelationId == 0 && String.IsNullOrEmpty(topic.ContextPath))
                {
                    newTopicInst = GetTopicById(topic.InfoObjectId, 0, 0, false, false, isUserRequestingData);
                    if (newTopicInst != null)
                    {
                        topic = newTopicInst;
                    }
                }
                else if (topic.ContextRelationId > 0)
                {
                    newTopicInst = GetTopicById(topic.InfoObjectId, topic.ContextRelationId, 0, false, false, isUserRequestingData);
                    if (newTopicInst != null)
                    {
                        topic = newTopicInst;
                    }
                }
                else if (!String.IsNullOrEmpty(topic.ContextPath))
                {
                    newTopicInst = GetObjectByContextPath(topic.ContextPath, isUserRequestingData);
                    if (newTopicInst != null)
                    {
                        topic = newTopicInst;
                    }
                }
            }

            if (topic.IsItem)
            {
                // A topic that is also an item can be listed as its own first member, built from
                // the data reference under the topic's parent context relation.
                if (addTopicItemHybridAsSelfMember)
                {
                    InfoObjectRalvotro item = topicDataRef.AsItem(0, topic.ParentContextRelationId, false);
                    returnList.Add(item);
                }
            }

            var subTopics = new List<InfoObjectRalvotro>(100);
            var otherMembers = new List<InfoObjectRalvotro>(100);

            ICollection<Relation> childRelations = null;

            // Children are looked up under the context relation id of the topic, which may be the
            // refreshed one. A topic with no entry returns only the optional self member.
            if (relationsByParentContextIdDict.TryGetValue(topic.ContextRelationId, out childRelations) && childRelations != null)
            {
                // Check for topic children first
                if (!itemsOnly && !getCustomOrdering)
                {
                    foreach (Relation rel in childRelations.ToList())
                    {
                        // A child that has no relations is given the relation through which it was
                        // reached, so that it carries a context for later lookups.
                        if (rel.Source.Relations == null)
                        {
                            rel.Source.Relations = new List<Relation>();
                        }

                        if (rel.Source.Relations.Count == 0)
                        {
                            rel.Source.Relations.Add(rel);
                        }

                        // Only pure topics count as subtopics. Hybrids that are both topic and
                        // item are handled in the item pass.
                        if (rel.Source.IsTopic && !rel.Source.IsItem)
                        {
                            subTopics.Add(rel.Source);
                        }
                    }

                    subTopics.Sort(new SortInfoObjectByNameAsc());
                }

                // Now get either all items or both: topics and items (or everything without sorting for custom ordering)
                bool flushTraceQueue = false;
                {
                    foreach (Relation rel in childRelations.ToList())
                    {
                        if (rel.Source.Relations == null)
                        {
                            rel.Source.Relations = new List<Relation>();
                        }

                        if (rel.Source.Relations.Count == 0)
                        {
                            rel.Source.Relations.Add(rel);
                        }

                        if (rel.Source.IsItem)
                        {
                            bool doNotAddToReturnCollection = false;
                            // Missing scanned files are removed here under their file path, and an
                            // existing ancestor folder is queued for a rescan.
                            if (rel.Source.IsScannedFile && !FileOperationsCommon.GetFileDirPathExists(rel.Source.FilePath, true))
                            {
                                AddExistingAncestorDirectoryToScanJob(rel.Source.FilePath, true);
                                CheckObjectForKeywordsToTransferAndAutoRepair(rel.Source, null);
                                DeleteItemFully(rel.Source.FilePath, isUserRequestingData);
                                flushTraceQueue = true;
                                doNotAddToReturnCollection = true;
                            }

                            if (!doNotAddToReturnCollection)
                            {
                                otherMembers.Add(rel.Source);
                            }
                        }
                        else if (getCustomOrdering && !itemsOnly)
                        {
                            otherMembers.Add(rel.Source);
                        }
                    }

                    if (flushTraceQueue)
                    {
                        Trace.Flush();
                    }
                }
            }

            if (getCustomOrdering)
            {
                otherMembers.Sort(new SortInfoObjectByCustomOrderAsc());
            }
            else
            {
                otherMembers.Sort(new SortInfoObjectByNameAsc());
            }

            // For example, children T2, T1, b and a with default ordering give [T1, T2, a, b],
            // preceded by the topic itself when it is a hybrid and self membership was asked for.
            if (subTopics.Count > 0)
            {
                foreach (InfoObjectRalvotro infoObject in subTopics)
                {
                    returnList.Add(infoObject);
                }
            }

            foreach (InfoObjectRalvotro infoObject in otherMembers)
            {
                returnList.Add(infoObject);
            }

            // This is the only decrement on the normal path. The catch block below covers the
            // exception path.
            if (isUserRequestingData)
            {
                Instance.DecramentUserDataRequests();
            }

            return returnList;
            }
            catch
            {
                // A throw on the way releases the user request count taken on entry too.
                if (isUserRequestingData)
                {
                    Instance.DecramentUserDataRequests();
                }
                throw;
            }
        }

        /// <summary>
        /// Finds the topic that holds exactly this directory path. The topic is looked up by the
        /// normalized name of the path's last element, and the path is then matched against the
        /// topic's relations.
        /// </summary>
        public InfoObjectRalvotro GetTopicBasedOnDirectoryPath(string directoryPath, bool isUserRequestingData)
        {
            if (String.IsNullOrEmpty(directoryPath))
            {
                throw new ArgumentNullException("directoryPath");
            }

            // The name is normalized to title case and turned into the topic form of the lookup
            // key, so it matches how topics are keyed in dataRefsByNameOrPathDict.
            string pathName = StringParsing.ParseLastElementNameFromFileOrContextPath(directoryPath);
            string pathNameNorm = StringNormalization.NormalizeToTitleCaseLongString(pathName);
            string lookupKey = GetDataRefDictionaryLookupKeyName(pathNameNorm, true);

            InfoObjectRalvotro infoObject = null;
            DataReference topicDataRef = null;

            if (dataRefsByNameOrPathDict.TryGetValue(new AkinString(lookupKey), out topicDataRef))
            {
                if (deletingData)
                {
                    WaitForDataDeleteToFinish();
                }

                if (topicDataRef.Relations != null && topicDataRef.Relations.Count > 0)
                {
                    foreach (Relation relation in topicDataRef.GetRelationsAsListCopy())
                    {
                        // Names are compared with the case ignored, and only relations whose
                        // source is this same object, with a directory path list, are considered.
                        if (relation.Source.CurrentValue.ToUpperInvariant() == pathNameNorm.ToUpperInvariant()
                            && relation.Source.InfoObjectId == topicDataRef.InfoObjectId
                            && relation.Source.TopicDirectoryPaths != null)
                        {
                            if (deletingData)
                            {
                                WaitForDataDeleteToFinish();
                            }

                            // The stored path must equal the requested path exactly, using the
                            // ordinal string comparison of ==.
                            foreach (string dirPath in relation.Source.TopicDirectoryPaths.ToList())
                            {
                                if (dirPath == directoryPath)
                                {
                                    // A copy is returned so the cached topic is not changed. If
                                    // the copy has no relations, it gets a copy of the matching
                                    // relation.
                                    infoObject = ObjectCloning.CopyTopic(relation.Source);

                                    if (infoObject.Relations != null && infoObject.Relations.Count >= 1)
                                    {
                                        break;
                                    }

                                    if (infoObject.Relations == null)
                                    {
                                        infoObject.Relations = new List<Relation>();
                                    }

                                    infoObject.Relations.Add(ObjectCloning.CopyRelation(relation));

                                    break;
                                }
                            }
                        }

                        if (infoObject != null)
                        {
                            break;
                        }
                    }
                }

                // When no populated relation matches, the deserialized relations of this same
                // object are searched, and the object is built under the context of the matching
                // relation.
                if (infoObject == null && topicDataRef.DeserializedAsSourceRelations != null)
                {
                    foreach (DeserializedRelation relation in topicDataRef.DeserializedAsSourceRelations.ToList())
                    {
                        if (relation.SourceId == topicDataRef.InfoObjectId)
                        {
                            if (deletingData)
                            {
                                WaitForDataDeleteToFinish();
                            }

                            foreach (string dirPath in relation.TopicDirectoryPaths.ToList())
                            {
                                if (dirPath == directoryPath)
                                {
                                    infoObject = ObjectCloning.CopyTopic(topicDataRef.AsInfoObject(relation.Id,
                                        relation.ParentContextRelationId, true,
                                        isUserRequestingData));
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return infoObject;
        }

        /// <summary>
        /// Resolves an object by id, by lookup key, or by both. An id of 0 and an empty key each
        /// skip their own lookup, and the result is null when neither finds anything.
        /// </summary>
        public InfoObjectRalvotro GetObjectByKeyOrId(uint id, string lookupKey, uint contextRelationId, bool isTopicOnly,
            bool isUserRequestingData)
        {
            InfoObjectRalvotro infoObject = null;
            DataReference dataRef = null;
            DataReference keyDataRef = null;

            if (id > 0)
            {
                dataRefsByIdDict.TryGetValue(id, out dataRef);
            }

            // When both are given, the lookup key wins over the id whenever it finds an entry; if
            // the key finds nothing, the result of the id lookup is kept.
            if (!String.IsNullOrEmpty(lookupKey))
            {
                if (isTopicOnly)
                {
                    // Topic-only lookups use the upper-case key with TopicIdentifier added, which
                    // is the form used for topic entries. Other lookups use the key exactly as
                    // given.
                    dataRefsByNameOrPathDict.TryGetValue(
                        new AkinString(lookupKey.ToUpperInvariant() + TopicIdentifier),
                        out keyDataRef);
                }
                else
                {
                    dataRefsByNameOrPathDict.TryGetValue(new AkinString(lookupKey), out keyDataRef);
                }
                dataRef = keyDataRef ?? dataRef;
            }

            if (dataRef != null)
            {
                // Pure topics are built with their relations populated. Items and topic-item
                // hybrids are built as items under the given context relation.
                if (dataRef.IsTopic && !dataRef.IsItem)
                {
                    infoObject = dataRef.AsTopic(contextRelationId, false, true, isUserRequestingData);
                }
                else
                {
                    infoObject = dataRef.AsItem(contextRelationId, 0, false);
                }
            }

            return infoObject;
        }

        /// <summary>
        /// Finds the object reached through the given context path among the relations of one data
        /// reference. Populated relations are searched first; if none matches, a matching
        /// deserialized relation is populated and the populated relations are searched again.
        /// </summary>
        public InfoObjectRalvotro GetObjectByContextPath(uint objectOrParentInfoObjectId, string contextPath,
            bool isUserRequestingData)
        {
            InfoObjectRalvotro infoObject = null;
            DataReference dataRef = null;

            // The arguments are checked before the user count is raised, so a throw here leaves
            // the count unchanged.
            if (objectOrParentInfoObjectId < 1)
            {
                throw new ArgumentOutOfRangeException("objectOrParentInfoObjectId");
            }

            if (String.IsNullOrEmpty(contextPath))
            {
                throw new ArgumentNullException("contextPath");
            }

            if (isUserRequestingData)
            {
                Instance.IncrementUserDataRequests();
            }
            else
            {
                Instance.WaitWhileUsersGetData();
            }

            try
            {
            if (deletingData)
            {
                WaitForDataDeleteToFinish();
            }

            if (dataRefsByIdDict.TryGetValue(objectOrParentInfoObjectId, out dataRef))
            {
                if (deletingData)
                {
                    WaitForDataDeleteToFinish();
                }

                // First locate it in existing populated relations
                if (dataRef.Relations != null && dataRef.Relations.Count > 0)
                {
                    foreach (Relation relation in dataRef.GetRelationsAsListCopy())
                    {
                        if (relation.ContextPath == contextPath)
                        {
                            // Each early return lowers the user count itself, because these
                            // returns do not pass through the decrement at the end.
                            infoObject = relation.Source;
                            if (isUserRequestingData)
                            {
                                Instance.DecramentUserDataRequests();
                            }
                            return infoObject;
                        }
                    }
                }

                // If we didn't find it, check and see if there are deserialized relations we can locate it with
                if (infoObject == null)
                {
                    DeserializedRelation relation = null;
                    if (dataRef.DeserializedAsSourceRelations != null
                        && dataRef.DeserializedAsSourceRelations.Count > 0)
                    {
                        foreach (DeserializedRelation deserRel in dataRef.DeserializedAsSourceRelations.ToList())
                        {
                            if (deserRel.ContextPath == contextPath)
                            {
                                relation = deserRel;
                                break;
                            }
                        }
                    }

                    // A matching deserialized relation gets populated under its own id and context
                    // path, and the search is then repeated on the populated relations.
                    if (relation != null)
                    {
                        // We found it. Now populate it's existing relations and then check again to see if the relation exists in cache
                        PopulateRelationsForDataReferenceOrObject(dataRef, dataRef.InfoObjectId, relation.ContextPath,
                            false,
                            relation.Id, false, isUserRequestingData);

                        if (dataRef.Relations != null && dataRef.Relations.Count > 0)
                        {
                            foreach (Relation rel in dataRef.GetRelationsAsListCopy())
                            {
                                if (rel.ContextPath == contextPath)
                                {
                                    infoObject = rel.Source;
                                    if (isUserRequestingData)
                                    {
                                        Instance.DecramentUserDataRequests();
                                    }
                                    return infoObject;
                                }
                            }
                        }
                    }
                }
            }

            // This is the path where no relation was found, and the method returns null.
            if (isUserRequestingData)
            {
                Instance.DecramentUserDataRequests();
            }

            return infoObject;
            }
            catch
            {
                // A throw on the way releases the user request count taken on entry too.
                if (isUserRequestingData)
                {
                    Instance.DecramentUserDataRequests();
                }
                throw;
            }
        }

        /// <summary>
        /// Searches every data reference for a relation with exactly this context path and returns
        /// the first match found. This overload neither raises nor waits on the user request count.
        /// </summary>
        public InfoObjectRalvotro GetObjectByContextPath(string contextPath, bool isUserRequestingData)
        {
            InfoObjectRalvotro infoObject = null;

            if (String.IsNullOrEmpty(contextPath))
            {
                throw new ArgumentNullException("contextPath");
            }

            if (deletingData)
            {
                WaitForDataDeleteToFinish();
            }

            try
            {
                foreach (DataReference dataRef in dataRefsByIdDict.Values)
                {
                    if (dataRef.Relations != null)
                    {
                        foreach (Relation relation in dataRef.GetRelationsAsListCopy())
                        {
                            if (relation.ContextPath == contextPath)
                            {
                                // The returned source is the cached object itself. It is given the
                                // matching relation only when it has no relations yet.
                                infoObject = relation.Source;

                                if (infoObject.Relations == null)
                                {
                                    infoObject.Relations = new List<Relation>();
                                }

                                if (infoObject.Relations.Count < 1)
                                {
                                    infoObject.Relations.Add(relation);
                                }

                                return infoObject;
                            }
                        }
                    }

                    if (dataRef.DeserializedAsSourceRelations != null)
                    {
                        foreach (DeserializedRelation relation in dataRef.DeserializedAsSourceRelations.ToList())
                        {
                            if (relation.ContextPath == contextPath)
                            {
                                // The object built from the saved relation takes that relation's
                                // context path, as one found in the populated relations has it.
                                infoObject = dataRef.AsInfoObject(relation.Id, relation.ParentContextRelationId, true, isUserRequestingData);
                                if (infoObject != null)
                                {
                                    infoObject.ContextPath = relation.ContextPath;
                                }

                                return infoObject;
                            }
                        }
                    }
                }
            }
            catch (InvalidOperationException exc)
            {
                // If the dictionary is changed during the scan, the method pauses, waits for any
                // delete to finish, and starts the whole search again.
                Thread.Sleep(TimeSpan.FromSeconds(1));
                WaitForDataDeleteToFinish();
                return GetObjectByContextPath(contextPath, isUserRequestingData);
            }

            return infoObject;
        }

        /// <summary>
        /// Finds a topic by name whose context path contains subContext. The match uses ordinal
        /// substring matching, so case must agree. A scanned folder whose paths are all gone yields
        /// null.
        /// </summary>
        public InfoObjectRalvotro GetTopicObjectByNameContainingContext(string name, string subContext,
            bool tryPopulateRelations, bool isUserRequestingData)
        {
            InfoObjectRalvotro infoObject = null;
            DataReference dataRef = null;

            if (deletingData)
            {
                WaitForDataDeleteToFinish();
            }

            if (isUserRequestingData)
            {
                Instance.IncrementUserDataRequests();
            }
            else
            {
                Instance.WaitWhileUsersGetData();
            }

            try
            {
            // Names are keyed in upper case with TopicIdentifier added, the same form
            // GetObjectByKeyOrId uses for topic-only lookups.
            if (dataRefsByNameOrPathDict.TryGetValue(new AkinString(name.ToUpperInvariant() + TopicIdentifier), out dataRef))
            {
                if (!dataRef.RelationsArePopulated)
                {
                    if (tryPopulateRelations)
                    {
                        PopulateRelationsForDataReferenceOrObject(dataRef, 0, subContext, false, 0, false,
                            isUserRequestingData);
                    }
                }

                if (dataRef.Relations != null)
                {
                    foreach (Relation relation in dataRef.GetRelationsAsListCopy())
                    {
                        if (relation.ContextPath.Contains(subContext))
                        {
                            infoObject = relation.Source;
                            break;
                        }
                    }
                }

                // A matching deserialized relation replaces any match found above. Because this
                // loop does not break, the last matching saved relation decides the result and its
                // context ids.
                if (dataRef.DeserializedAsSourceRelations != null)
                {
                    foreach (DeserializedRelation relation in dataRef.DeserializedAsSourceRelations.ToList())
                    {
                        if (relation.ContextPath.Contains(subContext))
                        {
                            if (relation.IsTopicRelation)
                            {
                                infoObject = dataRef.AsTopic(0, false, false, isUserRequestingData);
                            }
                            else
                            {
                                infoObject = dataRef.AsItem(0, 0, false);
                            }

                            // The built object takes the matching relation's id as its context
                            // relation and that relation's parent as its parent context relation.
                            infoObject.ContextRelationId = relation.Id;
                            infoObject.ParentContextRelationId = relation.ParentContextRelationId;
                        }
                    }
                }
            }

            if (deletingData)
            {
                WaitForDataDeleteToFinish();
            }

            // Folder paths are checked in a single pass, as in GetTopicById. Each missing path is
            // removed from the relation and from the object, and its nearest existing ancestor is
            // queued for a rescan.
            if (infoObject != null && infoObject.IsScannedDir)
            {
                if (infoObject.TopicDirectoryPaths != null && infoObject.TopicDirectoryPaths.Count > 0)
                {
                    if (deletingData)
                    {
                        WaitForDataDeleteToFinish();
                    }

                    foreach (string path in infoObject.TopicDirectoryPaths.ToList())
                    {
                        if (!FileOperationsCommon.GetFileDirPathExists(path, false))
                        {
                            AddExistingAncestorDirectoryToScanJob(path, false);
                            DeleteTopicDirectoryPathFromRelation(path, infoObject.InfoObjectId, isUserRequestingData);
                            if (infoObject.TopicDirectoryPaths != null)
                            {
                                infoObject.TopicDirectoryPaths.Remove(path);
                            }
                        }
                    }
                }

                if (infoObject.IsScannedDir)
                {
                    if (infoObject.TopicDirectoryPaths == null || infoObject.TopicDirectoryPaths.Count == 0)
                    {
                        infoObject = null;
                    }
                }
            }

            // This is the only decrement on the normal path. The catch block below releases the
            // count when an exception is thrown.
            if (isUserRequestingData)
            {
                Instance.DecramentUserDataRequests();
            }

            return infoObject;
            }
            catch
            {
                // A throw on the way releases the user request count taken on entry too.
                if (isUserRequestingData)
                {
                    Instance.DecramentUserDataRequests();
                }
                throw;
            }
        }

        /// <summary>
        /// Returns the item's modified time, or null when GetItemById finds no item.
        /// </summary>
        public DateTime? GetModifiedDateOfItem(uint infoObjectId, uint parentContextRelationId, bool isUserRequestingData)
        {
            Item item = GetItemById(infoObjectId, parentContextRelationId, isUserRequestingData);

            return item == null ? (DateTime?) null : item.ModifiedDateTime;
        }

        #endregion

        #endregion
    }
}
