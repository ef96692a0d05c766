using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonAnalytics.Compare;
using DorneRix.Ralvotro.SearchMatch.AspectIsolation;
using DorneRix.Ralvotro.SearchMatch.ClusterGeneration;
using DorneRix.Ralvotro.CommonTypes.SortingAndCompare;
using DorneRix.Ralvotro.SearchMatch.SortingCompare;

namespace DorneRix.Ralvotro.SearchMatch
{
    // The main class LanguageReferenceGeneric was used before we started using the Word Domain or the multiple-domain design.
    //  So this class should work with WordDomainReferenceSetGeneric because it's been part of a multi-domain scenario.
    //  However, one main method that is overridden, GetWordOrSimliarWords(), didn't handle the Word Domain property correctly.
    //  So that has been optimized in this class.
    // 2013-02-03: Note that some member variables are changed from private to protected in this class to allow easier inheritance.
    public class LanguageReferenceGeneric : WordDomainReferenceSet
    {
        /// <summary>
        /// Filled by GetMostFrequentWords overrides; the base returns this list as is, so an empty
        /// list means no frequent words.
        /// </summary>
        protected List<string> mostFrequentWords = new List<string>(100);
        /// <summary>
        /// Hashes of the frequent words, built with valHasher and an empty domain, so lookups must
        /// hash the same way.
        /// </summary>
        protected HashSet<int> mostFrequentWordsInt= new HashSet<int>(); 
        protected HashSet<string> mostFrequentWordsString = new HashSet<string>();

        protected List<string> commonWordSuffixes = new List<string>(10);

        protected List<string> commonWordPrefixes = new List<string>(10);

        protected Stream dataStream;
        protected ValueHasher valHasher;

        /// <summary>
        /// Hashes of entries that hold one or two spaces; entries with three or more spaces are
        /// never added here.
        /// </summary>
        protected HashSet<int> shortPhrasesIdioms;
        /// <summary>
        /// Keyed by the word hash; every word is stored upper-cased, trimmed and with apostrophes
        /// removed before hashing.
        /// </summary>
        protected Dictionary<int, WordWithRelations> wordsWithRelationsDict;
        /// <summary>
        /// Maps a word-fragment hash to the hashes of words holding it; after loading, each list is
        /// sorted and deduplicated.
        /// </summary>
        protected Dictionary<int, List<int>> wordAspectsToWordsDict;


        /// <summary>
        /// The stream is read here, so the hasher must be set first, and the most frequent words
        /// are hashed with it before loading.
        /// </summary>
        public LanguageReferenceGeneric(Stream stream, string setDomainName, string setDomainID, GeoLinguisticCulture setGeoCulture, Boolean ignoreMergedDomainsOnInitialize)
        {
            dataStream = stream;
            // Note that we use the Hasher generic that was initialized via DI.
            valHasher = Globals.ValueHasherGeneric;
            
            // Domain properties are set after loading, so nothing done during load can see this
            // set's DomainName or DomainID.
            InitializeWordsAndRelations(dataStream, ignoreMergedDomainsOnInitialize);
            DomainName = setDomainName;
            DomainID = setDomainID;
            GeoCulture = setGeoCulture;
        }

        /// <summary>
        /// A null hasher falls back to the global one, so valHasher is never left null.
        /// </summary>
        public LanguageReferenceGeneric(Stream stream, ValueHasher setValueHasher, string setDomainName, string setDomainID, GeoLinguisticCulture setGeoCulture, Boolean ignoreMergedDomainsOnInitialize)
        {
            dataStream = stream;
            if (setValueHasher != null)
            {
                valHasher = setValueHasher;
            }
            else
            {
                valHasher = Globals.ValueHasherGeneric;
            }
            InitializeWordsAndRelations(dataStream, ignoreMergedDomainsOnInitialize);
            DomainName = setDomainName;
            DomainID = setDomainID;
            GeoCulture = setGeoCulture;
        }
        
        /// <summary>
        /// Writes a false flag first and rewrites it as true only after all entries are written, so
        /// a partial write reads back as invalid. The stream must be seekable; it is written from its
        /// start and is left open.
        /// </summary>
        public SerializationResult SerializeReferenceSet(Stream stream, String timeStamp)
        {
            SerializationResult op = new SerializationResult();

            // Default the stream to the one injected via DI.
            if (stream == null)
            {
                stream = this.dataStream;
                if (stream == null)
                {
                    op.Exception = new Exception("No stream was available for serialization!");
                    return op;
                }
            }
            try
            {
                // A stream that a load has read is left at its end.
                stream.Position = 0;
                BinaryWriter bw = new BinaryWriter(stream);
                bw.Write(false); // Indicates if there is a valid file, is true at the very end after file is done writing.
                bw.Write(timeStamp); // A quasi-UUID from the impl and version of this WordDomainRef set.
                // Entry layout: word, domain id (empty when none), related-word count, then that
                // many hashes; DeserializeReferenceSet reads in this exact order.
                bw.Write(wordsWithRelationsDict.Count);
                foreach (WordWithRelations wwr in wordsWithRelationsDict.Values.ToList())
                {
                    bw.Write(wwr.Word);
                    if (String.IsNullOrEmpty(wwr.DomainId) == false)
                    {
                        bw.Write(wwr.DomainId);
                    }
                    else
                    {
                        bw.Write(String.Empty);
                    }
                    if (wwr.RelatedWords != null)
                    {
                        bw.Write(wwr.RelatedWords.Count);
                    }
                    else
                    {
                        bw.Write(0);
                    }
                    // A null RelatedWords writes a count of zero and no hashes.
                    if (wwr.RelatedWords != null)
                    {
                        foreach (Int32 wordHash in wwr.RelatedWords)
                        {
                            bw.Write(wordHash);
                        }
                    }
                }
                bw.Flush();
                // Seeking back to byte 0 overwrites only the one-byte flag; the rest of the data
                // stays in place.
                bw.BaseStream.Position = 0;
                bw.Write(true); // Indicates if there is a valid file, is true at the very end after file is done writing.
                bw.Flush();
            }
            catch (Exception ex)
            {
                op.Succeeded = false;
                op.Exception = ex;
            }
            return op;
        }

        // NOTE: Do not change what we read in or the order unless you change the Serialize function above.
        // This method assumes the stream variable is assigned properly, as it is in the constructor(s).
        //  2013-02-02: Based on use case playing out, we need to optionally ignore words matching the ID of the domain of this set.
        //              Therfore, I'm adding a parameter for this. Note, that throughout this file, we now use the
        //              Word.DomainId if it is *not* the same as the Domain of this Set, we also ignore it.
        public SerializationResult DeserializeReferenceSet(Stream stream, bool ignoreMergedDomains)
        {
            // Reads the format written by SerializeReferenceSet; the reader is closed at the end
            // but leaves the stream open, so that the set can be saved to it.
            SerializationResult op = new SerializationResult();
            // De-serializing merged words that are the same as the CurrentDomainId causes duplication, so we don't want this to
            //  happen as this set will no longer be used independently.
            HashSet<Int32> mergedWordsToIgnore = new HashSet<int>();

            // Default the stream to the one injected via DI.
            if (stream == null)
            {
                stream = this.dataStream;
                if (stream == null)
                {
                    op.Exception = new Exception("No stream was available for deserialization!");
                    return op;
                }
            }

            // If the file is empty, thats OK... just means there are no words in this Ref source.
            // One reason for this is that if we have a set that only contains Aspects for short phrase aspect matching, well then
            //  the full-phrase references we would use it for would have 0 words. So its OK and shouldn't be a problem or "exception".
            if (stream.Length == 0)
            {
                op.Succeeded = true;
                wordsWithRelationsDict = new Dictionary<Int32, WordWithRelations>(1000);
                shortPhrasesIdioms = new HashSet<int>();
                wordAspectsToWordsDict = new Dictionary<int, List<int>>(3000);
                return op;
            }
            if (stream != null)
            {
                BinaryReader br = null;
                try
                {
                    br = new BinaryReader(stream, new System.Text.UTF8Encoding(), true);
                    Boolean successfulWrite = br.ReadBoolean(); // Verify the serialized file was successfully written.
                    // A false flag means the last save did not finish, so the load fails rather
                    // than reading partial data.
                    if (!successfulWrite)
                    {
                        throw new Exception("The file was not previously successfully saved and may be corrupt.");
                    }
                    String timeStamp = br.ReadString();
                    if (String.IsNullOrEmpty(timeStamp))
                    {
                        throw new Exception("The file has a null or invalid timestamp for the last time it was saved!");
                    }

                    Int32 totalWords = br.ReadInt32();
                    // TotalWords starts at the stored count and is lowered once for each skipped
                    // entry.
                    this.TotalWords = totalWords;
                    wordsWithRelationsDict = new Dictionary<Int32, WordWithRelations>(totalWords);
                    shortPhrasesIdioms = new HashSet<int>();
                    // This "3" is probably not the right number on average (the number of aspects per word we expect to
                    //  have in the dictionary), but it will suffice to start the better-size number at least wihtin 100%.
                    wordAspectsToWordsDict = new Dictionary<int, List<int>>(totalWords * 3);

                    String wordVal = null;
                    int relatedWord = 0;
                    int relatedWordsCount = 0;
                    WordWithRelations wwr = null;

                    Boolean shouldNotAddAspects = false;
                    for (int i = 0; i < totalWords; i++)
                    {
                        // Normalized the same way as every lookup, so stored words match query
                        // hashes.
                        wordVal = br.ReadString().ToUpperInvariant().Trim().Replace("'", String.Empty);
                        shouldNotAddAspects = false;
                        String domainId = br.ReadString();
                        Int32 wordSpacesCntInner = StringFeatures.GetCountOfSpaces(wordVal);
                        // Three or more spaces marks a long phrase; it is neither stored nor
                        // indexed.
                        if (wordSpacesCntInner >= 3)
                        {
                            shouldNotAddAspects = true;
                        }
                        wwr = new WordWithRelations(wordVal);
                        if (String.IsNullOrEmpty(domainId) == false)
                        {
                            wwr.DomainId = domainId;
                        }
                        // Exclude relations from words that are from a merge and they have a DomainId which is sometimes because
                        //the same word in a different domain, maybe even a phrase or idom compared to general words.
                        if (ignoreMergedDomains == true && String.IsNullOrEmpty(wwr.DomainId) == false)
                        {
                            shouldNotAddAspects = true;
                        }
                        // One or two spaces marks a short phrase. It is recorded even when the
                        // domain check later drops the entry, but not when it was already skipped
                        // as a long phrase.
                        if (shouldNotAddAspects == false && wordSpacesCntInner > 0 && !shortPhrasesIdioms.Contains(wwr.WordHash))
                        {
                            shortPhrasesIdioms.Add(wwr.WordHash);
                        }
                        relatedWordsCount = br.ReadInt32();
                        for (int j = 0; j < relatedWordsCount; j++)
                        {
                            relatedWord = br.ReadInt32();
                            if (mergedWordsToIgnore.Contains(relatedWord) == false)
                                wwr.AddRelatedWordWithoutSortAndDedupe(relatedWord);
                        }
                        if (shouldNotAddAspects == false)
                        {
                            // Its done after we've read in all related words, cuz sorting and deduping that list is expensive....
                            wwr.Finalize();

                            wordsWithRelationsDict.Add(wwr.WordHash, wwr);
                            AddWordAspectsForWord(wwr.WordHash, wwr.Word);
                        }
                        else
                        {
                            // Skipped entries are kept out of the dictionary and the fragment
                            // index.
                            mergedWordsToIgnore.Add(wwr.WordHash);
                            this.TotalWords = this.TotalWords - 1; // Update the count we read in from the file, so it can be queried accurately.
                        }
                    }

                    // Perform these optimizations *after* we're done loading the images from the serialized file.
                    if (totalWords * 3 > wordAspectsToWordsDict.Count)   // Again the 3 counting for word parts per word is blind, but reasonable.
                    {
                        // If the dictionary is more than 50% off of its optimal size, resize it.  A little bt of time at once
                        //  saves A LOT of space in the long-run.
                        Dictionary<int, List<int>> newDict = new Dictionary<int, List<int>>(wordAspectsToWordsDict.Count);
                        foreach (var kvp in wordAspectsToWordsDict)
                        {
                            newDict.Add(kvp.Key, kvp.Value);
                        }
                        wordAspectsToWordsDict = newDict;
                    }
                    // Sort and deduplicate each of the aspect-to-words dictionary's lists, so at query time they will
                    //  already be able to be read out sorted and deduped without using up more RAM for extra lists or
                    //  Linq overhead.
                    List<int> sortedDeduped;
                    int prev;
                    // Copying with ToList allows writing back to the dictionary while looping.
                    // Lists are sorted before deduplication, so equal hashes sit together.
                    foreach (var kvp in wordAspectsToWordsDict.ToList())
                    {
                        sortedDeduped = new List<int>(kvp.Value.Count);
                        kvp.Value.Sort();
                        // Starting from 0 means a word hash of exactly 0 is always dropped from
                        // these lists.
                        prev = 0;
                        foreach (int key in kvp.Value)
                        {
                            if (key != prev)
                            {
                                sortedDeduped.Add(key);
                            }
                            prev = key;
                        }
                        wordAspectsToWordsDict[kvp.Key] = sortedDeduped;
                    }

                    // Mark success and break out to return.
                    op.Succeeded = true;
                }
                catch (Exception ex)
                {
                    op.Exception = ex;
                }
                finally
                {
                    if (br != null)
                    {
                        br.Close();
                    }
                }
            }
            return op;
        }
        
        public override ICollection<WordWithRelations> GetAllWordsWithRelations()
        {
            if (wordsWithRelationsDict != null)
            {
                // Returns a copy, so callers can change the set while they walk the result.
                return wordsWithRelationsDict.Values.ToList();
            }
            return null;
        }

        /// <summary>
        /// Hashes with no entry are skipped, so the result can be shorter than the input; a null
        /// input returns null.
        /// </summary>
        public override ICollection<string> GetWordsFromHashList(ICollection<int> hashList)
        {
            if (hashList != null)
            {
                List<string> retVal = new List<string>(hashList.Count);
                WordWithRelations wwr;
                foreach (int key in hashList)
                {
                    wwr = null;
                    if (wordsWithRelationsDict.TryGetValue(key, out wwr) == true)
                    {
                        retVal.Add(wwr.Word);
                    }
                }
                return retVal;
            }
            return null;
        }

        public override HashSet<Int32> MostFrequentWordsInt 
        {
            get
            {
                return mostFrequentWordsInt;
            }
        }

        public override ICollection<string> GetMostFrequentWords()
        {
            return mostFrequentWords;
        }

        public override void SetMostFrequentWords(ICollection<string> words)
        {
            // Clears first, so a null argument leaves the list empty. The hash sets are not
            // rebuilt here.
            mostFrequentWords.Clear();
            if (words != null)
            {
                foreach (string word in words)
                {
                    mostFrequentWords.Add(word);
                }
            }
        }

        public override HashSet<string> MostFrequentWordsString 
        {
            get
            {
                return mostFrequentWordsString;
            }
        }

        public override ICollection<string> GetCommonWordSuffixes()
        {
            return commonWordSuffixes;
        }

        public override void SetCommonWordSuffixes(ICollection<string> suffixes)
        {
            commonWordSuffixes.Clear();
            if (suffixes != null)
            {
                foreach (string word in suffixes)
                {
                    commonWordSuffixes.Add(word);
                }
            }
        }

        public override ICollection<string> GetCommonWordPrefixes()
        {
            return commonWordPrefixes;
        }

        public override void SetCommonWordPrefixes(ICollection<string> prefixes)
        {
            commonWordPrefixes.Clear();
            if (prefixes != null)
            {
                foreach (string word in prefixes)
                {
                    commonWordPrefixes.Add(word);
                }
            }
        }

        /// <summary>
        /// Uses the same normalization as stored words, so any case or apostrophes in the input
        /// still find the entry.
        /// </summary>
        public override WordWithRelations GetRelationsForWord(String word)
        {
            WordWithRelations retVal = null;
            word = word.Trim().ToUpperInvariant().Trim().Replace("'", String.Empty);
            WordWithRelations wwr = new WordWithRelations(word);           
            wordsWithRelationsDict.TryGetValue(wwr.WordHash, out retVal);
            return retVal;
        }

        public override WordWithRelations GetRelationsForWord(Int32 wordHash)
        {
            WordWithRelations retVal = null;
            wordsWithRelationsDict.TryGetValue(wordHash, out retVal);
            return retVal;
        }

        // 2013-02-03:
        // This function performs word similarity fuzzy matching against the candidate words and it also 
        //  returns exact matches. When it returns exact matches it will include the similarity percentage
        //  computed for the exact match, however it will not attempt to find fuzzy similarity words for the 
        //  same exact term.
        // OLD SIMPLISTIC APPROACH:
        // It als returns only a simple string list where exact matches are listed at the beginning of the list,
        //  while fuzzy similar matches were listed after that.  However, the title case for output words was
        //  computed in varying ways, leading to verbosity.
        // 2013-02-03: We have some special requirements on the 
        //  first and last word in a phrase or idiom, for active and passive aspects, so instead of simple strings for words
        //  we return more complex WordInDomain information with the simlalrity metric for each word computed, so when we're
        //  building Aspects we can do a better job at determining first and last words in phrases since based on these algorithms
        //  the output words can have a somewhat different similarity when matching against their required part in the phrase vs.
        //  their part in a different or opposite phrase meaning.  So this is to allow for more "fuzziness." 
        public override ICollection<WordInDomain> GetWordOrSimilarWords(string word, Boolean skipExact, Boolean exactOnly)
        {
            List<WordInDomain> retList = new List<WordInDomain>(10);

            InfoValueString sourceWord = new InfoValueString(word, false);

            FuzzyTextSearchSettings queryParams = new FuzzyTextSearchSettings();

            List<WordInDomain> certaintiesComparedToThreshold = new List<WordInDomain>(20);
            WordInDomain certainty = null;

            queryParams.ExactSimilarityThreshold = 0.33;

            queryParams.MaxResultListSize = 500;

            queryParams.NumberOfComparesLimit = 10000;


            // Longer words need a larger share of their fragments found; for example a
            // 10-character word needs 33%, a 3-character word 15%.
            if (sourceWord.CurrentValue.Length > 40)
            {
                queryParams.SourceBasedFeaturesFoundThreshold = 0.40;
            }
            else if (sourceWord.CurrentValue.Length >= 8)
            {
                queryParams.SourceBasedFeaturesFoundThreshold = 0.33;
            }
            else if (sourceWord.CurrentValue.Length > 4)
            {
                queryParams.SourceBasedFeaturesFoundThreshold = 0.15;
            }
            else
            {
                queryParams.SourceBasedFeaturesFoundThreshold =0.15;
            }
          

            // Uses the global hasher, not valHasher, so exact lookups rely on both producing the
            // same hashes.
            int exactHash = Globals.ValueHasherGeneric.GetHashAsIntUnicode(
                sourceWord.CurrentValue.ToUpperInvariant().Trim().Replace("'", String.Empty), sourceWord.Domain
            );
            WordWithRelations rels = null;
            if (skipExact == false && wordsWithRelationsDict.TryGetValue(exactHash, out rels))
            {
                certainty = new WordInDomain();
                certainty.WordHash = exactHash;
                certainty.SimilarityToSearchTerm = 1.0;
                certainty.Word = StringNormalization.NormalizeToTitleCaseSpecialForSingleToken(sourceWord.CurrentValue.ToLowerInvariant());
                certainty.IsPhrase = rels.IsPhrase;
                retList.Add(certainty);
            }
            if (exactOnly)
            {
                return retList;
            }
            else
            {
                TextualAspectGroup<Int32> aspectGroup = AspectIsolator.GetTextualAspectsShort(
                        sourceWord.CurrentValue, exactHash, sourceWord.Domain, false, 0);

                // *** The Clustering-Based Image / "Aspect" / Partition / Trait / Slice Comparison Algorithm Version ***
                // Candidate Words are hashes to words that are WordsWithRelations in the dataset.
                var returnedClusters = ClusterBuilder.GetClusterBasedOnTextualAspects(
                            wordAspectsToWordsDict, aspectGroup,
                            queryParams.SourceBasedFeaturesFoundThreshold, true, false);

                // *** Iterate and Compare All Words ***
                GenericStringCompareResult reusableCompareData = new GenericStringCompareResult();
                // At most 10000 comparisons are made, however many candidates the fragment index
                // returns.
                for (int i = 0; i < returnedClusters.ClusterItems.Count && i < queryParams.NumberOfComparesLimit; i++)
                {
                    WordWithRelations destinationWord = null;
                    // Every candidate is expected to be in the dictionary; an index hash with no
                    // entry would leave destinationWord null.
                    wordsWithRelationsDict.TryGetValue(returnedClusters.ClusterItems[i].HashOfValue, out destinationWord);
                    InfoValueString destWord = new InfoValueString();
                    destWord.StartOrPreviousValue = destinationWord.Word.ToUpperInvariant().Trim().Replace("'", String.Empty);

                    CompareReferenceSetAttributeValueString comparable
                        = new CompareReferenceSetAttributeValueString(false);
                    comparable.Source = sourceWord;
                    comparable.Target = destWord;
                    GenericStringCompareResult result = RalvotroStringComparer.GetGenericStringSimilarity(comparable, reusableCompareData);

                    if (result.Similarity >= queryParams.ExactSimilarityThreshold)
                    {
                        certainty = new WordInDomain();
                        certainty.Word = StringNormalization.NormalizeToTitleCaseSpecialForSingleToken(destinationWord.Word.ToLowerInvariant());
                        certainty.SimilarityToSearchTerm = result.Similarity; ;
                        certainty.Count = destinationWord.Count;
                        certainty.WordHash = destinationWord.WordHash;
                        certainty.IsPhrase = destinationWord.IsPhrase;

                        certaintiesComparedToThreshold.Add(certainty);
                    }
                }

                // NEW WAY BASED ON NON-LEVENSHTEIN DISTANCE ALGORITHM FROM RALVOTRO.SEARCHMATCH::AIKINSEARCHQUERYMANAGER
                certaintiesComparedToThreshold.Sort(new WordInDomainSortBySimilarityDesc());

                // Only the top ten after sorting are returned; the rest are dropped.
                int outputCeilingCount = 10;
                if (certaintiesComparedToThreshold != null && certaintiesComparedToThreshold.Count > 0)
                {
                    for (int i = 0; i < outputCeilingCount && i < certaintiesComparedToThreshold.Count; i++)
                        retList.Add(certaintiesComparedToThreshold[i]);
                }

                return retList;
            }
        }

        /// <returns>Null if the word does not exist, otherwise a WordWithRelations.</returns>
        public override WordWithRelations GetWordExists(string word)
        {
            WordWithRelations retVal = null;
            word = word.Trim().ToUpperInvariant().Trim().Replace("'", String.Empty);
            WordWithRelations wwr = new WordWithRelations(word);
            wordsWithRelationsDict.TryGetValue(wwr.WordHash, out retVal);
            return retVal;
        }

        public override WordWithRelations GetWordExists(int hash)
        {
            WordWithRelations retVal = null;
            wordsWithRelationsDict.TryGetValue(hash, out retVal);
            return retVal;
        }

        public override Boolean GetShortPhraseExists(int hash)
        {
            return shortPhrasesIdioms.Contains(hash);
        }
        
        /// <summary>
        /// Hashes with an empty domain, so it only finds phrases whose stored hash used an empty
        /// domain.
        /// </summary>
        public override Boolean GetShortPhraseExists(string phrase)
        {
            phrase = phrase.ToUpperInvariant().Trim().Replace("'", String.Empty);
            int hash = valHasher.GetHashAsIntUnicode(phrase, String.Empty);
            return shortPhrasesIdioms.Contains(hash);
        }

        /// <summary>
        /// Returns false without storing anything when the word has three or more spaces. A null or
        /// empty word throws. Words added here are not put into the fragment index.
        /// </summary>
        public override Boolean AddWordWithRelations(String newWord, ICollection<String> relatedWords, String domainId)
        {
            Boolean shouldNotAddAspects = false;
            if (String.IsNullOrEmpty(newWord))
            {
                throw new ArgumentNullException("newWord");
            }

            newWord = newWord.ToUpperInvariant().Trim().Replace("'", String.Empty);
            int wordSpacesCtrComparer = StringFeatures.GetCountOfSpaces(newWord);

            // This idea of not adding shortPhrase aspects only applies to math being done "to" a Reference Set, and that is a different
            //  domain that what is currently being added, the entire thing of why this check is done, so its safe because everything
            //  added here will still be added to aspects for this set, and will still be able to be matched regardless.
            if (wordSpacesCtrComparer >= 3)
            {
                shouldNotAddAspects = true;
            }
            WordWithRelations parentWord = new WordWithRelations(newWord);
            if (String.IsNullOrEmpty(domainId) == false)
            {
                parentWord.DomainId = domainId;
            }

            if (shouldNotAddAspects == false && wordSpacesCtrComparer > 0)
            {
                if (!shortPhrasesIdioms.Contains(parentWord.WordHash))
                {
                    shortPhrasesIdioms.Add(parentWord.WordHash);
                }
            }
            else if (shouldNotAddAspects == true)
            {
                return false;
            }

            // Standardize on case for everything we care about.
            if (relatedWords != null)
            {
                // Normalizes in place through a List cast, so relatedWords must be a List<string>
                // and the caller's list is changed.
                for (int x = 0; x < relatedWords.Count; x++)
                {
                    ((List<string>)relatedWords)[x] = ((List<string>)relatedWords)[x].ToUpperInvariant().Trim().Replace("'", String.Empty);
                    // Don't go out and check hash contains or add relations here, since this is already unnecessary and optimized
                    //  one level up.  It would also be bad because this is only adding the relations for the parentWord, where these relations
                    //  don't matter for this word, and won't have all the relations for a bunch of child words.
                    // THIS WAS THE PROBLEM UNTIL 2013-09-17.
                }
            }
            // If we already know this word, just get it so we can add its related words.
            //  Also, always track the words total, since we know a new word was found.
            WordWithRelations existingParentWord = null;
            // Optimize for the lookup table's existence in the serialized data model.
            if (wordsWithRelationsDict.TryGetValue(parentWord.WordHash, out existingParentWord) == false)
            {
                wordsWithRelationsDict.Add(parentWord.WordHash, parentWord);
            }
            else
            {
                // An existing entry keeps its own DomainId; the domain passed in applies only to
                // new entries.
                parentWord = existingParentWord;
            }

            // If there were some, add them for this new word or the ones we already know.
            if (relatedWords != null)
            {
                Boolean shouldNotAddAspects2 = false;
                foreach (String relatedWord in relatedWords)
                {
                    // Don't add relations that we're aspects in new DB Schema Version, and no time for a migration.
                    shouldNotAddAspects2 = false;
                    wordSpacesCtrComparer = StringFeatures.GetCountOfSpaces(relatedWord);
                    // Related phrases with three or more spaces are dropped and are never linked
                    // in either direction.
                    if (wordSpacesCtrComparer >= 3)
                    {
                        shouldNotAddAspects2 = true;
                    }
                    // Don't add relations that we're aspects in new DB Schema Version, and no time for a migration.
                    if (shouldNotAddAspects2 == false)
                    {
                        parentWord.AddRelatedWord(relatedWord);
                        // The parents are the child words in the child words and dictionary.
                        WordWithRelations childWord = new WordWithRelations(relatedWord);
                        if (String.IsNullOrEmpty(domainId) == false)
                        {
                            childWord.DomainId = domainId;
                        }
                        // We also need to know of this related word and get it so we can add its relation.
                        WordWithRelations existingChildWord = null;
                        if (wordsWithRelationsDict.TryGetValue(childWord.WordHash, out existingChildWord) == false)
                        {
                            wordsWithRelationsDict.Add(childWord.WordHash, childWord);
                            if (wordSpacesCtrComparer > 0)
                            {
                                if (!shortPhrasesIdioms.Contains(childWord.WordHash))
                                {
                                    shortPhrasesIdioms.Add(childWord.WordHash);
                                }
                            }
                        }
                        else
                        {
                            childWord = existingChildWord;
                        }
                        //  NOTE: No explicit check is necessecary since it is a hash set, and it is an optimized structure.
                        childWord.AddRelatedWord(parentWord.WordHash);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Always returns true, whether or not the word existed. The lock is static, so it is
        /// shared by every instance.
        /// </summary>
        public override Boolean DeleteWord(String wordToDelete)
        {
            if (String.IsNullOrEmpty(wordToDelete) == true)
            {
                throw new ArgumentNullException("wordToDelete");
            }
            wordToDelete = wordToDelete.ToUpperInvariant().Trim().Replace("'", String.Empty);
            WordWithRelations deleteWord = new WordWithRelations(wordToDelete);

            lock (lockObj)
            {
                // 1   Remove it from the hashmap
                if (wordsWithRelationsDict.TryGetValue(deleteWord.WordHash, out deleteWord) == true)
                {
                    wordsWithRelationsDict.Remove(deleteWord.WordHash);

                    // 2   Loop through all remaining words, removing relations to the deleted word
                    foreach (WordWithRelations wwr in wordsWithRelationsDict.Values.ToList())
                    {
                        wwr.DeleteRelatedWord(deleteWord.WordHash);
                    }

                    // Try deleting it from the short phrases aspects set.
                    shortPhrasesIdioms.Remove(deleteWord.WordHash);

                    // Delete "Deleted Word" from Hash For Aspect of each of its Aspects
                    foreach (List<Int32> aspectInclusionList in wordAspectsToWordsDict.Values.ToList())
                    {
                        aspectInclusionList.Remove(deleteWord.WordHash);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Passing null domain ids makes the merged words belong to no domain. An empty or null
        /// list of sets throws.
        /// </summary>
        public override Boolean MergeDomainReferenceSets(ICollection<WordDomainReferenceSet> setsToMerge, Boolean ignoreDomain)
        {
            if (setsToMerge == null || setsToMerge.Count == 0)
            {
                throw new ArgumentOutOfRangeException("setsToMerge");
            }
            ICollection<WordWithRelations> allWords;
            foreach (WordDomainReferenceSet setToMerge in setsToMerge)
            {
                allWords = setToMerge.GetAllWordsWithRelations();
                if (allWords != null)
                {
                    foreach (WordWithRelations wwr in allWords)
                    {
                        if (!ignoreDomain)
                        {
                            // Note that we don't call this method with a domain ID because some Related Words reference words that are not in
                            //  their same domain, for example a Phrase or Idiom in a Domain "Languages" might have relations to words in
                            //  "Sports" or other domains, so the related words important ones maintain their respective domains and DomainID's
                            //  if they had one.
                            this.AddWordWithRelations(wwr.Word, setToMerge.GetWordsFromHashList(wwr.RelatedWords), setToMerge.DomainID);
                        }
                        else
                        {
                            this.AddWordWithRelations(wwr.Word, setToMerge.GetWordsFromHashList(wwr.RelatedWords), null);
                        }
                    }
                }
            }
            return true;
        }

        // Currently, only part of the inheritance model for Reference Sets.
        protected void InitializeWordsAndRelations(Stream stream, Boolean ignoreMergedDomains)
        {
            InitializeMostFrequentWordsHashset();
            if (stream != null)
            {
                SerializationResult op = DeserializeReferenceSet(stream, ignoreMergedDomains);
                if (op.Exception != null)
                {
                    // A set that could not be read starts empty, as one from an empty file does
                    this.TotalWords = 0;
                    wordsWithRelationsDict = new Dictionary<Int32, WordWithRelations>(1000);
                    shortPhrasesIdioms = new HashSet<int>();
                    wordAspectsToWordsDict = new Dictionary<int, List<int>>(3000);
                }
            }
        }

        protected void InitializeMostFrequentWordsHashset()
        {
            // GetMostFrequentWords is virtual, so subclasses fill the list here during base
            // construction, before their own constructors run.
            foreach (string word in GetMostFrequentWords())
            {
                this.mostFrequentWordsString.Add(word);
                this.mostFrequentWordsInt.Add(valHasher.GetHashAsIntUnicode(word, String.Empty));
            }
        }
        
        protected void AddWordAspectsForWord(Int32 wordHash, String word)
        {
            // Indexes without a domain, while queries pass the source word's domain; the two must
            // give matching fragment hashes.
            TextualAspectGroup<Int32> aspectGroup = AspectIsolator.GetTextualAspectsShort(word, wordHash, String.Empty, false, 0);

            if (aspectGroup != null && aspectGroup.TextualAspects != null 
                                    && aspectGroup.TextualAspects.Count > 0)
            {
                List<Int32> extraWordsToAdd;
                foreach (TextualAspect textAspect in aspectGroup.TextualAspects)
                {
                    extraWordsToAdd = null;
                    if (!this.wordAspectsToWordsDict.TryGetValue(textAspect.HashOfTextPart, out extraWordsToAdd))
                    {
                        extraWordsToAdd = new List<Int32>(3);
                        // Don't need to contain, since this is a brand new aspect, not in the dictionary, and we will insert the list anyway because its new.
                        extraWordsToAdd.Add(wordHash);
                        this.wordAspectsToWordsDict.Add(textAspect.HashOfTextPart, extraWordsToAdd);
                    }
                    else
                    {
                        // Duplicates can build up here until the sort and dedupe pass at the end
                        // of loading.
                        extraWordsToAdd.Add(wordHash);
                    }
                }
            }
        }

        
        #region lock object
        private static readonly Object lockObj = new Object();
        #endregion
    }
}
