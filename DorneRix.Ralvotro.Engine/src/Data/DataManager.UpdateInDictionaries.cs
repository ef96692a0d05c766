/*
 * Keeps the in-memory relation dictionaries consistent when one relation is replaced or deleted.
 * UpdateOrDeleteInDictionariesAll searches for the relation id in five lookups: the source and
 * target DataReferences by id, the same two by name or path key, and the collection grouped under
 * the parent context id. In each lookup it applies the same topic-directory rule to decide whether
 * a matching entry is removed. In update mode it then adds the supplied replacement, and it
 * deletes any DataReference left with neither live nor deserialized relations. Most steps first
 * wait for a running database save, and deletingData is set for the duration.
 * UpdateRelationsTablePropertiesForObject copies an object's changed properties into the relations
 * of its own DataReference through UpdateInMemoryRelationUsingObject, tracing an exception where
 * an expected reference or relation is missing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.ServiceModel;
using System.Timers;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.SearchMatch;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using DorneRix.Ralvotro.WCFOutlookService;
using System.Windows.Forms;
using System.Linq;
using DorneRix.Ralvotro.WCFSharedContracts;
using System.Collections;
using DorneRix.Ralvotro.CommonTypes;


namespace DorneRix.Ralvotro.Engine.Data
{
	public sealed partial class DataManager
	{
		#region Migrate Runtime Data

        #region Internal Methods
        /// <summary>
        /// Removes every in-memory copy of relation relationId reachable from the source, the
        /// target and the parent context, or with deleteOnly false replaces each one.
        /// populatedRelationToUpdate goes into live Relation collections and desRelationToUpdate
        /// into deserialized lists. A null populatedRelationToUpdate sends both source lookups to
        /// the deserialized lists, skips both target lookups and selects the deserialized
        /// parent-context collection. The result is true only when deleteOnly is set and, after a
        /// matching entry is handled, the source's id-keyed DataReference has no live and no
        /// deserialized relations left.
        /// </summary>
        private bool UpdateOrDeleteInDictionariesAll(bool sourceIsScannedDir, string sourceName, string targetName, 
            bool sourceIsTopic, bool sourceIsItem, bool targetIsTopic, bool targetIsItem,
            string sourceFilePath, string targetFilePath,uint sourceInfoObjectId, 
            uint targetInfoObjectId, uint relationId, uint parentContextRelationId, bool deleteOnly,
            string topicDirectoryPath = null, Relation populatedRelationToUpdate = null, 
                DeserializedRelation desRelationToUpdate = null)
        {
            // Only the source-by-id step sets this flag; it is returned unchanged by the other
            // steps.
            bool deleteRelated = false;
            //For processing these items both as a source and a target, 
            //We need to be dealing with DataReferences not InfoObjects
            //because some InfoObjects are so big, they are purged from the cache;
            //the DataReference will always have the required properties...
            
                
            if (savingDatabase)
            {
                // Blocks until any running database save finishes before the dictionaries are
                // touched. savingDatabase is read afresh before almost every later removal,
                // addition or path edit, so the same wait recurs throughout the method.
                this.WaitForDatabaseSaveToComplete();
            }
            // Set for the whole method and cleared just before the return.
            this.deletingData = true;
            
            // One variable is reused for each DataReference visited: the source by id, the target
            // by id, the source by name, then the target by name.
            DataReference drSourceTemp = null;
            bool isTopicRoot = false;
            bool isItemRoot = false;

            // A root topic is detected when a top-level self-relation is being deleted. For
            // example, sourceInfoObjectId 7, targetInfoObjectId 7, parentContextRelationId 0,
            // sourceIsTopic true and deleteOnly true give isTopicRoot true. Any non-zero parent
            // context, or update mode, leaves it false.
            if (deleteOnly)
            {
                if (sourceIsTopic && sourceInfoObjectId == targetInfoObjectId && parentContextRelationId == 0)
                {
                    isTopicRoot = true;
                }
            }
            // The same test for items. Both root flags can be true at once when the source is
            // flagged as both topic and item.
            if (deleteOnly)
            {
                if (sourceIsItem && sourceInfoObjectId == targetInfoObjectId && parentContextRelationId == 0)
                {
                    isItemRoot = true;
                }
            }
            
            // First lookup: the source's DataReference keyed by InfoObjectId. A root delete also
            // clears the reference's own root flags before its relations are edited.
            if (this.dataRefsByIdDict.TryGetValue(sourceInfoObjectId, out drSourceTemp))
            {
                if (isTopicRoot)
                {
                    drSourceTemp.IsRootTopic = false;
                }
                if (isItemRoot)
                {
                    drSourceTemp.IsRootItem = false;
                }
                
                if (savingDatabase)
                {
                    this.WaitForDatabaseSaveToComplete();
                }
                // Live Relation objects are edited only when a replacement was supplied and the
                // reference has a Relations collection; otherwise its deserialized relations are
                // edited. The loop walks the list from GetRelationsAsListCopy, so RemoveRelation
                // and AddRelation can change the reference's collection during the iteration.
                if (populatedRelationToUpdate != null && drSourceTemp.Relations != null)
                {
                    //We also use this method to actually update relations - not just delete them;
                    //and firstly we try to update them;

                    foreach (var r in drSourceTemp.GetRelationsAsListCopy())
                    {
                        if (savingDatabase)
                        {
                            this.WaitForDatabaseSaveToComplete();
                        }
                        // Only entries with the requested relation id are changed. Every entry,
                        // matching or not, still reaches the root-flag check at the end of the
                        // loop body.
                        if (r.RelationId == relationId)
                        {
                            // Defaults to delete. When topicDirectoryPath is null or empty, every
                            // matching entry is removed; otherwise the rule below can keep it.
                            bool deleteRelation = true;

                            //Keep the definitely-not-empty root topic referenced in the Data Tag directories..
                            if (!string.IsNullOrEmpty(topicDirectoryPath))
                            {
                                // Rule for a pure topic source (topic but not item): any stored
                                // directory path containing topicDirectoryPath is a match,
                                // compared case-insensitively as a substring. With more than one
                                // path, the matching path is dropped and the relation kept; with
                                // exactly one, the relation is deleted; with no match, it is kept.
                                // Example: paths C:\Docs\A and C:\Docs\B with topicDirectoryPath
                                // c:\docs\a drops C:\Docs\A and keeps the relation. Because
                                // Contains matches substrings, C:\Docs\AB also matches C:\Docs\A.
                                if (r.Source.IsTopic && !r.Source.IsItem)
                                {
                                    if (r.Source.TopicDirectoryPaths != null && r.Source.TopicDirectoryPaths.Count > 0)
                                    {
                                        bool foundMatch = false;
                                        // Iterates a snapshot because matching paths are removed
                                        // from the live list, but Count is read from the live
                                        // list. With paths C:\Docs\A and C:\Docs\A\Sub and
                                        // topicDirectoryPath C:\Docs\A, the first match sees count
                                        // 2, removes itself and keeps the relation. The second
                                        // match then sees count 1 and sets deleteRelation back to
                                        // true.
                                        foreach (var tdp in r.Source.TopicDirectoryPaths.ToList())
                                        {
                                            if (!String.IsNullOrEmpty(tdp)
                                                && tdp.ToUpperInvariant().Contains(
                                                    topicDirectoryPath.ToUpperInvariant()))
                                            {
                                                foundMatch = true;
                                                if (r.Source.TopicDirectoryPaths.Count > 1)
                                                {
                                                    deleteRelation = false;
                                                    if (savingDatabase)
                                                    {
                                                        this.WaitForDatabaseSaveToComplete();
                                                    }
                                                    r.Source.TopicDirectoryPaths.Remove(tdp);
                                                }
                                                else if (r.Source.TopicDirectoryPaths.Count == 1)
                                                {
                                                    deleteRelation = true;
                                                }
                                            }
                                        }
                                        // When the path list is non-empty but none of its paths
                                        // contain topicDirectoryPath, the relation is kept
                                        // untouched.
                                        if (!foundMatch)
                                        {
                                            deleteRelation = false;
                                        }
                                    }
                                    else
                                    {
                                        // A topic with no directory paths at all is removed only
                                        // when its source is a scanned directory.
                                        if (!r.Source.IsScannedDir)
                                        {
                                            deleteRelation = false;
                                        }
                                    }
                                }
                                else
                                {
                                    // Item and other non-topic sources are kept unless their own
                                    // FilePath contains topicDirectoryPath. For example,
                                    // C:\Docs\A\x.txt contains C:\DOCS\A once both are
                                    // upper-cased, so the deletion stands.
                                    if (!(r.Source.FilePath.ToUpperInvariant().Contains(topicDirectoryPath.ToUpperInvariant())))
                                    {
                                        deleteRelation = false;
                                    }
                                }
                            }


                            // In update mode the old entry is always removed so the replacement
                            // can take its place; in delete mode it is removed only when the rule
                            // above allowed it.
                            if (!deleteOnly || deleteRelation)
                            {
                                if (savingDatabase)
                                {
                                    this.WaitForDatabaseSaveToComplete();
                                }
                                drSourceTemp.RemoveRelation(r);
                                // When the removed entry carried IsFirstRelation, the flag is set
                                // on the element at index 0 of a fresh copy of the remaining
                                // relations.
                                if (r.IsFirstRelation && drSourceTemp.Relations.Count > 0)
                                {
                                    drSourceTemp.GetRelationsAsListCopy()[0].IsFirstRelation = true;
                                }
                            }
                            // deleteRelated is set only when this reference is now without
                            // deserialized and live relations. If the rule kept the entry,
                            // Relations still holds it and the flag stays false.
                            if (deleteOnly)
                            {
                                if (drSourceTemp.DeserializedAsSourceRelations == null || drSourceTemp.DeserializedAsSourceRelations.Count == 0)
                                {
                                    if (drSourceTemp.Relations == null || drSourceTemp.Relations.Count == 0)
                                    {
                                        deleteRelated = true;
                                    }
                                }
                            }
                            // Update mode: each matched entry, already removed above, is replaced
                            // by populatedRelationToUpdate. Entries added here are not revisited
                            // because the loop walks the earlier copy.
                            if (!deleteOnly)
                            {
                                //add the update to the relations...
                                if (savingDatabase)
                                {
                                    this.WaitForDatabaseSaveToComplete();
                                }
                                drSourceTemp.AddRelation(populatedRelationToUpdate);
                            }
                            // Outside a root-topic delete the loop ends at the first match, so at
                            // most one entry is changed.
                            if (!(isTopicRoot))
                            {
                                //Root topic relations can have > 1 relation with the same ID...
                                break;
                            }
                        }
                        // This check runs for every entry in the copy, matching or not; any
                        // relation whose source is the root object also has IsRootTopic cleared.
                        if (isTopicRoot && r.Source.InfoObjectId == sourceInfoObjectId)
                        {
                            r.Source.IsRootTopic = false;
                        }
                    }
                }
                else
                {
                    // Deserialized branch: the same rule applies, but entries are matched by Id.
                    // The scanned-directory and file-path tests use the sourceIsScannedDir and
                    // sourceFilePath arguments instead of the relation's own source.
                    if (drSourceTemp.DeserializedAsSourceRelations != null && drSourceTemp.DeserializedAsSourceRelations.Count > 0)
                    {
                        // ToList snapshot, since matching entries are removed from and added to
                        // DeserializedAsSourceRelations inside the loop.
                        foreach (var r in drSourceTemp.DeserializedAsSourceRelations.ToList())
                        {
                            if (savingDatabase)
                            {
                                this.WaitForDatabaseSaveToComplete();
                            }
                            if (r.Id == relationId)
                            {
                                bool deleteRelation = true;

                                //Keep the definitely-not-empty root topic referenced in the Data Tag directories..
                                if (!string.IsNullOrEmpty(topicDirectoryPath))
                                {
                                    if (r.IsTopicRelation && !r.IsItem)
                                    {
                                        // Null or empty path lists fall through to the
                                        // scanned-directory test on the caller's flag.
                                        if (r.TopicDirectoryPaths != null && r.TopicDirectoryPaths.Count > 0)
                                        {
                                            bool foundMatch = false;
                                            foreach (var tdp in r.TopicDirectoryPaths.ToList())
                                            {
                                                if (!String.IsNullOrEmpty(tdp)
                                                    && tdp.ToUpperInvariant().Contains(
                                                        topicDirectoryPath.ToUpperInvariant()))
                                                {
                                                    foundMatch = true;
                                                    // As in the live branch, Count is read live, so a
                                                    // second matching path in the same list can switch
                                                    // deleteRelation back to true after the first path
                                                    // has been removed.
                                                    if (r.TopicDirectoryPaths.Count > 1)
                                                    {
                                                        deleteRelation = false;
                                                        if (savingDatabase)
                                                        {
                                                            this.WaitForDatabaseSaveToComplete();
                                                        }
                                                        r.TopicDirectoryPaths.Remove(tdp);
                                                    }
                                                    else if (r.TopicDirectoryPaths.Count == 1)
                                                    {
                                                        deleteRelation = true;
                                                    }
                                                }
                                            }
                                            if (!foundMatch)
                                            {
                                                deleteRelation = false;
                                            }
                                        }
                                        else
                                        {
                                            // Here the caller's sourceIsScannedDir decides, not a
                                            // property stored on the relation.
                                            if (!sourceIsScannedDir)
                                            {
                                                deleteRelation = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A null sourceFilePath skips this test and leaves
                                        // deleteRelation true.
                                        if (sourceFilePath != null && !(sourceFilePath.ToUpperInvariant().Contains(topicDirectoryPath.ToUpperInvariant())))
                                        {
                                            deleteRelation = false;
                                        }
                                    }
                                }


                                if (!deleteOnly || deleteRelation)
                                {
                                    if (savingDatabase)
                                    {
                                        this.WaitForDatabaseSaveToComplete();
                                    }
                                    drSourceTemp.DeserializedAsSourceRelations.Remove(r);
                                    // When the removed entry was flagged as first, the flag is set
                                    // on the element at index 0 of a list made from the remaining
                                    // deserialized relations.
                                    if (r.IsFirstRelation && drSourceTemp.DeserializedAsSourceRelations.Count > 0)
                                    {
                                        drSourceTemp.DeserializedAsSourceRelations.ToList()[0].IsFirstRelation = true;
                                    }
                                }
                                // deleteRelated is set once the deserialized list is empty and the
                                // reference holds no live relations either.
                                if (deleteOnly && drSourceTemp.DeserializedAsSourceRelations.Count == 0)
                                {
                                    if (drSourceTemp.Relations == null || drSourceTemp.Relations.Count == 0)
                                    {
                                        deleteRelated = true;
                                    }
                                }
                                if (!deleteOnly)
                                {
                                    //add the update to the relations...
                                    if (savingDatabase)
                                    {
                                        this.WaitForDatabaseSaveToComplete();
                                    }
                                    // The deserialized replacement goes into the same list that
                                    // the old entry was removed from.
                                    drSourceTemp.DeserializedAsSourceRelations.Add(desRelationToUpdate);
                                }
                                if (!(isTopicRoot))
                                {
                                    //Root topic relations can have > 1 relation with the same ID...
                                    break;
                                }
                            }
                        }
                    }
                }
                // After either branch, a reference left with no live and no deserialized relations
                // is removed as a whole through DeleteDataReference; for example, a reference
                // whose only relation was just deleted.
                if (drSourceTemp.Relations == null || (drSourceTemp.Relations != null && drSourceTemp.Relations.Count == 0))
                {
                    if (drSourceTemp.DeserializedAsSourceRelations == null || (drSourceTemp.DeserializedAsSourceRelations != null && drSourceTemp.DeserializedAsSourceRelations.Count == 0))
                    {
                        if (savingDatabase)
                        {
                            this.WaitForDatabaseSaveToComplete();
                        }
                        DeleteDataReference(drSourceTemp);
                    }
                }
            }
            // Second lookup: the target's DataReference by id, visited only when a live
            // replacement exists, even in delete mode. From here on drSourceTemp holds the target,
            // and only its live Relations are searched.
            if (populatedRelationToUpdate != null && this.dataRefsByIdDict.TryGetValue(targetInfoObjectId, out drSourceTemp))
            {
                if (savingDatabase)
                {
                    this.WaitForDatabaseSaveToComplete();
                }
                //We need to be dealing with DataReferences not InfoObjects
                //because some InfoObjects are so big, they are purged from the cache;
                //the DataReference will always have the required properties...
                foreach (var r in drSourceTemp.GetRelationsAsListCopy())
                {
                    if (savingDatabase)
                    {
                        this.WaitForDatabaseSaveToComplete();
                    }
                    // Only the first entry with this id is handled: there is no root-topic
                    // continuation and no IsFirstRelation handover on the target side.
                    if (r.RelationId == relationId)
                    {
                        bool deleteRelation = true;

                        //Keep the definitely-not-empty root topic referenced in the Data Tag directories..
                        if (!string.IsNullOrEmpty(topicDirectoryPath))
                        {
                            // Same topic-directory rule as for the source, applied to the
                            // relation's own Source object.
                            if (r.Source.IsTopic && !r.Source.IsItem)
                            {
                                if (r.Source.TopicDirectoryPaths != null && r.Source.TopicDirectoryPaths.Count > 0)
                                {
                                    bool foundMatch = false;
                                    if (savingDatabase)
                                    {
                                        this.WaitForDatabaseSaveToComplete();
                                    }
                                    foreach (var tdp in r.Source.TopicDirectoryPaths.ToList())
                                    {
                                        if (!String.IsNullOrEmpty(tdp)
                                            && tdp.ToUpperInvariant().Contains(topicDirectoryPath.ToUpperInvariant()))
                                        {
                                            foundMatch = true;
                                            if (r.Source.TopicDirectoryPaths.Count > 1)
                                            {
                                                deleteRelation = false;
                                                if (savingDatabase)
                                                {
                                                    this.WaitForDatabaseSaveToComplete();
                                                }
                                                r.Source.TopicDirectoryPaths.Remove(tdp);
                                            }
                                            else if (r.Source.TopicDirectoryPaths.Count == 1)
                                            {
                                                deleteRelation = true;
                                            }
                                        }
                                    }
                                    if (!foundMatch)
                                    {
                                        deleteRelation = false;
                                    }
                                }
                                else
                                {
                                    if (!r.Source.IsScannedDir)
                                    {
                                        deleteRelation = false;
                                    }
                                }
                            }
                            else
                            {
                                if (!(r.Source.FilePath.ToUpperInvariant().Contains(topicDirectoryPath.ToUpperInvariant())))
                                {
                                    deleteRelation = false;
                                }
                            }
                        }

                        // The removal condition is the same as for the source: always in update
                        // mode, only if the rule allows in delete mode.
                        if (!deleteOnly || deleteRelation)
                        {
                            if (savingDatabase)
                            {
                                this.WaitForDatabaseSaveToComplete();
                            }
                            drSourceTemp.RemoveRelation(r);
                        }
                        // Delete mode stops after the first match, whether or not the entry was
                        // actually removed.
                        if (deleteOnly)
                        {
                            break;//No point going on;
                        }
                        else
                        {
                            if (savingDatabase)
                            {
                                this.WaitForDatabaseSaveToComplete();
                            }
                            // Update mode has already removed the old entry, so
                            // populatedRelationToUpdate takes its place before the loop ends.
                            drSourceTemp.AddRelation(populatedRelationToUpdate);
                            break;//No point going on;
                        }
                    }
                }
                // Same cleanup as for the source: an emptied target reference is deleted.
                if (drSourceTemp.Relations == null || drSourceTemp.Relations.Count == 0)
                {
                    if (drSourceTemp.DeserializedAsSourceRelations == null || drSourceTemp.DeserializedAsSourceRelations.Count == 0)
                    {
                        if (savingDatabase)
                        {
                            this.WaitForDatabaseSaveToComplete();
                        }
                        DeleteDataReference(drSourceTemp);
                    }
                }
            }
            //Stop Relation from being In the File as a Source (Don't delete file if this is the case)
            string tableName = sourceFilePath; //File Names are the Keys in the Dictionary..;
            // Third lookup: the source again, this time through dataRefsByNameOrPathDict.
            // File-based objects are keyed by sourceFilePath; a pure topic is keyed instead by the
            // name-derived key from GetDataRefDictionaryLookupKeyName.
            if (sourceIsTopic && !sourceIsItem)
            {
                tableName = GetDataRefDictionaryLookupKeyName(sourceName, true);
            }
            // The key is wrapped in AkinString, the key type of this dictionary; when the key is
            // not present this whole step is skipped.
            if (dataRefsByNameOrPathDict.TryGetValue(new AkinString(tableName), out drSourceTemp))
            {

                // The root flags computed at the start are cleared on this reference as well.
                if (isTopicRoot)
                {
                    drSourceTemp.IsRootTopic = false;
                }
                if (isItemRoot)
                {
                    drSourceTemp.IsRootItem = false;
                }
                //We need to be dealing with DataReferences not InfoObjects
                //because some InfoObjects are so big, they are purged from the cache;
                //the DataReference will always have the required properties...
                if (savingDatabase)
                {
                    this.WaitForDatabaseSaveToComplete();
                }
                // Same choice between live and deserialized entries, and the same topic-directory
                // rule, as the id-keyed source step. Unlike that step, this live branch neither
                // moves IsFirstRelation nor sets deleteRelated.
                if (populatedRelationToUpdate != null && drSourceTemp.Relations != null)
                {
                    //We also use this method to actually update relations - not just delete them;
                    //and firstly we try to update them;

                    foreach (var r in drSourceTemp.GetRelationsAsListCopy())
                    {
                        if (savingDatabase)
                        {
                            this.WaitForDatabaseSaveToComplete();
                        }
                        if (r.RelationId == relationId)
                        {
                            bool deleteRelation = true;

                            //Keep the definitely-not-empty root topic referenced in the Data Tag directories..
                            if (!string.IsNullOrEmpty(topicDirectoryPath))
                            {
                                if (r.Source.IsTopic && !r.Source.IsItem)
                                {
                                    if (r.Source.TopicDirectoryPaths != null && r.Source.TopicDirectoryPaths.Count > 0)
                                    {
                                        bool foundMatch = false;
                                        foreach (var tdp in r.Source.TopicDirectoryPaths.ToList())
                                        {
                                            if (!String.IsNullOrEmpty(tdp)
                                                && tdp.ToUpperInvariant().Contains(
                                                    topicDirectoryPath.ToUpperInvariant()))
                                            {
                                                foundMatch = true;
                                                if (r.Source.TopicDirectoryPaths.Count > 1)
                                                {
                                                    deleteRelation = false;
                                                    if (savingDatabase)
                                                    {
                                                        this.WaitForDatabaseSaveToComplete();
                                                    }
                                                    r.Source.TopicDirectoryPaths.Remove(tdp);
                                                }
                                                else if (r.Source.TopicDirectoryPaths.Count == 1)
                                                {
                                                    deleteRelation = true;
                                                }
                                            }
                                        }
                                        if (!foundMatch)
                                        {
                                            deleteRelation = false;
                                        }
                                    }
                                    else
                                    {
                                        if (!r.Source.IsScannedDir)
                                        {
                                            deleteRelation = false;
                                        }
                                    }
                                }
                                else
                                {
                                    if (!(r.Source.FilePath.ToUpperInvariant().Contains(topicDirectoryPath.ToUpperInvariant())))
                                    {
                                        deleteRelation = false;
                                    }
                                }
                            }


                            if (!deleteOnly || deleteRelation)
                            {
                                if (savingDatabase)
                                {
                                    this.WaitForDatabaseSaveToComplete();
                                }
                                // Removal happens here under the usual condition: always when
                                // updating, otherwise only if the rule allows.
                                drSourceTemp.RemoveRelation(r);
                            }                            
                            if (!deleteOnly)
                            {
                                //add the update to the relations...
                                if (savingDatabase)
                                {
                                    this.WaitForDatabaseSaveToComplete();
                                }
                                // Each matched entry is replaced by the live replacement; a
                                // root-topic delete never reaches this line because deleteOnly is
                                // then true.
                                drSourceTemp.AddRelation(populatedRelationToUpdate);
                            }
                            if (!(isTopicRoot))
                            {
                                //Root topic relations can have > 1 relation with the same ID...
                                break;
                            }
                        }
                        // Clears IsRootTopic on every entry whose source is the root object, as in
                        // the id-keyed pass.
                        if (isTopicRoot && r.Source.InfoObjectId == sourceInfoObjectId)
                        {
                            r.Source.IsRootTopic = false;
                        }
                    }
                }
                else
                {
                    // Deserialized branch of the name-keyed pass; it mirrors the id-keyed branch,
                    // including the IsFirstRelation handover, but never sets deleteRelated.
                    if (drSourceTemp.DeserializedAsSourceRelations != null && drSourceTemp.DeserializedAsSourceRelations.Count > 0)
                    {
                        foreach (var r in drSourceTemp.DeserializedAsSourceRelations.ToList())
                        {
                            if (savingDatabase)
                            {
                                this.WaitForDatabaseSaveToComplete();
                            }
                            if (r.Id == relationId)
                            {
                                bool deleteRelation = true;

                                //Keep the definitely-not-empty root topic referenced in the Data Tag directories..
                                if (!string.IsNullOrEmpty(topicDirectoryPath))
                                {
                                    if (r.IsTopicRelation && !r.IsItem)
                                    {
                                        if (r.TopicDirectoryPaths != null && r.TopicDirectoryPaths.Count > 0)
                                        {
                                            bool foundMatch = false;
                                            foreach (var tdp in r.TopicDirectoryPaths.ToList())
                                            {
                                                if (!String.IsNullOrEmpty(tdp)
                                                    && tdp.ToUpperInvariant().Contains(
                                                        topicDirectoryPath.ToUpperInvariant()))
                                                {
                                                    foundMatch = true;
                                                    if (r.TopicDirectoryPaths.Count > 1)
                                                    {
                                                        deleteRelation = false;
                                                        if (savingDatabase)
                                                        {
                                                            this.WaitForDatabaseSaveToComplete();
                                                        }
                                                        r.TopicDirectoryPaths.Remove(tdp);
                                                    }
                                                    else if (r.TopicDirectoryPaths.Count == 1)
                                                    {
                                                        deleteRelation = true;
                                                    }
                                                }
                                            }
                                            if (!foundMatch)
                                            {
                                                deleteRelation = false;
                                            }
                                        }
                                        else
                                        {
                                            if (!sourceIsScannedDir)
                                            {
                                                deleteRelation = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // As before, a null sourceFilePath leaves the deletion in
                                        // place.
                                        if (sourceFilePath != null && !(sourceFilePath.ToUpperInvariant().Contains(topicDirectoryPath.ToUpperInvariant())))
                                        {
                                            deleteRelation = false;
                                        }
                                    }
                                }


                                if (!deleteOnly || deleteRelation)
                                {
                                    if (savingDatabase)
                                    {
                                        this.WaitForDatabaseSaveToComplete();
                                    }
                                    drSourceTemp.DeserializedAsSourceRelations.Remove(r);
                                    // Passes the first-relation flag to the element at index 0 of
                                    // a list made from the remaining deserialized entries, as in
                                    // the id-keyed pass.
                                    if (r.IsFirstRelation && drSourceTemp.DeserializedAsSourceRelations.Count > 0)
                                    {
                                        drSourceTemp.DeserializedAsSourceRelations.ToList()[0].IsFirstRelation = true;
                                    }
                                }
                                if (!deleteOnly)
                                {
                                    //add the update to the relations...
                                    if (savingDatabase)
                                    {
                                        this.WaitForDatabaseSaveToComplete();
                                    }
                                    drSourceTemp.DeserializedAsSourceRelations.Add(desRelationToUpdate);
                                }
                                if (!(isTopicRoot))
                                {
                                    //Root topic relations can have > 1 relation with the same ID...
                                    break;
                                }
                            }
                        }
                    }
                }
                
                // Cleanup of an emptied reference found by name or path.
                if (drSourceTemp.Relations == null || drSourceTemp.Relations.Count == 0)
                {
                    if (drSourceTemp.DeserializedAsSourceRelations == null || drSourceTemp.DeserializedAsSourceRelations.Count == 0)
                    {
                        if (savingDatabase)
                        {
                            this.WaitForDatabaseSaveToComplete();
                        }
                        DeleteDataReference(drSourceTemp);
                    }
                }
            }
            //We don't want to remove a relation when a new Parent has been assigned;
            //Simple way to replicate for now is to check if no update has been passed... 
            tableName = targetFilePath; //File Names are the Keys in the Dictionary..;
            // Fourth lookup: the target by name or path, only when a live replacement exists. It
            // is keyed by targetFilePath, or for a pure topic target by the name-derived key of
            // targetName.
            if (populatedRelationToUpdate != null)
            {
                if (targetIsTopic && !targetIsItem)
                {
                    tableName = GetDataRefDictionaryLookupKeyName(targetName, true);
                }
                if (this.dataRefsByNameOrPathDict.TryGetValue(new AkinString(tableName), out drSourceTemp))
                {
                    //We need to be dealing with DataReferences not InfoObjects
                    //because some InfoObjects are so big, they are purged from the cache;
                    //the DataReference will always have the required properties...
                    if (savingDatabase)
                    {
                        this.WaitForDatabaseSaveToComplete();
                    }
                    foreach (var r in drSourceTemp.GetRelationsAsListCopy())
                    {
                        if (savingDatabase)
                        {
                            this.WaitForDatabaseSaveToComplete();
                        }
                        // Handles the first matching entry only; the loop then ends in either
                        // mode.
                        if (r.RelationId == relationId)
                        {
                            bool deleteRelation = true;

                            //Keep the definitely-not-empty root topic referenced in the Data Tag directories..
                            if (!string.IsNullOrEmpty(topicDirectoryPath))
                            {
                                // The rule again inspects r.Source, the relation's source, even
                                // though this reference belongs to the target.
                                if (r.Source.IsTopic && !r.Source.IsItem)
                                {
                                    if (r.Source.TopicDirectoryPaths != null && r.Source.TopicDirectoryPaths.Count > 0)
                                    {
                                        bool foundMatch = false;
                                        foreach (var tdp in r.Source.TopicDirectoryPaths.ToList())
                                        {
                                            if (!String.IsNullOrEmpty(tdp)
                                                && tdp.ToUpperInvariant().Contains(
                                                    topicDirectoryPath.ToUpperInvariant()))
                                            {
                                                foundMatch = true;
                                                if (r.Source.TopicDirectoryPaths.Count > 1)
                                                {
                                                    deleteRelation = false;
                                                    if (savingDatabase)
                                                    {
                                                        this.WaitForDatabaseSaveToComplete();
                                                    }
                                                    r.Source.TopicDirectoryPaths.Remove(tdp);
                                                }
                                                else if (r.Source.TopicDirectoryPaths.Count == 1)
                                                {
                                                    deleteRelation = true;
                                                }
                                            }
                                        }
                                        if (!foundMatch)
                                        {
                                            deleteRelation = false;
                                        }
                                    }
                                    else
                                    {
                                        if (!r.Source.IsScannedDir)
                                        {
                                            deleteRelation = false;
                                        }
                                    }
                                }
                                else
                                {
                                    if (!(r.Source.FilePath.ToUpperInvariant().Contains(topicDirectoryPath.ToUpperInvariant())))
                                    {
                                        deleteRelation = false;
                                    }
                                }
                            }

                            // Removed when updating, or in delete mode when the rule allows.
                            if (!deleteOnly || deleteRelation)
                            {
                                if (savingDatabase)
                                {
                                    this.WaitForDatabaseSaveToComplete();
                                }
                                drSourceTemp.RemoveRelation(r);
                            }
                            if (deleteOnly)
                            {
                                break;//No point going on;
                            }
                            else
                            {
                                if (savingDatabase)
                                {
                                    this.WaitForDatabaseSaveToComplete();
                                }
                                // The replacement takes the old entry's place, and the loop stops.
                                drSourceTemp.AddRelation(populatedRelationToUpdate);
                                break;//No point going on;
                            }
                        }
                    }
                    // An emptied target reference found by name is deleted as well.
                    if (drSourceTemp.Relations == null || drSourceTemp.Relations.Count == 0)
                    {
                        if (drSourceTemp.DeserializedAsSourceRelations == null || drSourceTemp.DeserializedAsSourceRelations.Count == 0)
                        {
                            // DeleteDataReference waits for any database save itself, as the
                            // other removals do before theirs.
                            DeleteDataReference(drSourceTemp);
                        }
                    }
                }
            }

            // Fifth lookup: the relations grouped under parentContextRelationId. With a live
            // replacement the Relation collection is edited; otherwise the deserialized collection
            // is. A key that maps to null is skipped.
            if (populatedRelationToUpdate != null)
            {
                ICollection<Relation> relationTargetCollection = null;
                if (this.relationsByParentContextIdDict.TryGetValue(parentContextRelationId, out relationTargetCollection))
                {
                    if (savingDatabase)
                    {
                        this.WaitForDatabaseSaveToComplete();
                    }
                    if (relationTargetCollection != null)
                    {
                        // Iterates a snapshot so Remove and Add on the collection do not disturb
                        // the loop; only the first entry with relationId is handled.
                        foreach (var r in relationTargetCollection.ToList())
                        {
                            if (savingDatabase)
                            {
                                this.WaitForDatabaseSaveToComplete();
                            }
                            if (r.RelationId == relationId)
                            {
                                bool deleteRelation = true;

                                //Keep the definitely-not-empty root topic referenced in the Data Tag directories..
                                if (!string.IsNullOrEmpty(topicDirectoryPath))
                                {
                                    if (r.Source.IsTopic && !r.Source.IsItem)
                                    {
                                        if (r.Source.TopicDirectoryPaths != null && r.Source.TopicDirectoryPaths.Count > 0)
                                        {
                                            bool foundMatch = false;
                                            foreach (var tdp in r.Source.TopicDirectoryPaths.ToList())
                                            {
                                                if (!String.IsNullOrEmpty(tdp)
                                                    && tdp.ToUpperInvariant().Contains(
                                                        topicDirectoryPath.ToUpperInvariant()))
                                                {
                                                    foundMatch = true;
                                                    if (r.Source.TopicDirectoryPaths.Count > 1)
                                                    {
                                                        deleteRelation = false;
                                                        if (savingDatabase)
                                                        {
                                                            this.WaitForDatabaseSaveToComplete();
                                                        }
                                                        r.Source.TopicDirectoryPaths.Remove(tdp);
                                                    }
                                                    else if (r.Source.TopicDirectoryPaths.Count == 1)
                                                    {
                                                        deleteRelation = true;
                                                    }
                                                }
                                            }
                                            if (!foundMatch)
                                            {
                                                deleteRelation = false;
                                            }
                                        }
                                        else
                                        {
                                            if (!r.Source.IsScannedDir)
                                            {
                                                deleteRelation = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (!(r.Source.FilePath.ToUpperInvariant().Contains(topicDirectoryPath.ToUpperInvariant())))
                                        {
                                            deleteRelation = false;
                                        }
                                    }
                                }

                                if (!deleteOnly || deleteRelation)
                                {
                                    if (savingDatabase)
                                    {
                                        this.WaitForDatabaseSaveToComplete();
                                    }
                                    // The entry is removed from the grouped collection itself, and
                                    // in update mode the replacement is then added to that same
                                    // collection.
                                    relationTargetCollection.Remove(r);
                                }
                                if (deleteOnly)
                                {
                                    break;
                                }
                                else
                                {
                                    if (savingDatabase)
                                    {
                                        this.WaitForDatabaseSaveToComplete();
                                    }
                                    relationTargetCollection.Add(populatedRelationToUpdate);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else //update deserialized relations and don't return then
            {
                // Deserialized counterpart, reached when no live replacement was given: entries
                // are matched by Id, and the scanned-directory and file-path tests again use the
                // sourceIsScannedDir and sourceFilePath arguments.
                ICollection<DeserializedRelation> desRelationTargetCollection = null;
                if (this.relationsByParentContextIdDeserializedDict.TryGetValue(parentContextRelationId, out desRelationTargetCollection))
                {
                    if (savingDatabase)
                    {
                        this.WaitForDatabaseSaveToComplete();
                    }
                    if (desRelationTargetCollection != null)
                    {
                        // Same snapshot pattern; the first entry with a matching Id ends the loop
                        // in either mode.
                        foreach (var r in desRelationTargetCollection.ToList())
                        {
                            if (savingDatabase)
                            {
                                this.WaitForDatabaseSaveToComplete();
                            }
                            if (r.Id == relationId)
                            {
                                bool deleteRelation = true;

                                //Keep the definitely-not-empty root topic referenced in the Data Tag directories..
                                if (!string.IsNullOrEmpty(topicDirectoryPath))
                                {
                                    if (r.IsTopicRelation && !r.IsItem)
                                    {
                                        if (r.TopicDirectoryPaths != null && r.TopicDirectoryPaths.Count > 0)
                                        {
                                            bool foundMatch = false;
                                            foreach (var tdp in r.TopicDirectoryPaths.ToList())
                                            {
                                                if (!String.IsNullOrEmpty(tdp)
                                                    && tdp.ToUpperInvariant().Contains(
                                                        topicDirectoryPath.ToUpperInvariant()))
                                                {
                                                    foundMatch = true;
                                                    if (r.TopicDirectoryPaths.Count > 1)
                                                    {
                                                        deleteRelation = false;
                                                        if (savingDatabase)
                                                        {
                                                            this.WaitForDatabaseSaveToComplete();
                                                        }
                                                        r.TopicDirectoryPaths.Remove(tdp);
                                                    }
                                                    else if (r.TopicDirectoryPaths.Count == 1)
                                                    {
                                                        deleteRelation = true;
                                                    }
                                                }
                                            }
                                            if (!foundMatch)
                                            {
                                                deleteRelation = false;
                                            }
                                        }
                                        else
                                        {
                                            if (!sourceIsScannedDir)
                                            {
                                                deleteRelation = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (sourceFilePath != null && !(sourceFilePath.ToUpperInvariant().Contains(topicDirectoryPath.ToUpperInvariant())))
                                        {
                                            deleteRelation = false;
                                        }
                                    }
                                }


                                if (!deleteOnly || deleteRelation)
                                {
                                    if (savingDatabase)
                                    {
                                        this.WaitForDatabaseSaveToComplete();
                                    }
                                    // Removed when updating, or in delete mode when the rule
                                    // allows.
                                    desRelationTargetCollection.Remove(r);
                                }
                                if (deleteOnly)
                                {
                                    break;
                                }
                                else
                                {
                                    if (savingDatabase)
                                    {
                                        this.WaitForDatabaseSaveToComplete();
                                    }
                                    // Adds desRelationToUpdate in place of the removed entry.
                                    desRelationTargetCollection.Add(desRelationToUpdate);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // Cleared once all five lookups are done.
            this.deletingData = false;
            // True only if the source-by-id step emptied its reference in delete mode.
            return deleteRelated;

        }
        
        /// <summary>
        /// Pushes the changed properties of one object into the relations held by its
        /// DataReference. Keywords are normalised in every case, but the relation work runs only
        /// when updateTopicDirPaths is true; otherwise the method ends after the keyword step.
        /// </summary>
        private void UpdateRelationsTablePropertiesForObject(InfoObjectRalvotro objectToUpdateFrom, 
            bool dictionariesUpdated, bool updateTopicDirPaths)
        {
            // Null or empty keyword text is left as is; otherwise it is replaced by the
            // deduplicated, sorted text from StringTransformation.
            if (!String.IsNullOrEmpty(objectToUpdateFrom.KeyWords))
            {
                objectToUpdateFrom.KeyWords =
                    StringTransformation.DeduplicateAndSortKeyWordsText(objectToUpdateFrom.KeyWords);
            }
            DataReference drFromDictionary = null;
            bool foundRelation = false;
            if (updateTopicDirPaths)
            {
                // The reference is looked up by InfoObjectId; a missing reference is traced, not
                // thrown.
                if (this.dataRefsByIdDict.TryGetValue(objectToUpdateFrom.InfoObjectId, out drFromDictionary))
                {
                    // A null Relations collection skips the loop, and the check after it then
                    // traces if ContextRelationId is above zero. The loop walks a ToList snapshot
                    // of the relations.
                    if (drFromDictionary.Relations != null)
                    foreach (var relation in drFromDictionary.Relations.ToList())
                    {
                        // The relation whose id equals the object's ContextRelationId is the
                        // object's own context relation, and its fields and Source are refreshed
                        // from the object. That relation must be a RelationMemberOfTopic, or the
                        // cast throws InvalidCastException.
                        if (relation.RelationId == objectToUpdateFrom.ContextRelationId)
                        {
                            //update properties stored in the relations table..
                            this.UpdateInMemoryRelationUsingObject((RelationMemberOfTopic)relation, objectToUpdateFrom);
                            foundRelation = true;
                            // When the caller has not already updated the dictionaries, the
                            // refreshed relation is passed to UpdateOrDeleteRelationInDictionaries
                            // with false and a null third argument.
                            if (!dictionariesUpdated)
                            {
                                this.UpdateOrDeleteRelationInDictionaries(relation, false, null);
                            }
                        }
                        else
                        {
                            // Other relations whose Target is this object in the same context
                            // receive a fresh copy as Target. The copy is an item copy or a topic
                            // copy depending on IsItem, so an object with IsItem set must be an
                            // Item for the cast to succeed.
                            if (relation.Target.InfoObjectId == objectToUpdateFrom.InfoObjectId
                                && relation.Target.ContextRelationId == objectToUpdateFrom.ContextRelationId)
                            {
                                if (objectToUpdateFrom.IsItem)
                                {
                                    relation.Target = ObjectCloning.CopyItem((Item)objectToUpdateFrom);
                                }
                                else
                                {
                                    relation.Target = ObjectCloning.CopyTopic(objectToUpdateFrom);
                                }
                            }
                        }
                    }

                    // A ContextRelationId of 0 means no context relation is expected, so only a
                    // positive id with no match is traced. The method carries on after tracing.
                    if (objectToUpdateFrom.ContextRelationId > 0 && !foundRelation)
                    {
                        FileOperationsCommon.TraceException(
                            new Exception("The relation was not updated when it should have been."), 
                            "DataManager.UpdateRelationsTablePropertiesForObject"
                            , null, false, GlobalsAkin.ProductVersion);
                    }
                }
                else
                {
                    // A missing reference is traced as well, and then the method returns without
                    // changing any relation.
                    FileOperationsCommon.TraceException(
                        new Exception("The data reference was not found when it should be."),
                        "DataManager.UpdateRelationsTablePropertiesForObject", null, false,
                        GlobalsAkin.ProductVersion);
                }
            }
        }

        /// <summary>
        /// Copies the relation-level fields from the object onto its relation, then replaces the
        /// relation's Source with a fresh copy of the object, and the Target of a root topic's
        /// relation to itself with that same copy, so that a later rename gives both the new ids.
        /// </summary>
        private void UpdateInMemoryRelationUsingObject(RelationMemberOfTopic relation, InfoObjectRalvotro objectToUpdateFrom)
        {
            // A mismatch between the relation's source and the object is traced but does not stop
            // the method; the copying below still happens.
            if (relation.Source.InfoObjectId != objectToUpdateFrom.InfoObjectId || relation.Source.ContextRelationId != objectToUpdateFrom.ContextRelationId)
            {
                FileOperationsCommon.TraceException(new Exception("The source of this relation is not the same as the objectToUpdateFrom"), 
                     "DataManager.UpdateInMemoryRelationUsingObject", null, false,
                                       GlobalsAkin.ProductVersion);
            }
            // IsSummaryItem is defined only on Item, so it is copied only when the object is an
            // Item at run time.
            if (objectToUpdateFrom is Item)
            {
                relation.IsSummaryItem = ((Item)objectToUpdateFrom).IsSummaryItem;
            }
            // These three relation-level fields take the object's values in every case, including
            // zero ids.
            relation.IsFirstRelation = objectToUpdateFrom.IsFirstRelation;
            relation.LinkedContextRelationId = objectToUpdateFrom.LinkedContextRelationId;
            relation.ParentContextRelationId = objectToUpdateFrom.ParentContextRelationId;
            // This method can set IsTopicRelation but never clears it, so a relation already
            // marked as a topic relation stays marked.
            if (objectToUpdateFrom.IsTopic)
            {
                relation.IsTopicRelation = true;
            }
            // The copy type follows IsItem, not the runtime type check used above, so an object
            // with IsItem set must be an Item.
            if (objectToUpdateFrom.IsItem)
            {
                relation.Source = ObjectCloning.CopyItem((Item)objectToUpdateFrom);
            }
            else
            {
                relation.Source = ObjectCloning.CopyTopic(objectToUpdateFrom);
            }
            // The comparison runs after Source has been replaced, so it tests the object's own
            // ids. When they match, Target and Source become one shared instance.
            if (relation.Target.InfoObjectId == relation.Source.InfoObjectId && relation.Target.ContextRelationId == relation.Source.ContextRelationId) relation.Target = relation.Source;
        }
        #endregion  
		#endregion	
	}
}
