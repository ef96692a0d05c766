/*
 * Removes items, topic memberships and data references from two in-memory dictionaries, one keyed
 * by id (dataRefsByIdDict) and one by name or path (dataRefsByNameOrPathDict). It also answers
 * queries by scanning those dictionaries: which files, web URLs and Outlook entries are already
 * stored, contact details under a person or organization, to-do relations in a deadline window,
 * and the ancestor chain of an object. A full delete runs in a fixed order: search-index entries,
 * then live relations, then deserialized relations, then the data reference itself, because
 * DeleteDataReference throws while any relation remains. Writers call
 * WaitForDatabaseSaveToComplete while savingDatabase is set, and most delete methods raise
 * deletingData for the length of their work. Readers call WaitForDataDeleteToFinish while
 * deletingData is set. If enumerating dataRefsByIdDict.Values throws InvalidOperationException, a
 * reader sleeps one second, waits again and restarts its whole scan by calling itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.WindowsAPICodePack.Shell;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.CommonOperationsAndControls.Calendar;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using System.Collections;

namespace DorneRix.Ralvotro.Engine.Data
{
    public sealed partial class DataManager
    {
        /// <summary>
        /// Looks the reference up by the AkinString of lookupKey in the name-or-path dictionary. It
        /// returns true as soon as a reference is found, even when AsItem yields no object, and
        /// false when nothing matches, in which case nothing is changed. DeleteItemFromTopic
        /// reaches this method with an item's FilePath.
        /// </summary>
        public bool DeleteItemFully(string lookupKey, bool isUserRequestingData)
        {
            var returnValue = false;

            // The savingDatabase check is repeated before each later step, so a save that begins
            // partway through a delete is waited on before the next change is made.
            if (savingDatabase)
                WaitForDatabaseSaveToComplete();

            DataReference dataRef = null;
            if (dataRefsByNameOrPathDict.TryGetValue(new AkinString(lookupKey), out dataRef))
            {
                returnValue = true;
                // When AsItem returns null, the search-index removal is skipped, but the relations
                // and the reference are still deleted below.
                var infoObject = dataRef.AsItem(0, 0, false);
                if (infoObject != null)
                {
                    if (savingDatabase)
                        WaitForDatabaseSaveToComplete();

                    // Search index entries are removed before the relations, while the item data
                    // is still readable through infoObject (a mail or event under its name as indexed).
                    SearchIndexManager.DeleteObjectFromSearchIndex(infoObject.IsEmail || infoObject.IsEvent ? StringNormalization.StripEmailItemRelatedTokensFromString(infoObject.CurrentValue) : infoObject.CurrentValue, infoObject.InfoObjectId, infoObject.IsTopic, infoObject.IsItem);
                    SearchIndexManager.DeleteObjectFromKeyWordSearchIndex(infoObject.InfoObjectId, infoObject.KeyWords, infoObject.IsTopic, infoObject.IsItem);
                }

                if (savingDatabase)
                    WaitForDatabaseSaveToComplete();

                if (dataRef.Relations != null)
                {
                    // The loop runs over a copy of the relations, so the removals DeleteRelation
                    // makes during the loop do not disturb the enumeration. Each relation is
                    // deleted with both flags set and no directory path.
                    foreach (var srcRelation in dataRef.GetRelationsAsListCopy()) //Delete the relations first
                    {
                        if (savingDatabase)
                            WaitForDatabaseSaveToComplete();

                        DeleteRelation(srcRelation, true, true, null, isUserRequestingData);
                    }
                }


                if (dataRef.DeserializedAsSourceRelations != null)
                {
                    // ToList takes a snapshot for the same reason: DeleteDeserializedRelation is
                    // handed each entry while the loop is still running.
                    foreach (var deserializedRelation in dataRef.DeserializedAsSourceRelations.ToList()) //Delete the deserialized relations first
                    {
                        if (savingDatabase)
                            WaitForDatabaseSaveToComplete();

                        DeleteDeserializedRelation(deserializedRelation, true, true, null, isUserRequestingData);
                    }
                }

                if (savingDatabase)
                    WaitForDatabaseSaveToComplete();

                // This must come last. DeleteDataReference throws if either relation collection
                // still holds entries.
                DeleteDataReference(dataRef);
            }
            return returnValue;
        }

        /// <summary>
        /// Removes one topic-directory membership (dirPath) from the reference found under the key
        /// GetDataRefDictionaryLookupKeyName(dirName, true). It searches live relations first and
        /// deserialized relations only if no live one matched. A relation that lists several
        /// directory paths keeps all of them except dirPath. A relation whose only path is dirPath
        /// is deleted outright, with deleteDescendants and dirPath passed on. If the key is not
        /// found, nothing changes apart from the deletingData flag.
        /// </summary>
        public void DeleteFileDirTopicRelation(String dirPath, String dirName, bool deleteDescendants, bool isUserRequestingData)
        {
            if (savingDatabase)
                WaitForDatabaseSaveToComplete();

            // Raised so that readers scanning the dictionaries wait, and cleared again at the end
            // whether or not anything was found.
            deletingData = true;

            DataReference refForItemToDelete = null;
            var refDictKeyName = GetDataRefDictionaryLookupKeyName(dirName, true);
            if (dataRefsByNameOrPathDict.TryGetValue(new AkinString(refDictKeyName), out refForItemToDelete))
            {
                bool foundTopicToRemove = false;
                if (refForItemToDelete.Relations != null && refForItemToDelete.Relations.Count > 0)
                {
                    Relation relToDelete = null;
                    foreach (var relation in refForItemToDelete.GetRelationsAsListCopy())
                    {
                        if(savingDatabase)
                            WaitForDatabaseSaveToComplete();

                        // Only relations whose source is this reference itself count, matched on
                        // both name and id, so relations where it appears as the target are
                        // ignored.
                        if (relation.Source.CurrentValue == refForItemToDelete.Name && relation.Source.InfoObjectId == refForItemToDelete.InfoObjectId)
                        {
                            foreach (var topicDirPath in relation.Source.TopicDirectoryPaths.ToList())
                            {
                                if (topicDirPath == dirPath)
                                {
                                    relToDelete = relation;
                                    foundTopicToRemove = true;
                                    // This break leaves only the inner path loop. The outer loop
                                    // keeps going, so if several relations list dirPath, the last
                                    // one found is the one acted on.
                                    break;
                                }
                            }
                        }
                    }
                    if (relToDelete != null)
                    {
                        if (savingDatabase)
                            WaitForDatabaseSaveToComplete();

                        // Example: paths {"C:\A", "C:\B"} with dirPath "C:\A" leave {"C:\B"}, and
                        // the relation survives. A single path means the membership is the whole
                        // relation.
                        if (relToDelete.Source.TopicDirectoryPaths.Count > 1)
                        {
                            if (savingDatabase)
                                WaitForDatabaseSaveToComplete();

                            relToDelete.Source.TopicDirectoryPaths.Remove(dirPath);
                        }
                        else
                        {
                            if (savingDatabase)
                                WaitForDatabaseSaveToComplete();

                            DeleteRelation(relToDelete, deleteDescendants, true, dirPath, isUserRequestingData);
                        }
                    }
                }
                // Reached only when no live relation matched, so a membership is removed from at
                // most one of the two collections per call.
                if (!foundTopicToRemove && refForItemToDelete.DeserializedAsSourceRelations != null && refForItemToDelete.DeserializedAsSourceRelations.Count > 0)
                {
                    DeserializedRelation serRelToDelete = null;
                    foreach (var deserializedRelation in refForItemToDelete.DeserializedAsSourceRelations.ToList())
                    {
                        if(savingDatabase)
                            WaitForDatabaseSaveToComplete();

                        foreach (var srcDirPath in deserializedRelation.TopicDirectoryPaths.ToList())
                        {
                            if (srcDirPath == dirPath)
                            {
                                serRelToDelete = deserializedRelation;
                                foundTopicToRemove = true;
                                break;
                            }
                        }
                    }
                    if (serRelToDelete != null)
                    {
                        if (savingDatabase)
                            WaitForDatabaseSaveToComplete();

                        // Same rule as the live branch: trim the path list when other paths
                        // remain, otherwise delete the whole deserialized relation.
                        if (serRelToDelete.TopicDirectoryPaths.Count > 1)
                        {
                            if (savingDatabase)
                                WaitForDatabaseSaveToComplete();

                            serRelToDelete.TopicDirectoryPaths.Remove(dirPath);
                        }
                        else
                        {
                            if (savingDatabase)
                                WaitForDatabaseSaveToComplete();

                            DeleteDeserializedRelation(serRelToDelete, deleteDescendants, true, dirPath, isUserRequestingData);
                        }
                    }
                }
            }
            deletingData = false;
        }

        /// <summary>
        /// Despite the topic in its name, this deletes the item completely through DeleteItemFully,
        /// using its FilePath as the lookup key. A null item only toggles deletingData.
        /// </summary>
        public void DeleteItemFromTopic(Item itemToDelete, bool isUserRequestingData)
        {
            if (savingDatabase)
                WaitForDatabaseSaveToComplete();

            deletingData = true;

            if (itemToDelete != null)
            {
                if (savingDatabase)
                    WaitForDatabaseSaveToComplete();

                DeleteItemFully(itemToDelete.FilePath, isUserRequestingData);
            }
            deletingData = false;
        }

        /// <summary>
        /// Drops the reference from both dictionaries. For a pure topic (IsTopic but not IsItem),
        /// the name-or-path key is rebuilt with GetDataRefDictionaryLookupKeyName(null, dataRef).
        /// For everything else, the key is the FilePath. Callers must have removed every live and
        /// deserialized relation first, or the throw below fires.
        /// </summary>
        void DeleteDataReference(DataReference dataRef)
        {
            //Cannot delete a dataRef that still has relations - you must delete those first
            if((dataRef.Relations != null && dataRef.Relations.Count > 0) ||
                (dataRef.DeserializedAsSourceRelations != null && dataRef.DeserializedAsSourceRelations.Count > 0) )
                    throw new Exception("You cannot delete a data reference that still has relations!");

            if (savingDatabase)
                WaitForDatabaseSaveToComplete();

            deletingData = true;

            // The id entry is removed before the name-or-path entry, so for a moment the reference
            // is reachable by name but not by id.
            dataRefsByIdDict.Remove(dataRef.InfoObjectId);
            if (dataRef.IsTopic && !dataRef.IsItem)
            {
                if (savingDatabase)
                    WaitForDatabaseSaveToComplete();
                dataRefsByNameOrPathDict.Remove(new AkinString(GetDataRefDictionaryLookupKeyName(null, dataRef)));
            }
            else
            {
                if (savingDatabase)
                    WaitForDatabaseSaveToComplete();
                    dataRefsByNameOrPathDict.Remove(new AkinString(dataRef.FilePath));
            }
            deletingData = false;
        }

        /// <summary>
        /// Does nothing when the id is unknown or when any live or deserialized relation still
        /// refers to the reference, so it is safe to call after each relation deletion.
        /// </summary>
        void CleanUpInfoObjectNotHavingRelations(uint infoObjectId)
        {
            DataReference dataRef = null;
            if (dataRefsByIdDict.TryGetValue(infoObjectId, out dataRef))
            {
                // A reference with no live and no deserialized relations is dropped, as
                // DeleteDataReference throws while either remains.
                if ((dataRef.Relations == null || dataRef.Relations.Count == 0) && (dataRef.DeserializedAsSourceRelations == null || dataRef.DeserializedAsSourceRelations.Count == 0)) //This means that dataRef will return no relations and so we get rid of it to save memory, as it is not needed anymore
                {
                    DeleteDataReference(dataRef);
                }
            }
        }

        /// <summary>
        /// Turns the reference into an object, through AsItem for items and AsTopic for everything
        /// else, and returns the first relation in that object's Relations. Returns null only when
        /// the id is not in dataRefsByIdDict.
        /// </summary>
        public Relation GetFirstRelationForObject(uint infoObjectId, bool isUserRequestingData)
        {
            DataReference ref1 = null;
            if(dataRefsByIdDict.TryGetValue(infoObjectId, out ref1))
            {
                if (ref1.IsItem)
                {
                    var item = ref1.AsItem(0, 0, false);
                    return item.Relations.ToList()[0];
                }
                var infoObjectAkin = ref1.AsTopic(0, false, true, isUserRequestingData);
                var relations = infoObjectAkin.Relations.ToList();
                return relations[0];
            }
            return null;
        }

        /// <summary>
        /// Must return a list .no need for thread safety. It is created on the fly with each call.
        /// </summary>
        public HashSet<AkinString> GetFilesAlreadyAddedAsHashSet()
        {
            // Each call builds a new set from the FilePath of every scanned-file reference, so
            // callers can keep or change the result freely.
            var filesHash = new HashSet<AkinString>();
            if (deletingData)
                WaitForDataDeleteToFinish();

            try
            {
                foreach (var dataRef in dataRefsByIdDict.Values)
                {
                    if (dataRef.IsScannedFile)
                    {
                        filesHash.Add(new AkinString(dataRef.FilePath));
                    }
                }
            }
            catch (InvalidOperationException)
            {
                // InvalidOperationException is what .NET collection enumerators throw when the
                // collection changes during enumeration. The partial set is dropped, and after a
                // one-second pause and a wait for deletes, the scan starts over from the top. This
                // repeats each time the exception is caught.
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                WaitForDataDeleteToFinish();
                return GetFilesAlreadyAddedAsHashSet();
            }
            return filesHash;
        }

        /// <summary>
        /// Must return a list .no need for thread safety. It is created on the fly with each call.
        /// </summary>
        public HashSet<string> GeUrlsAlreadyAddedAsHashSet()
        {
            // Only website references with a non-empty WebUrl contribute. Keys go through
            // CreateUrlHashKeyFromNameAndUrl, so callers must build their lookup keys the same way
            // for Contains to match.
            var urlHash = new HashSet<string>();
            if (deletingData)
                WaitForDataDeleteToFinish();

            try
            {
                foreach (var dataRef in dataRefsByIdDict.Values)
                {
                    if (dataRef.IsWebSite)
                    {
                        if (!string.IsNullOrEmpty(dataRef.WebUrl))
                        {
                            var tempHash = CreateUrlHashKeyFromNameAndUrl(dataRef.Name, dataRef.WebUrl);
                            urlHash.Add(tempHash);
                        }
                    }
                }
            }
            catch (InvalidOperationException)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                WaitForDataDeleteToFinish();
                return GeUrlsAlreadyAddedAsHashSet();
            }
            return urlHash;
        }

        public System.Collections.Generic.ICollection<Tuple<string,string>> GetAllUrlsAsNameUrlTuple()
        {
            // Unlike the hash-set variant, this keeps the name and URL in their stored case and
            // keeps duplicate pairs.
            var tupleList = new List<Tuple<string, string>>();
            if (deletingData)
                WaitForDataDeleteToFinish();

            try
            {
                foreach (var dataRef in dataRefsByIdDict.Values)
                {
                    if (dataRef.IsWebSite)
                    {
                        if (!string.IsNullOrEmpty(dataRef.WebUrl))
                        {
                            var tempTuple = new Tuple<string, string>(dataRef.Name, dataRef.WebUrl);
                            tupleList.Add(tempTuple);
                        }
                    }
                }
            }
            catch (InvalidOperationException)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                WaitForDataDeleteToFinish();
                return GetAllUrlsAsNameUrlTuple();
            }
            return tupleList;
        }

        public string CreateUrlHashKeyFromNameAndUrl(string itemName, string Url)
        {
            if (itemName.Length > 10)
                itemName = itemName.Substring(0, 10);

            var hashKey = itemName.ToUpperInvariant() + " " + Url.ToUpperInvariant();
            return hashKey;
        }

        public HashSet<string> GetOutlookContactsAlreadyAddedAsHashSet()
        {
            // Person and organization references share one set of Outlook entry ids. References
            // with an empty id are skipped, and duplicate ids collapse into one entry.
            var entryIdsHash = new HashSet<string>();
            if (deletingData)
                WaitForDataDeleteToFinish();

            try
            {
                foreach (var dataRef in dataRefsByIdDict.Values)
                {
                    if (dataRef.IsPerson || dataRef.IsOrganization)
                    {
                        if (!string.IsNullOrEmpty(dataRef.OutlookEntryId))
                            entryIdsHash.Add(dataRef.OutlookEntryId);
                    }
                }
            }
            catch (InvalidOperationException)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                WaitForDataDeleteToFinish();
                return GetOutlookContactsAlreadyAddedAsHashSet();
            }
            return entryIdsHash;
        }

        public HashSet<string> GetOutlookTasksAlreadyAddedAsHashSet()
        {
            // Same scan as the contacts set, restricted to task references.
            var entryIdsHash = new HashSet<string>();
            if (deletingData)
                WaitForDataDeleteToFinish();

            try
            {
                foreach (var dataRef in dataRefsByIdDict.Values)
                {
                    if (dataRef.IsTask)
                    {
                        if (!string.IsNullOrEmpty(dataRef.OutlookEntryId))
                            entryIdsHash.Add(dataRef.OutlookEntryId);
                    }
                }
            }
            catch (InvalidOperationException)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                WaitForDataDeleteToFinish();
                return GetOutlookTasksAlreadyAddedAsHashSet();
            }
            return entryIdsHash;
        }

        public HashSet<string> GetOutlookNotesAlreadyAddedAsHashSet()
        {
            // Same scan, restricted to note references.
            var entryIdsHash = new HashSet<string>();
            if (deletingData)
                WaitForDataDeleteToFinish();

            try
            {
                foreach (var dataRef in dataRefsByIdDict.Values)
                {
                    if (dataRef.IsNote)
                    {
                        if (!string.IsNullOrEmpty(dataRef.OutlookEntryId))
                            entryIdsHash.Add(dataRef.OutlookEntryId);
                    }
                }
            }
            catch (InvalidOperationException)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                WaitForDataDeleteToFinish();
                return GetOutlookNotesAlreadyAddedAsHashSet();
            }
            return entryIdsHash;
        }

        public HashSet<string> GetOutlookCalendarItemsAlreadyAddedAsHashSet()
        {
            // Same scan, restricted to event references.
            var entryIdsHash = new HashSet<string>();
            if (deletingData)
                WaitForDataDeleteToFinish();

            try
            {
                foreach (var dataRef in dataRefsByIdDict.Values)
                {
                    if (dataRef.IsEvent)
                    {
                        if (!string.IsNullOrEmpty(dataRef.OutlookEntryId))
                            entryIdsHash.Add(dataRef.OutlookEntryId);
                    }
                }
            }
            catch (InvalidOperationException)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                WaitForDataDeleteToFinish();
                return GetOutlookCalendarItemsAlreadyAddedAsHashSet();
            }
            return entryIdsHash;
        }


        //This method assumes that a data manager fiter has been applied and we are talking about a particular set of data
        public HashSet<string> GetOutlookEmailsAlreadyAddedAsHashSet()
        {
            // Same scan, restricted to email references. The result reflects whatever references
            // dataRefsByIdDict holds at the time of the call.
            var entryIdsHash = new HashSet<string>();
            if (deletingData)
                WaitForDataDeleteToFinish();
            try
            {
                foreach (var dataRef in dataRefsByIdDict.Values)
                {
                    if (dataRef.IsEmail)
                    {
                        if (!string.IsNullOrEmpty(dataRef.OutlookEntryId))
                                entryIdsHash.Add(dataRef.OutlookEntryId);

                    }
                }
            }
            catch (InvalidOperationException)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                WaitForDataDeleteToFinish();
                return GetOutlookEmailsAlreadyAddedAsHashSet();
            }
            return entryIdsHash;
        }

        public ICollection<InfoObjectRalvotro> GetAllAddressesForPersonOrOrg(InfoObjectRalvotro personOrOrg, bool isUserRequestingData)
        {
            return GetContactInfoUnderPersonOrg(personOrOrg, "Addresses", isUserRequestingData);
        }

        public ICollection<InfoObjectRalvotro> GetAllEmailAddressesForPersonOrOrg(InfoObjectRalvotro personOrOrg, bool isUserRequestingData)
        {
            return GetContactInfoUnderPersonOrg(personOrOrg, "EmailAddresses", isUserRequestingData);
        }

        public ICollection<InfoObjectRalvotro> GetAllPhoneNumbersForPersonOrOrg(InfoObjectRalvotro personOrOrg, bool isUserRequestingData)
        {
            return GetContactInfoUnderPersonOrg(personOrOrg, "PhoneNumbers", isUserRequestingData);
        }

        /// <summary>
        /// Walks two levels of child topics below the person or organization: first to the child
        /// named "ContactInfo", then to its child named specialItemsClassName. It returns all
        /// members of that second topic. If either level is missing, it returns an empty list, and
        /// at each level the first child with a matching name is the one used.
        /// </summary>
        ICollection<InfoObjectRalvotro> GetContactInfoUnderPersonOrg(InfoObjectRalvotro personOrOrg, string specialItemsClassName, bool isUserRequestingData)
        {
            ICollection<InfoObjectRalvotro> infoObjects = new List<InfoObjectRalvotro>();
            InfoObjectRalvotro specifcItemsClass = null;
            InfoObjectRalvotro contactInfoClass = null;
            uint parentRelId = personOrOrg.LinkedContextRelationId;
            // A non-zero LinkedContextRelationId takes precedence over ContextRelationId as the
            // parent context for the child-topic lookup.
            if(parentRelId == 0) //LinkedContextRelationId is only != 0 if the InfoObject is a contact in Outlook that has been linked to an M365 person
                parentRelId = personOrOrg.ContextRelationId;

            var topicChildren = GetChildTopics(parentRelId, false, personOrOrg.ContextPath, isUserRequestingData);
            foreach (var topicChild in topicChildren)
            {
                if(topicChild.CurrentValue == "ContactInfo")
                {
                    contactInfoClass = topicChild;
                    break;
                }
            }
            if(contactInfoClass != null)
            {
                topicChildren = GetChildTopics(contactInfoClass.ContextRelationId, false, contactInfoClass.ContextPath, isUserRequestingData);
                foreach (var topicChild in topicChildren)
                {
                    if (topicChild.CurrentValue == specialItemsClassName)
                    {
                        specifcItemsClass = topicChild;
                        break;
                    }
                }
                if (specifcItemsClass != null)
                {
                    InfoObjectRalvotro allTopics = null;
                    // Only the returned members are used; the allTopics output is discarded.
                    infoObjects = GetAllMembersOfTopic(specifcItemsClass, false, false, false, out allTopics, isUserRequestingData);
                }
            }
            return infoObjects;
        }

        #region PERSON-SOLUTION-TAG INTERACTION


        /// <summary>
        /// Requires all items to have Relation and InfoObject descendants dataRefsByNameOrPathDict option selected. 
        /// THIS METHOD RUNS ON THE AGGLOMERATE SERVICE NOT ON THE CLIENT SIDE
        /// </summary>
        public bool GetDatabaseHasTopics()
        {
            // Returns true at the first reference marked IsTopic. An empty dictionary, or one with
            // no topic references, gives false.
            if (deletingData)
                WaitForDataDeleteToFinish();

            try
            {
                foreach (var dataRef in dataRefsByIdDict.Values)
                {
                    if (dataRef.IsTopic)
                        return true;
                }
            }
            catch (InvalidOperationException)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                WaitForDataDeleteToFinish();
                return GetDatabaseHasTopics();
            }
            return false;
        }

        /// <summary>
        /// Collects every person or organization reference as an item and sorts the result by name
        /// ascending. With getPeopleOnly set, only persons pass. With getOrgsOnly set, only
        /// organizations pass. When both are set, a reference passes only if it is marked as both.
        /// </summary>
        public ICollection<InfoObjectRalvotro> GetAllPeopleOrganizations(
            bool getPeopleOnly, bool getOrgsOnly, bool getPartnersOnly, bool getStakeholdersOnly, bool getCustomersOnly)
        {
            var returnList = new List<InfoObjectRalvotro>(100);

            if (deletingData)
                WaitForDataDeleteToFinish();

            try
            {
                foreach (var dataRef in dataRefsByIdDict.Values)
                {
                    var hasToAdd = true;
                    if (dataRef.IsPerson || dataRef.IsOrganization)
                    {
                        if (getPeopleOnly)
                        {
                            if (!dataRef.IsPerson)
                                hasToAdd = false;
                        }
                        if (getOrgsOnly)
                        {
                            if (!dataRef.IsOrganization)
                                hasToAdd = false;
                        }
                        if (hasToAdd)
                        {
                            returnList.Add(dataRef.AsItem(0, 0, false)); //Performanced killer - takes eighty seconds
                        }
                    }
                }
            }
            catch (InvalidOperationException)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                WaitForDataDeleteToFinish();
                // The retry passes every flag through unchanged, so the restarted scan applies the
                // same filter.
                return GetAllPeopleOrganizations(getPeopleOnly, getOrgsOnly, getPartnersOnly, getStakeholdersOnly, getCustomersOnly);
            }
            if(returnList.Count > 0)
                returnList.Sort(new CommonOperationsAndControls.SortingCompare.SortInfoObjectByNameAsc());
            return returnList;
        }

        public ICollection<InfoObjectRalvotro> GetAllPeopleDataPage(long startRow, long endRow)
        {
            var howMany = Convert.ToInt32(endRow - startRow);
            var returnList = new List<InfoObjectRalvotro>(howMany);

            return returnList;
        }

        #endregion

        /// <summary>
        /// When both keys are given, filePath wins. It is normalized with
        /// NormalizeToTitleCaseLongString and looked up directly, which lets the lookup match a
        /// stored key that differs in case. An Outlook entry id, by contrast, needs a linear scan
        /// of dataRefsByIdDict and returns AsInfoObject of the first match. Passing neither key
        /// throws ArgumentNullException, and an unmatched key returns null.
        /// </summary>
        public InfoObjectRalvotro GetAkinItem(string filePath, string outlookEntryId, bool isUserRequestingData)
        {
            InfoObjectRalvotro retInfoObject = null;
            var lookupKey = String.Empty;

            if (String.IsNullOrEmpty(filePath) && String.IsNullOrEmpty(outlookEntryId))
                throw new ArgumentNullException("filePath and outlookEntryId");

            if (!String.IsNullOrEmpty(filePath))
            {
                filePath = StringNormalization.NormalizeToTitleCaseLongString(filePath);
                DataReference dataRef = null;
                if (dataRefsByNameOrPathDict.TryGetValue(new AkinString(filePath), out dataRef)) //Due to case of fs notifications, perhaps path is slightly different, so we sure it
                {
                    retInfoObject = dataRef.AsItem(0, 0, false);
                }
            }
            else if(!string.IsNullOrEmpty(outlookEntryId)) //case we are retreiving an outlook contact
            {
                if (deletingData)
                    WaitForDataDeleteToFinish();
                try
                {
                    foreach (var dataRef in dataRefsByIdDict.Values)
                    {
                        if (dataRef.OutlookEntryId == outlookEntryId)
                        {
                            return dataRef.AsInfoObject(0, 0, false, isUserRequestingData);
                        }
                    }
                }
                catch (InvalidOperationException)
                {
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                    WaitForDataDeleteToFinish();
                    return GetAkinItem(filePath, outlookEntryId, isUserRequestingData);
                }
            }
            return retInfoObject;
        }

        /// <summary>
        /// The relations whose source is a to-do due as todoType says, under topicFilter when one
        /// is given (null: all topics), in to-do rank order, by the topic's rank first when
        /// orderByTopicPriority is set. Same scan and retry rule as GetMaxToDoPriority.
        /// </summary>
        public ICollection<Relation> GetToDoItemRelations(InfoObjectRalvotro topicFilter, bool orderByTopicPriority, ToDoDeadlineTypes todoType)
        {
            var lookupKey = String.Empty;
            ICollection<Relation> returnCollection = new List<Relation>(10);

            if (deletingData)
                WaitForDataDeleteToFinish();

            try
            {
                foreach (var dataRef in dataRefsByIdDict.Values)
                {
                    // A to-do still in its saved form is populated first, as GetObjectByContextPath
                    // populates the saved relation it finds.
                    foreach (var deserRel in dataRef.DeserializedAsSourceRelations?.Where(r => r.IsToDo).ToList() ?? new List<DeserializedRelation>())
                    {
                        // Only deserialized relations flagged IsToDo are populated, each one
                        // located by its ContextPath and Id, so the live Relations checked below
                        // include them.
                        PopulateRelationsForDataReferenceOrObject(dataRef, dataRef.InfoObjectId, deserRel.ContextPath, false, deserRel.Id, false, true);
                    }

                    if (dataRef.Relations != null)
                    {
                        foreach (var rel in dataRef.GetRelationsAsListCopy())
                        {
                            // The source must be the reference being scanned, so each to-do
                            // relation is counted once from its source's side. When a topic filter
                            // is given, the relation's target must be that exact topic by id.
                            if (rel.Source.InfoObjectId == dataRef.InfoObjectId && rel.Source.IsToDo && GetIsDueAs(rel.Source.ToDoDeadline, todoType)
                                && (topicFilter == null || rel.Target.InfoObjectId == topicFilter.InfoObjectId))
                            {
                                returnCollection.Add(rel);
                            }
                        }
                    }
                }
            }
            catch (InvalidOperationException)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                WaitForDataDeleteToFinish();
                return GetToDoItemRelations(topicFilter, orderByTopicPriority, todoType);
            }
            returnCollection = returnCollection.OrderBy(rel => orderByTopicPriority ? rel.Source.ToDoPriorityGrouped : 0).ThenBy(rel => rel.Source.ToDoPriority).ToList();
            return returnCollection;
        }

        /// <summary>
        /// Weeks end on Saturday night, as the deadlines the to-do lists give (CalendarFunctions);
        /// All and the types without a case here take every to-do.
        /// </summary>
        private static bool GetIsDueAs(DateTime? deadline, ToDoDeadlineTypes todoType)
        {
            switch (todoType)
            {
                case ToDoDeadlineTypes.No_Deadline:
                    return deadline == null;
                case ToDoDeadlineTypes.Due_Today:
                    // Only the calendar date is compared, so any time today counts as due today.
                    return deadline != null && deadline.Value.Date == DateTime.Today;
                case ToDoDeadlineTypes.Due_This_Week:
                    // Runs from the start of today to the end of this Saturday. A deadline earlier
                    // today still counts, because only its date is compared with today.
                    return deadline != null && deadline.Value.Date >= DateTime.Today && deadline.Value <= CalendarFunctions.GetThisSaturdayEndOf();
                case ToDoDeadlineTypes.Due_Next_Week:
                    // Starts strictly after the end of this Saturday and runs through the end of
                    // next Saturday, so the two week windows do not overlap.
                    return deadline != null && deadline.Value > CalendarFunctions.GetThisSaturdayEndOf() && deadline.Value <= CalendarFunctions.GetNextSaturdayEndOf();
                case ToDoDeadlineTypes.Overdue:
                    // Only deadlines dated before today are overdue. One at an earlier hour today
                    // falls under Due_Today instead.
                    return deadline != null && deadline.Value.Date < DateTime.Today;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Builds an object in memory only, with id 0 and context path parent path + "\" + name;
        /// for example, parent "Projects" and name "Alpha" give "Projects\Alpha". With a parent, it
        /// gets one RelationMemberOfTopic to that parent, carrying the parent's ContextRelationId.
        /// Without a parent, it has no relations. Nothing is added to either dictionary here.
        /// </summary>
        public InfoObjectRalvotro CreateNewTopicObject(string topicName, InfoObjectRalvotro topicParent)
        {
            var topicContextPath = topicParent != null ? topicParent.ContextPath + "\\" + topicName : topicName;
            var infoObject = new InfoObjectRalvotro(0, topicName, string.Empty, string.Empty, topicContextPath, InfoObjectTypes.PackagedPhysicalFile | InfoObjectTypes.Informational);
            if (topicParent != null)
            {
                var rel = new RelationMemberOfTopic(0, RelationTypes.Regular, infoObject, topicParent, topicParent.ContextPath + "\\" + topicName, false, true, topicParent.ContextRelationId);
                infoObject.Relations.Add(rel);
            }
            return infoObject;
        }

        /// <summary>
        /// Root topics are stored under the upper-cased name followed by TopicIdentifier. Returns
        /// null when no such key exists.
        /// </summary>
        public InfoObjectRalvotro GetRootTopicByName(string topicName, bool isUserRequestingData)
        {
            InfoObjectRalvotro retObject = null;
            DataReference dataRef = null;
            if(dataRefsByNameOrPathDict.TryGetValue(new AkinString(topicName.ToUpperInvariant() + TopicIdentifier), out dataRef))
                retObject = dataRef.AsTopic(0, false, true, isUserRequestingData);
            return retObject;
        }

        /// <summary>
        /// Requires an object bound to a single context: a non-empty ContextPath and at most one
        /// relation. It climbs one parent per pass and returns the ancestors ordered from the root
        /// down to the direct parent, without the object itself. A root object is the exception and
        /// is returned alone.
        /// </summary>
        public ICollection<InfoObjectRalvotro> GetAncestorsOfObject(InfoObjectRalvotro infoObject)
        {
            if (string.IsNullOrEmpty(infoObject.ContextPath) || infoObject.Relations.Count > 1)
                throw new Exception("The InfoObject must refer to a specific context!");
            var relation = infoObject.Relations.ToList()[0];
            var srcObject = relation.Source;
            if (relation.Source.ContextPath != relation.ContextPath)
                throw new Exception("There is a disaggreement that should not exist between the source object ContextPath and the relation.ContextPath");
            else
            {
                // A relation from the object to itself with parent id 0 marks a root item, and the
                // object is its own only entry.
                if(relation.Source.InfoObjectId == relation.Target.InfoObjectId && relation.ParentContextRelationId == 0) //This sucks becasuse we waste CPU, but the actual item comes first in the result
                {
                    return new List<InfoObjectRalvotro>() { relation.Source };
                }

                var retList = new Stack<InfoObjectRalvotro>(3);

                DataReference dataRef = null;
                var nextLevelUp = true;
                int killLoops = 0;
                while (nextLevelUp)
                {
                    // The walk stops when it reaches a root relation, when the target id is not in
                    // dataRefsByIdDict, or when the parent has no relation at the expected path.
                    if ( (relation.Source.InfoObjectId == relation.Target.InfoObjectId) && relation.ParentContextRelationId == 0) //Beginning point for root items
                    {
                        nextLevelUp = false;
                        break;
                    }

                    if (dataRefsByIdDict.TryGetValue(relation.Target.InfoObjectId, out dataRef)) //parrent is in the database and not a root one so
                    {
                        if (!relation.Source.ContextPath.ToUpperInvariant().Contains(relation.Source.CurrentValue.ToUpperInvariant()))
                            throw new Exception("The ContextPath of an object MUST contain it's name!");
                        var srcContextPath = relation.Source.ContextPath;
                        // Cuts "\" + name off the end of the path. Example: "Work\Projects\Alpha"
                        // (19 characters) with name "Alpha" loses 5 + 1 characters and leaves
                        // "Work\Projects".
                        var nextNodeUpPath = srcContextPath.Substring(0, srcContextPath.Length - (relation.Source.CurrentValue.Length + 1));
                        if (deletingData)
                            WaitForDataDeleteToFinish();
                        // A parent whose relations are still in their saved form gets its context
                        // relation populated first, as GetContextRelationForObject does.
                        if (!dataRef.RelationsArePopulated)
                            PopulateRelationsForDataReferenceOrObject(dataRef, 0, null, false, relation.ParentContextRelationId, false, true);
                        var foundParentRelation = false;
                        foreach (var descRelation in dataRef.GetRelationsAsListCopy())
                        {
                            // Matching on ContextPath picks the parent's relation in this object's
                            // own branch when the parent sits in more than one place.
                            if (descRelation.ContextPath == nextNodeUpPath)//Respect parent, could have same relation but on two ad hos sources
                            {
                                // The matched relation becomes the current one, so the next pass
                                // climbs from the parent.
                                relation = descRelation;
                                retList.Push(descRelation.Source); //best solution, pushing is fast
                                foundParentRelation = true;
                                break;
                            }
                        }
                        if (!foundParentRelation)
                            nextLevelUp = false;
                    }
                    else
                    {
                        nextLevelUp = false; //root.
                    }
                    killLoops++;
                    // Each pass beyond 500 is reported through TraceException. The loop itself
                    // ends only through the conditions above.
                    if(killLoops > 500)
                        FileOperationsCommon.TraceException(new Exception("While loop is likely spining infinitely for some reason."), "DataManager.GetAncestorsOfObject", null, false, GlobalsAkin.ProductVersion);
                }

                // Popping the stack reverses the push order, so the root comes first and the
                // direct parent last.
                var retFinalList = new List<InfoObjectRalvotro>(retList.Count);
                while(retList.Count > 0)
                {
                    retFinalList.Add(retList.Pop());
                }
                return retFinalList;
            }
        }
    }
}
