/*
 * Writes relation records in the binary layout the relation reader expects, and maintains the
 * keywords file that maps an object's lookup name to its keyword text. SerializeRelations writes a
 * placeholder header, one marker-framed record per relation reached from its source reference and
 * a closing marker, then rewrites the header with the real count. The keywords file holds a count
 * followed by that many name and keyword pairs, and AppendChangeToKeyWordsFile may add further
 * pairs after them. SerializeKeyWords folds those extra pairs in and rewrites the file, while
 * DeserializeKeyWords reads only the counted pairs and applies them to loaded references; all
 * three share a static lock and an instance busy flag.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.Engine.Data
{
    public partial class DataManager
    {
        /// <summary>
        /// Needs a writable, seekable stream, because the header is rewritten at position 0 at the
        /// end. The writer is flushed but not closed, so the stream stays open for the caller.
        /// </summary>
        private void SerializeRelations(Stream outStream, string timeStamp)
        {
            BinaryWriter bw = new BinaryWriter(outStream);

            System.Collections.Generic.HashSet<uint> serializedRelationIds = new System.Collections.Generic.HashSet<uint>();

            int relationCount = 0;  //incremented when writing to file

            // Placeholder header: false marks it incomplete and the count is 0. If writing stops
            // before the rewrite below, the flag stays false.
            bw.Write(false);	//indicates header record is incomplete
            bw.Write(timeStamp);
            bw.Write(relationCount);

            // Each reference may contribute both live relations and relations still held in
            // deserialized form.
            foreach (DataReference dataRef in this.dataRefsByIdDict.Values)
            {
                if (dataRef.Relations != null && dataRef.Relations.Count > 0)
                {
                    foreach (RelationMemberOfTopic relationObj in dataRef.GetRelationsAsListCopy())
                    {
                        // A relation is written only from the reference that is its source, so one
                        // that is also listed under its target is not written twice.
                        if (relationObj.Source.InfoObjectId == dataRef.InfoObjectId)
                        {
                            serializedRelationIds.Add(relationObj.RelationId);
                            WriteRelationToStream(relationObj, bw);
                            relationCount++;
                        }
                    }
                }

                if (dataRef.DeserializedAsSourceRelations != null && dataRef.DeserializedAsSourceRelations.Count > 0)
                {
                    foreach (DeserializedRelation relationObj in dataRef.DeserializedAsSourceRelations)
                    {
                        if (relationObj.SourceId == dataRef.InfoObjectId)
                        {
                            serializedRelationIds.Add(relationObj.Id);
                            WriteDeserializedRelationToStream(relationObj, bw);
                            relationCount++;
                        }
                    }
                }
            }

            // Closing marker, consumed by the reader's end-of-record marker read after the last
            // relation.
            bw.Write(RelationRecMarker);
            bw.Flush();

            // Rewinds and overwrites the placeholder. A bool is one byte, the same timestamp
            // string has the same length prefix and bytes, and an int is four bytes, so the new
            // header covers exactly the old one and no record is touched. With 3 relations the
            // header ends as true, timeStamp, 3.
            bw.BaseStream.Position = 0;
            bw.Write(true);	//indicates header record is COMPLETE
            bw.Write(timeStamp);
            bw.Write(relationCount);
            bw.Flush();
        }

        /// <summary>
        /// Writes one record from an already deserialized relation, field for field in the order
        /// DeserializeRelationFromBinaryStream reads them. Null keyword and note strings are
        /// written as empty, because BinaryWriter.Write(string) throws on null.
        /// </summary>
        private void WriteDeserializedRelationToStream(DeserializedRelation rel, BinaryWriter bw)
        {
            bw.Write(DataManager.RelationRecMarker);
            bw.Write(rel.Id);
            bw.Write(rel.IsDeleted);
            bw.Write((int)rel.RelationType);
            bw.Write(rel.ContextPath);
            bw.Write(rel.SourceId);
            bw.Write(rel.TargetId);
            bw.Write(rel.IsSummaryItem);
            bw.Write(rel.IsTopicRelation);
            bw.Write(rel.ParentContextRelationId);
            bw.Write(rel.IsLinkedRelation);
            bw.Write(rel.LinkedContextRelationId);
            bw.Write(rel.IsFirstRelation);
            bw.Write(rel.IsItem);
            bw.Write(rel.IsToDo);

            if (rel.KeyWords == null)
            {
                bw.Write(string.Empty);
            }
            else
            {
                bw.Write(rel.KeyWords);
            }

            bw.Write(rel.IsProject);
            bw.Write(rel.IsPerson);
            bw.Write(rel.IsOrg);
            bw.Write(rel.IsLocation);

            // Dates go out as their ToString text, which depends on the culture, and an empty
            // string stands for no date; the reader turns empty back into null.
            if (rel.CompletedDate != null)
            {
                bw.Write(rel.CompletedDate.ToString());
            }
            else
            {
                bw.Write("");
            }
            bw.Write(rel.IsIssueBug);
            bw.Write(rel.IsResearch);
            bw.Write(rel.IsTeam);
            bw.Write(rel.IsStakeholder);
            bw.Write(rel.IsAgreement);
            bw.Write(rel.IsCustomer);
            bw.Write(rel.IsProduct);
            bw.Write(rel.ToDoTimeRequiredHours);

            if (rel.ToDoDeadline != null)
            {
                bw.Write(rel.ToDoDeadline.ToString());
            }
            else
            {
                bw.Write("");
            }
            bw.Write(rel.ToDoPriority);
            bw.Write(rel.ToDoPriorityGrouped);

            if (rel.ToDoNote == null)
            {
                bw.Write(string.Empty);
            }
            else
            {
                bw.Write(rel.ToDoNote);
            }

            // Written only when IsItem is true, the same flag the reader checks before reading the
            // two codes.
            if (rel.IsItem)
            {
                bw.Write(rel.StatusWithinContextCode);
                bw.Write(rel.TypeWithinContextCode);
            }

            bw.Write(rel.IsBuiltInObject);

            bw.Write(rel.NumericValue1);
            bw.Write(rel.ValueMultiplier1);
            bw.Write(rel.NumericValue2);
            bw.Write(rel.ValueMultiplier2);

            bw.Write(rel.UseCustomChildOrdering);
            bw.Write(rel.CustomOrderPosition);

            if (rel.AssociationDateTime != null)
            {
                bw.Write(rel.AssociationDateTime.ToString());
            }
            else
            {
                bw.Write("");
            }

            // A null list is written as count 0, which the reader leaves unassigned rather than
            // turning into an empty list.
            if (rel.TopicDirectoryPaths == null)
            {
                bw.Write(0);
            }
            else
            {
                bw.Write(rel.TopicDirectoryPaths.Count);

                if (rel.TopicDirectoryPaths.Count > 0)
                {
                    foreach (string path in rel.TopicDirectoryPaths)
                    {
                        bw.Write(path);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a live relation in the same layout. Identity and context fields come from the
        /// relation and most object fields from its Source, so each record repeats the source
        /// object's attributes, which the reader recovers into the flat DeserializedRelation
        /// fields.
        /// </summary>
        private void WriteRelationToStream(RelationMemberOfTopic rel, BinaryWriter bw)
        {
            bw.Write(DataManager.RelationRecMarker);
            bw.Write(rel.RelationId);
            bw.Write(rel.IsDeleted);
            bw.Write((int)rel.RelationType);

            bw.Write(rel.ContextPath);

            bw.Write(rel.Source.InfoObjectId);
            bw.Write(rel.Target.InfoObjectId);
            bw.Write(rel.IsSummaryItem);
            bw.Write(rel.IsTopicRelation);
            bw.Write(rel.ParentContextRelationId);
            bw.Write(rel.Source.IsLinkedRelation);
            bw.Write(rel.LinkedContextRelationId);
            bw.Write(rel.IsFirstRelation);
            bw.Write(rel.Source.IsItem);
            bw.Write(rel.Source.IsToDo);

            if (rel.Source.KeyWords == null)
            {
                bw.Write(string.Empty);
            }
            else
            {
                bw.Write(rel.Source.KeyWords);
            }
            bw.Write(rel.Source.IsProject);
            bw.Write(rel.Source.IsPerson);
            bw.Write(rel.Source.IsOrganization);
            bw.Write(rel.Source.IsLocation);

            if (rel.Source.CompletedDate != null)
            {
                bw.Write(rel.Source.CompletedDate.ToString());
            }
            else
            {
                bw.Write("");
            }
            bw.Write(rel.Source.IsIssueBug);
            bw.Write(rel.Source.IsResearch);
            bw.Write(rel.Source.IsTeam);
            bw.Write(rel.Source.IsStakeholder);
            bw.Write(rel.Source.IsAgreement);
            bw.Write(rel.Source.IsCustomer);
            bw.Write(rel.Source.IsProduct);
            bw.Write(rel.Source.ToDoTimeRequiredHours);

            if (rel.Source.ToDoDeadline != null)
            {
                bw.Write(rel.Source.ToDoDeadline.ToString());
            }
            else
            {
                bw.Write("");
            }
            bw.Write(rel.Source.ToDoPriority);
            bw.Write(rel.Source.ToDoPriorityGrouped);

            if (rel.Source.ToDoNote == null)
            {
                bw.Write(string.Empty);
            }
            else
            {
                bw.Write(rel.Source.ToDoNote);
            }

            // The codes are written when Source is an Item instance, while the reader decides from
            // the IsItem flag written earlier in this record, so the two must agree for the rest
            // of the record to line up.
            Item it = rel.Source as Item;
            if (it != null)
            {
                bw.Write(it.StatusWithinContextCode);
                bw.Write(it.TypeWithinContextCode);
            }

            bw.Write(rel.Source.IsBuiltInObject);

            bw.Write(rel.Source.NumericValue1);
            bw.Write(rel.Source.ValueMultiplier1);
            bw.Write(rel.Source.NumericValue2);
            bw.Write(rel.Source.ValueMultiplier2);

            bw.Write(rel.Source.UseCustomChildOrdering);
            bw.Write(rel.Source.CustomOrderPosition);

            if (rel.Source.AssociationDateTime != null)
            {
                bw.Write(rel.Source.AssociationDateTime.ToString());
            }
            else
            {
                bw.Write("");
            }

            if (rel.Source.TopicDirectoryPaths == null)
            {
                bw.Write(0);
            }
            else
            {
                bw.Write(rel.Source.TopicDirectoryPaths.Count);

                if (rel.Source.TopicDirectoryPaths.Count > 0)
                {
                    foreach (string path in rel.Source.TopicDirectoryPaths)
                    {
                        bw.Write(path);
                    }
                }
            }
        }

        /// <summary>
        /// Static, so it serializes keyword file access across every DataManager instance, while
        /// keywordsFileInUse belongs to each instance.
        /// </summary>
        private static readonly object keywordsFileLock = new object();

        /// <summary>
        /// Merges the stored keywords with the in-memory ones and rewrites the file. The counted
        /// pairs are read first, then any appended pairs after them, with later values replacing
        /// earlier ones for the same name. Next, every non-empty in-memory keyword text replaces or
        /// adds its entry, and the result is written with a fresh count and copied to a backup.
        /// Exceptions are traced and not rethrown, so the method returns normally on failure.
        /// </summary>
        public void SerializeKeyWords()
        {
            // keywordsFileInUse is checked and then set as two separate steps; keywordsFileLock
            // keeps the keyword file methods from running at the same time.
            if (keywordsFileInUse)
            {
                WaitForKeywordsFileAvailable();
            }

            BinaryReader br = null;
            BinaryWriter bw = null;

            // Entered before the try, so the finally only exits a lock that was actually taken.
            System.Threading.Monitor.Enter(keywordsFileLock);
            try
            {
                keywordsFileInUse = true;
                System.Collections.Generic.Dictionary<string, string> keyWordsDict = null;

                if (!System.IO.Directory.Exists(GlobalsAkin.AkinDataDirectoryPath))
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(GlobalsAkin.AkinDataDirectoryPath);
                    }
                    catch (Exception ex)
                    {
                        FileOperationsCommon.TraceException(ex, MethodBase.GetCurrentMethod().Name, "GlobalsAkin.AkinDataDirectoryPath=" + GlobalsAkin.AkinDataDirectoryPath, true, GlobalsAkin.ProductVersion);
                        // Rethrown to the outer catch, which traces it again and swallows it, so
                        // the caller does not see the error.
                        throw ex;
                    }
                }

                string keyWordsFilePath = GlobalsAkin.AkinDataDirectoryPath + "\\" + GlobalsAkin.KeyWordsSerializedFileName;

                if (System.IO.File.Exists(keyWordsFilePath))
                {
                    //get the existing ones
                    br = new BinaryReader(System.IO.File.Open(keyWordsFilePath, FileMode.Open, FileAccess.Read));
                    // File layout: an int count, then count pairs of length-prefixed name and
                    // keyword strings.
                    int count = br.ReadInt32();
                    keyWordsDict = new System.Collections.Generic.Dictionary<string, string>(count);

                    for (int i = 0; i < count; i++)
                    {
                        string name = br.ReadString();
                        string keyWords = br.ReadString();
                        // Add throws on a name repeated within the counted pairs; the outer catch
                        // then traces the error and the file is not rewritten.
                        keyWordsDict.Add(name, keyWords);
                    }

                    // Reads pairs appended after the counted section by
                    // AppendChangeToKeyWordsFile. A later pair for a name overwrites the earlier
                    // value: counted (A, x) followed by appended (A, y) leaves A mapped to y.
                    while (br.BaseStream.Position < (br.BaseStream.Length - 1))
                    {
                        string nameIn = br.ReadString();
                        string keyWordsIn = br.ReadString();
                        string keyWordsExisting = null;

                        if (keyWordsDict.TryGetValue(nameIn, out keyWordsExisting))
                        {
                            keyWordsDict[nameIn] = keyWordsIn;
                        }
                        else
                        {
                            keyWordsDict.Add(nameIn, keyWordsIn);
                        }
                    }

                    br.Close();
                }

                //now write our new ones
                if (keyWordsDict == null)
                {
                    // With no existing file, the merge starts empty with room for 100,000 entries.
                    keyWordsDict = new System.Collections.Generic.Dictionary<string, string>(100 * 1000);
                }

                // Only non-empty in-memory keywords are merged, so an object whose keywords are
                // now empty keeps its stored entry, and stored names with no in-memory match are
                // kept as well.
                foreach (System.Collections.Generic.KeyValuePair<AkinString, DataReference> kvp in this.dataRefsByNameOrPathDict)
                {
                    if (!string.IsNullOrEmpty(kvp.Value.KeyWords))
                    {
                        string keyWordsCurrent = null;
                        if (keyWordsDict.TryGetValue(kvp.Key.TextString, out keyWordsCurrent))
                        {
                            if (kvp.Value.KeyWords != keyWordsCurrent)
                            {
                                keyWordsDict[kvp.Key.TextString] = kvp.Value.KeyWords;
                            }
                        }
                        else
                        {
                            keyWordsDict.Add(kvp.Key.TextString, kvp.Value.KeyWords);
                        }
                    }
                }

                // FileMode.Create truncates, so the new counted section includes every appended
                // pair and the appended tail is gone. With nothing to write, the existing file is
                // left as it is.
                if (keyWordsDict.Count > 0)
                {
                    bw = new BinaryWriter(System.IO.File.Open(keyWordsFilePath, FileMode.Create));
                    bw.Write(keyWordsDict.Count);
                    foreach (System.Collections.Generic.KeyValuePair<string, string> kvp in keyWordsDict)
                    {
                        bw.Write(kvp.Key);
                        bw.Write(kvp.Value);
                    }

                    bw.Flush();
                    bw.Close();
                }

                //now write backup version
                string backupKeyWordsFilePath = null;
                // The backup path swaps ".akn" for ".aknbak"; an older backup is deleted first
                // because File.Copy without overwrite throws if the target exists.
                if (System.IO.File.Exists(keyWordsFilePath))
                {
                    backupKeyWordsFilePath = keyWordsFilePath.Replace(".akn", ".aknbak");
                    if (System.IO.File.Exists(backupKeyWordsFilePath))
                    {
                        System.IO.File.Delete(backupKeyWordsFilePath);
                    }

                    System.IO.File.Copy(keyWordsFilePath, backupKeyWordsFilePath);
                }
            }
            catch (Exception err)
            {
                // Closes whichever reader or writer is still open; the error is traced below and
                // not rethrown.
                if (br != null)
                {
                    br.Close();
                }
                if (bw != null)
                {
                    bw.Flush();
                    bw.Close();
                }
                FileOperationsCommon.TraceException(err, "Trapped in SerializeKeyWords method", null, true, GlobalsAkin.ProductVersion);
            }
            finally
            {
                // Clears the flag and releases the lock on every path out of the try, including
                // after a swallowed error.
                keywordsFileInUse = false;
                System.Threading.Monitor.Exit(keywordsFileLock);
            }

            keywordsFileInUse = false;
        }

        /// <summary>
        /// Adds one name and keyword pair to the end of an existing file without changing the
        /// count. DeserializeKeyWords reads only counted pairs, so it does not see this pair until
        /// SerializeKeyWords folds it into the counted section. Does nothing when the data
        /// directory or the file is missing, writes null keywords as an empty string, and traces
        /// errors rather than rethrowing them.
        /// </summary>
        public void AppendChangeToKeyWordsFile(InfoObjectRalvotro infoObj)
        {
            if (keywordsFileInUse)
            {
                WaitForKeywordsFileAvailable();
            }

            BinaryWriter bw = null;

            System.Threading.Monitor.Enter(keywordsFileLock);
            try
            {
                keywordsFileInUse = true;
                // The return still runs the finally, so the flag is cleared and the lock released.
                if (!System.IO.Directory.Exists(GlobalsAkin.AkinDataDirectoryPath))
                {
                    //serialization of objects
                    //do not create a new one, if it is missing there is no point serializing them
                    return;
                }

                string keyWordsFilePath = GlobalsAkin.AkinDataDirectoryPath + "\\" + GlobalsAkin.KeyWordsSerializedFileName;

                if (System.IO.File.Exists(keyWordsFilePath))
                {
                    bw = new BinaryWriter(System.IO.File.Open(keyWordsFilePath, FileMode.Append, FileAccess.Write));
                    bw.Write(GetDataRefDictionaryLookupKeyName(infoObj, null));
                    bw.Write(infoObj.KeyWords ?? string.Empty);
                    bw.Flush();
                    bw.Close();
                }
            }
            catch (Exception err)
            {
                if (bw != null)
                {
                    bw.Flush();
                    bw.Close();
                }
                FileOperationsCommon.TraceException(err, "Trapped in AppendChangeToKeyWordsFile", null, true, GlobalsAkin.ProductVersion);
            }
            finally
            {
                keywordsFileInUse = false;
                System.Threading.Monitor.Exit(keywordsFileLock);
            }
        }

        /// <summary>
        /// Reads the counted pairs and, for each name found in dataRefsByNameOrPathDict whose
        /// keywords are empty or differ from the stored text, merges the two texts. The result goes
        /// to the reference and to its source-side live and deserialized relations, and the object
        /// is re-indexed for keyword search. Pairs appended after the counted section are not read.
        /// Errors are traced and not rethrown.
        /// </summary>
        public void DeserializeKeyWords()
        {
            if (keywordsFileInUse)
            {
                WaitForKeywordsFileAvailable();
            }

            BinaryReader br = null;

            System.Threading.Monitor.Enter(keywordsFileLock);
            try
            {
                keywordsFileInUse = true;

                if (!System.IO.Directory.Exists(GlobalsAkin.AkinDataDirectoryPath))
                {
                    return;
                }

                string keyWordsFilePath = GlobalsAkin.AkinDataDirectoryPath + "\\" + GlobalsAkin.KeyWordsSerializedFileName;

                if (System.IO.File.Exists(keyWordsFilePath))
                {
                    // FileShare.Write lets other handles write to the file while it is read here.
                    br = new BinaryReader(System.IO.File.Open(keyWordsFilePath, FileMode.Open, FileAccess.Read, FileShare.Write));
                    int count = br.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        string name = br.ReadString();
                        string keyWords = br.ReadString();
                        DataReference dataRef = null;

                        if (this.dataRefsByNameOrPathDict.TryGetValue(new AkinString(name), out dataRef))
                        {
                            //for performance, generally, don't want to deserialize all objects, so there is a chance that this
                            //one is not deserialized - in which case, there is no point in 'updating' it - when it is deserialized
                            //in the future, it will come from the updated versions in the keyWords file
                            if (string.IsNullOrEmpty(dataRef.KeyWords) || dataRef.KeyWords != keyWords)
                            {
                                //N.B. the following is very similar to the LoadSingleObjectXmlFileDeserialized method

                                InfoObjectRalvotro iobj = dataRef.AsInfoObject(0, 0, false, false);
                                
                                //do ensure there are no duplicates, then sort - (but the string transformation
                                //function will not work on a StringBuilder, so use a simple string)
                                //Also, this is consistent with the behaviour inside the ObjectManager functions, for example FillFromInfoObject()
                                string deDupedKeyWords = dataRef.KeyWords + ", " + keyWords;
                                // For current "a, b" and stored "b, c", the text passed in is "a,
                                // b, b, c"; with empty current keywords it starts with ", ".
                                deDupedKeyWords = CommonAnalytics.StringTransformation.DeduplicateAndSortKeyWordsText(deDupedKeyWords);

                                //update the datareference data....
                                dataRef.KeyWords = deDupedKeyWords;

                                //now update ALL relations that contain this object as SOURCE - these should be ALL the relations containing it....
                                if (dataRef.Relations != null)
                                {
                                    // Iterates a copy of the relations; only relations whose
                                    // source is this object take the merged text.
                                    foreach (RelationMemberOfTopic rel in dataRef.GetRelationsAsListCopy())
                                    {
                                        if (rel.Source.InfoObjectId == dataRef.InfoObjectId)
                                        {
                                            rel.Source.KeyWords = deDupedKeyWords;
                                        }
                                    }
                                }

                                //AND update the deserialized relations as well
                                if (dataRef.DeserializedAsSourceRelations != null)
                                {
                                    // Loops over a copy; only entries with this object as SourceId
                                    // are updated.
                                    foreach (DeserializedRelation rel in dataRef.DeserializedAsSourceRelations.ToList())
                                    {
                                        if (rel.SourceId == dataRef.InfoObjectId)
                                        {
                                            rel.KeyWords = deDupedKeyWords;
                                        }
                                    }
                                }

                                // An object flagged as both item and topic is removed and re-added
                                // once for each flag.
                                if (dataRef.IsItem)
                                {
                                    SearchIndexManager.DeleteObjectFromKeyWordSearchIndex(iobj.InfoObjectId, iobj.KeyWords, iobj.IsTopic, iobj.IsItem);
                                    SearchIndexManager.AddItemToKeyWordSearchIndex(dataRef.AsItem(0, 0, false));
                                }

                                if (dataRef.IsTopic)
                                {
                                    SearchIndexManager.DeleteObjectFromKeyWordSearchIndex(iobj.InfoObjectId, iobj.KeyWords, iobj.IsTopic, iobj.IsItem);
                                    SearchIndexManager.AddItemToKeyWordSearchIndex(dataRef.AsTopic(0, false, false, false));
                                }
                            }
                        }
                    }

                    br.Close();
                }
            }
            catch (Exception err)
            {
                // Closes the reader and traces the error without rethrowing; changes already
                // applied for earlier names stay in place.
                if (br != null)
                {
                    br.Close();
                }
                FileOperationsCommon.TraceException(err, "Trapped in DeserializeKeyWords method", null, true, GlobalsAkin.ProductVersion);
            }
            finally
            {
                keywordsFileInUse = false;
                System.Threading.Monitor.Exit(keywordsFileLock);
            }
        }
    }
}
