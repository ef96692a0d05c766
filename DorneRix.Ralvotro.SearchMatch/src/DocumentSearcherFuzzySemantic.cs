namespace DorneRix.Ralvotro.SearchMatch
{
    using DorneRix.Ralvotro.CommonAnalytics;
    using DorneRix.Ralvotro.CommonAnalytics.Compare;
    using DorneRix.Ralvotro.CommonTypes;
    using static DorneRix.Ralvotro.CommonTypes.Globals;
    using DorneRix.Ralvotro.CommonTypes.SortingAndCompare;
    using DorneRix.Ralvotro.SearchMatch.Analysis;
    using DorneRix.Ralvotro.SearchMatch.AspectIsolation;
    using DorneRix.Ralvotro.SearchMatch.ClusterGeneration;
    using DorneRix.Ralvotro.SearchMatch.SortingCompare;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading;

    /// <summary>Provides the Model for Document Search (DocSearch) feature in Ralvotro desktop client; Use this object within a List Model for throttling type behaviors.</summary>
    public class DocumentSearcherFuzzySemantic
    {
        // Delimiters used for prepping provided document text
        private static HashSet<char> TermDilimiters = new HashSet<char>() { (char)160, ' ', '.', ',', '\t', '-', '–', '—', '_', '(', ')', '+', '…', '{', '}', '[', ']', '=', '@', '!', '/', '?', '<', '>', ';', '~', '˜', ':', '"', '|', '*', '”', '&', '~', '*', '#', '”', '“', '\"', '\r', '\n', '\\' };

        /// <summary>
        /// Search scanning uses this list, which differs from the one used for indexing. Text is
        /// cut at these characters only.
        /// </summary>
        public static string DocParseDelims = " .-,?!\r\n[]{}<>_\\|/*%$@#+=~:;^&()`…";

        /// <summary>
        /// Search input is split on these characters. Other punctuation stays inside the search
        /// words.
        /// </summary>
        private static char[] SearchTextDelimiters = new char[] { ' ', '-', '.', '<', '>', '[', ']', '{', '}', '|', '@' };

        // Initializers used for this object's internal data structures
        private const int initialWordDictSize = 1000;

        private const int initialWordPartsDictSize = 10000;

        private const int initialSynonymDictSize = 10000;

        private readonly static object lockObj = new object();

        private WordDomainReferenceSet langRef;

        private List<string> documentsText;

        private WordWithRelations firstSuggestedLanguageDomainWordWithRelations;

        private uint totalWordsCount;

        private int totalTextLength;

        private uint wordLimit;

        private Dictionary<int, TermEntryStatistic> wordsInDocDict;

        private Dictionary<int, List<int>> wordAspectsToWordsDict;

        private Dictionary<int, List<int>> wordSynonymsDict;

        /// <summary>
        /// This flag is volatile because background indexing threads write it while the UI thread
        /// reads it.
        /// </summary>
        private volatile bool isReadyToProvideSuggestions;

        private DocWordSearchResultSortBySimDesc docWordSearchResultSorterBySimDesc = new DocWordSearchResultSortBySimDesc();

        private DocWordSearchResultSortByCountDesc docWordSearchResultSorterByCountDesc = new DocWordSearchResultSortByCountDesc();

        private DocWordSearchResultPhraseSortByCountDesc docWordSearchResultPhraseSorterByCountDesc = new DocWordSearchResultPhraseSortByCountDesc();

        private ManualResetEvent manResetEvent = new ManualResetEvent(false);

        /// <summary>Constructs this model object using the provided documents, word limit, language reference and CancellationToken; the callback is called when indexing is complete.</summary>
        public DocumentSearcherFuzzySemantic(ICollection<string> textDocs, uint setWordLimit, WordDomainReferenceSet setLangRef, CancellationToken cancelToken, Action indexingCompleteCallback)
        {
            langRef = setLangRef;

            InitializeIndexes();

            // Setup initial document text and words from the text, if any document text is provided
            if (textDocs != null && textDocs.Count > 0)
                AddNewDocumentsText(textDocs, cancelToken, setWordLimit, indexingCompleteCallback);
        }

        /// <summary>The total number of words added to this document after its "IndexingComplete".</summary>
        public uint TotalWordsCount { get { return totalWordsCount; } }

        /// <summary>An indicator for if this instance of the Searcher has been setup/initialized with its indexes.</summary>
        public bool IsReadyToProvideSuggestions { get { return isReadyToProvideSuggestions; } set { isReadyToProvideSuggestions = value; } }

        /// <summary>A collated list or collection of document text parts added since this object was constructed.</summary>
        public ICollection<string> DocumentsText { get { return documentsText == null ? null : documentsText.AsReadOnly(); } }

        /// <summary>
        /// Adds a new set of document parts or text to the search model and indexes the new words found. 
        /// To manually indicate how many words to index, specify a set word limit number.
        /// A cancel token will provide the ability for the Document Searcher model build process to be canceled.
        /// </summary>
        /// <param name="textDocs">The collection of document parts or document text to add to the searcher model.</param>
        /// <param name="cancelToken">A CancellationToken object to use for cancellation of the build process.</param>
        /// <param name="setWordLimit">The number of words to index at most; 0 indexes all words.</param>
        /// <param name="indexingCompleteCallback">A function to call when indexing is complete.</param>
        public void AddNewDocumentsText(ICollection<string> textDocs, CancellationToken cancelToken, uint setWordLimit, Action indexingCompleteCallback)
        {
            if (documentsText == null)
                documentsText = new List<string>(10);

            wordLimit = setWordLimit;

            // If text is provided, create the associated indexes for the documents
            if (textDocs != null && textDocs.Count > 0)
            {
                // Use a background thread for indexing words for a document
                ThreadStart tStart = (() =>
                {
                    int indCur;
                    foreach (string docText in textDocs)
                    {
                        indCur = documentsText.Count;
                        documentsText.Add(docText);

                        // Skip indexing empty documents
                        if (string.IsNullOrEmpty(documentsText[indCur]))
                            continue;

                        totalTextLength += docText.Length;

                        // Documents are indexed one after another on a single background thread.
                        // The completion callback runs after each document that has text.
                        IndexDocumentText(indCur, cancelToken, indexingCompleteCallback);
                    }
                });

                // The method returns before indexing has finished. Callers should wait for the
                // callback or for IsReadyToProvideSuggestions.
                new Thread(tStart)
                {
                    IsBackground = true
                }.Start();
            }
        }

        /// <summary>
        /// Updates the text of a previously-added document (instead of adding a new one or removing a similar one and replacing it). 
        /// The updated text will be indexed and used for provided search suggestions and total texts objects retrieved from this model.
        /// </summary>
        /// <param name="docIndexPos">The document index previously provided (using AddNewDocumentsText)</param>
        /// <param name="text">The new text to replace in the article of the previously index document.</param>
        public void UpdateDocumentsText(int docIndexPos, string text, uint setWordLimit, CancellationToken cancelToken, Action indexingCompleteCallback)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            // Ensure the documents list exists
            if (documentsText == null)
                documentsText = new List<string>(10);

            if (docIndexPos < 0 || docIndexPos >= documentsText.Count)
                throw new Exception("The specified docIndexPos does not exist and/or is out of range.");

            // The old occurrences are removed before the text is replaced and indexed again, so
            // positions from the old text do not survive.
            RemoveEntriesForDocument(docIndexPos);
            documentsText[docIndexPos] = text;
            wordLimit = setWordLimit;

            // Skip indexing empty documents
            if (!string.IsNullOrEmpty(documentsText[docIndexPos]))
            {
                // Use a background thread for indexing words for a document
                ThreadStart tStart = (() =>
                {
                    IndexDocumentText(docIndexPos, cancelToken, indexingCompleteCallback);
                });

                new Thread(tStart)
                {
                    IsBackground = true
                }.Start();
            }

            // The total is recomputed over all documents, because the replaced text may be longer
            // or shorter than before.
            totalTextLength = 0;
            foreach (string docText in documentsText)
            {
                if (docText != null)
                    totalTextLength += docText.Length;
            }
        }

        /// <summary>Initializes the indexes used for making suggestions when words are typed in.</summary>
        public void InitializeIndexes()
        {
            InitializeIndexes(initialWordDictSize, initialWordPartsDictSize, initialSynonymDictSize);
        }

        /// <summary>
        /// Initializes the indexes used for making suggestions when words are typed in. 
        /// This is useful for less memory impact during runtime, and just for efficiency at startup. 
        /// The optional feature to get related words including synonyms will suffer from initializing at a higher count than 200.
        /// </summary>
        /// <param name="setInitWordDictSize">Sets the initial unique word dictionary search index size.</param>
        /// <param name="setInitWordPartsDictSize">Sets the initial word parts dictionary search index size.</param>
        /// <param name="setInitSynonymDictSize">Sets the initial relative word dictionary search index size.</param>
        public void InitializeIndexes(int setInitWordDictSize, int setInitWordPartsDictSize, int setInitSynonymDictSize)
        {
            totalWordsCount = 0;
            documentsText = new List<string>(10);
            wordsInDocDict = new Dictionary<int, TermEntryStatistic>(setInitWordDictSize);
            wordAspectsToWordsDict = new Dictionary<int, List<int>>(setInitWordPartsDictSize);
            wordSynonymsDict = new Dictionary<int, List<int>>(setInitSynonymDictSize);
        }



        // -------------------------------------------------

        // Methods
        private ICollection<DocumentSearchResult> SearchDocumentsGetTextBlocks(string searchText, int proximity, CancellationToken cancelToken, UpdateProgressValuesDelegate updateProgressCallback, int progressUpdateBatchSize)
        {
            List<DocumentSearchResult> results = new List<DocumentSearchResult>(100);
            List<DocSearchListItem> searchLst = new List<DocSearchListItem>(3);
            ProximityGroupItem bufferItem = new ProximityGroupItem();
            ProximityGroupItem endBufferItem = new ProximityGroupItem();
            List<ProximityGroupItem> proxGroup = new List<ProximityGroupItem>(proximity);
            CompareReferenceSetAttributeValueString reUsableCompareReferenceSetObj = new CompareReferenceSetAttributeValueString(true);
            GenericStringCompareResult reUsableCompareResultObj = new GenericStringCompareResult();
            SortProxGrpItmByScoreBestMatchHashDesc sorter = new SortProxGrpItmByScoreBestMatchHashDesc();

            // Validate, throw exception if nothing is provided
            if (string.IsNullOrEmpty(searchText))
                throw new NullReferenceException("searchText");
            if (proximity < 2)
                throw new ArgumentOutOfRangeException("proximity", "Value must be greater than 1");
            if (documentsText == null || documentsText.Count == 0)
                throw new ArgumentNullException("docText", "Document text is either null or empty!");

            // Split the search text input string into parts
            string[] searchWords = searchText.ToUpperInvariant().Split(new char[] { ' ', '-', '.', '<', '>', '[', ']', '{', '}', '|', '@' }, StringSplitOptions.RemoveEmptyEntries);

            // Initialize variables
            if (progressUpdateBatchSize < 10)
                progressUpdateBatchSize = 10;

            // Split the search text into DocSearchListItem objects and do first pass replacement of suffixes if configured from user-set commonSuffixes object
            DocSearchListItem docSearchLstItem;
            foreach (string searchWord in searchWords)
            {
                docSearchLstItem = new DocSearchListItem();
                docSearchLstItem.SearchWord = searchWord.ToUpperInvariant().Trim().Replace("'", string.Empty);

                // Skip short phrases/words that are actually in the most frequent words list
                if (langRef.MostFrequentWordsString.Contains(docSearchLstItem.SearchWord))
                    continue;

                docSearchLstItem.SetWordHash(ValueHasherGeneric.GetHashAsIntUnicode(docSearchLstItem.SearchWord, string.Empty));
                // The suffix is cut after the hash is taken, so the hash is that of the full
                // search word.
                RemoveCommonSuffixes(docSearchLstItem, langRef.GetCommonWordSuffixes() as List<string>);
                searchLst.Add(docSearchLstItem);
            }

            // Iterate through documentsText to traverse and find words "sort of" in database to match what was being typed, etc.; Offset proximity to current instance of proximity m = 1; 
            proximity++;
            int startCharPos;
            bool skip = true;
            string currChar = string.Empty, prevChar = string.Empty;
            StringBuilder word = new StringBuilder(20);
            StringBuilder textBlock = new StringBuilder(100);
            int wordStart = 0, proxWordIndex = 0, overallWordIndex = 0, linesBack = 0;

            // Update progress with 0 items to start
            if (updateProgressCallback != null)
                updateProgressCallback(0, totalTextLength);

            int textInc = 0, textCounter = 0, docId = 0;
            foreach (string docText in documentsText)
            {
                for (startCharPos = 0; startCharPos < docText.Length; startCharPos++)
                {
                    // Test if requested to cancel
                    if (cancelToken.IsCancellationRequested)
                        break;

                    // For progress updates, throttle such that all updates are not executed
                    textInc++;
                    if (textInc >= progressUpdateBatchSize)
                    {
                        if (updateProgressCallback != null)
                            updateProgressCallback(textCounter, totalTextLength);
                        textInc = 0;
                    }

                    currChar = docText.Substring(startCharPos, 1);
                    // A substring test against DocParseDelims marks the end of a word. Every other
                    // character, including an apostrophe, goes into the word.
                    if (DocParseDelims.Contains(currChar))
                    {
                        skip = false;
                        if (word.Length > 0)
                        {
                            // Check wordLimit setting if larger than 0
                            if (wordLimit > 0 && wordStart > wordLimit)
                            {
                                break;
                            }

                            AddNewWordToProxGroup(word.ToString().Replace("'", string.Empty), wordStart, proxGroup, bufferItem, endBufferItem, proximity, searchLst, reUsableCompareReferenceSetObj, reUsableCompareResultObj, textBlock, cancelToken, results.Count);
                            ScoreProximityGroup(docId, proxGroup, proxWordIndex, searchLst.Count, results, sorter, textBlock, cancelToken);
                            word.Clear();

                            overallWordIndex++;
                            // The group index only starts moving once the first full group has
                            // been built.
                            if (overallWordIndex >= proximity)
                                proxWordIndex++;
                        }

                        if (currChar == "\n" && prevChar == "\r")
                        {
                            linesBack++;
                        }
                    }
                    else
                    {
                        if (!skip)
                        {
                            // linesBack is subtracted so that positions match the CRLF-collapsed
                            // positions used when indexing. Each "\r\n" seen so far shifts later
                            // words back by one.
                            wordStart = startCharPos - linesBack;
                            skip = true;
                        }

                        word.Append(currChar);
                    }

                    prevChar = currChar;
                    textCounter++;
                }

                docId++;
            }            

            // Update progress
            if (updateProgressCallback != null)
                updateProgressCallback(textCounter, totalTextLength);

            return results;
        }

        /// <summary>Searches the indexed documents for the search text and returns the scored results, grouping the found terms within the given proximity (in words).</summary>
        /// <param name="searchText">The text to search for in the documents.</param>
        /// <param name="proximity">The number of words within which found search terms are grouped; must be greater than 1.</param>
        /// <param name="cancelToken">A CancellationToken object to use for cancellation of the search.</param>
        /// <param name="updateProgressCallback">A function to call with the progress of the search.</param>
        /// <param name="progressUpdateBatchSize">The number of items processed between progress updates (at least 10).</param>
        public ICollection<DocumentSearchResult> SearchDocuments(string searchText, ushort proximity, CancellationToken cancelToken, UpdateProgressValuesDelegate updateProgressCallback, int progressUpdateBatchSize)
        {
            List<DocumentSearchResult> results = new List<DocumentSearchResult>(initialWordDictSize);
            List<DocumentSearchResult> singleTermResults = new List<DocumentSearchResult>(initialWordDictSize);

            // Validate, throw exception if nothing is provided
            if (string.IsNullOrEmpty(searchText))
                throw new NullReferenceException("searchText");
            if (proximity < 2)
                throw new ArgumentOutOfRangeException("proximity", "Value must be greater than 1");
            if (documentsText == null || documentsText.Count == 0)
                throw new ArgumentNullException("docText", "Document text is either null or empty!");

            // Split the search text input string into parts
            string[] searchWords = searchText.ToUpperInvariant().Split(SearchTextDelimiters, StringSplitOptions.RemoveEmptyEntries);

            if (progressUpdateBatchSize < 10)
                progressUpdateBatchSize = 10;

            if (searchWords.Length < 1)
                return results;

            List<string> inputLst = new List<string>(searchWords);
            for (int i = 0; i < inputLst.Count; i++)
                inputLst[i] = inputLst[i].ToUpperInvariant().Trim();

            // Combine the search words that together form a known short phrase
            List<string> origInputLst = inputLst.ToList();
            bool[] isShortPhrase = new bool[inputLst.Count];
            List<int> phraseIndexes = new List<int>(3);
            string phrase;
            bool phraseFound;
            for (int n = 0; n < inputLst.Count; n++)
            {
                phraseIndexes.Clear();
                phraseFound = false;

                // At n == 1 the pair (0,1) is only joined if word 1 does not start a phrase of its
                // own with the words after it. When n >= 2, a 3-word phrase is tried before a
                // 2-word one.
                if (n == 1 && !GetIsShortPhrase(n, n + 1, -1, origInputLst, out phrase) && !GetIsShortPhrase(n, n + 1, n + 2, origInputLst, out phrase))
                {
                    phraseFound = GetIsShortPhrase(n - 1, n, -1, origInputLst, out phrase);
                    if (phraseFound)
                    {
                        phraseIndexes.Add(n - 1);
                        phraseIndexes.Add(n);
                    }
                }
                else if (n >= 2)
                {
                    phraseFound = GetIsShortPhrase(n - 2, n - 1, n, origInputLst, out phrase);
                    if (phraseFound)
                    {
                        phraseIndexes.Add(n - 2);
                        phraseIndexes.Add(n - 1);
                        phraseIndexes.Add(n);
                    }
                    else
                    {
                        phraseFound = GetIsShortPhrase(n - 1, n, -1, origInputLst, out phrase);
                        if (phraseFound)
                        {
                            phraseIndexes.Add(n - 1);
                            phraseIndexes.Add(n);
                        }
                    }
                }
                else
                {
                    phrase = null;
                }

                // The first word position holds the phrase, the other positions get removed
                if (phraseFound && !string.IsNullOrEmpty(phrase) && phraseIndexes.Count > 0)
                {
                    for (int p = 0; p < phraseIndexes.Count; p++)
                    {
                        if (p == 0)
                        {
                            // The phrase is kept in its first slot and the other slots are set to
                            // null, then removed below.
                            inputLst[phraseIndexes[p]] = phrase;
                            isShortPhrase[phraseIndexes[p]] = true;
                        }
                        else
                        {
                            inputLst[phraseIndexes[p]] = null;
                        }
                    }
                }
            }

            isShortPhrase = isShortPhrase.Where((flag, idx) => inputLst[idx] != null).ToArray();
            inputLst = inputLst.Where(itm => itm != null).ToList();

            // Remove the most frequent words, except for the short phrases
            List<string> filteredLst = new List<string>(inputLst.Count);
            for (int q = 0; q < inputLst.Count; q++)
            {
                // A most-frequent word is dropped unless it is the start of a joined short phrase.
                if (isShortPhrase[q] || !langRef.MostFrequentWordsString.Contains(inputLst[q]))
                    filteredLst.Add(inputLst[q]);
            }
            inputLst = filteredLst;

            if (cancelToken.IsCancellationRequested)
                return null;

            firstSuggestedLanguageDomainWordWithRelations = null;

            if (updateProgressCallback != null)
                updateProgressCallback(1, 4);

            // The search uses document words only, with thresholds of 0.33 for long words and 0.56
            // for short ones, and up to 10 similar words each.
            List<DocSearchWordSetGroup> wordSetGroups = GetWordSetGroups(inputLst, false, 10, 10, true, 0.33, 0.56, cancelToken);

            if (updateProgressCallback != null)
                updateProgressCallback(2, 4);

            if (wordSetGroups == null || wordSetGroups.Count == 0)
                return null;

            results = GetScoredResultsFromWordSetGroups(inputLst, wordSetGroups, proximity, cancelToken);
            DocSearchResultSimRelProxFragDesc resultSorter = new DocSearchResultSimRelProxFragDesc();
            if (results != null && results.Count > 0)
                results.Sort(resultSorter);
            else if (results == null)
                results = new List<DocumentSearchResult>(100);

            if (updateProgressCallback != null)
                updateProgressCallback(3, 4);

            // Add every occurrence of each term in the word sets as a single term result, numbered after the scored results
            int resultId = 0;
            // Single-term results are numbered on from the highest scored result id.
            if (results.Count > 0)
                resultId = results.Max(r => r.Id);

            DocumentSearchResult termResult;
            DocumentSearchResultTokenPhrase termToken;
            foreach (DocSearchWordSetGroup wordSetGroup in wordSetGroups)
            {
                foreach (TermEntryStatistic term in wordSetGroup.WordSet)
                {
                    foreach (TermEntryPosition position in term.OccurrencePositions)
                    {
                        resultId++;
                        termResult = new DocumentSearchResult();
                        termResult.SimilarityScoreTotal = term.SimilarityToSearchTerm;
                        termResult.Id = resultId;
                        termResult.DocId = position.DocId;

                        termToken = new DocumentSearchResultTokenPhrase();
                        termToken.TokenPhrase = term.Term;
                        termToken.TokenPosition = position.WordPos;
                        termToken.StartCharPosIndex = (int)position.StartCharPos;
                        termResult.TokensPhrasesFound = new List<DocumentSearchResultTokenPhrase>() { termToken };

                        singleTermResults.Add(termResult);
                    }
                }
            }

            // Single-term results are sorted among themselves and always follow the scored
            // results.
            if (singleTermResults.Count > 1)
                singleTermResults.Sort(resultSorter);

            results.AddRange(singleTermResults);

            if (updateProgressCallback != null)
                updateProgressCallback(4, 4);

            if (cancelToken.IsCancellationRequested)
                return null;

            if (updateProgressCallback != null)
                updateProgressCallback(4, 4);

            return results;
        }

        /// <summary>Finds the words in the indexed documents that are similar to the provided word or phrase; returns null when the indexes are not ready or no word is given.</summary>
        /// <param name="word">The word or phrase to find similar words for.</param>
        /// <param name="skipExact">Leave out the exact match of the word.</param>
        /// <param name="getExactOnly">Only return the exact match of the word.</param>
        /// <param name="getWordOnly">Only return single words, no phrases.</param>
        /// <param name="getPhraseOnly">Only return phrases, no single words.</param>
        public ICollection<DocumentWordSearchResult> FindSimilarWordsInDocuments(string word, bool skipExact, bool getExactOnly, bool getWordOnly, bool getPhraseOnly)
        {
            List<DocumentWordSearchResult> results = new List<DocumentWordSearchResult>(10);
            bool isPhrase = false;
            string reducedPhrase = null;

            if (!isReadyToProvideSuggestions || string.IsNullOrEmpty(word))
                return null;

            // A word counts as a phrase when it contains an inner space or when only phrases are
            // requested.
            if (getPhraseOnly || word.Trim().Contains(" "))
                isPhrase = true;

            // For phrases, compare without the most frequent words of the language
            if (isPhrase)
            {
                // When a phrase is made up of frequent words only, it is compared as a plain word.
                reducedPhrase = RemoveFrequentWordsFromPhrase(word);
                if (string.IsNullOrEmpty(reducedPhrase))
                {
                    reducedPhrase = null;
                    isPhrase = false;
                }
            }

            InfoValueString source = new InfoValueString(word, false);
            InfoValueString reducedSource = null;
            if (reducedPhrase != null)
                reducedSource = new InfoValueString(reducedPhrase, false);

            FuzzyTextSearchSettings settings = new FuzzyTextSearchSettings();
            List<DocumentWordSearchResult> similarResults = new List<DocumentWordSearchResult>(20);
            settings.ExactSimilarityThreshold = 0.33;
            settings.MaxResultListSize = 500;
            settings.NumberOfComparesLimit = 10000;

            // Longer words need more of their textual aspects found
            if (source.CurrentValue.Length > 40)
                settings.SourceBasedFeaturesFoundThreshold = 0.4;
            else if (source.CurrentValue.Length >= 8)
                settings.SourceBasedFeaturesFoundThreshold = 0.33;
            else if (source.CurrentValue.Length >= 6)
                settings.SourceBasedFeaturesFoundThreshold = 0.31;
            else if (source.CurrentValue.Length >= 5)
                settings.SourceBasedFeaturesFoundThreshold = 0.28;
            else
                settings.SourceBasedFeaturesFoundThreshold = 0.15;

            int wordHash = ValueHasherGeneric.GetHashAsIntUnicode(source.CurrentValue.ToUpperInvariant(), source.Domain);
            int reducedHash = -1;
            if (reducedSource != null)
                reducedHash = ValueHasherGeneric.GetHashAsIntUnicode(reducedSource.CurrentValue.ToUpperInvariant(), reducedSource.Domain);

            // Add the exact match first
            TermEntryStatistic exactEntry = null;
            if (!skipExact && wordsInDocDict.TryGetValue(wordHash, out exactEntry))
            {
                bool skipEntry = (getWordOnly && exactEntry.IsPhrase) || (getPhraseOnly && !exactEntry.IsPhrase);
                if (!skipEntry)
                {
                    DocumentWordSearchResult exactResult = new DocumentWordSearchResult(StringNormalization.NormalizeToTitleCaseSpecialForSingleToken(source.CurrentValue.ToLowerInvariant()), wordHash, exactEntry.IsPhrase);
                    exactResult.Similarity = 1.0;
                    exactResult.Containment = 1.0;
                    exactResult.OccurrenceCountStatistic = (uint)exactEntry.OccurrencePositions.Count;
                    exactResult.FoundInTargetDocument = true;
                    results.Add(exactResult);
                }
            }

            if (getExactOnly)
                return results;

            // Get the candidate words sharing textual aspects with the word
            TextualAspectGroup<int> aspectGroup;
            if (reducedSource == null)
                aspectGroup = AspectIsolator.GetTextualAspectsShort(source.CurrentValue, wordHash, source.Domain, false, 0);
            else
                aspectGroup = AspectIsolator.GetTextualAspectsShort(reducedSource.CurrentValue, reducedHash, reducedSource.Domain, false, 0);

            ClusterSet<int> cluster = ClusterBuilder.GetClusterBasedOnTextualAspects<int>(wordAspectsToWordsDict, aspectGroup, settings.SourceBasedFeaturesFoundThreshold, true, false);
            GenericStringCompareResult reUsableCompareResult = new GenericStringCompareResult();
            for (int i = 0; i < cluster.ClusterItems.Count && i < settings.NumberOfComparesLimit; i++)
            {
                int candidateHash = cluster.ClusterItems[i].HashOfValue;
                if (skipExact && wordHash == candidateHash)
                    continue;

                TermEntryStatistic candidate = null;
                wordsInDocDict.TryGetValue(candidateHash, out candidate);
                if (getWordOnly && candidate.IsPhrase)
                    continue;
                if (getPhraseOnly && !candidate.IsPhrase)
                    continue;

                InfoValueString target = new InfoValueString();
                if (reducedSource == null)
                    target.StartOrPreviousValue = candidate.Term.ToUpperInvariant();
                else
                    target.StartOrPreviousValue = RemoveFrequentWordsFromPhrase(candidate.Term.ToUpperInvariant());

                CompareReferenceSetAttributeValueString compareRef = new CompareReferenceSetAttributeValueString(false);
                compareRef.Source = reducedSource ?? source;
                compareRef.Target = target;
                GenericStringCompareResult compareResult = RalvotroStringComparer.GetGenericStringSimilarity(compareRef, reUsableCompareResult);

                // A candidate passes when its similarity is at least 0.33, or when it contains at
                // least 80% of a source that is 4 or more characters long.
                if (compareResult.Similarity >= settings.ExactSimilarityThreshold || (compareResult.Containment >= 0.8 && compareRef.Source.CurrentValue.Length >= 4))
                {
                    DocumentWordSearchResult similarResult = new DocumentWordSearchResult(StringNormalization.NormalizeToTitleCaseSpecialForSingleToken(candidate.Term.ToLowerInvariant()), candidateHash, candidate.IsPhrase);
                    similarResult.Similarity = compareResult.Similarity;
                    similarResult.Containment = compareResult.Containment;
                    similarResult.OccurrenceCountStatistic = (uint)candidate.OccurrencePositions.Count;
                    similarResult.RelevanceGroup = 1;
                    similarResult.FoundInTargetDocument = true;
                    similarResults.Add(similarResult);
                }
            }

            // Only the 10 most similar are returned
            similarResults.Sort(new DocWordSearchResultSortBySimDesc());
            // Besides the exact match, at most the 10 most similar candidates are returned.
            for (int i = 0; i < 10 && i < similarResults.Count; i++)
                results.Add(similarResults[i]);

            return results;
        }

        /// <summary>Gets whether the word exists in the indexed documents.</summary>
        public bool GetWordExistsInDocuments(string word)
        {
            // The word is normalized the same way as when indexing: upper case, trimmed, and
            // without apostrophes.
            string newWord = word.ToUpperInvariant().Trim().Replace("'", string.Empty);
            int wordHash = ValueHasherGeneric.GetHashAsIntUnicode(newWord, string.Empty);
            return GetWordHashExistsInDocuments(wordHash);
        }

        /// <summary>Gets whether the word with the given hash exists in the indexed documents.</summary>
        public bool GetWordHashExistsInDocuments(int wordHash)
        {
            return wordsInDocDict != null && wordsInDocDict.ContainsKey(wordHash);
        }

        /// <summary>Adds a related word to a word existing in the documents; a related short phrase is indexed first.</summary>
        /// <param name="word">The existing word in the documents.</param>
        /// <param name="newRelWord">The related word or short phrase to add.</param>
        public void AddRelatedWordToExistingWord(string word, string newRelWord)
        {
            string newWord = word.ToUpperInvariant().Trim().Replace("'", string.Empty);
            int wordHash = ValueHasherGeneric.GetHashAsIntUnicode(newWord, string.Empty);
            string relWord = newRelWord.ToUpperInvariant().Trim().Replace("'", string.Empty);
            int relWordHash = ValueHasherGeneric.GetHashAsIntUnicode(relWord, string.Empty);
            List<int> relatedWordHashes = null;

            if (GetWordHashExistsInDocuments(wordHash))
            {
                // A related phrase is indexed first, so the existence check below can find its
                // hash.
                IndexNewShortPhrasesForDocuments(new List<string>() { newRelWord }, CancellationToken.None);

                if (GetWordHashExistsInDocuments(relWordHash) && wordSynonymsDict != null)
                {
                    if (!wordSynonymsDict.TryGetValue(wordHash, out relatedWordHashes))
                    {
                        wordSynonymsDict.Add(wordHash, new List<int>() { relWordHash });
                    }
                    else
                    {
                        relatedWordHashes.Add(relWordHash);
                        // The related-word list is kept sorted after each addition.
                        relatedWordHashes.Sort();
                    }
                }
            }
        }

        /// <summary>Gets the related words in the documents for the word with the given hash, including up to 3 similar words for each related word.</summary>
        public ICollection<DocumentWordSearchResult> GetRelatedWordsInDocuments(int wordHash, bool wordIsPhrase)
        {
            List<DocumentWordSearchResult> results = new List<DocumentWordSearchResult>(10);
            HashSet<int> addedHash = new HashSet<int>();

            if (!isReadyToProvideSuggestions)
                return null;

            List<int> relatedWordHashes = null;
            if (wordSynonymsDict.TryGetValue(wordHash, out relatedWordHashes))
            {
                List<TermEntryStatistic> relatedTerms = new List<TermEntryStatistic>(relatedWordHashes.Count);
                TermEntryStatistic entry = null;
                foreach (int relatedWordHash in relatedWordHashes)
                {
                    if (wordsInDocDict.TryGetValue(relatedWordHash, out entry))
                    {
                        relatedTerms.Add(entry);
                        addedHash.Add(entry.TermHash);

                        // Get additional transitives of the related word
                        string wordTrans = RemoveCommonSuffixes(entry.Term, langRef.GetCommonWordSuffixes() as List<string>);
                        List<DocumentWordSearchResult> similarInDoc = FindSimilarWordsInDocuments(wordTrans, true, false, false, entry.IsPhrase) as List<DocumentWordSearchResult>;

                        int transitiveCount = 0;
                        if (similarInDoc != null && similarInDoc.Count > 0)
                        {
                            foreach (DocumentWordSearchResult similarInDocItm in similarInDoc)
                            {
                                // At most 3 words similar to each related word are added. They
                                // must reach 0.6 similarity and must not be among the language's
                                // most frequent words.
                                if (!addedHash.Contains(similarInDocItm.WordHash) && similarInDocItm.Similarity >= 0.6 && !langRef.MostFrequentWordsInt.Contains(similarInDocItm.WordHash) && wordsInDocDict.TryGetValue(similarInDocItm.WordHash, out entry))
                                {
                                    TermEntryStatistic transitiveClone = entry.Copy();
                                    transitiveClone.IsTransitiveResult = true;
                                    relatedTerms.Add(transitiveClone);
                                    addedHash.Add(entry.TermHash);
                                    transitiveCount++;
                                }

                                if (transitiveCount >= 3)
                                    break;
                            }
                        }
                    }
                }

                GetSynonymSuggestionsByStatisticalRelevance(relatedTerms, results, wordIsPhrase);
            }

            return results;
        }

        /// <summary>Gets the related words in the documents for the provided word.</summary>
        public ICollection<DocumentWordSearchResult> GetRelatedWordsInDocuments(string word)
        {
            List<DocumentWordSearchResult> results = new List<DocumentWordSearchResult>(10);
            bool isPhrase = false;

            if (string.IsNullOrEmpty(word) || !isReadyToProvideSuggestions)
                return null;

            word = word.ToUpperInvariant().Trim().Replace("'", string.Empty);
            int wordHash = ValueHasherGeneric.GetHashAsIntUnicode(word, string.Empty);
            if (word.Contains(" "))
                isPhrase = true;

            List<int> relatedWordHashes = null;
            if (wordSynonymsDict.TryGetValue(wordHash, out relatedWordHashes))
            {
                List<TermEntryStatistic> relatedTerms = new List<TermEntryStatistic>(relatedWordHashes.Count);
                TermEntryStatistic entry = null;
                foreach (int relatedWordHash in relatedWordHashes)
                {
                    if (wordsInDocDict.TryGetValue(relatedWordHash, out entry))
                        relatedTerms.Add(entry);
                }

                GetSynonymSuggestionsByStatisticalRelevance(relatedTerms, results, isPhrase);
            }

            return results;
        }

        /// <summary>Gets the related words in the documents for the provided word, including the most similar word for each related word; 
        /// when the word has no related words in the documents, the related words from the language reference are used.</summary>
        public ICollection<DocumentWordSearchResult> GetRelatedWordsInDocumentsExpanded(string word)
        {
            List<DocumentWordSearchResult> results = new List<DocumentWordSearchResult>(10);
            HashSet<int> addedHash = new HashSet<int>();
            bool isPhrase = false;

            if (string.IsNullOrEmpty(word) || !isReadyToProvideSuggestions)
                return null;

            word = word.ToUpperInvariant().Trim().Replace("'", string.Empty);
            int wordHash = ValueHasherGeneric.GetHashAsIntUnicode(word, string.Empty);
            if (word.Contains(" "))
                isPhrase = true;

            List<int> relatedWordHashes = null;
            if (wordSynonymsDict.TryGetValue(wordHash, out relatedWordHashes))
            {
                List<TermEntryStatistic> relatedTerms = new List<TermEntryStatistic>(relatedWordHashes.Count);
                TermEntryStatistic entry = null;
                foreach (int relatedWordHash in relatedWordHashes)
                {
                    if (!addedHash.Contains(relatedWordHash) && wordsInDocDict.TryGetValue(relatedWordHash, out entry))
                    {
                        relatedTerms.Add(entry);
                        addedHash.Add(relatedWordHash);
                    }

                    string wordTrans;
                    bool relatedIsPhrase;
                    if (entry == null)
                    {
                        WordWithRelations relatedWordRels = langRef.GetWordExists(relatedWordHash);
                        wordTrans = RemoveCommonSuffixes(relatedWordRels.Word, langRef.GetCommonWordSuffixes() as List<string>);
                        relatedIsPhrase = relatedWordRels.IsPhrase;
                    }
                    else
                    {
                        wordTrans = RemoveCommonSuffixes(entry.Term, langRef.GetCommonWordSuffixes() as List<string>);
                        relatedIsPhrase = entry.IsPhrase;
                    }

                    // Add the most similar word in the documents as a transitive result
                    List<DocumentWordSearchResult> similarInDoc = FindSimilarWordsInDocuments(wordTrans, true, false, false, relatedIsPhrase) as List<DocumentWordSearchResult>;
                    int transitiveCount = 0;
                    if (similarInDoc != null && similarInDoc.Count > 0)
                    {
                        foreach (DocumentWordSearchResult similarInDocItm in similarInDoc)
                        {
                            if (!addedHash.Contains(similarInDocItm.WordHash) && similarInDocItm.Similarity >= 0.6 && wordsInDocDict.TryGetValue(similarInDocItm.WordHash, out entry))
                            {
                                TermEntryStatistic transitiveClone = entry.Copy();
                                transitiveClone.IsTransitiveResult = true;
                                relatedTerms.Add(transitiveClone);
                                addedHash.Add(entry.TermHash);
                                transitiveCount++;
                            }

                            // In this expanded form, only the single best similar word is added
                            // for each related word.
                            if (transitiveCount >= 1)
                                break;
                        }
                    }
                }

                GetSynonymSuggestionsByStatisticalRelevance(relatedTerms, results, isPhrase);
            }
            else
            {
                WordWithRelations wordRels = null;
                // The language word remembered from the last suggestion run is reused when it has
                // the same hash, which saves a lookup.
                if (firstSuggestedLanguageDomainWordWithRelations != null && firstSuggestedLanguageDomainWordWithRelations.WordHash == wordHash)
                    wordRels = firstSuggestedLanguageDomainWordWithRelations;
                else
                    wordRels = langRef.GetWordExists(wordHash);

                if (wordRels != null && wordRels.RelatedWords != null && wordRels.RelatedWords.Count > 0)
                {
                    List<TermEntryStatistic> relatedTerms = new List<TermEntryStatistic>(wordRels.RelatedWords.Count);
                    foreach (int relatedWordHash in wordRels.RelatedWords)
                    {
                        TermEntryStatistic relatedEntry = null;
                        if (!addedHash.Contains(relatedWordHash) && wordsInDocDict.TryGetValue(relatedWordHash, out relatedEntry))
                        {
                            relatedTerms.Add(relatedEntry);
                            addedHash.Add(relatedWordHash);
                        }

                        string wordTrans;
                        bool relatedIsPhrase;
                        if (relatedEntry == null)
                        {
                            WordWithRelations relatedWordRels = langRef.GetWordExists(relatedWordHash);
                            wordTrans = RemoveCommonSuffixes(relatedWordRels.Word, langRef.GetCommonWordSuffixes() as List<string>);
                            relatedIsPhrase = relatedWordRels.IsPhrase;
                        }
                        else
                        {
                            wordTrans = RemoveCommonSuffixes(relatedEntry.Term, langRef.GetCommonWordSuffixes() as List<string>);
                            relatedIsPhrase = relatedEntry.IsPhrase;
                        }

                        // Add the most similar word in the documents as a transitive result
                        List<DocumentWordSearchResult> similarInDoc = FindSimilarWordsInDocuments(wordTrans, true, false, false, relatedIsPhrase) as List<DocumentWordSearchResult>;
                        int transitiveCount = 0;
                        if (similarInDoc != null && similarInDoc.Count > 0)
                        {
                            foreach (DocumentWordSearchResult similarInDocItm in similarInDoc)
                            {
                                if (!addedHash.Contains(similarInDocItm.WordHash) && similarInDocItm.Similarity >= 0.6 && wordsInDocDict.TryGetValue(similarInDocItm.WordHash, out relatedEntry))
                                {
                                    TermEntryStatistic transitiveClone = relatedEntry.Copy();
                                    transitiveClone.IsTransitiveResult = true;
                                    relatedTerms.Add(transitiveClone);
                                    addedHash.Add(relatedEntry.TermHash);
                                    transitiveCount++;
                                }

                                if (transitiveCount >= 1)
                                    break;
                            }
                        }
                    }

                    GetSynonymSuggestionsByStatisticalRelevance(relatedTerms, results, isPhrase);
                }
            }

            return results;
        }

        /// <summary>Gets the lexical results, related words and suggested search phrases for the typed input words, where the word at the focus index is the one being suggested for.</summary>
        /// <param name="inputLst">The words typed in by the user.</param>
        /// <param name="inputWordFocusIndex">The index of the word being typed.</param>
        /// <param name="getRelatedWordsForFirstLexicalResult">Also get the related words for the first suggested word from the language reference.</param>
        /// <param name="getSuggestedSearchPhraseResults">Also get suggested search phrases when more than one word is typed.</param>
        /// <param name="setInitialResultsCallback">A function called with the word results before the search phrases are built.</param>
        /// <param name="proximityGroupSize">The size of the proximity groups used for scoring the suggested search phrases.</param>
        /// <param name="cancelToken">A CancellationToken object to use for cancellation.</param>
        public DocumentCompositeSuggestionsResult GetRelevantSuggestionsBasedOnInput(List<string> inputLst, int inputWordFocusIndex, bool getRelatedWordsForFirstLexicalResult, bool getSuggestedSearchPhraseResults, SetInitialDocumentWordResultsDelegate setInitialResultsCallback, int proximityGroupSize, CancellationToken cancelToken)
        {
            DocumentCompositeSuggestionsResult result = new DocumentCompositeSuggestionsResult();
            List<DocumentWordSearchResult> lexicalResults = result.LexicalSearchResults as List<DocumentWordSearchResult>;
            List<DocumentWordSearchResult> relatedResults = result.RelatedWordsForFirstLexicalResult as List<DocumentWordSearchResult>;
            bool getPhraseSuggestions = false;

            if (inputLst.Count < 1)
                return result;

            for (int i = 0; i < inputLst.Count; i++)
                inputLst[i] = inputLst[i].ToUpperInvariant().Trim();

            // Combine the input words that together form a known short phrase
            List<string> origInputLst = inputLst.ToList();
            bool[] isShortPhrase = new bool[inputLst.Count];
            List<int> phraseIndexes = new List<int>(3);
            string phrase;
            bool phraseFound;
            for (int n = 0; n < inputLst.Count; n++)
            {
                phraseIndexes.Clear();
                phraseFound = false;

                if (n == 1 && !GetIsShortPhrase(n, n + 1, -1, origInputLst, out phrase) && !GetIsShortPhrase(n, n + 1, n + 2, origInputLst, out phrase))
                {
                    phraseFound = GetIsShortPhrase(n - 1, n, -1, origInputLst, out phrase);
                    if (phraseFound)
                    {
                        phraseIndexes.Add(n - 1);
                        phraseIndexes.Add(n);
                    }
                }
                else if (n >= 2)
                {
                    phraseFound = GetIsShortPhrase(n - 2, n - 1, n, origInputLst, out phrase);
                    if (phraseFound)
                    {
                        phraseIndexes.Add(n - 2);
                        phraseIndexes.Add(n - 1);
                        phraseIndexes.Add(n);
                    }
                    else
                    {
                        phraseFound = GetIsShortPhrase(n - 1, n, -1, origInputLst, out phrase);
                        if (phraseFound)
                        {
                            phraseIndexes.Add(n - 1);
                            phraseIndexes.Add(n);
                        }
                    }
                }
                else
                {
                    phrase = null;
                }

                // The first word position holds the phrase, the other positions get removed
                if (phraseFound && !string.IsNullOrEmpty(phrase) && phraseIndexes.Count > 0)
                {
                    for (int p = 0; p < phraseIndexes.Count; p++)
                    {
                        if (p == 0)
                        {
                            inputLst[phraseIndexes[p]] = phrase;
                            isShortPhrase[phraseIndexes[p]] = true;
                        }
                        else
                        {
                            inputLst[phraseIndexes[p]] = null;
                        }
                    }

                    // Move the focus index along with the combined words
                    if (phraseIndexes.Count > 2 || !GetIsShortPhrase(n - 1, n, n + 1, origInputLst, out phrase))
                    {
                        // When the focus word is inside the joined range, the focus moves to the
                        // phrase. When it lies after the range, it moves back by the number of
                        // slots removed. For "new york city" joined at 0, a focus of 4 becomes 2.
                        if (inputWordFocusIndex >= phraseIndexes[0] && inputWordFocusIndex <= phraseIndexes[phraseIndexes.Count - 1])
                            inputWordFocusIndex = phraseIndexes[0];
                        else if (inputWordFocusIndex > phraseIndexes[phraseIndexes.Count - 1])
                            inputWordFocusIndex -= phraseIndexes.Count - 1;
                    }
                }
            }

            inputLst = inputLst.Where(itm => itm != null).ToList();

            // Remove the most frequent words, except for the short phrases, and keep the focus index on the same word
            List<string> filteredLst = new List<string>(inputLst.Count);
            for (int q = 0; q < inputLst.Count; q++)
            {
                if (!isShortPhrase[q] && langRef.MostFrequentWordsString.Contains(inputLst[q]))
                {
                    // Each frequent word removed at or before the focus pulls the focus back by
                    // one, so it stays on the same word.
                    if (q <= inputWordFocusIndex)
                        inputWordFocusIndex--;
                }
                else
                {
                    filteredLst.Add(inputLst[q]);
                }
            }
            inputLst = filteredLst;

            // Phrase suggestions need at least two terms, or one term that is itself a phrase.
            if (getSuggestedSearchPhraseResults && (inputLst.Count > 1 || (inputLst.Count == 1 && inputLst[0].Contains(" "))))
                getPhraseSuggestions = true;

            if (cancelToken.IsCancellationRequested)
                return null;

            // Get the word being typed
            string focusWord = string.Empty;
            // With one term that term is the focus. Otherwise the focus index is used, or the last
            // term when the index is out of range.
            if (inputLst.Count == 1)
                focusWord = inputLst[0];
            else if (inputWordFocusIndex >= 0 && inputWordFocusIndex < inputLst.Count)
                focusWord = inputLst[inputWordFocusIndex];
            else if (inputLst.Count > 1)
                focusWord = inputLst[inputLst.Count - 1];

            bool focusIsPhrase = focusWord.Contains(" ");
            firstSuggestedLanguageDomainWordWithRelations = null;
            HashSet<string> addedWords = new HashSet<string>();
            HashSet<int> addedRelatedHashes = new HashSet<int>();

            if (focusWord != null && !string.IsNullOrEmpty(focusWord.Trim()) && isReadyToProvideSuggestions)
            {
                List<DocumentWordSearchResult> similarInDoc = FindSimilarWordsInDocuments(focusWord, false, focusIsPhrase, false, false) as List<DocumentWordSearchResult>;
                foreach (DocumentWordSearchResult similarInDocItm in similarInDoc)
                {
                    if (cancelToken.IsCancellationRequested)
                        return null;

                    addedWords.Add(similarInDocItm.Word);
                }

                // Without an exact match in the documents, suggest words from the language reference that have related words in the documents
                if (similarInDoc == null || similarInDoc.Count == 0 || similarInDoc[0].Similarity < 1.0)
                {
                    if (cancelToken.IsCancellationRequested)
                        return null;

                    List<WordInDomain> similarInLangRef = langRef.GetWordOrSimilarWords(focusWord, false, focusIsPhrase) as List<WordInDomain>;
                    int suggestedCount = 0;

                    if (cancelToken.IsCancellationRequested)
                        return null;

                    if (similarInLangRef != null && similarInLangRef.Count > 0)
                    {
                        bool firstSuggestionFound = false;
                        for (int c = 0; suggestedCount < 5 && c < similarInLangRef.Count; c++)
                        {
                            if (cancelToken.IsCancellationRequested)
                                return null;

                            WordInDomain langRefWord = similarInLangRef[c];
                            // Once a language word scores no better than the best document match,
                            // related words are no longer gathered for it.
                            if (similarInDoc.Count > 0 && langRefWord.SimilarityToSearchTerm <= similarInDoc[0].Similarity)
                                firstSuggestionFound = true;

                            WordWithRelations wordRels = langRef.GetWordExists(langRefWord.WordHash);
                            bool hasRelatedInDocs = false;
                            if (!addedWords.Contains(langRefWord.Word))
                            {
                                suggestedCount++;
                                if (wordRels != null && wordRels.RelatedWords != null && wordRels.RelatedWords.Count > 0)
                                {
                                    bool lexicalAdded = false;
                                    foreach (int relatedHash in wordRels.RelatedWords)
                                    {
                                        if (cancelToken.IsCancellationRequested)
                                            return null;

                                        TermEntryStatistic relatedEntry = null;
                                        if (wordsInDocDict.TryGetValue(relatedHash, out relatedEntry))
                                        {
                                            if (!lexicalAdded)
                                            {
                                                hasRelatedInDocs = true;
                                                DocumentWordSearchResult lexicalResult = new DocumentWordSearchResult(StringNormalization.NormalizeToTitleCaseSpecialForSingleToken(wordRels.Word.ToLowerInvariant()), langRefWord.WordHash, wordRels.IsPhrase);
                                                lexicalResult.Similarity = langRefWord.SimilarityToSearchTerm;
                                                lexicalResult.FoundInTargetDocument = false;
                                                lexicalResults.Add(lexicalResult);
                                                lexicalAdded = true;
                                            }

                                            // Related words are only collected for the first
                                            // suggestion that has relatives in the documents.
                                            if (firstSuggestionFound || !getRelatedWordsForFirstLexicalResult)
                                                break;

                                            if (!addedRelatedHashes.Contains(relatedHash))
                                            {
                                                DocumentWordSearchResult relatedResult = new DocumentWordSearchResult(StringNormalization.NormalizeToTitleCaseSpecialForSingleToken(relatedEntry.Term.ToLowerInvariant()), relatedHash, relatedEntry.IsPhrase);
                                                relatedResult.FoundInTargetDocument = true;
                                                relatedResult.OccurrenceCountStatistic = (uint)relatedEntry.OccurrencePositions.Count;
                                                relatedResults.Add(relatedResult);
                                                addedRelatedHashes.Add(relatedHash);
                                            }
                                        }

                                        // Get the words in the documents similar to the related word as transitive results
                                        if (!firstSuggestionFound && getRelatedWordsForFirstLexicalResult)
                                        {
                                            string relatedWord;
                                            bool relatedIsPhrase;
                                            if (relatedEntry == null)
                                            {
                                                WordWithRelations relatedWordRels = langRef.GetWordExists(relatedHash);
                                                relatedWord = relatedWordRels.Word;
                                                relatedIsPhrase = relatedWordRels.IsPhrase;
                                            }
                                            else
                                            {
                                                relatedWord = relatedEntry.Term;
                                                relatedIsPhrase = relatedEntry.IsPhrase;
                                            }

                                            List<DocumentWordSearchResult> similarToRelated = FindSimilarWordsInDocuments(relatedWord, true, false, !relatedIsPhrase, relatedIsPhrase) as List<DocumentWordSearchResult>;
                                            int transitiveCount = 0;
                                            TermEntryStatistic transitiveEntry = null;
                                            if (similarToRelated != null && similarToRelated.Count > 0)
                                            {
                                                foreach (DocumentWordSearchResult similarItm in similarToRelated)
                                                {
                                                    // Phrases need 0.7 similarity to be added as
                                                    // transitive results, while single words need 0.65.
                                                    double itemThreshold = 0.65;
                                                    if (similarItm.IsPhrase)
                                                        itemThreshold = 0.7;

                                                    if (!addedRelatedHashes.Contains(similarItm.WordHash) && similarItm.Similarity >= itemThreshold && !langRef.MostFrequentWordsInt.Contains(similarItm.WordHash) && wordsInDocDict.TryGetValue(similarItm.WordHash, out transitiveEntry))
                                                    {
                                                        if (!lexicalAdded)
                                                        {
                                                            hasRelatedInDocs = true;
                                                            DocumentWordSearchResult lexicalResult = new DocumentWordSearchResult(StringNormalization.NormalizeToTitleCaseSpecialForSingleToken(wordRels.Word.ToLowerInvariant()), langRefWord.WordHash, wordRels.IsPhrase);
                                                            lexicalResult.Similarity = langRefWord.SimilarityToSearchTerm;
                                                            lexicalResult.FoundInTargetDocument = false;
                                                            lexicalResults.Add(lexicalResult);
                                                            lexicalAdded = true;
                                                        }

                                                        DocumentWordSearchResult transitiveResult = new DocumentWordSearchResult(StringNormalization.NormalizeToTitleCaseSpecialForSingleToken(transitiveEntry.Term.ToLowerInvariant()), similarItm.WordHash, transitiveEntry.IsPhrase);
                                                        transitiveResult.FoundInTargetDocument = true;
                                                        transitiveResult.OccurrenceCountStatistic = (uint)transitiveEntry.OccurrencePositions.Count;
                                                        transitiveResult.IsTransitiveResult = true;
                                                        relatedResults.Add(transitiveResult);
                                                        addedRelatedHashes.Add(similarItm.WordHash);
                                                        transitiveCount++;
                                                    }

                                                    if (transitiveCount >= 3)
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // The first suggestion with related words in the documents is remembered
                            if (hasRelatedInDocs && !firstSuggestionFound)
                            {
                                firstSuggestedLanguageDomainWordWithRelations = wordRels;
                                firstSuggestionFound = true;
                            }
                        }
                    }
                }
                else
                {
                    result.RelatedWordsForFirstLexicalResult = GetRelatedWordsInDocuments(similarInDoc[0].WordHash, similarInDoc[0].IsPhrase);
                }

                if (cancelToken.IsCancellationRequested)
                    return null;

                if (result.RelatedWordsForFirstLexicalResult == null || result.RelatedWordsForFirstLexicalResult.Count == 0)
                {
                    if (similarInDoc.Count > 0)
                        result.RelatedWordsForFirstLexicalResult = GetRelatedWordsInDocuments(similarInDoc[0].WordHash, similarInDoc[0].IsPhrase);
                }

                if (similarInDoc != null && similarInDoc.Count > 0)
                {
                    foreach (DocumentWordSearchResult similarInDocItm in similarInDoc)
                    {
                        if (cancelToken.IsCancellationRequested)
                            return null;

                        lexicalResults.Add(similarInDocItm);
                    }
                }

                lexicalResults.Sort(docWordSearchResultSorterBySimDesc);

                if (relatedResults != null && relatedResults.Count > 0)
                    AdjustResultsByStatisticalRelevance(relatedResults, 30, focusIsPhrase);

                // Provide the word results before the search phrases are built
                if (getPhraseSuggestions && setInitialResultsCallback != null)
                {
                    // The early results are handed over on their own thread, so building phrases
                    // does not wait on the callback.
                    new Thread(() =>
                    {
                        setInitialResultsCallback(result.LexicalSearchResults, result.RelatedWordsForFirstLexicalResult, cancelToken);
                    })
                    {
                        IsBackground = true
                    }.Start();
                }

                if (cancelToken.IsCancellationRequested)
                    return null;

                if (getPhraseSuggestions)
                {
                    // Phrase suggestions include related words, with up to 4 similar words from
                    // the documents and 8 from the language reference, and use the default
                    // thresholds.
                    List<DocSearchWordSetGroup> wordSetGroups = GetWordSetGroups(inputLst, true, 4, 8, false, 0, 0, cancelToken);
                    // Phrases need at least two word sets to combine.
                    if (wordSetGroups != null && wordSetGroups.Count > 1)
                        result.SuggestedSearchPhraseResults = GetSuggestedSearchPhraseResults(wordSetGroups, proximityGroupSize, cancelToken);
                }
            }

            return result;
        }

        private bool IndexNewShortPhrasesForDocuments(List<string> newPhrases, CancellationToken cancelToken)
        {
            bool retVal = false;

            // Validate and pre-process
            if (newPhrases == null)
                throw new ArgumentNullException("newPhrases");

            List<string> phraseFiltered = new List<string>(newPhrases.Count);
            int spacesCount;
            foreach (string phrase in newPhrases)
            {
                spacesCount = StringFeatures.GetCountOfSpaces(phrase);
                // Only 2- or 3-word phrases (1 or 2 spaces) that are not already indexed are
                // accepted.
                if (spacesCount > 0 && spacesCount < 3 && !GetWordExistsInDocuments(phrase))
                {
                    phraseFiltered.Add(phrase.ToUpperInvariant());
                }
            }

            newPhrases = phraseFiltered;
            if (newPhrases.Count < 1)
                return false;

            // Check that phrases have been added to languageRef object, where this method will throw exception if not
            int wordHash = 0; foreach (string phrase in newPhrases)
            {
                wordHash = ValueHasherGeneric.GetHashAsIntUnicode(phrase, string.Empty);
                // Every phrase has to be known to the language reference first, because that is
                // where related words are looked up later.
                if (!langRef.GetShortPhraseExists(wordHash))
                    throw new Exception("Short Phrase needs to be added to language reference before adding to this fuzzy document searcher.");
            }

            // Suggestions are switched off while new entries are added and switched back on at the
            // end, even when the run is cancelled.
            isReadyToProvideSuggestions = false;
            int startCharPos, charIndex;
            uint wordStartPos;
            string[] prevText = new string[2] { null, null };
            string currChar, prevChar;
            StringBuilder word;
            uint countForDoc = 0;
            int docId = 0;

            // Use each string within each documentsText item as input to be indexed, and if the short phrases match, they will be indexed
            foreach (string docText in documentsText)
            {
                prevText[0] = prevText[1] = null;
                countForDoc = 0;
                if (!string.IsNullOrEmpty(docText))
                {
                    currChar = string.Empty;
                    prevChar = string.Empty;
                    word = new StringBuilder(25);
                    wordStartPos = 0;
                    charIndex = 0;
                    for (startCharPos = 0; startCharPos < docText.Length; startCharPos++)
                    {
                        // Test if requested to cancel
                        if (cancelToken.IsCancellationRequested)
                        {
                            isReadyToProvideSuggestions = true;
                            return retVal;
                        }

                        // When word limit is set, only index up to and including that
                        if (wordLimit > 0 && totalWordsCount >= wordLimit)
                        {
                            break;
                        }

                        currChar = docText.Substring(startCharPos, 1);
                        // When a word limit is set, indexing stops once the limit is reached
                        // across all documents.
                        if (currChar.Length > 0 && !TermDilimiters.Contains(currChar[0]) && startCharPos < docText.Length - 1)
                        {
                            if (currChar != "'")
                            {
                                if (word.Length == 0)
                                {
                                    wordStartPos = (uint)charIndex;
                                }
                                word.Append(currChar);
                            }
                        }
                        else
                        {
                            if (startCharPos == docText.Length - 1 && currChar != "'" && !TermDilimiters.Contains(currChar[0]))
                            {
                                word.Append(currChar);
                            }

                            // Add the current and previous words combined as well as the current word, prev word, and word before that
                            string wordString = word.ToString().Trim();
                            if (!string.IsNullOrEmpty(wordString))
                            {
                                string combinedWord = null;
                                bool phraseExists = false;
                                // Phrases take the word index that follows the current word, as when the documents were indexed
                                TermEntryStatistic wordEntry;
                                if (wordsInDocDict.TryGetValue(ValueHasherGeneric.GetHashAsIntUnicode(wordString.ToUpperInvariant(), string.Empty), out wordEntry))
                                {
                                    foreach (TermEntryPosition wordPosition in wordEntry.OccurrencePositions)
                                    {
                                        if (wordPosition.DocId == docId && wordPosition.StartCharPos == wordStartPos)
                                            countForDoc = wordPosition.WordPos + 1;
                                    }
                                }
                                // If the words don't match the previous words being added, and the new word isn't empty, combine the new word with the previous word
                                if (!string.IsNullOrEmpty(prevText[1]) && prevText[1] != wordString)
                                {
                                    combinedWord = prevText[1] + " " + wordString;
                                    combinedWord = combinedWord.ToUpperInvariant();

                                    // If in original short phrase list, add it and it's not empty
                                    foreach (string newPhrase in newPhrases)
                                    {
                                        if (newPhrase == combinedWord)
                                        {
                                            phraseExists = true;
                                            break;
                                        }
                                    }

                                    // Shortphrase is in list, succeeded
                                    if (phraseExists)
                                    {
                                        // The phrase start is taken back from the current word by
                                        // one separator plus the previous word. For "NEW YORK"
                                        // with YORK at 4, the start is 4 - 1 - 3 = 0.
                                        AddNewWordToWordsDict(docId, combinedWord, wordStartPos - 1 - (uint)prevText[1].Length, cancelToken, true, ref countForDoc);
                                    }
                                }
                                // If the current word doesn't match the previous, and the previous.prevous (since we're iterating forward) doesn't match either
                                if (!string.IsNullOrEmpty(prevText[0]) && prevText[0] != prevText[1] && prevText[1] != wordString)
                                {
                                    combinedWord = prevText[0] + " " + prevText[1] + " " + wordString;
                                    combinedWord = combinedWord.ToUpperInvariant();

                                    // If in original short phrase list, add it and it's not empty
                                    phraseExists = false;
                                    foreach (string newPhrase in newPhrases)
                                    {
                                        if (newPhrase == combinedWord)
                                        {
                                            phraseExists = true;
                                            break;
                                        }
                                    }

                                    // Shortphrase is in list, succeeded
                                    if (phraseExists)
                                    {
                                        AddNewWordToWordsDict(docId, combinedWord, wordStartPos - 2 - (uint)prevText[1].Length - (uint)prevText[0].Length, cancelToken, true, ref countForDoc);
                                    }
                                }

                                // Ensure the words are inserted in order, so store or save the "previous" words being indexed for phrase indexing purpose
                                prevText[0] = prevText[1];
                                prevText[1] = wordString;
                            }

                            word.Clear();
                        }

                        charIndex++;
                        if (currChar == "\n" && prevChar == "\r")
                        {
                            charIndex--;
                        }
                        prevChar = currChar;
                    }
                }
                docId++;
            }

            FinalizeSuggestionIndexes();
            InitializeRelatedWordsForLanguage();

            isReadyToProvideSuggestions = true;
            retVal = true;
            return retVal;
        }

        private void IndexDocumentText(int docId, CancellationToken cancelToken, Action indexingCompleteCallback)
        {
            isReadyToProvideSuggestions = false;
            string[] prevText = new string[2] { null, null };
            uint countForDoc = 0;
            if (!string.IsNullOrEmpty(documentsText[docId]))
            {
                string currChar = string.Empty, prevChar = string.Empty;
                StringBuilder word = new StringBuilder(25);
                uint wordStartPos = 0;
                int charIndex = 0;
                for (int startCharPos = 0; startCharPos < documentsText[docId].Length; startCharPos++)
                {
                    // Test if requested to cancel
                    if (cancelToken.IsCancellationRequested)
                    {
                        isReadyToProvideSuggestions = true;
                        return;
                    }

                    // When word limit is set, only index up to and including that
                    if (wordLimit > 0 && totalWordsCount >= wordLimit)
                    {
                        break;
                    }

                    currChar = documentsText[docId].Substring(startCharPos, 1);
                    // The last character of the text is always sent to the flush branch, even when
                    // it is a letter, so the final word gets stored. The branch below appends that
                    // character, unless it is a delimiter, before the word is added.
                    if (currChar.Length > 0 && !TermDilimiters.Contains(currChar[0]) && startCharPos < documentsText[docId].Length - 1)
                    {
                        if (currChar != "'")
                        {
                            if (word.Length == 0)
                            {
                                wordStartPos = (uint)charIndex;
                            }
                            word.Append(currChar);
                        }
                    }
                    else
                    {
                        if (startCharPos == documentsText[docId].Length - 1 && currChar != "'" && !TermDilimiters.Contains(currChar[0]))
                        {
                            word.Append(currChar);
                        }

                        // Add the current and previous words combined as well as the current word, prev word, and word before that
                        string wordString = word.ToString().Trim();
                        if (!string.IsNullOrEmpty(wordString))
                        {
                            // Every single word is indexed. Combinations of 2 or 3 words are
                            // stored only when the language reference knows them as a short
                            // phrase.
                            AddNewWordToWordsDict(docId, wordString, wordStartPos, cancelToken, false, ref countForDoc);
                            string combinedWord = null;
                            int wordHash = 0;
                            // If the previous word isn't empty and it's not equal to this one, add it
                            if (!string.IsNullOrEmpty(prevText[1]) && prevText[1] != wordString)
                            {
                                combinedWord = prevText[1] + " " + wordString;
                                combinedWord = combinedWord.ToUpperInvariant();
                                wordHash = ValueHasherGeneric.GetHashAsIntUnicode(combinedWord, string.Empty);

                                // Only add the combined words when they are a known short phrase
                                if (langRef.GetShortPhraseExists(wordHash))
                                {
                                    AddNewWordToWordsDict(docId, combinedWord, wordStartPos - 1 - (uint)prevText[1].Length, cancelToken, true, ref countForDoc);
                                }
                            }
                            // If the previous "prev" word is not equal to either the current or previous word, add it
                            if (!string.IsNullOrEmpty(prevText[0]) && prevText[0] != prevText[1] && prevText[1] != wordString)
                            {
                                combinedWord = prevText[0] + " " + prevText[1] + " " + wordString;
                                combinedWord = combinedWord.ToUpperInvariant();
                                wordHash = ValueHasherGeneric.GetHashAsIntUnicode(combinedWord, string.Empty);

                                // Only add the combined words when they are a known short phrase
                                if (langRef.GetShortPhraseExists(wordHash))
                                {
                                    AddNewWordToWordsDict(docId, combinedWord, wordStartPos - 2 - (uint)prevText[1].Length - (uint)prevText[0].Length, cancelToken, true, ref countForDoc);
                                }
                            }

                            // Ensure the words are inserted in order, so store or save the previous words being indexed for phrase indexing purpose
                            prevText[0] = prevText[1];
                            prevText[1] = wordString;
                        }

                        word.Clear();
                    }

                    charIndex++;
                    // A "\r\n" pair advances charIndex only once, so stored positions count a line
                    // break as one character. In "A\r\nB" the word B is recorded at 2, not 3.
                    if (currChar == "\n" && prevChar == "\r")
                    {
                        charIndex--;
                    }
                    prevChar = currChar;
                }

                FinalizeSuggestionIndexes();
                InitializeRelatedWordsForLanguage();

                // Indicate the document has been indexed
                isReadyToProvideSuggestions = true;

                // Callback to indicate when indexing is complete
                if (indexingCompleteCallback != null)
                    indexingCompleteCallback();
            }
        }

        private void RemoveEntriesForDocument(int docId)
        {
            lock (lockObj)
            {
                HashSet<int> emptiedHashes = new HashSet<int>();
                foreach (TermEntryStatistic item in wordsInDocDict.Values)
                {
                    if (item.OccurrencePositions != null)
                    {
                        // The positions are copied first, because entries are removed from the
                        // same list while it is being walked.
                        TermEntryPosition[] positions = item.OccurrencePositions.ToList().ToArray();
                        foreach (TermEntryPosition positionItm in positions)
                        {
                            if (positionItm.DocId == docId)
                            {
                                item.OccurrencePositions.Remove(positionItm);
                                // The total is lowered once for each removed occurrence, which
                                // keeps it equal to the number of indexed occurrences.
                                totalWordsCount--;
                            }
                        }

                        // Entries left without occurrences are dropped from the word and aspect indexes
                        if (item.OccurrencePositions.Count == 0)
                            emptiedHashes.Add(item.TermHash);
                    }
                }

                foreach (int emptiedHash in emptiedHashes)
                    wordsInDocDict.Remove(emptiedHash);
                foreach (List<int> aspectWords in wordAspectsToWordsDict.Values)
                    aspectWords.RemoveAll(h => emptiedHashes.Contains(h));
            }
        }

        /// <summary>Removes all words that are within the list of most frequent words of the language from the phrase.</summary>
        /// <param name="phrase">The phrase to remove the most frequent words from.</param>
        private string RemoveFrequentWordsFromPhrase(string phrase)
        {
            // Words are kept in their original order and joined with single spaces.
            StringBuilder newPhrase = new StringBuilder(phrase.Length);
            StringBuilder sb = new StringBuilder(20);
            string word = null;
            string ch = null;
            for (int i = 0; i < phrase.Length; i++)
            {
                word = null;
                ch = phrase.Substring(i, 1);
                if (ch != " ")
                {
                    sb.Append(ch);
                    continue;
                }
                else
                {
                    word = sb.ToString();
                    if (!langRef.MostFrequentWordsString.Contains(word.ToUpperInvariant()))
                    {
                        if (newPhrase.Length > 0)
                            newPhrase.Append(" ");
                        newPhrase.Append(word);
                    }

                    sb.Clear();
                }
            }

            // The last word has no trailing space, so it is checked here.
            if (sb.Length > 0)
            {
                word = sb.ToString();
                if (!langRef.MostFrequentWordsString.Contains(word.ToUpperInvariant()))
                {
                    if (newPhrase.Length > 0)
                        newPhrase.Append(" ");
                    newPhrase.Append(word);
                }
            }

            return newPhrase.ToString();
        }

        /// <summary>Gets whether the words at the given index positions form a short phrase known to the language reference (WordDomainReferenceSet)</summary>
        /// <param name="wIndex1">The first word index position in the words list constructed from the user-typed input.</param>
        /// <param name="wIndex2">The second word index position in the words list constructed from the user-typed input.</param>
        /// <param name="wIndex3">The third word index position in the words list constructed from the user-typed input.</param>
        /// <param name="wordsLst">The list of user-typed input words (split on whitespace) to extract the words from.</param>
        /// <param name="phrase">The phrase built from the words in wIndex1, wIndex2, wIndex3 (from user-typed input).</param>
        private bool GetIsShortPhrase(int wIndex1, int wIndex2, int wIndex3, List<string> wordsLst, out string phrase)
        {
            bool retVal = false;
            string word1 = null, word2 = null, word3 = null;
            phrase = null;
            int phraseHash = 0;
            StringBuilder sb = new StringBuilder(30);

            // An index of -1 leaves that slot out, so two words can be tested.
            if (wIndex1 > -1)
            {
                // An index past the end of the list means "not a phrase", and no exception is
                // thrown.
                if (wIndex1 >= wordsLst.Count)
                    return false;
                word1 = wordsLst[wIndex1];
            }

            if (wIndex2 > -1)
            {
                if (wIndex2 >= wordsLst.Count)
                    return false;
                word2 = wordsLst[wIndex2];
            }
            if (wIndex3 > -1)
            {
                if (wIndex3 >= wordsLst.Count)
                    return false;
                word3 = wordsLst[wIndex3];
            }

            if (!string.IsNullOrEmpty(word1))
            {
                sb.Append(word1);
            }

            if (!string.IsNullOrEmpty(word2))
            {
                if (sb.Length > 0)
                {
                    sb.Append(" ");
                }
                sb.Append(word2);
            }

            if (!string.IsNullOrEmpty(word3))
            {
                if (sb.Length > 0)
                {
                    sb.Append(" ");
                }
                sb.Append(word3);
            }

            if (sb.Length > 0)
            {
                phrase = sb.ToString().Trim();
                if (!string.IsNullOrEmpty(phrase))
                {
                    phraseHash = ValueHasherGeneric.GetHashAsIntUnicode(phrase, string.Empty);
                    retVal = langRef.GetShortPhraseExists(phraseHash);
                }
            }

            return retVal;
        }

        private List<DocSearchWordSetGroup> GetWordSetGroups(List<string> inputLst, bool includeRelatedWords, int getTopNSimilarInDoc, int getTopNSimilarInLangRef, bool getWordsInDocumentsOnly, double setSimThresholdLongWord, double setSimThresholdShortWord, CancellationToken cancelToken)
        {
            List<DocSearchWordSetGroup> wordSetGroups = new List<DocSearchWordSetGroup>(inputLst.Count);
            TermEntryStatisticSortByCountDesc sorter = new TermEntryStatisticSortByCountDesc();
            HashSet<int> addedHash = null;
            List<DocumentWordSearchResult> similarInDoc = null;
            int getTopNSimilarInDocCount = 0;
            double defaultSimThresholdLongWord = 0.56;
            double defaultSimThresholdShortWord = 0.74;
            if (setSimThresholdLongWord > 0)
                defaultSimThresholdLongWord = setSimThresholdLongWord;
            if (setSimThresholdShortWord > 0)
                defaultSimThresholdShortWord = setSimThresholdShortWord;

            if (inputLst.Count > 0)
            {
                ushort wordSetGroupItmId = 0;
                string origWord = String.Empty, word = string.Empty;
                foreach (string wordItm in inputLst)
                {
                    if (cancelToken.IsCancellationRequested)
                    {
                        return null;
                    }

                    List<TermEntryStatistic> wordSet = new List<TermEntryStatistic>(10);
                    addedHash = new HashSet<int>();

                    origWord = wordItm;
                    word = RemoveCommonSuffixes(wordItm, langRef.GetCommonWordSuffixes() as List<string>);
                    int wordHash = ValueHasherGeneric.GetHashAsIntUnicode(origWord, string.Empty);
                    int wordHashRUS = wordHash;
                    bool origWordHasSuffix = false;
                    TermEntryStatistic wordDataItm = null;

                    // If word transformed, add the non-suffix version back into the wordHash
                    if (origWord.Length > word.Length)
                    {
                        wordHashRUS = ValueHasherGeneric.GetHashAsIntUnicode(word, string.Empty);
                        origWordHasSuffix = true;
                    }

                    // Collect the original search words first
                    if (wordsInDocDict.TryGetValue(wordHash, out wordDataItm))
                    {
                        TermEntryStatistic wordDataItmClone = wordDataItm.Copy();
                        wordDataItmClone.IsLexicalResult = true;
                        wordDataItmClone.SimilarityToSearchTerm = 1.0;
                        wordSet.Add(wordDataItmClone);
                        addedHash.Add(wordHash);

                        // If this words has synonyms, add them
                        if (includeRelatedWords)
                        {
                            List<int> relatedWordHashLst = null;
                            if (wordSynonymsDict.TryGetValue(wordHash, out relatedWordHashLst))
                            {
                                int getTopNSimilarInDocCountRelated = 0;
                                List<TermEntryStatistic> relatedWordsTermEntryCollection = new List<TermEntryStatistic>(relatedWordHashLst.Count);
                                foreach (int relatedWordHash in relatedWordHashLst)
                                {
                                    if (wordsInDocDict.TryGetValue(relatedWordHash, out wordDataItm))
                                    {
                                        relatedWordsTermEntryCollection.Add(wordDataItm.Copy());

                                        // Get additional transitives of transitive results for synonyms
                                        string wordTrans = RemoveCommonSuffixes(wordDataItm.Term, langRef.GetCommonWordSuffixes() as List<string>);
                                        similarInDoc = FindSimilarWordsInDocuments(wordTrans, true, false, !wordDataItm.IsPhrase, wordDataItm.IsPhrase) as List<DocumentWordSearchResult>;

                                        getTopNSimilarInDocCountRelated = 0;
                                        if (similarInDoc != null && similarInDoc.Count > 0)
                                        {
                                            // Transitive results need 0.6 similarity for words and
                                            // 0.7 for phrases, and at most 3 are added for each
                                            // related word.
                                            double itemThreshold = 0.6;
                                            foreach (DocumentWordSearchResult similarInDocItm in similarInDoc)
                                            {
                                                itemThreshold = 0.6;
                                                if (similarInDocItm.IsPhrase)
                                                    itemThreshold = 0.7;

                                                // Add transitives of transitives (depth == 2) as long as the common/most frequent words in the language don't exist
                                                if (!addedHash.Contains(similarInDocItm.WordHash) && similarInDocItm.Similarity >= itemThreshold && !langRef.MostFrequentWordsInt.Contains(similarInDocItm.WordHash))
                                                {
                                                    if (wordsInDocDict.TryGetValue(similarInDocItm.WordHash, out wordDataItm))
                                                    {
                                                        TermEntryStatistic transitiveClone = wordDataItm.Copy();
                                                        transitiveClone.IsTransitiveResult = true;
                                                        wordSet.Add(transitiveClone);
                                                        addedHash.Add(similarInDocItm.WordHash);
                                                        getTopNSimilarInDocCountRelated++;
                                                    }
                                                }
                                                if (getTopNSimilarInDocCountRelated >= 3)
                                                    break;
                                            }
                                        }
                                    }
                                }

                                relatedWordsTermEntryCollection.Sort(sorter);
                                int relatedLstMax = relatedWordsTermEntryCollection.Count - 1;
                                int relatedLstCount = 0;
                                foreach (TermEntryStatistic relatedWord in relatedWordsTermEntryCollection)
                                {
                                    // relatedLstMax is the count minus one, so the last related
                                    // word after the sort by descending count is never added.
                                    if (relatedLstCount >= relatedLstMax)
                                        break;

                                    // Add this new related/synonym word if not already found
                                    if (!addedHash.Contains(relatedWord.TermHash))
                                    {
                                        wordSet.Add(relatedWord);
                                        addedHash.Add(relatedWord.TermHash);
                                        getTopNSimilarInDocCountRelated++;
                                    }

                                    relatedLstCount++;
                                }
                            }
                        }
                    }
                    else
                    {
                        // If the word exists in the languageDomain, get the related words that are already in this searcher
                        if (includeRelatedWords)
                        {
                            WordWithRelations concept = langRef.GetWordExists(wordHash);
                            if (concept != null && concept.RelatedWords != null && concept.RelatedWords.Count > 0)
                            {
                                int relatedWordsCount = 0;
                                foreach (int wordItmHash in concept.RelatedWords)
                                {
                                    if (!addedHash.Contains(wordItmHash) && wordsInDocDict.TryGetValue(wordItmHash, out wordDataItm))
                                    {
                                        wordSet.Add(wordDataItm.Copy());
                                        addedHash.Add(wordItmHash);
                                        relatedWordsCount++;

                                        // Get additional transitives of transitive results for synonyms
                                        similarInDoc = FindSimilarWordsInDocuments(wordDataItm.Term, true, false, !wordDataItm.IsPhrase, wordDataItm.IsPhrase) as List<DocumentWordSearchResult>;

                                        getTopNSimilarInDocCount = 0;
                                        if (similarInDoc != null && similarInDoc.Count > 0)
                                        {
                                            double itemThreshold = 0.6;
                                            foreach (DocumentWordSearchResult similarInDocItm in similarInDoc)
                                            {
                                                itemThreshold = 0.6;
                                                if (similarInDocItm.IsPhrase)
                                                    itemThreshold = 0.7;

                                                // Add transitives of transitives (depth == 2) as long as the common/most frequent words in the language don't exist
                                                if (!addedHash.Contains(similarInDocItm.WordHash) && similarInDocItm.Similarity >= itemThreshold && !langRef.MostFrequentWordsInt.Contains(similarInDocItm.WordHash))
                                                {
                                                    if (wordsInDocDict.TryGetValue(similarInDocItm.WordHash, out wordDataItm))
                                                    {
                                                        TermEntryStatistic wordDataItmClone = wordDataItm.Copy();
                                                        wordDataItmClone.IsTransitiveResult = true;
                                                        wordSet.Add(wordDataItmClone);
                                                        addedHash.Add(similarInDocItm.WordHash);
                                                        getTopNSimilarInDocCount++;
                                                        relatedWordsCount++;
                                                    }
                                                }

                                                if (getTopNSimilarInDocCount >= 3)
                                                    break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        WordWithRelations wordItmRels = langRef.GetWordExists(wordItmHash);
                                        string wordTrans = RemoveCommonSuffixes(wordItmRels.Word, langRef.GetCommonWordSuffixes() as List<string>);

                                        // Get additional transitives of transitive results for synonyms
                                        similarInDoc = FindSimilarWordsInDocuments(wordTrans, true, false, !wordItmRels.IsPhrase, wordItmRels.IsPhrase) as List<DocumentWordSearchResult>;

                                        getTopNSimilarInDocCount = 0;
                                        if (similarInDoc != null && similarInDoc.Count > 0)
                                        {
                                            double itemThreshold = 0.6;
                                            foreach (DocumentWordSearchResult similarInDocItm in similarInDoc)
                                            {
                                                itemThreshold = 0.6;
                                                if (similarInDocItm.IsPhrase)
                                                    itemThreshold = 0.7;

                                                // Add transitives of transitives (depth == 2) as long as the common/most frequent words in the language don't exist
                                                if (!addedHash.Contains(similarInDocItm.WordHash) && similarInDocItm.Similarity >= itemThreshold && !langRef.MostFrequentWordsInt.Contains(similarInDocItm.WordHash))
                                                {
                                                    if (wordsInDocDict.TryGetValue(similarInDocItm.WordHash, out wordDataItm))
                                                    {
                                                        TermEntryStatistic wordDataItmClone = wordDataItm.Copy();
                                                        wordDataItmClone.IsTransitiveResult = true;
                                                        wordSet.Add(wordDataItmClone);
                                                        addedHash.Add(similarInDocItm.WordHash);
                                                        getTopNSimilarInDocCount++;
                                                        relatedWordsCount++;
                                                    }
                                                }

                                                if (getTopNSimilarInDocCount >= 3)
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }

                    // If the original word had a suffix that was removed, add that item as the last item in the list
                    if (origWordHasSuffix)
                    {
                        if (!addedHash.Contains(wordHashRUS) && wordsInDocDict.TryGetValue(wordHashRUS, out wordDataItm))
                        {
                            TermEntryStatistic wordDataItemClone = wordDataItm.Copy();
                            // A match on the stem without its suffix is rated 0.75, below the
                            // exact word's 1.0.
                            wordDataItemClone.SimilarityToSearchTerm = 0.75;
                            wordDataItemClone.IsLexicalResult = true;
                            wordSet.Add(wordDataItemClone);
                            addedHash.Add(wordHashRUS);

                            // If related words included, get the word hash from WordWithRelations if it exists
                            int relatedWordsCount = 0;
                            if (includeRelatedWords)
                            {
                                List<int> wordDataItemRelatedWordHashes = null;

                                // If synonyms were added, they are going to match with nothing
                                if (wordSynonymsDict.TryGetValue(wordHashRUS, out wordDataItemRelatedWordHashes))
                                {
                                    foreach (int wordDataItemRelatedWordHash in wordDataItemRelatedWordHashes)
                                    {
                                        if (!addedHash.Contains(wordDataItemRelatedWordHash) && wordsInDocDict.TryGetValue(wordDataItemRelatedWordHash, out wordDataItm))
                                        {
                                            wordSet.Add(wordDataItm.Copy());
                                            addedHash.Add(wordDataItemRelatedWordHash);
                                            relatedWordsCount++;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Otherwise look up the word hash in word with relations (languageDomain is WordDomainReferenceSet)
                            if (includeRelatedWords)
                            {
                                WordWithRelations wordWithRels = langRef.GetWordExists(wordHashRUS);
                                if (wordWithRels != null && wordWithRels.RelatedWords != null && wordWithRels.RelatedWords.Count > 0)
                                {
                                    int relatedWordsCount = 0;
                                    foreach (int wordWithRelsRelatedWordHash in wordWithRels.RelatedWords)
                                    {
                                        if (!addedHash.Contains(wordWithRelsRelatedWordHash) && wordsInDocDict.TryGetValue(wordWithRelsRelatedWordHash, out wordDataItm))
                                        {
                                            wordSet.Add(wordDataItm);
                                            addedHash.Add(wordWithRelsRelatedWordHash);
                                            relatedWordsCount++;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // If the word had a suffix removed, prioritize the closest matches with it on (i.e. for the word horse, we want horses, horsing more than horsed
                    if (origWordHasSuffix)
                    {
                        similarInDoc = FindSimilarWordsInDocuments(word, true, false, false, false) as List<DocumentWordSearchResult>;

                        getTopNSimilarInDocCount = 0;
                        if (similarInDoc != null && similarInDoc.Count > 0)
                        {
                            bool origWordHasSuffixNearExactMatch = false;

                            // If the original word with a suffix is similar to an exact match AND shares the common root, then add it as a word to the set model
                            foreach (DocumentWordSearchResult similarInDocItm in similarInDoc)
                            {
                                // A near miss that still contains at least 80% of the other
                                // string, with both words at least 5 letters long, counts as
                                // sharing a root. A similarity at or below 0.6 is then lifted by
                                // 0.1.
                                if (similarInDocItm.Similarity < defaultSimThresholdShortWord && similarInDocItm.Containment >= 0.8 && similarInDocItm.Word.Length >= 5 && word.Length >= 5)
                                {
                                    origWordHasSuffixNearExactMatch = true;

                                    // Modify similarity to a much higher standard, because it has been ascertained that this path is an exact-like match
                                    if (similarInDocItm.Similarity <= 0.6)
                                        similarInDocItm.Similarity += 0.1;
                                }

                                if (!addedHash.Contains(similarInDocItm.WordHash))
                                {
                                    if (origWordHasSuffixNearExactMatch || (similarInDocItm.Similarity >= defaultSimThresholdShortWord && !langRef.MostFrequentWordsInt.Contains(similarInDocItm.WordHash)))
                                    {
                                        if (wordsInDocDict.TryGetValue(similarInDocItm.WordHash, out wordDataItm))
                                        {
                                            TermEntryStatistic wordDataItmClone = wordDataItm.Copy();
                                            // Words found through the stem rank 0.2 below their
                                            // raw similarity, behind direct matches.
                                            wordDataItmClone.SimilarityToSearchTerm = similarInDocItm.Similarity - 0.2;
                                            wordDataItmClone.IsLexicalResult = true;
                                            wordSet.Add(wordDataItmClone);
                                            addedHash.Add(similarInDocItm.WordHash);
                                            getTopNSimilarInDocCount++;
                                        }
                                    }
                                }

                                if (getTopNSimilarInDocCount >= getTopNSimilarInDoc)
                                    break;
                            }
                        }

                        // Get similar from language ref if applicable
                        if (langRef != null && !getWordsInDocumentsOnly)
                        {
                            List<WordInDomain> similarInWordBase = langRef.GetWordOrSimilarWords(word, false, false) as List<WordInDomain>;
                            if (similarInWordBase != null && similarInWordBase.Count > 0)
                            {
                                foreach (WordInDomain wordBaseItm in similarInWordBase)
                                {
                                    // The loop stops at the first language word that is below the
                                    // threshold, already added, or among the most frequent words.
                                    if (addedHash.Contains(wordBaseItm.WordHash) || wordBaseItm.SimilarityToSearchTerm < defaultSimThresholdShortWord)
                                        break;
                                    if (langRef.MostFrequentWordsInt.Contains(wordBaseItm.WordHash))
                                        break;

                                    if (wordsInDocDict.TryGetValue(wordBaseItm.WordHash, out wordDataItm))
                                    {
                                        TermEntryStatistic wordDataItmClone = wordDataItm.Copy();
                                        wordDataItmClone.SimilarityToSearchTerm = wordBaseItm.SimilarityToSearchTerm - 0.2;
                                        wordDataItmClone.IsLexicalResult = true;
                                        wordSet.Add(wordDataItmClone);
                                        addedHash.Add(wordBaseItm.WordHash);
                                        getTopNSimilarInDocCount++;
                                    }

                                    if (getTopNSimilarInDocCount >= getTopNSimilarInLangRef)
                                        break;
                                }
                            }
                        }
                    }

                    // Collect similar values that may have typos at higher coverage threshold and percentage of word length
                    similarInDoc = FindSimilarWordsInDocuments(origWord, true, false, false, false) as List<DocumentWordSearchResult>;
                    getTopNSimilarInDocCount = 0;

                    // If the original word was only a replaced version, lower the similarity as much as possible and adjust it for longer words when it applies
                    defaultSimThresholdLongWord = setSimThresholdLongWord > 0 ? setSimThresholdLongWord : 0.56;
                    if (origWord.Length != word.Length)
                    {
                        // The share of the word that was cut off, as a fraction of its length,
                        // becomes a floor for the long-word threshold. For an 8-letter word
                        // reduced to 6 letters this is 2 * (1/8) = 0.25. If the threshold is at or
                        // below that, it is raised to 0.28.
                        double hashRUSThradLower = 1 / (double)origWord.Length;
                        double hashRUSTestLowerValue = ((double)origWord.Length - (double)word.Length) * hashRUSThradLower;
                        if (defaultSimThresholdLongWord <= hashRUSTestLowerValue)
                            defaultSimThresholdLongWord = hashRUSTestLowerValue + 0.03;
                    }

                    if (similarInDoc != null && similarInDoc.Count > 0)
                    {
                        bool origWordHasSuffixNearExactMatch = false;

                        // If the original word with a suffix is similar to an exact match AND shares the common root, then add it as a word to the set model
                        foreach (DocumentWordSearchResult similarInDocItm in similarInDoc)
                        {
                            if (similarInDocItm.Similarity < defaultSimThresholdLongWord && similarInDocItm.Containment >= 0.8 && similarInDocItm.Word.Length >= 4 && word.Length >= 4)
                            {
                                origWordHasSuffixNearExactMatch = true;

                                // Modify similarity to a much higher standard, because it has been ascertained that this path is an exact-like match
                                if (similarInDocItm.Similarity <= 0.6)
                                    similarInDocItm.Similarity += 0.1;
                            }

                            if (!addedHash.Contains(similarInDocItm.WordHash))
                            {
                                if (origWordHasSuffixNearExactMatch || (similarInDocItm.Similarity >= defaultSimThresholdLongWord && !langRef.MostFrequentWordsInt.Contains(similarInDocItm.WordHash)))
                                {
                                    if (origWordHasSuffix)
                                    {
                                        // When the search word had a suffix, a similar word must
                                        // also start with the same letter.
                                        if (origWord.Substring(0, 1) == similarInDocItm.Word.Substring(0, 1))
                                        {
                                            if (wordsInDocDict.TryGetValue(similarInDocItm.WordHash, out wordDataItm))
                                            {
                                                TermEntryStatistic wordDataItmClone = wordDataItm.Copy();
                                                wordDataItmClone.SimilarityToSearchTerm = similarInDocItm.Similarity;
                                                wordDataItmClone.IsLexicalResult = true;
                                                wordSet.Add(wordDataItmClone);
                                                addedHash.Add(similarInDocItm.WordHash);
                                                getTopNSimilarInDocCount++;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (wordsInDocDict.TryGetValue(similarInDocItm.WordHash, out wordDataItm))
                                        {
                                            TermEntryStatistic wordDataItmClone = wordDataItm.Copy();
                                            wordDataItmClone.SimilarityToSearchTerm = similarInDocItm.Similarity;
                                            wordDataItmClone.IsLexicalResult = true;
                                            wordSet.Add(wordDataItmClone);
                                            addedHash.Add(similarInDocItm.WordHash);
                                            getTopNSimilarInDocCount++;
                                        }
                                    }
                                }
                            }

                            if (getTopNSimilarInDocCount >= getTopNSimilarInDoc)
                                break;
                        }
                    }

                    // Get similar from language ref if applicable
                    if (langRef != null && !getWordsInDocumentsOnly)
                    {
                        List<WordInDomain> similarInWordBase = langRef.GetWordOrSimilarWords(origWord, false, false) as List<WordInDomain>;
                        if (similarInWordBase != null && similarInWordBase.Count > 0)
                        {
                            foreach (WordInDomain wordBaseItm in similarInWordBase)
                            {
                                if (addedHash.Contains(wordBaseItm.WordHash) || wordBaseItm.SimilarityToSearchTerm < defaultSimThresholdLongWord)
                                    break;
                                if (langRef.MostFrequentWordsInt.Contains(wordBaseItm.WordHash))
                                    break;

                                if (wordsInDocDict.TryGetValue(wordBaseItm.WordHash, out wordDataItm))
                                {
                                    TermEntryStatistic wordDataItmClone = wordDataItm.Copy();
                                    wordDataItmClone.SimilarityToSearchTerm = wordBaseItm.SimilarityToSearchTerm;
                                    wordDataItmClone.IsLexicalResult = true;
                                    wordSet.Add(wordDataItmClone);
                                    addedHash.Add(wordBaseItm.WordHash);
                                    getTopNSimilarInDocCount++;
                                }

                                if (getTopNSimilarInDocCount >= getTopNSimilarInLangRef)
                                    break;
                            }
                        }
                    }

                    // Only if the list has some items add them for results
                    if (wordSet.Count > 0)
                    {
                        DocSearchWordSetGroup groupItm = new DocSearchWordSetGroup();
                        groupItm.WordSet = wordSet;
                        // Group numbers are given only to non-empty sets, so they run 0, 1, 2 with
                        // no gaps.
                        groupItm.GroupNum = wordSetGroupItmId;
                        wordSetGroups.Add(groupItm);
                        wordSetGroupItmId++;
                    }
                }
            }

            return wordSetGroups;
        }

        private List<DocumentSuggestedSearchPhraseResult> GetSuggestedSearchPhraseResults(List<DocSearchWordSetGroup> wordSetGroups, int proximityGroupSize, CancellationToken cancelToken)
        {
            List<DocumentSuggestedSearchPhraseResult> results = new List<DocumentSuggestedSearchPhraseResult>(5);

            int countOfPotentials = 0;
            int threadCount = Multithreading.GetNumProcsToUseForMultiThreadOp();
            int indexOfWordSetToMultiThread = -1;
            int tupCount = 0;
            int wordSetItmCount = 0;
            if (cancelToken.IsCancellationRequested)
            {
                return results;
            }

            // Iterate through first element of each list of WordStats object, so we determine if threads will help at all
            foreach (DocSearchWordSetGroup wordSetGroupItm in wordSetGroups)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    return results;
                }

                // The product starts at the second set, so one set alone gives 0.
                if (wordSetItmCount > 0)
                {
                    if (countOfPotentials > 0)
                    {
                        // Keep multiplying if there are more words because we want to see which index will be the best to break up into multiple threads at
                        countOfPotentials *= wordSetGroupItm.WordSet.Count;
                    }
                    else
                    {
                        countOfPotentials = wordSetItmCount * wordSetGroupItm.WordSet.Count;
                    }
                }

                wordSetItmCount = wordSetGroupItm.WordSet.Count;

                // If indexOfWordSetToMultiThread has not been set yet and there are enough items for spinning up a thread task, set it
                if (indexOfWordSetToMultiThread < 0 && (wordSetGroupItm.WordSet.Count / threadCount) >= 1)
                    indexOfWordSetToMultiThread = tupCount;

                tupCount++;
            }

            // If indexOfWordSetToMultiThread was not set, set it here at 0
            if (indexOfWordSetToMultiThread < 0)
                indexOfWordSetToMultiThread = 0;

            // Only use multiple threads when there are at least 1,500,000 combinations to process
            if (countOfPotentials < 1500000 || threadCount <= 1)
                threadCount = 1;

            // If there are at least 2 objects expected to be put into the set
            if (wordSetGroups.Count > 1)
            {
                // If cancelled, return what we have
                if (cancelToken.IsCancellationRequested)
                {
                    return results;
                }

                List<bool> threadsCompleted = new List<bool>(threadCount);
                List<List<DocSearchPhraseSuggestComboSet>> comboSetsLists = new List<List<DocSearchPhraseSuggestComboSet>>(threadCount);
                ushort startIndex = 0;
                ushort endIndex = 0;
                // The chosen word set is cut into equal slices, and the last thread takes
                // everything that remains. With 10 items and 4 threads, splitBy is 2, giving the
                // slices 0-1, 2-3 and 4-5, and the last thread takes 6-9.
                int splitBy = wordSetGroups[indexOfWordSetToMultiThread].WordSet.Count / threadCount;
                for (int threadCounter = 0; threadCounter < threadCount; threadCounter++)
                {
                    if (cancelToken.IsCancellationRequested)
                    {
                        return results;
                    }

                    threadsCompleted.Add(false);
                    comboSetsLists.Add(new List<DocSearchPhraseSuggestComboSet>(100));
                    if (threadCounter >= threadCount - 1)
                    {
                        endIndex = (ushort)(wordSetGroups[indexOfWordSetToMultiThread].WordSet.Count - 1);
                    }
                    else
                    {
                        endIndex = (ushort)(startIndex + splitBy - 1);
                    }

                    var thisIndex = threadCounter;
                    var thisStart = startIndex;
                    var thisEnd = endIndex;

                    new Thread(() =>
                    {
                        if (cancelToken.IsCancellationRequested)
                        {
                            return;
                        }

                        // Pass a reference to this thread the wordSetGroups and current search words and group index and endIndex position to work on
                        BuildComboSetsOnThread(thisIndex, threadsCompleted, cancelToken, indexOfWordSetToMultiThread, thisStart, thisEnd, wordSetGroups, proximityGroupSize, comboSetsLists[thisIndex]);
                    })
                    {
                        IsBackground = true
                    }.Start();

                    // increment start pos manually to get optimum starting point for each thread (they will stop at the CombosIndex endIndex position given above)
                    startIndex = (ushort)(endIndex + 1);
                }

                if (cancelToken.IsCancellationRequested)
                {
                    return results;
                }

                // Wait until all threads have completed, unless cancelled
                bool waitLoop = true;
                while (waitLoop)
                {
                    if (cancelToken.IsCancellationRequested)
                    {
                        return results;
                    }

                    waitLoop = false;
                    for (int i = 0; i < threadsCompleted.Count; i++)
                    {
                        if (cancelToken.IsCancellationRequested)
                        {
                            return results;
                        }

                        if (threadsCompleted[i] == false)
                        {
                            waitLoop = true;
                            break;
                        }
                    }

                    // The completion flags are polled roughly every millisecond. Cancellation
                    // returns whatever has been gathered so far, without waiting for the threads.
                    Thread.Sleep(TimeSpan.FromSeconds(0.001));
                }

                if (cancelToken.IsCancellationRequested)
                {
                    return results;
                }

                // Create a single list of DocSearchPhraseSuggestComboSet to process to get the final list
                List<DocSearchPhraseSuggestComboSet> comboSetsFromMultipleLists = new List<DocSearchPhraseSuggestComboSet>();
                if (comboSetsLists.Count == 1)
                {
                    comboSetsFromMultipleLists = comboSetsLists[0];
                }
                else if (comboSetsLists.Count > 1)
                {
                    for (int t = 1; t < comboSetsLists.Count; t++)
                    {
                        // All thread lists are merged into the first list before sorting.
                        comboSetsLists[0].AddRange(comboSetsLists[t]);
                    }
                    comboSetsFromMultipleLists = comboSetsLists[0];
                }

                if (cancelToken.IsCancellationRequested)
                {
                    return results;
                }

                // Sort collection of results by document-count relevance and proximity accordingly
                comboSetsFromMultipleLists.Sort(new DocSearchPhraseComboSetSorter());
                // At most 50 phrase suggestions are built.
                for (int t = 0; t < comboSetsFromMultipleLists.Count && t < 50; t++)
                {
                    if (cancelToken.IsCancellationRequested)
                    {
                        return results;
                    }

                    DocumentSuggestedSearchPhraseResult result = new DocumentSuggestedSearchPhraseResult();
                    result.Proximity = comboSetsFromMultipleLists[t].ProximityScore.Proximity;

                    // Test if there are no proximity value results and if so, just break out of the loop because it will only be sorted as such
                    if (result.Proximity == -1)
                        break;

                    result.ProxFragmentation = comboSetsFromMultipleLists[t].ProximityScore.Fragmentation;
                    result.StartPosAbsolute = comboSetsFromMultipleLists[t].StartPosAbsolute;
                    result.EndPosAbsolute = comboSetsFromMultipleLists[t].EndPosAbsolute;
                    result.DocumentIndexPos = comboSetsFromMultipleLists[t].DocId;

                    StringBuilder combinedString = new StringBuilder(60);
                    for (int c = 0; c < comboSetsFromMultipleLists[t].ComboSet.Count; c++)
                    {
                        if (cancelToken.IsCancellationRequested)
                        {
                            return results;
                        }

                        if (c > 0)
                            combinedString.Append(" ");

                        combinedString.Append(comboSetsFromMultipleLists[t].ComboSet[c].Term);
                    }

                    result.SuggestedSearchPhrase = combinedString.ToString();
                    results.Add(result);
                }

            }
            return results;
        }

        /// <summary>Scores the combinations of the word set groups against the original search terms and returns the results found in the documents.</summary>
        /// <param name="origSearchTerms">The list of search terms or original search words.</param>
        /// <param name="wordSetGroups">The list of grouped items to find the best of.</param>
        /// <param name="proximity">A proximity number by which to split the groups by (for building textblocks from items to score).</param>
        private List<DocumentSearchResult> GetScoredResultsFromWordSetGroups(List<string> origSearchTerms, List<DocSearchWordSetGroup> wordSetGroups, ushort proximity, CancellationToken cancelToken)
        {
            List<DocumentSearchResult> results = new List<DocumentSearchResult>(initialWordDictSize);

            int countOfPotentials = 0;
            int threadCount = Multithreading.GetNumProcsToUseForMultiThreadOp();
            int indexOfWordSetToMultiThread = -1;
            int tupCount = 0;
            int wordSetItmCount = 0;
            if (cancelToken.IsCancellationRequested)
            {
                return results;
            }

            // Iterate through first element of each list of WordStats object, so we determine if threads will help at all
            foreach (DocSearchWordSetGroup wordSetGroupItm in wordSetGroups)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    return results;
                }

                if (wordSetItmCount > 0)
                {
                    if (countOfPotentials > 0)
                    {
                        // Keep multiplying if there are more words because we want to see which index will be the best to break up into multiple threads at
                        countOfPotentials *= wordSetGroupItm.WordSet.Count;
                    }
                    else
                    {
                        countOfPotentials = wordSetItmCount * wordSetGroupItm.WordSet.Count;
                    }
                }

                wordSetItmCount = wordSetGroupItm.WordSet.Count;

                // If indexOfWordSetToMultiThread has not been set yet and there are enough items for spinning up a thread task, set it
                if (indexOfWordSetToMultiThread < 0 && (wordSetGroupItm.WordSet.Count / threadCount) >= 1)
                    indexOfWordSetToMultiThread = tupCount;

                tupCount++;
            }

            // If indexOfWordSetToMultiThread was not set, set it here at 0
            if (indexOfWordSetToMultiThread < 0)
                indexOfWordSetToMultiThread = 0;

            // Only use multiple threads when there are at least 1,500,000 combinations to process
            if (countOfPotentials < 1500000 || threadCount <= 1)
                threadCount = 1;

            // If there are at least 2 objects expected to be put into the set
            if (wordSetGroups.Count > 1)
            {
                // If cancelled, return what we have
                if (cancelToken.IsCancellationRequested)
                {
                    return results;
                }

                List<bool> threadsCompleted = new List<bool>(threadCount);
                List<List<DocumentSearchResult>> resultSetLists = new List<List<DocumentSearchResult>>(threadCount);
                ushort startIndex = 0;
                ushort endIndex = 0;
                int splitBy = wordSetGroups[indexOfWordSetToMultiThread].WordSet.Count / threadCount;
                for (int threadCounter = 0; threadCounter < threadCount; threadCounter++)
                {
                    if (cancelToken.IsCancellationRequested)
                    {
                        return results;
                    }

                    threadsCompleted.Add(false);
                    resultSetLists.Add(new List<DocumentSearchResult>(100));
                    if (threadCounter >= threadCount - 1)
                    {
                        endIndex = (ushort)(wordSetGroups[indexOfWordSetToMultiThread].WordSet.Count - 1);
                    }
                    else
                    {
                        endIndex = (ushort)(startIndex + splitBy - 1);
                    }

                    var thisIndex = threadCounter;
                    var thisStart = startIndex;
                    var thisEnd = endIndex;

                    new Thread(() =>
                    {
                        // Pass a reference to this thread the wordSetGroups and current search words and group index and endIndex position to work on
                        BuildComboSetsOnThread(thisIndex, threadsCompleted, cancelToken, indexOfWordSetToMultiThread, thisStart, thisEnd, origSearchTerms, wordSetGroups, proximity, resultSetLists[thisIndex]);
                    })
                    {
                        IsBackground = true
                    }.Start();

                    // increment start pos manually to get optimum starting point for each thread (they will stop at the CombosIndex endIndex position given above)
                    startIndex = (ushort)(endIndex + 1);
                }

                if (cancelToken.IsCancellationRequested)
                {
                    return results;
                }

                // Wait until all threads have completed, unless cancelled
                bool waitLoop = true;
                while (waitLoop)
                {
                    if (cancelToken.IsCancellationRequested)
                    {
                        return results;
                    }

                    waitLoop = false;
                    for (int i = 0; i < threadsCompleted.Count; i++)
                    {
                        if (cancelToken.IsCancellationRequested)
                        {
                            return results;
                        }

                        if (threadsCompleted[i] == false)
                        {
                            waitLoop = true;
                            break;
                        }
                    }

                    Thread.Sleep(TimeSpan.FromSeconds(0.001));
                }

                if (cancelToken.IsCancellationRequested)
                {
                    return results;
                }

                int resultCounter = 0;
                // Build one list from indexes at 1 - n
                if (resultSetLists.Count == 1)
                {
                    results = resultSetLists[0];
                    foreach (DocumentSearchResult item in results)
                    {
                        resultCounter++;
                        // Adjust the ID for possible duplicate ids in all lists added together
                        item.Id = resultCounter;
                    }
                }
                else if (resultSetLists.Count > 1)
                {
                    // Set at least a roundabout capacity for the first list because we are merging them all into it
                    for (int i = 1; i < resultSetLists.Count; i++)
                    {
                        // Capacities are summed first so the merge does not grow the first list
                        // over and over.
                        resultSetLists[0].Capacity = resultSetLists[0].Capacity + resultSetLists[i].Capacity;
                    }

                    for (int i = 0; i < resultSetLists.Count; i++)
                    {
                        foreach (DocumentSearchResult item in resultSetLists[i])
                        {
                            resultCounter++;
                            // Adjust the ID for possible duplicate ids in all lists added together
                            item.Id = resultCounter;

                            if (i > 0)
                            {
                                resultSetLists[0].Add(item);
                            }
                        }
                    }

                    results = resultSetLists[0];
                }

                if (cancelToken.IsCancellationRequested)
                {
                    return results;
                }
            }

            return results;
        }

        private void BuildComboSetsOnThread(int threadIndex, List<bool> threadsCompleted, CancellationToken cancelToken, int indexOfMultiThreadSet, ushort startItemIndexMultiThread, ushort endItemIndexMultiThread, List<string> origSearchTerms, List<DocSearchWordSetGroup> wordSetGroups, ushort proximity, List<DocumentSearchResult> resultsToFill)
        {
            DocSearchComboSet currentCombos = new DocSearchComboSet();
            TermEntryStatisticSortByCountAsc sorterByCountAsc = new TermEntryStatisticSortByCountAsc();
            TermEntryStatisticSortByGroupIdAsc sorterByGroupAsc = new TermEntryStatisticSortByGroupIdAsc();
            TermStatisticPositionTupleSortAsc sorterByPosTupleAsc = new TermStatisticPositionTupleSortAsc();
            GenericStringCompareResult reUsableStrCompResult = new GenericStringCompareResult();
            HashSet<string> processedComboSetResults = new HashSet<string>();
            HashSet<int> duplicateFilter = new HashSet<int>();
            bool stopProcess = false, loopOverward = false;
            int incrementWordSetItmPos = 0;
            // Setup a start point for stepping through the items, with a start at 0; use threadIndex and wordSetGroups.Count to set best start position
            ushort[] wordStepPosition = new ushort[wordSetGroups.Count];
            // Every other set starts at item 0, while the shared set starts at this thread's
            // slice.
            wordStepPosition[indexOfMultiThreadSet] = startItemIndexMultiThread;

            if (cancelToken.IsCancellationRequested)
            {
                threadsCompleted[threadIndex] = true;
                return;
            }

            StringBuilder originalSearchTermsSB = new StringBuilder(50);
            for (int i = 0; i < origSearchTerms.Count; i++)
            {
                originalSearchTermsSB.Append(origSearchTerms[i]);
                if (i < origSearchTerms.Count - 1)
                    originalSearchTermsSB.Append(" ");
            }

            while (!stopProcess)
            {
                // Test if cancelled
                if (cancelToken.IsCancellationRequested)
                {
                    threadsCompleted[threadIndex] = true;
                    return;
                }

                loopOverward = false;
                duplicateFilter.Clear();
                // The combination covers the word sets from incrementWordSetItmPos to the end.
                // Each later pass drops one more leading set.
                List<TermEntryStatistic> comboSetByIndices = new List<TermEntryStatistic>(wordSetGroups.Count - incrementWordSetItmPos);

                // Build sets by indices given, to build the proper set
                // I.E. absWordSetStartIndex 0 and indexOfMultiCounter 0, hamster[0], bat[0], bag[0], ball[0] included
                //      absWordSetStartIndex 0 and indexOfMultiCounter 1, hamster[0], bat[0], bag[0], ball[1] included (leave for a subsequent WordStats loop
                //      absWordSetStartIndex 3 and indexOfMultiCounter 0, hamster[3], ball[0] included (skips bat and bag); OR
                //      absWordSetStartIndex 3 and indexOfMultiCounter 1, hamster[3], ball[1] included (skips bat and bag); AND
                // if absWordSetStartIndex >= wordSetGroups.Count OR if index >= totalForIndex (except totalForIndex being last; that is last list in results)
                if (incrementWordSetItmPos < wordSetGroups.Count - 1)
                {
                    for (int wordSetGroupItmIndex = incrementWordSetItmPos; wordSetGroupItmIndex < wordSetGroups.Count; wordSetGroupItmIndex++)
                    {
                        if (cancelToken.IsCancellationRequested)
                        {
                            threadsCompleted[threadIndex] = true;
                            return;
                        }

                        // wordSetGroup's index position is stored in wordStepPosition in the loop iterating each of the Levels
                        TermEntryStatistic wordStatItem = wordSetGroups[wordSetGroupItmIndex].WordSet[(int)wordStepPosition[wordSetGroupItmIndex]];

                        if (!duplicateFilter.Contains(wordStatItem.TermHash))
                        {
                            // auto add first item, as nothing would be repeatable yet - it wouldn't be as we just cleared it, doi
                            if (comboSetByIndices.Count == 0)
                            {
                                comboSetByIndices.Add(wordStatItem.Copy());
                                duplicateFilter.Add(wordStatItem.TermHash);
                            }
                            else
                            {
                                // Make sure we don't add an inner part of a previous phrase, otherwise loopOverward = true;
                                bool containsWord = PhraseContainsWord(comboSetByIndices[comboSetByIndices.Count - 1].Term, wordStatItem.Term);
                                if (!containsWord)
                                {
                                    comboSetByIndices.Add(wordStatItem.Copy());
                                    duplicateFilter.Add(wordStatItem.TermHash);
                                }
                                else
                                {
                                    loopOverward = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // If any dups exist, then we don't want to continue on with this outer loop - set loopOverward = true so the next combos is attempted
                            loopOverward = true;
                            break;
                        }
                    }

                    if (!loopOverward && comboSetByIndices.Count > 0)
                    {
                        currentCombos.ComboSet = comboSetByIndices;
                        ICollection<DocumentSearchResult> tmpResults = currentCombos.GetSimilarityAndProximtyResultsForSet(originalSearchTermsSB.ToString(), proximity, sorterByCountAsc, sorterByGroupAsc, sorterByPosTupleAsc, reUsableStrCompResult, cancelToken);
                        resultsToFill.AddRange(tmpResults);
                        // Keys of finished combinations are recorded, so the shorter
                        // sub-combinations below stop when they reach one that was already scored.
                        processedComboSetResults.Add(currentCombos.ComboSetSB.ToString());
                    }
                    // If the word set is empty, we're done; otherwise there were dups found so try the next combosIndex value
                    else if (comboSetByIndices.Count == 0)
                    {
                        stopProcess = true;
                    }

                    int currentWordSetItmPos = incrementWordSetItmPos;


                    // Test if cancelled
                    if (cancelToken.IsCancellationRequested)
                    {
                        threadsCompleted[threadIndex] = true;
                        return;
                    }

                    // ------------ If the absWordSetStartIndex is "stale", increment the next word set index
                    bool increaseRelOffset = true;
                    // We're going to reduce the set of words till we get the information we need, so initialize this one
                    int itmsInWordSetGroupIndex = wordSetGroups.Count - (currentWordSetItmPos + 1);

                    // Shorter prefixes of the current combination are scored too, one set shorter
                    // on each pass, and this stops at fewer than 2 sets.
                    if (itmsInWordSetGroupIndex > 2)
                    {
                        while (increaseRelOffset)
                        {
                            comboSetByIndices.Clear();
                            if (itmsInWordSetGroupIndex < 2)
                            {
                                increaseRelOffset = false;
                                break;
                            }

                            loopOverward = false;
                            duplicateFilter.Clear();
                            // Continue moving the search (relative offset value) by 1 each time
                            for (int i = 0; i < itmsInWordSetGroupIndex; i++)
                            {
                                if ((currentWordSetItmPos + i) >= wordSetGroups.Count)
                                    break;
                                TermEntryStatistic thisWordStatRdx = wordSetGroups[currentWordSetItmPos + i].WordSet[(int)wordStepPosition[currentWordSetItmPos + i]];

                                if (!duplicateFilter.Contains(thisWordStatRdx.TermHash))
                                {
                                    // auto add first item, as nothing would be repeatable yet - it wouldn't be as we just cleared it, doi
                                    if (comboSetByIndices.Count == 0)
                                    {
                                        comboSetByIndices.Add(thisWordStatRdx.Copy());
                                        duplicateFilter.Add(thisWordStatRdx.TermHash);
                                    }
                                    else
                                    {
                                        // Make sure we don't add an inner part of a previous phrase, otherwise loopOverward = true;
                                        bool containsWord = PhraseContainsWord(comboSetByIndices[comboSetByIndices.Count - 1].Term, thisWordStatRdx.Term);
                                        if (!containsWord)
                                        {
                                            comboSetByIndices.Add(thisWordStatRdx.Copy());
                                            duplicateFilter.Add(thisWordStatRdx.TermHash);
                                        }
                                        else
                                        {
                                            loopOverward = true;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // If any dups exist, then we don't want to continue on with this outer loop - set loopOverward = true so the next combos is attempted
                                    loopOverward = true;
                                    break;
                                }
                            }

                            // Add the list if it is valid!
                            if (!loopOverward && comboSetByIndices.Count > 0)
                            {
                                currentCombos.ComboSet = comboSetByIndices;
                                if (processedComboSetResults.Contains(currentCombos.ComboSetSB.ToString()))
                                    break;

                                ICollection<DocumentSearchResult> tmpResults = currentCombos.GetSimilarityAndProximtyResultsForSet(originalSearchTermsSB.ToString(), proximity, sorterByCountAsc, sorterByGroupAsc, sorterByPosTupleAsc, reUsableStrCompResult, cancelToken);
                                resultsToFill.AddRange(tmpResults);
                                processedComboSetResults.Add(currentCombos.ComboSetSB.ToString());
                            }
                            itmsInWordSetGroupIndex--;
                        }
                    }
                }
                else
                {
                    stopProcess = true;
                }

                if (!stopProcess)
                {
                    // Now we need to increment the wordStepPosition array, starting with the last and going backwards
                    for (int x = wordSetGroups.Count - 1; x >= incrementWordSetItmPos; x--)
                    {
                        // If we haven't hit the limit yet for our index position, move to next step
                        if (cancelToken.IsCancellationRequested)
                        {
                            threadsCompleted[threadIndex] = true;
                            return;
                        }

                        // The positions are stepped like an odometer: the last set is advanced
                        // first, and a full set is reset before the one in front of it moves. The
                        // multi-thread set only runs up to this thread's end index.
                        if (wordStepPosition[x] < wordSetGroups[x].WordSet.Count - 1)
                        {
                            // The multi-thread set is capped at endItemIndexMultiThread, so each
                            // thread covers only its own slice of that set.
                            if (x != indexOfMultiThreadSet || wordStepPosition[x] < endItemIndexMultiThread)
                            {
                                wordStepPosition[x]++;
                                break;
                            }
                        }

                        // We hit the limit of this word search, in the set, so reset that array to 0, move the "startFrom" to the next level
                        if (x == indexOfMultiThreadSet)
                        {
                            // We're either going at item 0 when starting this outer loop or we're starting the new multi-thread index - set the other objects before this one to 0
                            wordStepPosition[x] = startItemIndexMultiThread;
                        }
                        else
                        {
                            wordStepPosition[x] = 0;
                        }

                        if (x == incrementWordSetItmPos)
                        {
                            // We don't want more than one thread to increment the index, so just test if threadIndex (0) or index multi is about the level we're on
                            if (threadIndex == 0 || indexOfMultiThreadSet > incrementWordSetItmPos)
                            {
                                // Only thread 0 advances the starting level past the shared
                                // multi-thread set. Otherwise every thread would produce the same
                                // combinations. Other threads stop when they reach that level.
                                incrementWordSetItmPos++;
                                // When we increment we need to reset the values before the level we're on to 0, except for the mutli-thread index and when also on it set to increment start
                                for (int re = 0; re < wordStepPosition.Length; re++)
                                {
                                    if (re == indexOfMultiThreadSet)
                                    {
                                        wordStepPosition[re] = startItemIndexMultiThread;
                                    }
                                    else
                                    {
                                        wordStepPosition[re] = 0;
                                    }
                                }
                            }
                            else
                            {
                                // We can mark this thread as finished
                                stopProcess = true;
                                break;
                            }
                        }
                    }
                }
            }

            // If this action is complete signal other threads and the main thread
            threadsCompleted[threadIndex] = true;
        }

        private void BuildComboSetsOnThread(int threadIndex, List<bool> threadsCompleted, CancellationToken cancelToken, int indexOfMultiThreadSet, ushort startItemIndexMultiThread, ushort endItemIndexMultiThread, List<DocSearchWordSetGroup> wordSetGroups, int proximityGroupSize, List<DocSearchPhraseSuggestComboSet> comboSetsListToFill)
        {
            TermEntryStatisticSortByCountAsc sorterByCountAsc = new TermEntryStatisticSortByCountAsc();
            TermEntryStatisticSortByGroupIdAsc sorterByGroupAsc = new TermEntryStatisticSortByGroupIdAsc();
            HashSet<int> duplicateFilter = new HashSet<int>();
            bool stopProcess = false, loopOverward = false;
            int incrementWordSetItmPos = 0;
            // Setup a start point for stepping through the items, with a start at 0; use threadIndex and wordSetGroups.Count to set best start position
            ushort[] wordStepPosition = new ushort[wordSetGroups.Count];
            wordStepPosition[indexOfMultiThreadSet] = startItemIndexMultiThread;

            if (cancelToken.IsCancellationRequested)
            {
                threadsCompleted[threadIndex] = true;
                return;
            }

            while (!stopProcess)
            {
                // Test if cancelled
                if (cancelToken.IsCancellationRequested)
                {
                    threadsCompleted[threadIndex] = true;
                    return;
                }

                loopOverward = false;
                duplicateFilter.Clear();
                List<TermEntryStatistic> comboSetByIndices = new List<TermEntryStatistic>(wordSetGroups.Count - incrementWordSetItmPos);

                // Build sets by indices given, to build the proper set
                // I.E. absWordSetStartIndex 0 and indexOfMultiCounter 0, hamster[0], bat[0], bag[0], ball[0] included
                //      absWordSetStartIndex 0 and indexOfMultiCounter 1, hamster[0], bat[0], bag[0], ball[1] included (leave for a subsequent WordStats loop
                //      absWordSetStartIndex 3 and indexOfMultiCounter 0, hamster[3], ball[0] included (skips bat and bag); OR
                //      absWordSetStartIndex 3 and indexOfMultiCounter 1, hamster[3], ball[1] included (skips bat and bag); AND
                // if absWordSetStartIndex >= wordSetGroups.Count OR if index >= totalForIndex (except totalForIndex being last; that is last list in results)
                if (incrementWordSetItmPos < wordSetGroups.Count - 1)
                {
                    for (int wordSetGroupItmIndex = incrementWordSetItmPos; wordSetGroupItmIndex < wordSetGroups.Count; wordSetGroupItmIndex++)
                    {
                        if (cancelToken.IsCancellationRequested)
                        {
                            threadsCompleted[threadIndex] = true;
                            return;
                        }

                        // wordSetGroup's index position is stored in wordStepPosition in the loop iterating each of the Levels
                        TermEntryStatistic wordStatItem = wordSetGroups[wordSetGroupItmIndex].WordSet[(int)wordStepPosition[wordSetGroupItmIndex]];

                        if (!duplicateFilter.Contains(wordStatItem.TermHash))
                        {
                            // auto add first item, as nothing would be repeatable yet - it wouldn't be as we just cleared it, doi
                            if (comboSetByIndices.Count == 0)
                            {
                                comboSetByIndices.Add(wordStatItem.Copy());
                                duplicateFilter.Add(wordStatItem.TermHash);
                            }
                            else
                            {
                                // Make sure we don't add an inner part of a previous phrase, otherwise loopOverward = true;
                                bool containsWord = PhraseContainsWord(comboSetByIndices[comboSetByIndices.Count - 1].Term, wordStatItem.Term);
                                if (!containsWord)
                                {
                                    comboSetByIndices.Add(wordStatItem.Copy());
                                    duplicateFilter.Add(wordStatItem.TermHash);
                                }
                                else
                                {
                                    loopOverward = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // If any dups exist, then we don't want to continue on with this outer loop - set loopOverward = true so the next combos is attempted
                            loopOverward = true;
                            break;
                        }
                    }

                    if (!loopOverward && comboSetByIndices.Count > 0)
                    {
                        DocSearchPhraseSuggestComboSet currentCombos = new DocSearchPhraseSuggestComboSet(comboSetByIndices);
                        currentCombos.SetBestProximityScore(sorterByCountAsc, sorterByGroupAsc, proximityGroupSize, cancelToken);

                        if (cancelToken.IsCancellationRequested)
                        {
                            threadsCompleted[threadIndex] = true;
                            return;
                        }

                        // Any proximity score that is -1 will not be added for best results and ignored, to narrow a set of potentials
                        if (currentCombos.ProximityScore.Proximity >= 0)
                        {
                            comboSetsListToFill.Add(currentCombos);
                        }
                    }
                    // If the word set is empty, we're done; otherwise there were dups found so try the next combosIndex value
                    else if (comboSetByIndices.Count == 0)
                    {
                        stopProcess = true;
                    }
                }
                else
                {
                    stopProcess = true;
                }

                if (!stopProcess)
                {
                    // Now we need to increment the wordStepPosition array, starting with the last and going backwards
                    for (int x = wordSetGroups.Count - 1; x >= incrementWordSetItmPos; x--)
                    {
                        // If we haven't hit the limit yet for our index position, move to next step
                        if (cancelToken.IsCancellationRequested)
                        {
                            threadsCompleted[threadIndex] = true;
                            return;
                        }

                        if (wordStepPosition[x] < wordSetGroups[x].WordSet.Count - 1)
                        {
                            if (x != indexOfMultiThreadSet || wordStepPosition[x] < endItemIndexMultiThread)
                            {
                                wordStepPosition[x]++;
                                break;
                            }
                        }

                        // We hit the limit of this word search, in the set, so reset that array to 0, move the "startFrom" to the next level
                        if (x == indexOfMultiThreadSet)
                        {
                            // We're either going at item 0 when starting this outer loop or we're starting the new multi-thread index - set the other objects before this one to 0
                            wordStepPosition[x] = startItemIndexMultiThread;
                        }
                        else
                        {
                            wordStepPosition[x] = 0;
                        }

                        if (x == incrementWordSetItmPos)
                        {
                            // We don't want more than one thread to increment the index, so just test if threadIndex (0) or index multi is about the level we're on
                            if (threadIndex == 0 || indexOfMultiThreadSet > incrementWordSetItmPos)
                            {
                                incrementWordSetItmPos++;
                                // When we increment we need to reset the values before the level we're on to 0, except for the mutli-thread index and when also on it set to increment start
                                for (int re = 0; re < wordStepPosition.Length; re++)
                                {
                                    if (cancelToken.IsCancellationRequested)
                                    {
                                        threadsCompleted[threadIndex] = true;
                                        return;
                                    }

                                    if (re == indexOfMultiThreadSet)
                                    {
                                        wordStepPosition[re] = startItemIndexMultiThread;
                                    }
                                    else
                                    {
                                        wordStepPosition[re] = 0;
                                    }
                                }
                            }
                            else
                            {
                                // We can mark this thread as finished
                                stopProcess = true;
                                break;
                            }
                        }
                    }
                }
            }

            // If this action is complete signal other threads and the main thread
            threadsCompleted[threadIndex] = true;
        }

        private bool PhraseContainsWord(string phrase, string word)
        {
            // To contain the word it must have a space, and the previous character must exist, and it cannot itself be a phrase word
            if (string.IsNullOrEmpty(phrase) || string.IsNullOrEmpty(word))
                return false;

            if (phrase.Length < word.Length)
                return false;

            // The phrase must be a phrase, obviously
            if (phrase.Contains(" ") == false)
                return false;
            // The word must not be a phrase, else Contains(phrase word)
            if (word.Contains(" "))
                return false;

            int phraseCompPos = word.Length - 1;
            int phraseSubstrPos = phrase.Length - 1;

            // Test each character backwards, starting from the smaller pos (array) of the two
            for (int i = word.Length - 1; i >= 0; i--)
            {
                // The word must match the tail of the phrase character by character and must be
                // preceded by a space. "NEW YORK" contains "YORK", but it does not contain "ORK",
                // because 'Y' precedes it.
                if (word.Substring(i, 1) != phrase.Substring(phraseSubstrPos, 1))
                    return false;

                phraseSubstrPos--;
            }

            // Make sure that the string doesn't just end with any alpha character(s), as that would represent incorrect part of a phrase
            if (phrase.Substring(phraseSubstrPos, 1) != " ")
                return false;

            return true;
        }

        private void GetSynonymSuggestionsByStatisticalRelevance(List<TermEntryStatistic> suggestedSynonyms, List<DocumentWordSearchResult> resultsToPopulate, bool isForPhrase)
        {
            // Validate input
            if (resultsToPopulate == null)
                throw new ArgumentNullException("resultsToPopulate");

            // Only get the 30 most frequent and/or relevant at best
            int listSize = suggestedSynonyms.Count > 30 ? 30 : suggestedSynonyms.Count;

            // Populate the results collection with the related words and transitive relations
            DocumentWordSearchResult result;
            foreach (TermEntryStatistic suggestedSynonym in suggestedSynonyms)
            {
                result = new DocumentWordSearchResult(StringNormalization.NormalizeToTitleCaseSpecialForSingleToken(suggestedSynonym.Term.ToLowerInvariant()), suggestedSynonym.TermHash, suggestedSynonym.IsPhrase);
                result.IsPhrase = suggestedSynonym.IsPhrase;
                result.OccurrenceCountStatistic = (uint)suggestedSynonym.OccurrencePositions.Count;
                result.FoundInTargetDocument = true;
                // A similarity of -1 marks a result that is related by meaning rather than scored
                // by spelling.
                result.Similarity = -1;
                result.IsTransitiveResult = suggestedSynonym.IsTransitiveResult;
                resultsToPopulate.Add(result);
            }

            // Adjust final results based on statistical relevance
            AdjustResultsByStatisticalRelevance(resultsToPopulate, listSize, isForPhrase);
        }

        private void AdjustResultsByStatisticalRelevance(List<DocumentWordSearchResult> resultsToAdjust, int listSizeLimit, bool isForPhrase)
        {
            // A limit below 1 means "use the dictionary default of 1000".
            if (listSizeLimit < 1)
                listSizeLimit = initialWordDictSize;

            // Sort results by statistical relevance
            if (isForPhrase)
                resultsToAdjust.Sort(docWordSearchResultPhraseSorterByCountDesc);
            else
                resultsToAdjust.Sort(docWordSearchResultSorterByCountDesc);

            List<DocumentWordSearchResult> resultsAdded = new List<DocumentWordSearchResult>(resultsToAdjust.Count);
            int mrwCounter = 0;
            bool mrwMatched = false;
            int mrwPosIndex = -1;

            // Get the most frequent words first by <= 1% of the total text count use that for the first number of items
            for (int i = resultsToAdjust.Count - 1; i >= 0; i--)
            {
                mrwMatched = false;
                // Going in increasing/descending order, frequency going up it will eventually be at or below 1% occurrence
                if ((((double)resultsToAdjust[i].OccurrenceCountStatistic) / (double)totalWordsCount) <= 0.01)
                {
                    bool matchingResults = true;
                    // If the words match with phrases return only phrases, else vice-versa
                    if (isForPhrase && resultsToAdjust[i].IsPhrase)
                        matchingResults = false;
                    else if (!isForPhrase && !resultsToAdjust[i].IsPhrase)
                        matchingResults = false;

                    if (!matchingResults)
                    {
                        resultsAdded.Add(resultsToAdjust[i]);
                        mrwMatched = true;
                        mrwPosIndex = i;
                        mrwCounter++;
                    }
                }

                // Get top 3 matches for least frequent
                if (mrwMatched == false || mrwCounter >= 3)
                    break;
            }

            // Then continue by getting the most typical words
            listSizeLimit -= resultsAdded.Count;
            for (int i = 0; i < listSizeLimit && i < resultsToAdjust.Count; i++)
            {
                // The frequent results taken from the front stop where the rare results began, so
                // no item is added twice.
                if (mrwPosIndex >= 0 && i >= mrwPosIndex)
                    break;

                resultsAdded.Add(resultsToAdjust[i]);
            }

            // Set the final word search results
            resultsToAdjust.Clear();
            foreach (DocumentWordSearchResult item in resultsAdded)
                resultsToAdjust.Add(item);
        }

        /// <summary>When LanguageDomain (class WordDomainReferenceSet) is set (langRef), load all the WordWithRelations into wordSynonymsDict</summary>
        private void InitializeRelatedWordsForLanguage()
        {
            List<int> tmpList = null;
            if (langRef != null && langRef.TotalWords > 0)
            {
                WordWithRelations relations = null;
                foreach (KeyValuePair<int, TermEntryStatistic> item in wordsInDocDict)
                {
                    // Get the relations of each word in the documents from the language reference
                    relations = langRef.GetRelationsForWord(item.Key);
                    if (relations != null)
                    {
                        // If the key isn't already in the wordSynonymsDict, add it
                        if (!wordSynonymsDict.TryGetValue(relations.WordHash, out tmpList))
                        {
                            // Relations are only copied when a word is seen for the first time.
                            // Related words added later through AddRelatedWordToExistingWord stay
                            // in place.
                            wordSynonymsDict.Add(relations.WordHash, relations.RelatedWords.ToList());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When Indexing of document is done, call this method to reduce overall memory footprint - Sort the lists where appropriate
        /// </summary>
        private void FinalizeSuggestionIndexes()
        {
            // Make the positions index list as compact as possible
            if (wordsInDocDict != null && wordsInDocDict.Count > 0)
            {
                foreach (TermEntryStatistic item in wordsInDocDict.Values)
                {
                    // The capacity of each position list is trimmed to its count to save memory
                    // once indexing ends.
                    item.OccurrencePositions.Capacity = item.OccurrencePositions.Count;
                }
            }

            // Remove duplicate entries per token pieces in our word search index
            if (wordAspectsToWordsDict != null && wordAspectsToWordsDict.Count > 0)
            {
                List<int> dupFilteredList;
                int lastInt;
                foreach (KeyValuePair<int, List<int>> item in wordAspectsToWordsDict.ToList())
                {
                    dupFilteredList = new List<int>(item.Value.Count);
                    // Each hash list is sorted so that repeated word hashes become adjacent and
                    // are dropped.
                    item.Value.Sort();
                    lastInt = 0;
                    foreach (int word in item.Value)
                    {
                        if (word != lastInt)
                        {
                            dupFilteredList.Add(word);
                        }

                        lastInt = word;
                    }
                    wordAspectsToWordsDict[item.Key] = dupFilteredList;
                }
            }
        }

        private void AddNewWordToWordsDict(int docId, string word, uint wordStartPos, CancellationToken cancelToken, bool isPhrase, ref uint docWordsCount)
        {
            if (!string.IsNullOrEmpty(word))
            {
                string newWord = word.ToUpperInvariant().Trim().Replace("'", string.Empty);
                int wordHash = ValueHasherGeneric.GetHashAsIntUnicode(newWord, string.Empty);

                if (cancelToken.IsCancellationRequested)
                    return;

                // Look up the word in the dictionary of words
                TermEntryStatistic entry;
                if (!wordsInDocDict.TryGetValue(wordHash, out entry))
                {
                    // If the word doesn't exist, create it and return it
                    entry = new TermEntryStatistic(newWord, wordHash);
                    entry.IsPhrase = isPhrase;
                    // The end position is inclusive. A 5-character term starting at 10 ends at 14.
                    entry.OccurrencePositions.Add(new TermEntryPosition(docId, docWordsCount, wordStartPos, wordStartPos + (uint)entry.Term.Length - 1));
                    wordsInDocDict.Add(wordHash, entry);

                    if (cancelToken.IsCancellationRequested)
                        return;

                    // Index the aspects of the text (tokens put into groups) to words within the domain
                    AddWordAspectsToWordAspectsDict(newWord, wordHash, cancelToken);
                }
                else
                {
                    // Otherwise add the location of the word occurrence
                    entry.OccurrencePositions.Add(new TermEntryPosition(docId, docWordsCount, wordStartPos, wordStartPos + (uint)entry.Term.Length - 1));
                }

                // Increase the indicator for where the next word will be in the master text for the documents added to this object
                docWordsCount++;
                totalWordsCount++;
            }
        }

        private void AddWordAspectsToWordAspectsDict(string word, int wordHash, CancellationToken cancelToken)
        {
            // Break up the word into UTF8 string blocks of 3 and 4 characters (not for whole phrases really)
            TextualAspectGroup<int> wordAspectGroup = AspectIsolator.GetTextualAspectsShort(word, wordHash, string.Empty, false, 0);
            if (wordAspectGroup != null && wordAspectGroup.TextualAspects != null && wordAspectGroup.TextualAspects.Count > 0)
            {
                // If each of the parts do not exist in the textPart-to-search database, add a list and item mapashh
                List<int> potentialWordsMatched;
                foreach (TextualAspect wordPart in wordAspectGroup.TextualAspects)
                {
                    if (cancelToken.IsCancellationRequested)
                    {
                        return;
                    }

                    potentialWordsMatched = null;
                    if (!wordAspectsToWordsDict.TryGetValue(wordPart.HashOfTextPart, out potentialWordsMatched))
                    {
                        potentialWordsMatched = new List<int>(3);
                        potentialWordsMatched.Add(wordHash);
                        wordAspectsToWordsDict.Add(wordPart.HashOfTextPart, potentialWordsMatched);
                    }
                    else
                    {
                        // A word is listed once for every textual aspect it has. The lists are
                        // deduplicated when indexing is finalized.
                        potentialWordsMatched.Add(wordHash);
                    }
                }
            }
        }

        /// <summary>Adds a new word to an existing proximity group item list and will release the oldest element stored in the items group.</summary>
        /// <param name="word">The new word to add.</param>
        /// <param name="wordStartCharPos">The position in the block of the documents' char-set where the new word starts.</param>
        /// <param name="items">The reference to the group list to add the new word into, deleting the oldest if the group size is at max.</param>
        /// <param name="bufferItem">A recycled bufferItem used to temporarily hold the oldest element of the group for reuse.</param>
        /// <param name="endBufferItem">A recycled bufferItem used to temporarily hold the end element of the group for reuse, after the bufferItem is set to the oldest item in the original group.</param>
        /// <param name="proxGroupSize">The size of the group to be returned after combined proximity score is calculated.</param>
        /// <param name="searchLst">The list word inputs they user of the search give as the text they would like found in other text.</param>
        private static void AddNewWordToProxGroup(string word, int wordStartCharPos, List<ProximityGroupItem> items, ProximityGroupItem bufferItem, ProximityGroupItem endBufferItem, int proxGroupSize, List<DocSearchListItem> searchLst, CompareReferenceSetAttributeValueString reUsableCompareReferenceSetObj, GenericStringCompareResult reUsableCompareResultObj, StringBuilder textBlockBuilder, CancellationToken cancelTok, int resultsCount)
        {
            textBlockBuilder.Clear();
            // Set the relative pos in the group string
            int posInGrp = 0;
            int itmInGrp = 0;
            ProximityGroupItem prevItmInGrp = null;
            // Remove Apostrophes
            word = word.Replace("'", string.Empty);

            // Cancel
            if (cancelTok.IsCancellationRequested)
                return;

            // If the items count is less than the size, just add the new item to the end
            if (items.Count < proxGroupSize)
            {
                // Cancel
                if (cancelTok.IsCancellationRequested)
                    return;

                ProximityGroupItem prxGrpItm = new ProximityGroupItem();
                prxGrpItm.Word = word;
                prxGrpItm.WordStartCharPos = wordStartCharPos;
                // Test if the last item is not still there for prev comparison
                if (items.Count > 0)
                    prevItmInGrp = items[items.Count - 1];

                // Note where score is not -1, is the prior use and where the score is -1 for short or long in == relative search
                ScoreBestSearchListItem(prxGrpItm, prevItmInGrp, searchLst, reUsableCompareReferenceSetObj, reUsableCompareResultObj, cancelTok, resultsCount);
                items.Add(prxGrpItm);

                foreach (ProximityGroupItem item in items)
                {
                    // Cancel
                    if (cancelTok.IsCancellationRequested)
                        break;

                    textBlockBuilder.Append(item.Word);

                    if (itmInGrp < items.Count - 1)
                        textBlockBuilder.Append(" ");

                    if (item == prxGrpItm)
                    {
                        prxGrpItm.StartCharPosIndexRelative = posInGrp;
                        prxGrpItm.WordIndexRelative = itmInGrp;
                    }

                    // Add the next position which is current + 1 for each item
                    posInGrp += item.Word.Length + 1;
                    itmInGrp++;
                }
            }
            else
            {
                // Cancel
                if (cancelTok.IsCancellationRequested)
                    return;

                // Move everything but the 0 pos element out, then add this as a new item in the grp
                string currTxt = string.Empty;
                for (int i = 0; i < items.Count; i++)
                {
                    // Cancel
                    if (cancelTok.IsCancellationRequested)
                        break;

                    if (i == 0)
                    {
                        // The oldest item is recycled to hold the new word, so a full group
                        // allocates nothing. Items shift down one slot.
                        bufferItem = items[i];

                        currTxt = bufferItem.Word;

                        // Mark the item to be re-used for the next current item, and save the current item text so the next item can see the length removed
                        bufferItem.Clear();
                    }
                    else
                    {
                        // Move the items down in the list
                        items[i - 1] = items[i];
                        items[i - 1].StartCharPosIndexRelative = posInGrp;
                        items[i - 1].WordIndexRelative = i;

                        // Add the next position which is current + 1 for each item
                        posInGrp += items[i - 1].Word.Length + 1;
                        // Offsets stored against the previous word move left by the length of the
                        // removed word plus one space.
                        if (items[i - 1].PrevWordConcatenatedLength > 0 && items[i - 1].PrevWordPosIndexRelative > 0)
                            items[i - 1].PrevWordPosIndexRelative -= currTxt.Length + 1;

                        textBlockBuilder.Append(items[i - 1].Word + " ");
                    }
                }

                // The previous word is only passed for scoring when the group has more than 2
                // items.
                if (items.Count > 2)
                    prevItmInGrp = items[items.Count - 1];

                // Add bufferItem with the new string and add it to the list
                bufferItem.Word = word;
                bufferItem.WordStartCharPos = wordStartCharPos;
                bufferItem.StartCharPosIndexRelative = posInGrp;
                bufferItem.WordIndexRelative = items.Count - 1;
                items[items.Count - 1] = bufferItem;
                textBlockBuilder.Append(bufferItem.Word);

                ScoreBestSearchListItem(bufferItem, prevItmInGrp, searchLst, reUsableCompareReferenceSetObj, reUsableCompareResultObj, cancelTok, resultsCount);
            }
        }

        /// <summary>Processes a single ProximityGroupItem member (individual search word) to get the best suggestion score; 
        /// so use this for each word in the full text result group of terms that is matched;</summary> 
        /// <param name="docWordItm">The document word to score (compare) with the proximity group of words, so this item in the group may be scored.</param>
        /// <param name="prevDocWordItm">The document word that came before the current word to be scored - this is added to see if the combined document words may have a 
        /// high scoring match against the search word.</param>
        private static void ScoreBestSearchListItem(ProximityGroupItem docWordItm, ProximityGroupItem prevDocWordItm, List<DocSearchListItem> searchLst, CompareReferenceSetAttributeValueString reUsableCompareReferenceSetObj, GenericStringCompareResult reUsableCompareResultObj, CancellationToken cancelTok, int resultsCount)
        {
            // Sets a default similarity threshold if another compare isn't good enough
            double similarityThreshold = 0.2;
            double similarity = 0;
            bool usePrev = false;
            if (cancelTok.IsCancellationRequested)
                return;

            GenericStringCompareResult matchResult = null;
            int maxStrLen = 0;
            if (reUsableCompareResultObj == null)
            {
                matchResult = new GenericStringCompareResult();
            }
            else
            {
                matchResult = reUsableCompareResultObj;
                matchResult.Clear();
            }

            // This class optimizes memory allocation to avoid garbage collector thrashing
            CompareReferenceSetAttributeValueString compareRef = null;
            if (reUsableCompareReferenceSetObj == null)
            {
                compareRef = new CompareReferenceSetAttributeValueString(true);
            }
            else
            {
                compareRef = reUsableCompareReferenceSetObj;
            }

            // Create Source and Target Strings (Source is current doc item to match vs. target which is the captured search input
            InfoValueString infoSource = compareRef.Source;
            InfoValueString infoTarget = compareRef.Target;

            if (infoSource == null)
                infoSource = new InfoValueString(docWordItm.Word.ToUpperInvariant(), false);
            else
                infoSource.StartOrPreviousValue = docWordItm.Word.ToUpperInvariant();
            int searchItemsCount = 0;

            // Get a substring of the source if a "hub mapping" doesn't exist at the Hub (Media) object level (would use that substring for key hash compare - see (Target) objects coming in)
            // i.e. goal* or goals text (test substring and use goal vs. goals with * in the searchLst), else they do not match and are scored as 0 unless hit/miss with prev string
            // Handle the prev combined case as well with new logic for goals* only
            // This way we build a custom target where we don't account for plurals (for instance)
            foreach (DocSearchListItem sItm in searchLst)
            {
                // Cancel
                if (cancelTok.IsCancellationRequested)
                    break;

                usePrev = false;
                if (infoTarget == null)
                    infoTarget = new InfoValueString();

                // When the document word ends with the suffix removed from the search word, the
                // suffix is put back on the target, so plurals compare as equals.
                if (sItm.WordSuffix != null && sItm.WordSuffix.Length > 0 && infoSource.CurrentValue.Length > sItm.WordSuffix.Length && StringFeatures.GetWordHasSuffix(infoSource.CurrentValue, sItm.WordSuffix))
                    infoTarget.StartOrPreviousValue = sItm.SearchWord + sItm.WordSuffix;
                else
                    infoTarget.StartOrPreviousValue = sItm.SearchWord;

                compareRef.Source = infoSource;
                compareRef.Target = infoTarget;
                matchResult = RalvotroStringComparer.GetGenericStringSimilarity(compareRef, matchResult);
                similarity = matchResult.Similarity;
                maxStrLen = matchResult.LengthOfLongestString;

                // Cancel
                if (cancelTok.IsCancellationRequested)
                    break;

                // Test combining prev word with the current and seeing if it makes this a better match
                if ((searchItemsCount - 1) >= 0 && similarity >= 0.28 && similarity <= 0.7 && sItm.SearchWord.Length < docWordItm.Word.Length)
                {
                    // Two consecutive search words are tried together only when their combined
                    // length is within 0.7 to 1.3 of the document word's length. For search words
                    // of 4 and 5 letters and a document word of 10, the ratio is 0.9.
                    double lengthRatioTest = ((double)sItm.SearchWord.Length + (double)searchLst[searchItemsCount - 1].SearchWord.Length) / (double)docWordItm.Word.Length;
                    // If the combined length, where doc word is the longest, is within 30% ( 0.7 < x < 1.3), try testing this as a match vs. the current
                    if (lengthRatioTest >= 0.7 && lengthRatioTest <= 1.3)
                    {
                        string prevTestPart = ((searchLst[searchItemsCount - 1].SearchWord.ToUpperInvariant() + sItm.SearchWord.ToUpperInvariant()));
                        compareRef.Source.StartOrPreviousValue = prevTestPart;
                        matchResult = RalvotroStringComparer.GetGenericStringSimilarity(compareRef, matchResult);
                        // If the searchList item value is greater than the current probe, take it
                        if (matchResult.Similarity > similarity)
                        {
                            // If the matchResult Similarity is 1, we cannot show it as a match in the docWordResults (docWordItmMatch.Similarity), cause trueness = not best match ever
                            // So we just subtract 0.001, resulting correct double value of 1.0 vs. using SnapAtOne
                            if (matchResult.Similarity >= 1.0)
                                matchResult.Similarity -= 0.001;

                            // A match found by joining two search words is doubled, so a joined
                            // match outranks the single-word score it replaced. A result of 0.999
                            // becomes 1.998.
                            similarity = matchResult.Similarity * 2;
                            maxStrLen = matchResult.LengthOfLongestString;
                        }
                    }
                }

                // Cancel
                if (cancelTok.IsCancellationRequested)
                    break;

                if ((prevDocWordItm != null) && similarity >= 0.28 && similarity <= 0.7 && docWordItm.Word.Length < sItm.SearchWord.Length)
                {
                    // In the same way, two consecutive document words are tried together against
                    // one longer search word when their combined length is within 0.7 to 1.3 of
                    // it.
                    double lengthRatioTest = (((double)docWordItm.Word.Length) + ((double)prevDocWordItm.Word.Length)) / (double)sItm.SearchWord.Length;
                    // If the combined length, where doc word is the longest, is within 30% ( 0.7 < x < 1.3), try testing this as a match vs. the current
                    if (lengthRatioTest >= 0.7 && lengthRatioTest <= 1.3)
                    {
                        string prevTestPart = ((prevDocWordItm.Word.ToUpperInvariant() + docWordItm.Word.ToUpperInvariant()));
                        compareRef.Source.StartOrPreviousValue = prevTestPart;
                        matchResult = RalvotroStringComparer.GetGenericStringSimilarity(compareRef, matchResult);
                        // If the searchList item value is greater than the current probe, take it
                        if (matchResult.Similarity > similarity)
                        {
                            // If the matchResult Similarity is 1, we cannot show it as a match in the docWordResults (docWordItmMatch.Similarity), cause trueness = not best match ever
                            // So we just subtract 0.001, resulting correct double value of 1.0 vs. using SnapAtOne
                            if (matchResult.Similarity >= 1.0)
                                matchResult.Similarity -= 0.001;

                            similarity = matchResult.Similarity;
                            maxStrLen = matchResult.LengthOfLongestString;
                            usePrev = true;
                        }
                    }
                }

                // Cancel
                if (cancelTok.IsCancellationRequested)
                    break;

                // Larger numbers must have higher similarity, because of numbers like 114 and 15 (too different in lengths) but still high eddit-dist value; as value gets larger, number of closely related literal values increases (to some extent)
                // Padding added for allowance of difference in words such as "policy" and "policies" (copyright laws, constitutions, acts, etc.)
                // If we encounter another document with this value, we can add another after the correct threshold size has been reached
                if (resultsCount < 4 || (searchLst.Count == 1 && searchLst[0].SearchWord.Length < 5))
                    similarityThreshold = 0.33;
                else if (maxStrLen <= 4)
                    similarityThreshold = 0.7;
                else if (maxStrLen <= 6)
                    similarityThreshold = 0.57;
                else if (maxStrLen <= 8)
                    similarityThreshold = 0.53;
                else if (maxStrLen <= 10)
                    similarityThreshold = 0.45;
                else if (maxStrLen <= 12)
                    similarityThreshold = 0.42;
                else
                    similarityThreshold = 0.33;

                // Cancel
                if (cancelTok.IsCancellationRequested)
                    break;

                // If this item matches the threshold scoring value, keep it and move on
                if (similarity >= similarityThreshold)
                {
                    // A document word keeps only its best-scoring search word, and any later
                    // search word must beat that score.
                    if (similarity > docWordItm.Similarity)
                    {
                        docWordItm.Similarity = similarity;
                        docWordItm.BestMatchHash = sItm.WordHash;

                        if (usePrev)
                        {
                            docWordItm.PrevWordConcatenatedLength = prevDocWordItm.Word.Length;
                            docWordItm.PrevWordPosIndexRelative = prevDocWordItm.StartCharPosIndexRelative;
                        }
                    }
                }

                searchItemsCount++;
            }
        }

        private static void ScoreProximityGroup(int docId, List<ProximityGroupItem> items, int proxGroupPosIndex, int searchListSize, List<DocumentSearchResult> results, SortProxGrpItmByScoreBestMatchHashDesc sorter, StringBuilder textBlockBuilder, CancellationToken cancelTok)
        {
            if (items != null && results != null)
            {
                List<DocumentSearchResultTokenPhrase> tokens = new List<DocumentSearchResultTokenPhrase>(3);

                // Cancel
                if (cancelTok.IsCancellationRequested)
                    return;

                List<ProximityGroupItem> resultGroup = items.ToList();
                resultGroup.Sort(sorter);

                // Used for group calculation of proximity for ProximityScore and SimilarityScore
                double val = 1 / (double)searchListSize;
                double similarityScore = 0;
                // Used for filtering better results such that those results above the threshold are in the results
                double setThresholdForDocResults = 0.2;
                // Values containing the similarity of a current item versus threshold to see if the final threshold is met
                double checkItemSimilarityThreshold = 0;
                HashSet<int> hashFilter = new HashSet<int>();
                DocumentSearchResultTokenPhrase tokenResult;
                foreach (ProximityGroupItem item in resultGroup)
                {
                    // Cancel
                    if (cancelTok.IsCancellationRequested)
                        break;

                    // Start to grab the best results using a threshold, and add to the .Add() for the instance of the matching item
                    checkItemSimilarityThreshold = item.Similarity;

                    // Disallow same words to be added twice even at different positions (so avoid messy results)
                    if (hashFilter.Count > 0 && hashFilter.Contains(item.BestMatchHash))
                        checkItemSimilarityThreshold = 0;
                    
                    if (checkItemSimilarityThreshold > setThresholdForDocResults)
                    {
                        tokenResult = new DocumentSearchResultTokenPhrase();
                        tokenResult.StartCharPosIndex = item.WordStartCharPos;
                        tokenResult.StartCharPosIndexRelative = item.StartCharPosIndexRelative;
                        tokenResult.ProximityScore = 0;
                        tokenResult.RelevanceGroup = 0;
                        tokenResult.SimilarityScore = item.Similarity;
                        tokenResult.TokenPhrase = item.Word;
                        tokenResult.PrevTokenConcatenatedLength = item.PrevWordConcatenatedLength;
                        tokenResult.PrevTokenPosIndexRelative = item.PrevWordPosIndexRelative;
                        tokens.Add(tokenResult);
                        hashFilter.Add(item.BestMatchHash);

                        // Use 1/n(searchListSize) to derive a correct 1.0 scoring when there is no order etc
                        similarityScore += (checkItemSimilarityThreshold * val);
                    }
                }

                // Cancel
                if (cancelTok.IsCancellationRequested)
                    return;

                int indexOfWord;
                double tmpProxCalc = 0;
                double proximityScore = 0;
                int character = 0;
                int wordIndex = 0;
                ProximityGroupItem itmLooped = null;
                foreach (ProximityGroupItem item in items)
                {
                    itmLooped = null;
                    // Test if this item exists because some items input haven't been matched to the word at that index (look for wordBase item in searchItems, which is keyed by txtKey)
                    if (item.Similarity > 0)
                    {
                        tmpProxCalc++;
                        // Test if the count of items is more than 2 in the group, if it's not there is no reason to calculate this yet - if there are more than 2, try checking if more than one occurs
                        // If by some chance, the item is not unique, get the difference between the indices and save it
                        if ((items.Count > 2))
                        {
                            // Only the next item with a different best match is used, and the
                            // words between the two items are added to the gap count.
                            for (indexOfWord = wordIndex + 1; indexOfWord < items.Count - 1; indexOfWord++)
                            {
                                // Look for the item that is not at this index and try to find it's opposite index
                                if (items[indexOfWord].Similarity > 0 && items[indexOfWord].BestMatchHash != item.BestMatchHash)
                                {
                                    // Store the item at this index to properly score off before, after, and elsewhere below
                                    itmLooped = items[indexOfWord];
                                    break;
                                }
                            }

                            // Add the count of words between the items
                            if (itmLooped != null)
                                character += ((itmLooped.WordIndexRelative) - (item.WordIndexRelative) - 1);
                        }
                    }

                    // If at the end, just exit here
                    if (wordIndex >= items.Count - 1) break;
                    wordIndex++;
                }

                // Each matched word adds 1/n of the search-word count, and each word that lies
                // between two matches takes 0.015 off. With 2 search words that both match and 3
                // words between them, the score is 0.5 * 2 - 0.015 * 3 = 0.955.
                proximityScore = ((1 / (double)searchListSize) * tmpProxCalc);
                if (proximityScore > 0 && character > 0)
                    proximityScore -= ((double)0.015 * (double)character);

                // Test if similarity score at a threshold determined by count of list - drop it if it doesn't work - lower is better but non-inclusive of 0
                // Allow up to 1 and values of 0.025 less for each word in sentence if search item count > 3, or an equal value to the proximityScore going forward
                double checkSimilarityThresholdForDocResults = 0.25;
                // Every branch below works out to 0.25, because val is 1/n. For n = 2 it is 0.5 *
                // 0.5, for n = 4 it is 0.25 * 1, and for n = 5 it is 5 * 0.25 * 0.2. Only sizes 0
                // and 1 keep the default, which is also 0.25.
                if (searchListSize == 2)
                    checkSimilarityThresholdForDocResults = ((val * 0.5));
                if (searchListSize == 3)
                    checkSimilarityThresholdForDocResults = ((val * 0.75));
                if (searchListSize == 4)
                    checkSimilarityThresholdForDocResults = val;
                if (searchListSize > 4)
                    checkSimilarityThresholdForDocResults = (((double)searchListSize * 0.25) * val);

                // Cancel
                if (cancelTok.IsCancellationRequested)
                    return;

                if (similarityScore >= checkSimilarityThresholdForDocResults)
                {
                    // Cancel
                    if (cancelTok.IsCancellationRequested)
                        return;

                    // Eliminate duplicate results
                    bool dupExists = false;
                    // Duplicates are only checked against the most recent result. A result counts
                    // as a duplicate when it has the same tokens at the same start positions.
                    if (results.Count > 0 && results[results.Count - 1] != null && results[results.Count - 1].TokensPhrasesFound.Count == tokens.Count)
                    {
                        int t = 0;
                        foreach (DocumentSearchResultTokenPhrase phrase in results[results.Count - 1].TokensPhrasesFound)
                        {
                            // Cancel
                            if (cancelTok.IsCancellationRequested)
                                break;

                            dupExists = true;
                            // Precheck string match and position where phrase came from before it softmatched for this item in proximity group WordStats
                            if (phrase.TokenPhrase != tokens[t].TokenPhrase)
                            {
                                dupExists = false;
                                break;
                            }
                            else if (phrase.TokenPhrase == tokens[t].TokenPhrase && phrase.StartCharPosIndex != tokens[t].StartCharPosIndex)
                            {
                                dupExists = false;
                                break;
                            }
                            t++;
                        }
                    }

                    // Cancel
                    if (cancelTok.IsCancellationRequested)
                        return;

                    if (!dupExists)
                    {
                        DocumentSearchResult result = new DocumentSearchResult();
                        result.DocId = docId;
                        result.ProximityTextBlock = textBlockBuilder.ToString().Trim();
                        result.SimilarityScoreTotal = similarityScore;
                        result.ProxGroupPosIndex = proxGroupPosIndex;
                        result.ProximityScore = proximityScore;
                        result.TokensPhrasesFound = tokens;
                        result.RelevanceGroup = 0;
                        results.Add(result);
                        // The Id will start at 1 and will be incremented by 1 each time a calculated/valid result is added to this collection to provide results for eventual DocumentSearchResult results
                        result.Id = results.Count;
                    }
                }
            }
        }

        private static void RemoveCommonSuffixes(DocSearchListItem item, List<string> commonSuffixes)
        {
            if (item != null && commonSuffixes != null)
            {
                foreach (string suffix in commonSuffixes)
                {
                    // For 6 character words (such as MODELS), MODE - 4 count valid, 6 - 2 suffix invalid (leaave and retry with next suffix)
                    if (item.SearchWord.Length >= 6 && StringFeatures.GetWordHasSuffix(item.SearchWord, suffix) && item.SearchWord.Length - suffix.Length > 3)
                    {
                        item.SearchWord = item.SearchWord.Substring(0, item.SearchWord.Length - suffix.Length);
                        item.WordSuffix = suffix;
                        break;
                    }
                }
            }
        }

        /// <summary>Removes "common" suffixes for the words being added. Commone suffixes include those denoting plurals and typical word ends like ness, ed, ish, ery, etc.</summary>
        /// <param name="word">The word to remove the suffix from.</param>
        private static string RemoveCommonSuffixes(string word, List<string> commonSuffixes)
        {
            if (!string.IsNullOrEmpty(word) && commonSuffixes != null)
            {
                foreach (string suffix in commonSuffixes)
                {
                    // For 6 character words (such as MODELS), MODE - 4 count valid, 6 - 2 suffix invalid (leaave and retry with next suffix)
                    if (word.Length >= 6 && StringFeatures.GetWordHasSuffix(word, suffix) && word.Length - suffix.Length > 3)
                    {
                        word = word.Substring(0, word.Length - suffix.Length);
                        // Remove a doubled last letter left after the suffix is removed
                        if (word.Length >= 4 && (word.Substring(word.Length - 1, 1) == word.Substring(word.Length - 2, 1)))
                        {
                            word = word.Substring(0, word.Length - 1);
                        }
                        break;
                    }
                }
            }

            return word;
        }
    }
}
