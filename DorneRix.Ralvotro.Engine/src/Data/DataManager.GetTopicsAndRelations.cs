/*
 * Reads the DataManager's in-memory object graph to answer tree queries: climbing from a relation
 * to its root, listing root or filtered topics, listing child topics and summary items under a
 * parent context relation, and looking up relations, relational contexts and items by id, entry id
 * or file path. The data sits in shared dictionaries keyed by info object id, by parent context
 * relation id and by name or path, and the methods read them through ToList snapshots taken after
 * waiting out any delete in progress. When isUserRequestingData is true, a method raises the
 * shared user-request count on entry and lowers it before its exits; when it is false, the method
 * first waits until user requests are done. Relations for a data reference are filled in lazily,
 * so several methods populate them before reading. Some lookups also repair context paths, or
 * delete entries whose files or directories are gone from disk.
 */
namespace DorneRix.Ralvotro.Engine.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using DorneRix.Ralvotro.CommonAnalytics;
    using DorneRix.Ralvotro.CommonOperationsAndControls.SortingCompare;
    using DorneRix.Ralvotro.CommonTypes;
    using DorneRix.Ralvotro.WCFSharedContracts;
    using DorneRix.Transformers;

    public sealed partial class DataManager
    {
        /// <summary>
        /// Climbs from the given relation toward the root. On each pass, relation is replaced with
        /// the target's relation whose ContextPath equals the current source path minus its last
        /// segment. Returns a copy of the root topic or item once a self-relation with
        /// ParentContextRelationId 0 is reached. Returns the result of
        /// PopulateRelationsForAncestors when a target's relations are not loaded yet. Returns null
        /// when the target is missing from dataRefsByIdDict or no parent relation matches.
        /// </summary>
        public InfoObjectRalvotro GetRootTopic(Relation relation, bool isUserRequestingData) //TT2
        {
            //ASSUMES THAT SOURCE CURRENTVALUE == THE FILE AND DIR NAME HOPEFULLY ORG NAME, AND THAT THE CURRENTVALUE
            //IS IN THE CONTEXT PATH!
            InfoObjectRalvotro infoObj = null;
            // Set when the climb stops at a target whose relations are not loaded; the work is
            // then handed to PopulateRelationsForAncestors after the loop.
            bool ppFillingInRelations = false;
            // Checked before the user-request count is raised, so throwing here leaves the count
            // unchanged.
            if (relation.Source.ContextPath != relation.ContextPath)
            {
                throw new Exception("There is a disaggreement that should not exist between the source object ContextPath and the relation.ContextPath");
            }
            // A relation pointing from an object to itself with no parent context marks a root.
            // Here the stored source is returned as is, whereas the same case inside the loop
            // returns a copy.
            if (relation.Source.InfoObjectId == relation.Target.InfoObjectId && relation.ParentContextRelationId == 0)
            {
                //LOOP END FOUND: we're either at the computer drives node or at an individual item (they will always be the roots of a tree)
                //because the rest of these mathods use isUserRequestingData = false, we don't decrement below.
                return relation.Source;
            }
            DataReference targetDataRef = null;
            bool notFound = true;
            int loopPassCount = 0;
            //ASSUMPTIONS:
            //1) Each time we hit the below line (at the end of the loop), it is associated with the relations parent directory and the 
            //   relation id returned from it IS the context relationid for the parent directory.
            if (isUserRequestingData)
            {
                // Raised here and lowered before each return or throw below; non-user callers
                // instead block until user requests finish.
                DataManager.Instance.IncrementUserDataRequests();
            }
            else
            {
                DataManager.Instance.WaitWhileUsersGetData();
            }
            while (notFound)
            {
                // Same root test as above, rechecked on each pass because relation is replaced at
                // the end of every pass.
                if (relation.Source.InfoObjectId == relation.Target.InfoObjectId && relation.ParentContextRelationId == 0)
                {
                    //LOOP END FOUND: we're either at the computer drives node or at an individual item (they will always be the roots of a tree)

                    notFound = false;
                    // A topic that is not also an item is copied as a topic; anything else is cast
                    // to Item and copied as an item, so the caller never receives the stored
                    // object from this branch.
                    if (relation.Source.IsTopic && !relation.Source.IsItem)
                    {
                        if (isUserRequestingData)
                        {
                            DataManager.Instance.DecramentUserDataRequests();
                        }
                        return ObjectCloning.CopyTopic(relation.Source);
                    }
                    else
                    {
                        if (isUserRequestingData)
                        {
                            DataManager.Instance.DecramentUserDataRequests();
                        }
                        return ObjectCloning.CopyItem((Item)relation.Source);
                    }
                }
                else
                {
                    //WE'RE NOT THERE YET SO CONTINUE LOOPING PARENTS (DOWN THE HIERARCHY)

                    if (dataRefsByIdDict.TryGetValue(relation.Target.InfoObjectId, out targetDataRef))
                    {
                        //LOOK FOR THE PARENT OF THE CURRENT OBJECT
                        //INSTEAD USE THE CONTEXT RELATIONS ID TO GET THE PARENT RELATION AS THE MERGES COULD MULTIPLY THE PARENT RELATIONS!

                        if (targetDataRef.RelationsArePopulated)
                        {
                            //THE RELATION WE ARE CURRENTLY USING NEEDS TO HAVE CORRECT CONTEXT FOR THE CURRENT PARENT!!
                            if (!relation.ContextPath.ToUpperInvariant().Contains(relation.Source.CurrentValue.ToUpperInvariant())
                                || !relation.Source.ContextPath.ToUpperInvariant().Contains(relation.Source.CurrentValue.ToUpperInvariant()))
                            {
                                // Reached when the relation's or the source's ContextPath lacks
                                // the source's CurrentValue, compared as a case-insensitive
                                // substring. These flags record which of the two already holds the
                                // name and which got repaired, so the check after the repair can
                                // tell whether anything is still wrong.
                                bool relationContainsNameInContextPath = false;
                                bool sourceContainsNameInContextPath = false;
                                bool wasRelationRepaired = false;
                                bool wasSourceRepaired = false;
                                string parentDir = null;
                                if (relation.Source.ContextPath.ToUpperInvariant().Contains(relation.Source.CurrentValue.ToUpperInvariant())) sourceContainsNameInContextPath = true;
                                if (relation.ContextPath.ToUpperInvariant().Contains(relation.Source.CurrentValue.ToUpperInvariant()))
                                {
                                    relationContainsNameInContextPath = true;
                                }
                                else if (!sourceContainsNameInContextPath)
                                {
                                    // The parent directory is only needed when neither path holds
                                    // the name; both are then rebuilt as parent directory, a
                                    // backslash and the name.
                                    parentDir = StringParsing.ParseParentDirectoryFromFileOrDirPath(relation.Source.ContextPath);
                                }
                                //since one or the other is false, we need to fix it based on the other value assumimg it's true
                                ICollection<Relation> relationsForParent = null;
                                // The stored relation is found by RelationId among the siblings
                                // under the same parent context, so each repair is written to the
                                // dictionary's relation as well as to the one being walked. If no
                                // match is found, nothing is repaired and the check after this
                                // block throws.
                                if (relationsByParentContextIdDict.TryGetValue(relation.ParentContextRelationId, out relationsForParent))
                                {
                                    if (relationsForParent != null)
                                    {
                                        Relation myRelation = null;
                                        if (deletingData) WaitForDataDeleteToFinish();
                                        // Iterates a ToList snapshot taken after any delete has
                                        // finished, so changes to the sibling collection during
                                        // the search do not disturb the loop.
                                        foreach (Relation rel in relationsForParent.ToList())
                                        {
                                            if (rel.RelationId == relation.RelationId)
                                            {
                                                myRelation = rel;
                                                break;
                                            }
                                        }
                                        if (myRelation != null)
                                        {
                                            if (!relationContainsNameInContextPath)
                                            {
                                                // The source path already holds the name, so the
                                                // relation simply takes the source's path.
                                                if (sourceContainsNameInContextPath) //the source paths are right, so we need to fix the relation paths, and the source of the relation
                                                {
                                                    myRelation.ContextPath = relation.Source.ContextPath;
                                                    relation.ContextPath = myRelation.ContextPath;
                                                    wasRelationRepaired = true;
                                                }
                                                else //NEITHER ARE RIGHT, BOTH NEED TO BE FIXED
                                                {
                                                    //at a min this is happening if the relation is missing its name in the context path
                                                    string fixedContextPath = parentDir + @"\" + relation.Source.CurrentValue;
                                                    // Example: if parentDir comes back as C:\Docs and
                                                    // CurrentValue is Report, the relation and its
                                                    // source, on both the stored and the walked
                                                    // relation, all get C:\Docs\Report.
                                                    myRelation.ContextPath = fixedContextPath;
                                                    relation.ContextPath = fixedContextPath;
                                                    myRelation.Source.ContextPath = fixedContextPath;
                                                    relation.Source.ContextPath = fixedContextPath;
                                                    wasRelationRepaired = true;
                                                    wasSourceRepaired = true;
                                                }
                                            }
                                            // Covers the case where the source lacks the name; it
                                            // is skipped when the branch above already rebuilt the
                                            // source.
                                            if (!sourceContainsNameInContextPath && !wasSourceRepaired) //needs checking too, as it was "else" in its if statement
                                            {
                                                // When the relation now holds the name, either from
                                                // the start or after the repair above, the source
                                                // takes the relation's path.
                                                if (relationContainsNameInContextPath || wasRelationRepaired)
                                                {
                                                    //at a min the source object is missing its name in context path...
                                                    myRelation.Source.ContextPath = relation.ContextPath;
                                                    relation.Source.ContextPath = relation.ContextPath;
                                                    wasSourceRepaired = true;
                                                }
                                                else
                                                {
                                                    //NEITHER ARE RIGHT, BOTH NEED TO BE FIXED
                                                    //at a min this is happening if the relation is missing its name in the context path
                                                    string fixedContextPath = parentDir + @"\" + relation.Source.CurrentValue;
                                                    myRelation.ContextPath = fixedContextPath;
                                                    relation.ContextPath = myRelation.ContextPath;
                                                    myRelation.Source.ContextPath = fixedContextPath;
                                                    relation.Source.ContextPath = fixedContextPath;
                                                    wasRelationRepaired = true;
                                                    wasSourceRepaired = true;
                                                }
                                            }
                                        }
                                    }
                                }
                                // && binds tighter than ||, so this throws when either the source
                                // or the relation still lacks the name and was not repaired. The
                                // count is lowered first because the exception leaves the method.
                                if (!sourceContainsNameInContextPath && !wasSourceRepaired
                                    || !relationContainsNameInContextPath && !wasRelationRepaired)
                                {
                                    if (isUserRequestingData)
                                    {
                                        DataManager.Instance.DecramentUserDataRequests();
                                    }
                                    //error out ... there should not be... ever
                                    throw new Exception("The ContextPath of an object MUST contain it's name. InfoObjectId: " + relation.Source.InfoObjectId +
                                        " RelationId:" + relation.RelationId + " did not, and could not be auto-repaired.");
                                }
                            }
                        }
                        else
                        {
                            //WE NEED TO POPULATE THE PARENT RELATIONS!
                            ppFillingInRelations = true;
                            // Leaves the loop with relation still pointing at the step whose
                            // target is unloaded; its ContextPath is what
                            // PopulateRelationsForAncestors receives below.
                            notFound = false;
                            break;
                        }

                        string parentDirPath = relation.Source.ContextPath;
                        // Strips a separator and the source name from the end of the source path.
                        // Example: C:\Docs\Report (14 characters) with CurrentValue Report (6)
                        // keeps 14 - 7 = 7 characters, giving C:\Docs. The arithmetic relies on
                        // the path ending in a separator plus the name, while the check above only
                        // tests that the name appears somewhere. A path shorter than the name plus
                        // one makes Substring throw.
                        parentDirPath = parentDirPath.Substring(0, parentDirPath.Length - (relation.Source.CurrentValue.Length + 1));
                        bool relationFound = false;
                        if (deletingData) WaitForDataDeleteToFinish();
                        // The parent step is chosen by an exact, case-sensitive ContextPath match
                        // among the target's relations, since a merged object can hold several
                        // relations to the same parent.
                        foreach (Relation rel in targetDataRef.GetRelationsAsListCopy())
                        {
                            if (rel.ContextPath == parentDirPath)
                            {
                                relation = rel;
                                relationFound = true;
                                break;
                            }
                        }
                        // No matching parent relation ends the walk; infoObj is still null at this
                        // point, so null is returned.
                        if (!relationFound) //IF WE HAVE FILLED IN To GETTING TO THE roote (THE DRIVES DIR OR THE SHALLOWEST ITEM PATH, ALL WILL BE NON-NULL!)
                        {
                            notFound = false;
                            break;
                        }
                    }
                    else
                    {
                        // A target missing from dataRefsByIdDict ends the loop, and null is
                        // returned.
                        notFound = false;
                    }
                }
                loopPassCount++;
                // Past 500 passes a trace is written on every further pass; the loop itself is not
                // exited here.
                if (loopPassCount > 500)
                {
                    //THIS SHOULD NEVER HAPPEN! ALWAYS BE ABLE TO BUILD TO A TOP LEVEL OR ROOT
                    FileOperationsCommon.TraceException(new Exception("While loop is likely spining infinitely for some reason."), "DataManager.GetRootTopic", null, false);
                }
            }
            if (ppFillingInRelations)
            {
                // Runs only when the walk stopped at unloaded relations; the ancestors are loaded
                // starting from that path, and their result becomes the return value.
                infoObj = PopulateRelationsForAncestors(relation.ContextPath, true, isUserRequestingData);
            }
            if (isUserRequestingData)
            {
                DataManager.Instance.DecramentUserDataRequests();
            }
            return infoObj;
        }
        public void UpdateContextPathForRelationInDatabase(long relationId, string newContextPath)
        {
        }

        /// <summary>
        /// Polls deletingData every 2 seconds. After the second sleep it clears the flag itself, so
        /// a caller waits about 4 seconds at most even if the delete never clears it. When no
        /// delete is running it returns at once.
        /// </summary>
        public void WaitForDataDeleteToFinish()
        {
            int loopCount = 0;
            while (deletingData)
            {
                Thread.Sleep(TimeSpan.FromSeconds(2));
                loopCount++;
                if (loopCount >= 2) //so no longer than 4 seconds our while, if it did't reset to false like it was supposed to, then set to false!
                {
                    deletingData = false; //this SHOULD exit the above while loop?
                }
            }
        }

        /// <summary>
        /// Returns topics, including objects that are both topic and item, as objects built by
        /// AsItem or AsTopic. With no ids given it scans every data reference; otherwise it looks
        /// only at the listed ids. Scanned directories lose any TopicDirectoryPaths no longer on
        /// disk and are left out when none remain. This method passes isUserRequestingData on but
        /// does not change the user-request count itself.
        /// </summary>
        public ICollection<InfoObjectRalvotro> GetTopicsFiltered(ICollection<UInt32> idFilterList, bool rootTopicsOnly, bool isUserRequestingData)
        {
            List<InfoObjectRalvotro> infoObjects = new List<InfoObjectRalvotro>(1000);
            DataReference dataRef = null;
            InfoObjectRalvotro infoObj = null;
            // When StatCode_K is set and its inverted form equals "NOG" followed by ClassId,
            // ignoring case, an empty list is returned without reading any data.
            if (!string.IsNullOrEmpty(StatCode_K))
            {
                //Compares if the two strings have equal
                string stat_InvertString = GlobalsAkin.InvertString_K(StatCode_K);
                if (string.Compare(stat_InvertString, "NOG" + ClassId, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return infoObjects;
                }
            }


            // A null or empty dictionary yields an empty list.
            if (dataRefsByIdDict != null && dataRefsByIdDict.Count > 0)
            {
                if (idFilterList == null || idFilterList.Count < 1)
                {
                    //SEED WITH INITIAL LEVEL OF DATA
                    try
                    {
                        // Waits for any delete to finish before taking a ToList snapshot of all
                        // values.
                        if (deletingData) WaitForDataDeleteToFinish();
                        // AZD2
                        foreach (DataReference dataRefValue in dataRefsByIdDict.Values.ToList())
                        {
                            infoObj = null;
                            // depending on the call from the UI change the Root 
                            if (dataRefValue.IsTopic)
                            {
                                // Equivalent to !rootTopicsOnly || IsRootTopic: with the flag off
                                // every topic passes, and with it on only those marked as root
                                // topics pass.
                                if (!rootTopicsOnly || rootTopicsOnly && dataRefValue.IsRootTopic) //AZD3
                                {
                                    // Objects flagged as items are built with AsItem even though
                                    // they are topics, so the returned list can mix items and
                                    // topics.
                                    if (dataRefValue.IsItem)
                                    {
                                        infoObj = dataRefValue.AsItem(0, 0, false);
                                    }
                                    else
                                    {
                                        infoObj = dataRefValue.AsTopic(0, false, false, isUserRequestingData);
                                    }
                                    bool useThisInfoObj = true;
                                    // Only scanned directories whose data reference already has
                                    // loaded relations are checked against the disk.
                                    if (infoObj.IsScannedDir && dataRefValue.RelationsArePopulated)
                                    {
                                        if (infoObj.TopicDirectoryPaths != null && infoObj.TopicDirectoryPaths.Count > 0)
                                        {
                                            // Loops over a snapshot because missing paths are
                                            // removed from TopicDirectoryPaths inside the loop.
                                            // Each missing path queues its nearest existing
                                            // ancestor for scanning and is deleted from the stored
                                            // relation as well as from this returned object.
                                            foreach (string myDir in infoObj.TopicDirectoryPaths.ToList())
                                            {
                                                //we only match ROOT topics
                                                if (!FileOperationsCommon.GetFileDirPathExists(myDir, false))
                                                {
                                                    //We should add this directory path on the scan status table to scan
                                                    AddExistingAncestorDirectoryToScanJob(myDir, false);
                                                    DeleteTopicDirectoryPathFromRelation(myDir, infoObj.InfoObjectId, isUserRequestingData);
                                                    if (infoObj.TopicDirectoryPaths != null) infoObj.TopicDirectoryPaths.Remove(myDir); //for UI display?
                                                }
                                            }
                                        }
                                        // Example: a root topic with two directory paths that are
                                        // both gone from disk ends with none and is dropped; if
                                        // one path still exists, the topic is kept with that one
                                        // path.
                                        if (infoObj.TopicDirectoryPaths == null || infoObj.TopicDirectoryPaths.Count == 0)
                                        {
                                            //kill it, it's not a root topic after the above removal check
                                            useThisInfoObj = false;
                                        }
                                    }
                                    if (useThisInfoObj && infoObj != null)
                                    {
                                        infoObjects.Add(infoObj);
                                    }
                                }
                            }
                        }
                        // AZ2
                    }
                    catch (System.InvalidOperationException)
                    {
                        // An InvalidOperationException, such as the dictionary changing while it
                        // is copied, triggers a 1 second pause, a wait for any delete, and a full
                        // retry with the same arguments. The retry discards anything collected so
                        // far.
                        Thread.Sleep(TimeSpan.FromSeconds(1));
                        WaitForDataDeleteToFinish();
                        return GetTopicsFiltered(idFilterList, rootTopicsOnly, isUserRequestingData);
                    }
                    catch (System.Exception)
                    {
                        // Any other failure notifies the user through the callback when one is
                        // set, and returns whatever topics were gathered before the failure.
                        if (SendUIMessageToUserCallback != null) SendUIMessageToUserCallback("Data Access Message", "Unable to get the requested data currently. A running operation is preventing it. Please try again in a few minutes.");
                        return infoObjects;
                    }
                }
                else
                {
                    // Only an id equal to the one just before it is skipped, so [5, 5, 7, 5]
                    // processes 5, 7 and 5 again. Because lastId starts at 0, an id of 0 is always
                    // skipped. Unlike the branch above, this branch has no try/catch.
                    UInt32 lastId = 0;
                    foreach (UInt32 id in idFilterList)
                    {
                        if (id != lastId)
                        {
                            if (dataRefsByIdDict.TryGetValue(id, out dataRef))
                            {
                                if (dataRef.IsTopic)
                                {
                                    if (!rootTopicsOnly || rootTopicsOnly && dataRef.IsRootTopic) //AZD3
                                    {
                                        if (dataRef.IsItem)
                                        {
                                            infoObj = dataRef.AsItem(0, 0, false);
                                        }
                                        else
                                        {
                                            infoObj = dataRef.AsTopic(0, false, false, isUserRequestingData);
                                        }

                                        //this fixes bad "roots"!  Data should always be right, but when it isn't it seems to continue...
                                        bool useThisInfoObj = true;
                                        // Unlike the unfiltered branch, this tests
                                        // RelationsArePopulated on the built object rather than on
                                        // the data reference.
                                        if (infoObj.IsScannedDir && infoObj.RelationsArePopulated)
                                        {
                                            if (deletingData) WaitForDataDeleteToFinish();
                                            if (infoObj.TopicDirectoryPaths != null && infoObj.TopicDirectoryPaths.Count > 0)
                                            {
                                                foreach (string myDir in infoObj.TopicDirectoryPaths.ToList())
                                                {
                                                    //we only match ROOT topics
                                                    if (!FileOperationsCommon.GetFileDirPathExists(myDir, false))
                                                    {
                                                        //We should add this directory path on the scan status table to scan
                                                        AddExistingAncestorDirectoryToScanJob(myDir, false);
                                                        DeleteTopicDirectoryPathFromRelation(myDir, infoObj.InfoObjectId, isUserRequestingData);
                                                        if (infoObj.TopicDirectoryPaths != null) infoObj.TopicDirectoryPaths.Remove(myDir);//for ui as well...
                                                    }
                                                }
                                            }
                                            if (infoObj.TopicDirectoryPaths == null || infoObj.TopicDirectoryPaths.Count == 0)
                                            {
                                                //kill it, it's not a root topic after the above removal check
                                                useThisInfoObj = false;
                                            }
                                        }
                                        if (useThisInfoObj)
                                        {
                                            infoObjects.Add(infoObj);
                                        }
                                    }
                                }
                            }
                        }
                        lastId = id;
                    }
                }
            }
            return infoObjects;
        }

        /// <summary>
        /// Lists copies of the items flagged IsSummaryItem among the sources of relations under the
        /// given parent context relation. Each copy that has no relations gets a copy of the
        /// relation it was found through, so the caller knows its context. An unknown id gives an
        /// empty list. Relations are not populated here, and the user-request count is not touched.
        /// </summary>
        public ICollection<InfoObjectRalvotro> GetSummaryItemsForTopic(UInt32 parentContextRelationId)
        {
            List<InfoObjectRalvotro> infoObjects = new List<InfoObjectRalvotro>(10);
            ICollection<Relation> relations = null;
            if (relationsByParentContextIdDict.TryGetValue(parentContextRelationId, out relations))
            {
                if (deletingData) WaitForDataDeleteToFinish();
                if (relations != null)
                {
                    InfoObjectRalvotro infoObj = null;
                    foreach (Relation relation in relations.ToList())
                    {
                        if (relation.Source.IsItem && ((Item)relation.Source).IsSummaryItem)
                        {
                            infoObj = null;
                            infoObj = ObjectCloning.CopyItem((Item)relation.Source);
                            if (infoObj.Relations.Count == 0)
                            {
                                infoObj.Relations.Add(ObjectCloning.CopyRelation(relation));
                            }
                            infoObjects.Add(infoObj);
                        }
                    }
                }
            }
            return infoObjects;
        }

        /// <summary>
        /// Returns the topic children under a parent context relation as copies: at most one child
        /// named Summary Items first, then the other topic children sorted by custom order or by
        /// name. Each copy without relations gets a copy of the relation it was found through. The
        /// parent object is found through the first relation under the id, and its relations are
        /// loaded first if needed.
        /// </summary>
        public ICollection<InfoObjectRalvotro> GetChildTopics(UInt32 parentContextRelationId, bool useCustomOrder, string contextPath, bool isUserRequestingData)
        {
            List<InfoObjectRalvotro> infoObjects = new List<InfoObjectRalvotro>(10);
            UInt32 targetInfoObjectId = 0;
            ICollection<Relation> relations = null;
            ICollection<DeserializedRelation> deserializedRelations = null;
            DataReference targetDataRef = null;

            if (isUserRequestingData)
            {
                DataManager.Instance.IncrementUserDataRequests();
            }
            else
            {
                DataManager.Instance.WaitWhileUsersGetData();
            }

            if (relationsByParentContextIdDict != null && relationsByParentContextIdDict.Count > 0)
            {
                if (relationsByParentContextIdDict.TryGetValue(parentContextRelationId, out relations))
                {
                    if (relations != null && relations.Count > 0)
                    {
                        // All relations under one parent context are taken to share a target, so
                        // the first relation's target is the parent object whose relations may
                        // need loading.
                        targetInfoObjectId = relations.ToList()[0].Target.InfoObjectId;
                    }
                    // Reset so that the lookup near the end reads the dictionary again after
                    // relations may have been populated.
                    relations = null;
                }
            }
            if (targetInfoObjectId == 0) //DIDN'T FIND IT IN THE RELATIONS DICT, CHECK IF THE SECOND DICT HAS IT; THIS WILL OCCUR
            {                         //WHEN A NEW TOPIC IS ADDED AND ADDED TO THE DATABASE
                if (relationsByParentContextIdDeserializedDict != null && relationsByParentContextIdDeserializedDict.Count > 0)
                {
                    if (relationsByParentContextIdDeserializedDict.TryGetValue(parentContextRelationId, out deserializedRelations))
                    {
                        if (deserializedRelations != null && deserializedRelations.Count > 0)
                        {
                            // Relations not yet turned into objects carry only the target id,
                            // which is enough to find the parent's data reference.
                            targetInfoObjectId = deserializedRelations.ToList()[0].TargetId;
                        }
                    }
                }
            }
            if (targetInfoObjectId == 0) //still could not find it, return empty
            {
                // This early return, like every other exit, lowers the count raised at entry.
                if (isUserRequestingData)
                {
                    DataManager.Instance.DecramentUserDataRequests();
                }
                return infoObjects;
            }
            if (targetInfoObjectId > 0 && dataRefsByIdDict.TryGetValue(targetInfoObjectId, out targetDataRef))
            {
                if (!targetDataRef.RelationsArePopulated)
                {
                    //This means that another thread has a lock and is busy writing data...so we need to wait until it is done to read and write
                    if (DataManager.Instance.ThreadWritingDataID > 0 && DataManager.Instance.ThreadWritingDataID != Thread.CurrentThread.ManagedThreadId)
                    {
                        // Waits only when a different managed thread holds the write; the thread
                        // that holds it carries on, so a writer never waits on itself here.
                        DataManager.Instance.WaitWhileThreadWritingData();
                    }
                    // Loads the target's relations in the context of contextPath and
                    // parentContextRelationId, so that the lookup below can find the children.
                    PopulateRelationsForDataReferenceOrObject(targetDataRef, 0, contextPath, false, parentContextRelationId, true, isUserRequestingData);
                }
            }
            else if (parentContextRelationId > 0 || targetInfoObjectId > 0)
            {
                //DELETED KEYS CAN BE A REASON FOR THIS!
                if (isUserRequestingData)
                {
                    DataManager.Instance.DecramentUserDataRequests();
                }
                // targetInfoObjectId is nonzero by now, so any id missing from dataRefsByIdDict
                // leads to this exception, which is traced and rethrown after the count is
                // lowered.
                Exception ex = new Exception("Expected data reference object not found in dictionary. ID=" + parentContextRelationId);
                FileOperationsCommon.TraceException(ex, MethodBase.GetCurrentMethod().Name);
                throw ex;
            }
            // A parent context relation id of 0 skips this block, and an empty list is returned.
            if (parentContextRelationId > 0 && relationsByParentContextIdDict.TryGetValue(parentContextRelationId, out relations))
            {
                if (deletingData) WaitForDataDeleteToFinish();
                if (relations != null)
                {
                    InfoObjectRalvotro infoObj;
                    //TEST ONLY: //AZDX
                    foreach (Relation rel in relations.ToList())
                    {
                        // An exact, case-sensitive name match. The first such child is placed
                        // ahead of the sorted rest and the loop stops, so any further Summary
                        // Items child appears in neither list.
                        if (rel.Source.IsTopic && rel.Source.CurrentValue == "Summary Items")
                        {
                            infoObj = null;
                            if (rel.Source.IsItem)
                            {
                                infoObj = ObjectCloning.CopyItem((Item)rel.Source);
                            }
                            else
                            {
                                infoObj = ObjectCloning.CopyTopic(rel.Source);
                            }
                            if (infoObj.Relations.Count == 0)
                            {
                                infoObj.Relations.Add(ObjectCloning.CopyRelation(rel));
                            }
                            infoObjects.Add(infoObj);
                            break;
                        }
                    }
                    if (deletingData) WaitForDataDeleteToFinish();
                    //END TEST AZDX
                    List<InfoObjectRalvotro> sortList = new List<InfoObjectRalvotro>(10);
                    // A second snapshot taken after another delete wait; children whose source is
                    // not a topic are not returned.
                    foreach (Relation rel in relations.ToList())
                    {
                        if (rel.Source.IsTopic && rel.Source.CurrentValue != "Summary Items")
                        {
                            infoObj = null;
                            if (rel.Source.IsItem)
                            {
                                infoObj = ObjectCloning.CopyItem((Item)rel.Source);
                            }
                            else
                            {
                                infoObj = ObjectCloning.CopyTopic(rel.Source);
                            }
                            if (infoObj.Relations.Count == 0)
                            {
                                infoObj.Relations.Add(ObjectCloning.CopyRelation(rel));
                            }
                            sortList.Add(infoObj);
                        }
                    }
                    // Only the children after the Summary Items entry are sorted, so that entry
                    // stays first whichever order is chosen.
                    if (useCustomOrder)
                    {
                        sortList.Sort(new SortInfoObjectByCustomOrderAsc());
                    }
                    else
                    {
                        sortList.Sort(new SortInfoObjectByNameAsc());
                    }
                    foreach (InfoObjectRalvotro infoObjSorted in sortList)
                    {
                        infoObjects.Add(infoObjSorted);
                    }
                }
            }
            if (isUserRequestingData)
            {
                DataManager.Instance.DecramentUserDataRequests();
            }
            return infoObjects;
        }

        /// <summary>
        /// Returns the data reference's Relations collection after loading it if needed, or null
        /// when the id is unknown. Population here passes 0 for the context relation id and no
        /// context path, so all of the object's relations are asked for.
        /// </summary>
        public ICollection<Relation> GetAllRelationsForObject(UInt32 infoObjectId, bool isUserRequestingData)
        {
            ICollection<Relation> relations = null;
            DataReference dataRef = null;
            if (isUserRequestingData)
            {
                DataManager.Instance.IncrementUserDataRequests();
            }
            else
            {
                DataManager.Instance.WaitWhileUsersGetData();
            }
            if (dataRefsByIdDict.TryGetValue(infoObjectId, out dataRef))
            {
                if (!dataRef.RelationsArePopulated)
                {
                    PopulateRelationsForDataReferenceOrObject(dataRef, 0, null, false, 0, true, isUserRequestingData);
                }
                relations = dataRef.Relations;
            }
            if (isUserRequestingData)
            {
                DataManager.Instance.DecramentUserDataRequests();
            }
            return relations;
        }

        /// <summary>
        /// Builds one RelationalContext for each loaded relation and each relation recorded as
        /// deserialized with this object as source. Each entry carries the object's name, the
        /// relation's ContextPath and whether it is a topic relation. Relations are not populated
        /// first, so an unloaded object reports only its deserialized ones. Returns null for an
        /// unknown id, and the user-request count is not touched.
        /// </summary>
        public ICollection<RelationalContext> GetAllRelationalContextsForObject(UInt32 infoObjectId)
        {
            ICollection<RelationalContext> relationalContext = null;
            DataReference dataRef = null;
            if (dataRefsByIdDict.TryGetValue(infoObjectId, out dataRef))
            {
                // Example: 3 loaded relations and 2 deserialized ones give a capacity of 6 and 5
                // entries.
                int initialCapacity = 1;
                if (dataRef.Relations != null) initialCapacity += dataRef.Relations.Count;
                if (dataRef.DeserializedAsSourceRelations != null) initialCapacity += dataRef.DeserializedAsSourceRelations.Count;
                relationalContext = new List<RelationalContext>(initialCapacity);
                RelationalContext item;
                if (dataRef.Relations != null && dataRef.Relations.Count > 0)
                {
                    foreach (Relation rel in dataRef.GetRelationsAsListCopy())
                    {
                        item = new RelationalContext();
                        item.Name = dataRef.Name;
                        item.ContextPath = rel.ContextPath;
                        item.IsTopicRelation = rel.Source.IsTopic;
                        relationalContext.Add(item);
                    }
                }
                if (dataRef.DeserializedAsSourceRelations != null && dataRef.DeserializedAsSourceRelations.Count > 0)
                {
                    foreach (DeserializedRelation rel in dataRef.DeserializedAsSourceRelations.ToList())
                    {
                        item = new RelationalContext();
                        item.Name = dataRef.Name;
                        item.ContextPath = rel.ContextPath;
                        item.IsTopicRelation = rel.IsTopicRelation;
                        relationalContext.Add(item);
                    }
                }
            }
            return relationalContext;
        }

        /// <summary>
        /// Loads relations for the given context if needed, then asks the data reference for an
        /// info object in that context and returns its first relation. An unknown id returns null
        /// without a trace; a known id with no relation in that context is traced and also returns
        /// null.
        /// </summary>
        public Relation GetContextRelationForObject(UInt32 infoObjectId, UInt32 contextRelationId, bool isUserRequestingData)
        {
            Relation relation = null;
            DataReference dataRef = null;
            if (isUserRequestingData)
            {
                DataManager.Instance.IncrementUserDataRequests();
            }
            else
            {
                DataManager.Instance.WaitWhileUsersGetData();
            }
            if (dataRefsByIdDict.TryGetValue(infoObjectId, out dataRef))
            {
                if (!dataRef.RelationsArePopulated)
                {
                    PopulateRelationsForDataReferenceOrObject(dataRef, 0, null, false, contextRelationId, false, isUserRequestingData);
                }
                InfoObjectRalvotro infoObj = dataRef.AsInfoObject(contextRelationId, 0, false, isUserRequestingData);
                if (infoObj != null && infoObj.Relations != null && infoObj.Relations.Count > 0)
                {
                    relation = infoObj.Relations.ToList()[0];
                }
                else
                {
                    FileOperationsCommon.TraceException(new Exception("Could not find relation for object when it should exist."), MethodBase.GetCurrentMethod().Name);
                }
            }
            if (isUserRequestingData)
            {
                DataManager.Instance.DecramentUserDataRequests();
            }
            return relation;
        }

        /// <summary>
        /// Maps an entry id to an info object id, then to its data reference, and builds the item
        /// from it. A null or empty id, or a miss in either dictionary, returns null.
        /// </summary>
        public Item GetOutlookItemBasedOnEntryId(string entryId)
        {
            if (!string.IsNullOrEmpty(entryId))
            {
                UInt32 infoObjId = 0;
                if (outlookEntryIdDict.TryGetValue(entryId, out infoObjId))
                {
                    DataReference dataRef = null;
                    if (dataRefsByIdDict.TryGetValue(infoObjId, out dataRef))
                    {
                        return dataRef.AsItem(0, 0, false);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up the data reference by the path wrapped in AkinString, whose equality rules
        /// decide how paths match. Unless ignoreFileNotExists is set, a scanned file missing on
        /// disk is checked for keywords to transfer, deleted from the data with its nearest
        /// existing ancestor queued for rescanning, traced, and reported as null. This lookup can
        /// therefore change the stored data.
        /// </summary>
        public Item GetItemBasedOnFilePath(string filePath, bool ignoreFileNotExists, bool isUserRequestingData)
        {
            Item item = null;
            DataReference dataRef = null;
            
            if (dataRefsByNameOrPathDict.TryGetValue(new AkinString(filePath), out dataRef))
            {
                item = dataRef.AsItem(0, 0, false);
                if (item != null && item.IsScannedFile && !ignoreFileNotExists && !FileOperationsCommon.GetFileDirPathExists(item.FilePath, isForFile: true))
                {
                    AddExistingAncestorDirectoryToScanJob(item.FilePath, true);

                    //POSSIBLY CHECK FOR KEYWORD FILES HERE, OR DELETE FILES, ETC ON RUNNING SCAN CYCLE!
                    CheckObjectForKeywordsToTransferAndAutoRepair(item, null);

                    // The delete uses the dictionary key computed from the item, and runs only
                    // after the keyword check has had the item to work with.
                    DeleteItemFully(GetDataRefDictionaryLookupKeyName(item, null), isUserRequestingData);
                    FileOperationsCommon.TraceOperation(DateTime.Now, "Deleted file because not exists in DataManager.GetItemBasedOnFilePath: "
                        + item.CurrentValue + " FilePath:" + item.FilePath);
                    item = null;
                }
            }
            
            return item;
        }

        /// <summary>
        /// Wraps the id in a one-element list and returns the first item that GetItemsBasedOnIdList
        /// gives back, or null. Relations are populated on request, and the excluded types are
        /// built from GlobalsAkin.InfoTypesMap.
        /// </summary>
        public Item GetItemById(UInt32 infoObjectId, UInt32 parentContextRelationId, bool isUserRequestingData)
        {
            ICollection<UInt32> infoObjIds = new List<UInt32>() { infoObjectId };

            ICollection<Item> items = GetItemsBasedOnIdList(infoObjectIds: infoObjIds, 
                                                            parentContextRelationId: parentContextRelationId, 
                                                            excludedItemTypes: new InformationTypesSpecification(GlobalsAkin.InfoTypesMap), 
                                                            tryPopulateRelations: true, 
                                                            isUserRequestingData);
            if (items != null && items.Count > 0)
            {
                return items.ToList()[0];
            }
            return null;
        }
    }
}
