using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DorneRix.Ralvotro.Engine.Data.SortingCompare;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Ralvotro.WCFSharedContracts;
using System.Linq;
using System.Runtime;
using System.Timers;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonAnalytics.Compare;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.AutomatedScan;
using DorneRix.Ralvotro.SearchMatch;
#if ISWINDOWS
using Microsoft.WindowsAPICodePack.Shell;
#endif


namespace DorneRix.Ralvotro.Engine.Data
{
    public sealed partial class DataManager
    {
        public KeywordAutoRepairResult AttemptKeyWordAutoRepair(bool deepRepairUsingEntireFile)
        {
            KeywordAutoRepairResult result = new KeywordAutoRepairResult();
            if (keywordAutoRepairRunning == false)
            {
                if (deepRepairUsingEntireFile == false ||
                    (deepRepairUsingEntireFile && keywordAutoRepairFileInUse == false))
                {
                    keywordAutoRepairRunning = true;
                    try
                    {
                    HashSet<AkinString> alreadyProcessedSet = new HashSet<AkinString>();

                    if (savingDatabase)
                    {
                        WaitForDatabaseSaveToComplete();
                    }

                    ScanManager.Instance.WaitForScanOrFileOperationsToComplete();

                    if (deepRepairUsingEntireFile)
                    {
                        keywordAutoRepairFileInUse = true;
                    }

                    List<KeywordRepairItem> itemsToFix = new List<KeywordRepairItem>(100);
                    List<KeywordRepairItem> leftOverItems = new List<KeywordRepairItem>(100);

                    //*** PROCESS ITEMS IN MEMORY
                    lock (keywordRepairItemQueue)
                    {
                        while (keywordRepairItemQueue.Count > 0)
                        {
                            ScanManager.Instance.WaitForScanOrFileOperationsToComplete();

                            KeywordRepairItem tempItem = keywordRepairItemQueue.Dequeue();
                            DateTime currentTime = DateTime.Now;

                            if (currentTime.Subtract(tempItem.TimeStamp) < TimeSpan.FromDays(2.00) && 
                                alreadyProcessedSet.Contains(new AkinString(tempItem.FileDirPath)) == false)
                            {
                                leftOverItems.Add(tempItem);
                                alreadyProcessedSet.Add(new AkinString(tempItem.FileDirPath));
                            }
                        }
                    }

                    // *** PROCESS ITEMS AT REST ON THE DRIVE
                    if (deepRepairUsingEntireFile)
                    {
                        string filePathToWriteTo = GlobalsAkin.AkinDataDirectoryPath + "\\" + GlobalsAkin.KeyWordAutoRepairQueueFileName;

                        if (File.Exists(filePathToWriteTo))
                        {
                            ScanManager.Instance.WaitForScanOrFileOperationsToComplete();

                            using (FileStream fs = new FileStream(filePathToWriteTo, FileMode.Open, FileAccess.Read))
                            {
                            BinaryReader br = new BinaryReader(fs);
                            while (br.BaseStream.Position < br.BaseStream.Length - 1)
                            {
                                KeywordRepairItem tempItem = 
                                    new KeywordRepairItem(br.ReadString(), br.ReadBoolean(), br.ReadString(),
                                    br.ReadInt32(), br.ReadString(), Convert.ToDateTime(br.ReadString()),
                                    (KeywordRepairFixType)br.ReadInt32(), Convert.ToDateTime(br.ReadString()));

                                if (alreadyProcessedSet.Contains(new AkinString(tempItem.FileDirPath)) == false)
                                {
                                    itemsToFix.Add(tempItem);
                                    alreadyProcessedSet.Add(new AkinString(tempItem.FileDirPath));
                                }
                            }

                            fs.Close();
                            }
                        }
                    }

                    itemsToFix.Sort(new KeywordRepairItemSortByPathAndDateAndFixType());

                    string lastPath = null;
                    bool itemIsNewest = false;

                    foreach (var item in itemsToFix)
                    {
                        ScanManager.Instance.WaitForScanOrFileOperationsToComplete();

                        if (item.FixedType == KeywordRepairFixType.ConfidentFix)
                        {
                            itemIsNewest = true;
                        }
                        else
                        {
                            DateTime currentTime = DateTime.Now;
                            if (currentTime.Subtract(item.TimeStamp) >= TimeSpan.FromDays(60.00))
                            {
                                itemIsNewest = true;
                            }
                            else
                            {
                                if (item.FileDirPath != lastPath)
                                {
                                    itemIsNewest = false;
                                }
                            }
                        }

                        if (itemIsNewest == false)
                        {
                            leftOverItems.Add(item);
                        }

                        lastPath = item.FileDirPath;
                    }

                    leftOverItems.Sort(new KeywordRepairItemSorterByBackSlashCountAsc());

                    foreach (var item in leftOverItems)
                    {
                        ScanManager.Instance.WaitForScanOrFileOperationsToComplete();

                        if (savingDatabase)
                        {
                            WaitForDatabaseSaveToComplete();
                        }

                        bool needsResolution = false;

                        string parentDirPath = StringParsing.ParseParentDirectoryFromFileOrDirPath(item.FileDirPath);
                        string parentDirPathMatchString = parentDirPath.Replace("\\", " ").ToUpperInvariant();

                        KeywordsTransferMapping lastChange = GetLastChangeMappingFromKeywordTransferFile(parentDirPath, item.FileDirPath);

                        if (lastChange != null)
                        {
                            string lookupPath = lastChange.NewPath;

                            if (lastChange.IsTopic)
                            {
                                string topicId = StringParsing.ParseLastElementNameFromFileOrContextPath(lastChange.NewPath);
                                if (String.IsNullOrEmpty(topicId) == false)
                                {
                                    lookupPath = this.GetDataRefDictionaryLookupKeyName(topicId, true);
                                }
                            }

                            DataReference dataRef = null;
                            if (dataRefsByNameOrPathDict.TryGetValue(new AkinString(lookupPath), out dataRef))
                            {
                                dataRef.KeyWords =
                                    StringTransformation.DeduplicateAndSortKeyWordsText(dataRef.KeyWords + "," + item.Keywords);

                                if (dataRef.Relations != null)
                                {
                                    if (deletingData)
                                    {
                                        WaitForDataDeleteToFinish();
                                    }

                                    var relationsCopyAsList = dataRef.GetRelationsAsListCopy();

                                    foreach (var rel in relationsCopyAsList)
                                    {
                                        if (rel.Source.InfoObjectId == dataRef.InfoObjectId)
                                        {
                                            rel.Source.KeyWords = dataRef.KeyWords;
                                        }
                                    }
                                }

                                AppendChangeToKeyWordsFile(
                                     dataRef.AsInfoObject(0, 0, false, false));

                                item.FixedType = KeywordRepairFixType.ConfidentFix;
                                result.ItemsFixedConfidentCount += 1;
                            }
                            else
                            {
                                needsResolution = true;
                            }
                        }
                        else
                        {
                            needsResolution = true;
                        }

                        ScanManager.Instance.WaitForScanOrFileOperationsToComplete();

                        if (needsResolution)
                        {
                            SearchResultGeneric searchResult = null;
                            string changeTargetItemName = null;

                            if (item.IsTopic)
                            {
                                if (lastChange != null)
                                {
                                    changeTargetItemName = StringParsing.ParseLastElementNameFromFileOrContextPath(lastChange.NewPath);

                                    changeTargetItemName = StringNormalization.NormalizeToTitleCaseLongString(changeTargetItemName);

                                    searchResult =
                                        SearchIndexManager.SearchForTopics(changeTargetItemName, false, null, null, FuzzySearchType.ExactSubMatch, -1);
                                }

                                if (searchResult == null || searchResult.ResultItems == null || searchResult.ResultItems.Count == 0)
                                {
                                    searchResult =
                                        SearchIndexManager.SearchForTopics(item.Name, false, null, null, FuzzySearchType.ExactSubMatch, -1);
                                }
                            }
                            else
                            {
                                if (lastChange != null)
                                {
                                    changeTargetItemName =
                                        StringParsing.ParseFileExtensionFromItemName(
                                            StringParsing.ParseLastElementNameFromFileOrContextPath(lastChange.NewPath), false, false);
                                    searchResult =
                                        SearchIndexManager.SearchForItems(changeTargetItemName, false, null, null, FuzzySearchType.ExactSubMatch, -1);
                                }

                                if (searchResult == null || searchResult.ResultItems == null || searchResult.ResultItems.Count == 0)
                                {
                                    searchResult =
                                        SearchIndexManager.SearchForItems(item.Name, false, null, null, FuzzySearchType.ExactSubMatch, -1);
                                }
                            }

                            double similarityThresold = .60;

                            if (searchResult == null || searchResult.ResultItems == null || searchResult.ResultItems.Count == 0)
                            {
                                if (item.IsTopic)
                                {
                                    if (lastChange != null)
                                    {
                                        searchResult =
                                            SearchIndexManager.SearchForTopics(changeTargetItemName, false, null, null, FuzzySearchType.FuzzyContainsOnly, similarityThresold);
                                    }

                                    if (searchResult == null || searchResult.ResultItems == null || searchResult.ResultItems.Count == 0)
                                    {
                                        searchResult =
                                            SearchIndexManager.SearchForTopics(item.Name, false, null, null, FuzzySearchType.FuzzyContainsOnly, similarityThresold);
                                    }
                                }
                                else
                                {
                                    if (lastChange != null)
                                    {
                                        searchResult =
                                            SearchIndexManager.SearchForItems(changeTargetItemName, false, null, null, FuzzySearchType.FuzzyContainsOnly, similarityThresold);
                                    }

                                    if (searchResult == null || searchResult.ResultItems == null || searchResult.ResultItems.Count == 0)
                                    {
                                        searchResult =
                                            SearchIndexManager.SearchForItems(item.Name, false, null, null, FuzzySearchType.FuzzyContainsOnly, similarityThresold);
                                    }
                                }
                            }

                            List<KeywordRepairCandidate> candidateList =
                                new List<KeywordRepairCandidate>(10);

                            ScanManager.Instance.WaitForScanOrFileOperationsToComplete();

                            if (searchResult != null && searchResult.ResultItems != null && searchResult.ResultItems.Count > 0)
                            {
                                foreach (var matchItem in searchResult.ResultItems)
                                {
                                    if (matchItem.InstanceIdsOfTextualValue != null && matchItem.InstanceIdsOfTextualValue.Count > 0)
                                    {
                                        foreach (var instanceId in matchItem.InstanceIdsOfTextualValue)
                                        {
                                            DataReference dataRef = null;
                                            if (dataRefsByIdDict.TryGetValue(instanceId, out dataRef))
                                            {
                                                if (dataRef.IsTopic)
                                                {
                                                    if (dataRef.Relations != null && dataRef.Relations.Count > 0)
                                                    {
                                                        if (deletingData)
                                                        {
                                                            WaitForDataDeleteToFinish();
                                                        }

                                                        var relationsCopyAsList = dataRef.GetRelationsAsListCopy();

                                                        foreach (var rel in relationsCopyAsList)
                                                        {
                                                            if (rel.Source.InfoObjectId == dataRef.InfoObjectId && rel.Source.TopicDirectoryPaths != null && rel.Source.TopicDirectoryPaths.Count > 0)
                                                            {
                                                                if (deletingData)
                                                                {
                                                                    WaitForDataDeleteToFinish();
                                                                }

                                                                CompareReferenceSetAttributeValueString compareRef =
                                                                    new CompareReferenceSetAttributeValueString(true);

                                                                foreach (var path in rel.Source.TopicDirectoryPaths)
                                                                {
                                                                    DirectoryInfo dirInfo = FileOperationsCommon.GetPathExistsInfo(path, false) as DirectoryInfo;
                                                                    if (dirInfo != null && dirInfo.Exists)
                                                                    {
                                                                        var lastWriteTime = dirInfo.LastWriteTime;
                                                                        if (DateTime.Compare(lastWriteTime, item.LastModifiedTime) >= 0)
                                                                        {
                                                                            compareRef.Clear();

                                                                            compareRef.Source.StartOrPreviousValue = parentDirPathMatchString;
                                                                          
                                                                            compareRef.Target.StartOrPreviousValue = StringParsing.ParseParentDirectoryFromFileOrDirPath(path).Replace("\\", " ").ToUpperInvariant();

                                                                            GenericStringCompareResult compareResult =
                                                                                RalvotroStringComparer.GetGenericStringSimilarity(compareRef);

                                                                            KeywordRepairCandidate candidate = new KeywordRepairCandidate();
                                                                            candidate.CandidateDataRef = dataRef;
                                                                            candidate.CandidateTopicDirPath = path;
                                                                            candidate.NameSimilarity = matchItem.CompareResult.Similarity;
                                                                            candidate.PathSimilarity = compareResult.Similarity;
                                                                            candidate.CombinedScore = candidate.NameSimilarity + candidate.PathSimilarity;

                                                                            candidateList.Add(candidate);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (dataRef.Relations != null && dataRef.Relations.Count > 0)
                                                    {
                                                        if (deletingData)
                                                        {
                                                            WaitForDataDeleteToFinish();
                                                        }

                                                        CompareReferenceSetAttributeValueString compareRef =
                                                            new CompareReferenceSetAttributeValueString(true);

                                                        var relationsCopyAsList = dataRef.GetRelationsAsListCopy();

                                                        foreach (var rel in relationsCopyAsList)
                                                        {
                                                            if (rel.Source.InfoObjectId == dataRef.InfoObjectId)
                                                            {
                                                                FileInfo fileInfo = 
                                                                    FileOperationsCommon.GetPathExistsInfo(rel.Source.FilePath, true) as FileInfo;

                                                                if (fileInfo != null && fileInfo.Exists)
                                                                {
                                                                    DateTime fileModifiedDate = fileInfo.LastWriteTime;
                                                                    if (DateTime.Compare(fileModifiedDate, item.LastModifiedTime) >= 0)
                                                                    {
                                                                        compareRef.Clear();

                                                                        compareRef.Source.StartOrPreviousValue = parentDirPathMatchString;
                                                                        
                                                                        compareRef.Target.StartOrPreviousValue = StringParsing.ParseParentDirectoryFromFileOrDirPath(rel.Source.FilePath).Replace("\\", " ").ToUpperInvariant();

                                                                        GenericStringCompareResult compareResult =
                                                                            RalvotroStringComparer.GetGenericStringSimilarity(compareRef);

                                                                        KeywordRepairCandidate candidate = new KeywordRepairCandidate();
                                                                        candidate.CandidateDataRef = dataRef;
                                                                        candidate.NameSimilarity = matchItem.CompareResult.Similarity;
                                                                        candidate.PathSimilarity = compareResult.Similarity;
                                                                        candidate.CombinedScore = candidate.NameSimilarity + candidate.PathSimilarity;

                                                                        candidateList.Add(candidate);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                ScanManager.Instance.WaitForScanOrFileOperationsToComplete();

                                if (candidateList.Count > 0)
                                {
                                    candidateList.Sort(new RepairCandidateSortByCombinedScoreDesc());

                                    DataReference dataRef = candidateList[0].CandidateDataRef;
                                    KeywordRepairFixType fixType = KeywordRepairFixType.PossiblyFixed;

                                    if (candidateList[0].CombinedScore >= 1.75 && candidateList[0].NameSimilarity >= 0.90)
                                    {
                                        fixType = KeywordRepairFixType.ConfidentFix;
                                        result.ItemsFixedConfidentCount += 1;
                                    }
                                    else if (candidateList[0].CombinedScore >= 1.50)
                                    {
                                        fixType = KeywordRepairFixType.ProbableFix;
                                        result.ItemsFixedProbableCount += 1;
                                    }
                                    else
                                    {
                                        result.ItemsFixedPossibleCount += 1;
                                    }

                                    dataRef.KeyWords =
                                        StringTransformation.DeduplicateAndSortKeyWordsText(dataRef.KeyWords + "," + item.Keywords);

                                    if (dataRef.Relations != null)
                                    {
                                        if (deletingData)
                                        {
                                            WaitForDataDeleteToFinish();
                                        }

                                        var relationsCopyAsList = dataRef.GetRelationsAsListCopy();

                                        foreach (var rel in relationsCopyAsList)
                                        {
                                            if (rel.Source.InfoObjectId == dataRef.InfoObjectId)
                                            {
                                                rel.Source.KeyWords = dataRef.KeyWords;
                                            }
                                        }
                                    }

                                    AppendChangeToKeyWordsFile(
                                       dataRef.AsInfoObject(0, 0, false, false));

                                    item.FixedType = fixType;
                                }
                            }
                        }

                        ScanManager.Instance.WaitForScanOrFileOperationsToComplete();
                    }

                    if (deepRepairUsingEntireFile)
                    {
                        WriteItemsToFixBackToFile(leftOverItems, true);
                        keywordAutoRepairFileInUse = false;
                    }
                    else
                    {
                        WriteItemsToFixBackToFile(leftOverItems, false);
                    }
                  
                    GC.Collect();
                    }
                    finally
                    {
                        if (deepRepairUsingEntireFile)
                        {
                            keywordAutoRepairFileInUse = false;
                        }

                        keywordAutoRepairRunning = false;
                    }

                    if (keywordRepairItemQueue.Count > 0)
                    {
                        ProcessQueuedKeywordTransfersShallow();
                    }
                }
            }
            return result;
        }

        private void WriteItemsToFixBackToFile(List<KeywordRepairItem> itemsToFix, bool overWrite)
        {
            string filePathToWriteTo = GlobalsAkin.AkinDataDirectoryPath + "\\" + GlobalsAkin.KeyWordAutoRepairQueueFileName;
            FileStream fs = null;

            if (overWrite)
            {
                fs = new FileStream(filePathToWriteTo, FileMode.Create, FileAccess.Write);
            }
            else
            {
                fs = new FileStream(filePathToWriteTo, FileMode.Append, FileAccess.Write);
            }

            try
            {
            BinaryWriter bw = new BinaryWriter(fs);

            //*** RE-ADD REMAINING TO FILE
            foreach (var item in itemsToFix)
            {
                if (item.FixedType != KeywordRepairFixType.ConfidentFix)
                {
                    bw.Write(item.Name);
                    bw.Write(item.IsTopic);
                    bw.Write(item.FileDirPath);
                    bw.Write(item.BackSlashCount);
                    bw.Write(item.Keywords);
                    bw.Write(item.TimeStamp.ToString());
                    bw.Write((int)item.FixedType);
                    bw.Write(item.LastModifiedTime.ToString());
                }
            }

            bw.Flush();
            fs.Flush();
            }
            finally
            {
                fs.Close();
            }
        }

        private KeywordsTransferMapping GetLastChangeMappingFromKeywordTransferFile(string directoryPath, string originalItemPath)
        {
            KeywordsTransferMapping finalResult = null;

            if (String.IsNullOrEmpty(directoryPath) == false)
            {
                string filePathToCheck = directoryPath + "\\" + GlobalsAkin.KeyWordsTransferFileName;

                if (File.Exists(filePathToCheck))
                {
                    StreamReader sr = new StreamReader(filePathToCheck);
                    string contents = sr.ReadToEnd();

                    sr.Close();

                    finalResult = GetKeywordTransferMappingFromFileLines(ref contents, originalItemPath, 0);
                }
            }

            return finalResult;
        }

        private KeywordsTransferMapping GetKeywordTransferMappingFromFileLines(ref string lines, string sourcePath, int searchStartPos)
        {
            KeywordsTransferMapping result = null;
            int locatedIndex = FindOriginalPathIndex(lines, sourcePath, searchStartPos);

            if (locatedIndex > -1)
            {
                int startPos = -1;

                for (int i = locatedIndex; i > -1; i--)
                {
                    if (i == 0 || lines.Substring(i, 1) == "\n")
                    {
                        if (i == 0)
                        {
                            startPos = 0;
                            break;
                        }

                        startPos = i + 1;
                        break;
                    }
                }

                if (startPos > -1)
                {
                    result = new KeywordsTransferMapping();

                    List<string> lineParts = new List<string>(5);

                    StringBuilder sb = new StringBuilder(50);
                    string currentCharacter = String.Empty;

                    for (int i = startPos; i < lines.Length; i++)
                    {
                        if (i == lines.Length - 1 || lines.Substring(i, 2) != "\r\n")
                        {
                            currentCharacter = lines.Substring(i, 1);

                            if (currentCharacter != "\t")
                            {
                                sb.Append(currentCharacter);

                                if (i == lines.Length - 1)
                                {
                                    lineParts.Add(sb.ToString());

                                    startPos = i;
                                }
                            }
                            else
                            {
                                if (i == lines.Length - 1)
                                {
                                    sb.Append(currentCharacter);
                                    lineParts.Add(sb.ToString());

                                    startPos = i;
                                }
                                else
                                {
                                    lineParts.Add(sb.ToString());
                                    sb.Clear();
                                }
                            }
                        }
                        else
                        {
                            lineParts.Add(sb.ToString());

                            if (i == lines.Length - 1)
                            {
                                break;
                            }

                            startPos = i + 2;

                            break;
                        }
                    }

                    result.TimeStamp = Convert.ToDateTime(lineParts[0]);
                    result.OrigPath = lineParts[1];
                    result.NewPath = lineParts[2];
                    result.KeywordsToTransfer = lineParts[3];

                    if (lineParts[4] == "IsTopic")
                    {
                        result.IsTopic = true;
                    }

                    if (startPos < lines.Length - 1)
                    {
                        KeywordsTransferMapping subMapping = GetKeywordTransferMappingFromFileLines(ref lines, result.NewPath, startPos);

                        if (subMapping != null)
                        {
                            result = subMapping;
                        }
                    }
                }
            }

            return result;
        }

        private int FindOriginalPathIndex(string lines, string sourcePath, int searchStartPos)
        {
            string pattern = "\t" + sourcePath + "\t";
            int index = lines.IndexOf(pattern, searchStartPos);

            while (index > -1)
            {
                int lineStart = lines.LastIndexOf('\n', index) + 1;
                if (lines.IndexOf('\t', lineStart) == index)
                {
                    return index + 1;
                }

                index = lines.IndexOf(pattern, index + 1);
            }

            return -1;
        }

        private void ProcessQueuedKeywordTransfersShallow()
        {
            if (keywordRepairItemQueue.Count > 0)
            {
                AttemptKeyWordAutoRepair(false);
            }
        }

        private string GetDataRefDictionaryLookupKeyName(InfoObjectRalvotro topicObj, DataReference topicRef)
        {
            string keyName = null;

            if (topicObj != null)
            {
                if (topicObj.IsItem == false)
                {
                    keyName = topicObj.CurrentValue.ToUpperInvariant() + TopicIdentifier;
                }
                else
                {
                    keyName = topicObj.FilePath;
                }
            }
            else
            {
                if (topicRef != null)
                {
                    if (topicRef.IsItem == false)
                    {
                        keyName = topicRef.Name.ToUpperInvariant() + TopicIdentifier;
                    }
                    else
                    {
                        keyName = topicRef.FilePath;
                    }
                }
            }

            return keyName;
        }

        public string GetDataRefDictionaryLookupKeyName(string keyValue, bool isTopic)
        {
            string keyName = null;

            if (String.IsNullOrEmpty(keyValue) == false && isTopic != false)
            {
                keyName = keyValue.ToUpperInvariant() + TopicIdentifier;
            }
            else
            {
                keyName = keyValue;
            }


            return keyName;
        }


        private void CreateBuiltInTopic(string topicName)
        {
            InfoObjectRalvotro imBuiltInTopic =
                new InfoObjectRalvotro(0, topicName, String.Empty, String.Empty, topicName, InfoObjectTypes.Topic);
            imBuiltInTopic.IsBuiltInObject = true;

            RelationMemberOfTopic selfReferentialRel =
                new RelationMemberOfTopic(0, RelationTypes.MemberOfTopic, imBuiltInTopic, imBuiltInTopic, topicName, false,
                                          true, 0);
            imBuiltInTopic.AddUniqueRelation(selfReferentialRel);

            this.AddInfoObject(imBuiltInTopic);
        }

        private void ProcessExtendedItemType(InfoObjectRalvotro infoObject)
        {
        }

        private void AddPersonToDatabase(Item item)
        {
        }

        private void AddOrganizationToDatabase(Item item)
        {
        }

        private void AddEmailAddressToDatabase(Item item)
        {
        }

        private void AddPhoneNumberToDatabase(Item item)
        {
        }

        private void AddLocationToDatabase(Item item)
        {
        }
    }
}
