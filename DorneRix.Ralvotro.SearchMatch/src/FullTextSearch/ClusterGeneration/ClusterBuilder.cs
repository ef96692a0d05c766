/*
 * Builds a ranked list of scored documents for a fuzzy full-text query over an
 * IndexerFullTextFuzzy index. GetDocumentClusterBasedOnSearchTerms sorts the terms by frequency
 * and gives each a MaxSimilarity weight. It then collects similar index terms for each one,
 * through textual-aspect list intersection and string comparison. Exact terms and their variations
 * are packed into TermDocumentsIntersectSet objects, and a pooled
 * MultiThreadedIntersectionProcessor runs them to score documents. For queries of at most five
 * terms, a second pass splits long terms into pieces and a third pass joins short terms with their
 * neighbors, and MergeQueryResults folds both into the first result by DocId. The static fields
 * hold the processor pool, the thread count for new processors, the combination generator and a
 * per-query compare counter, all shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorneRix.Ralvotro.CommonAnalytics.Compare;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.AspectIsolation;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.Search;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.SortingAndCompare;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.ClusterGeneration
{
    /// <summary>
    /// All members are static, so the fields below are shared by every query. Only the processor
    /// pool lookup takes lockObj; maxNumThreadsToUse and comparesPerformedInQuery are assigned at
    /// the start of each query without it.
    /// </summary>
    internal static class ClusterBuilder
    {

        /// <summary>
        /// Pool of intersection processors reused across queries. GetMultiThreadIntersectProcessor
        /// appends a new one whenever none reports Available, and nothing in this class removes
        /// entries, so the 10 passed here is only the starting capacity, not a limit.
        /// </summary>
        private static List<MultiThreadedIntersectionProcessor> multiThreadedIntersectProcessors = new List<MultiThreadedIntersectionProcessor>(10) ;
        /// <summary>
        /// Thread count passed to the constructor of each newly created processor.
        /// GetDocumentClusterBasedOnSearchTerms overwrites it on every call, so a pooled processor
        /// keeps the count it was built with; RunProcessing also receives the caller's count
        /// directly.
        /// </summary>
        private static byte maxNumThreadsToUse = 1;
        /// <summary>
        /// Serializes selection and growth of the pool inside GetMultiThreadIntersectProcessor.
        /// </summary>
        private static readonly object lockObj = new object();

        /// <summary>
        /// These numbers are used as maximum cluster items to consider per
        /// term, based on the total number of search terms.  For example, for
        /// three search terms, include only the first 14 clusters in their
        /// similar terms cluster
        /// </summary>
        private static int[] maxComboSetDepthsBySearchTermCount = new int[] { 20, 14, 10, 8 };

        /// <summary>
        /// Builds the ThreeItemSets, FourItemSets and FiveItemSets tuples from the depth table. In
        /// the combo methods each tuple value picks what goes into one term position: 0 for the
        /// exact query term, and x above 0 for that term's cluster item x-1. The same table is also
        /// read directly: indexes 0 to 3 in FillSimilarSearchTerms, index 1 in
        /// CreateTwoTermPairSets, index 2 for three terms and index 3 for four or more.
        /// </summary>
        private static CombinationSetGenerator comboSets = new CombinationSetGenerator(maxComboSetDepthsBySearchTermCount);

        /// <summary>
        /// Count of term similarity comparisons performed in the current query.
        /// </summary>
        private static int comparesPerformedInQuery = 0;

        /// <summary>
        /// Given a set of search terms, build a document cluster based on
        /// those terms with the following steps:
        /// 1) Sort terms first by least frequent to most frequent
        /// 2) For each term, find TextualAspects, right site, etc.
        /// 3) For each term, find TermClusterSets, which are sets of similar
        ///    to the query term in different ways
        /// 4) Create intersect sets of queried terms and their similar term variations
        /// 5) Intersect term sets to create document cluster
        /// 
        /// Other steps occur as well, but the above should give you a general flow
        /// </summary>
        /// <param name="indexToSearch"></param>
        /// <param name="searchTerms"></param>
        /// <param name="searchSettings"></param>
        /// <param name="maxVariationCombinations">
        /// 0 = run all variation combinations
        /// &gt; 0 = run at most this many combinations
        /// </param>
        /// <returns></returns>
        internal static List<FuzzyContentSearchScoredDoc> GetDocumentClusterBasedOnSearchTerms(IndexerFullTextFuzzy indexToSearch,
            List<SearchTerm> searchTerms, FullTextSearchSettings searchSettings, byte setMaxNumThreadsToUse,
            byte proximityDistanceThreshold, bool findVariations, bool detectProximity, 
            ushort maxVariationCombinations,  int getTopNResults, bool setProximityOneForSingleTokenSearch)
        {
            // Term counts are later cast to byte for TermDocumentsIntersectSet and
            // TermDocOccurences, so a list longer than 255 is refused with null rather than
            // letting the count wrap.
            if (searchTerms.Count > 255)
            {
                return null;
            }
            List<FuzzyContentSearchScoredDoc> DocumentCluster = null;
            // A shallow copy taken before the sort below and before FillSimilarSearchTerms removes
            // frequent terms from searchTerms. The second and third passes need the caller's
            // original order and full term count, for example to pair each short term with the
            // term that followed it. The SearchTerm objects themselves are shared, so the
            // MaxSimilarity set on them below is visible through this copy.
            List<SearchTerm> originalSearchTermsList = searchTerms.ToList();            
            // Reset for each query, because the field is static and FillSimilarSearchTerms only
            // ever increments it.
            comparesPerformedInQuery = 0;

            // Must be assigned before GetMultiThreadIntersectProcessor runs, since any processor
            // created there takes this value.
            maxNumThreadsToUse = setMaxNumThreadsToUse;

            //1) Sort terms first by least frequent to most frequent
            searchTerms.Sort(new SearchTermSortFrequencyAsc());

            // Weights each term by its share of the total query length, e.g. CAT and HOUSE give
            // 3/8 = 0.375 and 5/8 = 0.625. This must run before GetSecondQueryResults, whose split
            // and joined terms derive their weights from these parent values.
            SetMaxSimPerSearchTerm(searchTerms, false);

            //2) For each term, find TextualAspects, right site, etc.
            FillSimilarSearchTerms(searchTerms, indexToSearch, searchSettings , findVariations);

            //3) For each term, find TermClusterSets, which are sets of similar
            //   to the query term in different ways
            MultiThreadedIntersectionProcessor multiThreadedIntersectProcessor =
                GetMultiThreadIntersectProcessor();

            // By this point FillSimilarSearchTerms has removed every frequent term from
            // searchTerms when there were two or more terms. The set building and the minimum
            // below therefore work on the remaining terms only; for example, three terms with one
            // frequent leave two, which takes the pair path with a minimum of 1.
            if (multiThreadedIntersectProcessor != null)
            {

                //4) Create intersect sets of queried terms and their similar term variations
                BuildIntersectSets(multiThreadedIntersectProcessor, searchTerms, indexToSearch, maxVariationCombinations); 


                // Value passed to RunProcessing as its minimum intersections, derived from the
                // remaining term count. 1 or 2 terms give 1, 3 or 4 give 2, 5 gives 3, and 6 or
                // more give half rounded down, so 7 terms give 3 and 8 give 4. The same value
                // becomes minTermComboSize for the second and third passes.
                int minIntersections = 1;
                if (searchTerms.Count == 3 || searchTerms.Count == 4)
                {
                    minIntersections = 2;
                }
                else if (searchTerms.Count == 5)
                {
                    minIntersections = 3;
                }
                else if (searchTerms.Count >= 6)
                {
                    minIntersections = searchTerms.Count / 2;
                }

                //5) Intersect term sets to create document cluster
                DocumentCluster = multiThreadedIntersectProcessor.RunProcessing(setMaxNumThreadsToUse, false ,
                    proximityDistanceThreshold, indexToSearch, detectProximity, minIntersections,
                    setProximityOneForSingleTokenSearch);

                // Both stay null unless the extra passes run; MergeQueryResults is skipped when
                // neither pass produced a list.
                List<FuzzyContentSearchScoredDoc> query2Results = null;
                List<FuzzyContentSearchScoredDoc> query3Results = null;
                // The extra passes are gated on the caller's original term count, taken before
                // frequent terms were removed, so a six-term query never runs them even if only
                // four terms remained.
                if (originalSearchTermsList.Count <= 5)
                {
                    // Filled by GetSecondQueryResults with the terms it builds by joining short
                    // neighbors; those terms feed the third pass rather than the second.
                    List<SearchTerm> newSearchTermsToAdd = new List<SearchTerm>(originalSearchTermsList.Count);
                    query2Results = GetSecondQueryResults(originalSearchTermsList,
                        indexToSearch, searchSettings, setMaxNumThreadsToUse, newSearchTermsToAdd,
                        proximityDistanceThreshold, findVariations, detectProximity,
                        maxVariationCombinations, minIntersections);
                    // The third pass only has work when at least one short term was joined with
                    // its neighbor.
                    if (newSearchTermsToAdd.Count > 0)
                    {
                        query3Results = GetThirdQueryResults(originalSearchTermsList,
                            indexToSearch, searchSettings, setMaxNumThreadsToUse, newSearchTermsToAdd,
                            proximityDistanceThreshold, findVariations, detectProximity,
                            maxVariationCombinations, minIntersections);
                    }

                }

                // A first pass that returned null is handled as well: MergeQueryResults then
                // adopts the second or third pass list as the base.
                if (query2Results != null || query3Results != null)
                {

                    DocumentCluster = MergeQueryResults(DocumentCluster, query2Results,
                        query3Results, originalSearchTermsList,  indexToSearch);

                }

                // Keeps only the first getTopNResults entries; a value of 0 or below, or one at
                // least as large as the list, leaves the list whole. After a merge the list is
                // sorted by ScoredDocsByProximityAndScoreDesc, so the kept entries are the highest
                // ranked; without a merge the order is whatever RunProcessing returned.
                if (DocumentCluster != null && 
                    getTopNResults > 0 && 
                    getTopNResults < DocumentCluster.Count)
                {
                    List<FuzzyContentSearchScoredDoc> topResults = new List<FuzzyContentSearchScoredDoc>(getTopNResults);
                    for (int i = 0; i < getTopNResults; i++)
                    {
                        topResults.Add(DocumentCluster[i]);
                    }

                    DocumentCluster = topResults;
                }
            }

             
            return DocumentCluster;

        }

        /// <summary>
        /// Folds the second and third pass results into the first by DocId. A later-pass document
        /// that found more term hashes than the query had terms has its Score scaled by
        /// originalSearchTerms.Count / termsFoundHashes.Count; for example, 3 query terms and 4
        /// hashes give a factor of 0.75. On a DocId collision the higher Score keeps the slot, and
        /// the other entry's extra hashes and positive proximity are folded into the keeper's
        /// secondary fields. The merged list is sorted by proximity and score, descending.
        /// </summary>
        private static List<FuzzyContentSearchScoredDoc> MergeQueryResults(List<FuzzyContentSearchScoredDoc> results,
            List<FuzzyContentSearchScoredDoc> query2Results,
            List<FuzzyContentSearchScoredDoc> query3Results, 
            List<SearchTerm>originalSearchTerms,
            IndexerFullTextFuzzy indexToSearch)
        {
            // The map is first filled from the base results, so the same DocId must not occur twice
            // there, or Add throws.
            Dictionary<uint, FuzzyContentSearchScoredDoc> mergeTest = new Dictionary<uint, FuzzyContentSearchScoredDoc>();

            if (results != null)
            {
                foreach (FuzzyContentSearchScoredDoc scoredDoc in results)
                {
                    mergeTest.Add(scoredDoc.DocId, scoredDoc);
                }
            }

            FuzzyContentSearchScoredDoc currentDoc;

            // An empty second-pass list is treated the same as a missing one.
            if (query2Results != null && query2Results.Count > 0)
            {
                // With no first-pass list, the second-pass list is adopted as it is. Each entry
                // still goes into mergeTest so that third-pass documents can be matched against
                // it.
                if (results == null)
                {
                    results = query2Results;
                    foreach (FuzzyContentSearchScoredDoc scoredDoc in results)
                    {
                        mergeTest[scoredDoc.DocId] = scoredDoc;
                        // For example, 2 query terms and 5 found hashes multiply Score by 0.4;
                        // entries with no more hashes than query terms keep their Score.
                        if (scoredDoc.termsFoundHashes.Count > originalSearchTerms.Count)
                        {
                            scoredDoc.Score *= ((double)originalSearchTerms.Count / (double)scoredDoc.termsFoundHashes.Count);
                        }
                    }

                }
                else
                {
                    
                    foreach (FuzzyContentSearchScoredDoc scoredDoc in query2Results)
                    {
                        currentDoc = null;
                        // Scaled before the comparison below, so a second-pass document competes
                        // with its adjusted Score, not its raw one.
                        if (scoredDoc.termsFoundHashes.Count > originalSearchTerms.Count)
                        {
                            scoredDoc.Score *= ((double)originalSearchTerms.Count / (double)scoredDoc.termsFoundHashes.Count);
                        }

                        // Documents already present compete on Score; documents new to the map are
                        // appended in the else branch.
                        if (mergeTest.TryGetValue(scoredDoc.DocId, out currentDoc))
                        {
                            if (scoredDoc.Score > currentDoc.Score)
                            {
                                // The winner replaces the old entry in both the map and the list.
                                // Remove followed by Add moves it to the end of the list, and the
                                // final sort restores the order.
                                mergeTest[scoredDoc.DocId] = scoredDoc;
                                results.Remove(currentDoc);
                                results.Add(scoredDoc);
                            }
                            else
                            {
                                // The losing entry still contributes: each of its term hashes that
                                // is not already in the keeper's termsFoundHashes is recorded as
                                // secondary. BinarySearch only answers correctly if
                                // termsFoundHashes is sorted ascending.
                                foreach (int hash in scoredDoc.termsFoundHashes)
                                {
                                    if (currentDoc.termsFoundHashes.BinarySearch(hash) < 0)
                                    {
                                        currentDoc.SecondaryTermsFoundHashes.Add(hash);
                                    }
                                }

                                // Only a positive proximity is carried over, and it overwrites any
                                // earlier SecondaryProximityScore, so a third-pass value replaces
                                // a second-pass one on the same document.
                                if (scoredDoc.PrimaryProximityScore > 0)
                                {
                                    currentDoc.SecondaryProximityScore = scoredDoc.PrimaryProximityScore;
                                }

                            }
                        }
                        else
                        {
                            mergeTest[scoredDoc.DocId] = scoredDoc;
                            results.Add(scoredDoc);
                        }
                    }
                }
                
            }

            FuzzyContentSearchScoredDoc scoredDoc3;

            if (query3Results != null && query3Results.Count > 0)
            {
                // Reached when neither earlier pass produced documents. The third-pass list
                // becomes the result after scaling, and no map entries are needed because nothing
                // reads the map afterwards.
                if (results == null)
                {
                    results = query3Results;
                    foreach (FuzzyContentSearchScoredDoc scoredDoc in results)
                    {
                        if (scoredDoc.termsFoundHashes.Count > originalSearchTerms.Count)
                        {
                            scoredDoc.Score *= ((double)originalSearchTerms.Count / (double)scoredDoc.termsFoundHashes.Count);
                        }
                    }

                }
                else
                {
                    
                    foreach (FuzzyContentSearchScoredDoc scoredDoc in query3Results)
                    {
                        scoredDoc3 = null;
                        if (scoredDoc.termsFoundHashes.Count > originalSearchTerms.Count)
                        {
                            scoredDoc.Score *= ((double)originalSearchTerms.Count / (double)scoredDoc.termsFoundHashes.Count);
                        }

                        // Same rule as for the second pass: the higher adjusted Score keeps the
                        // slot in mergeTest and in results, and the other entry's extra hashes and
                        // positive proximity go to the keeper's secondary fields.
                        if (mergeTest.TryGetValue(scoredDoc.DocId, out scoredDoc3))
                        {
                            if (scoredDoc.Score > scoredDoc3.Score)
                            {
                                mergeTest[scoredDoc.DocId] = scoredDoc;
                                results.Remove(scoredDoc3);
                                results.Add(scoredDoc);
                            }
                            else
                            {
                                foreach (int hash in scoredDoc.termsFoundHashes)
                                {
                                    if (scoredDoc3.termsFoundHashes.BinarySearch(hash) < 0)
                                    {
                                        scoredDoc3.SecondaryTermsFoundHashes.Add(hash);
                                    }
                                }

                                if (scoredDoc.PrimaryProximityScore > 0)
                                {
                                    scoredDoc3.SecondaryProximityScore = scoredDoc.PrimaryProximityScore;
                                }

                            }
                        }
                        else
                        {
                            results.Add(scoredDoc);
                        }
                    }
                }

            }

            // ScoredDocsByProximityAndScoreDesc orders the combined list so that
            // GetDocumentClusterBasedOnSearchTerms can cut the first N entries as the best.
            results.Sort(new ScoredDocsByProximityAndScoreDesc());

            return results;
        }


        /// <summary>
        /// Runs the third pass on the joined short terms that GetSecondQueryResults placed in
        /// smallTerms. Each joined term has two parents, so SetMaxSimPerSearchTerm gives it the sum
        /// of their MaxSimilarity; for example, parents at 0.375 and 0.625 give 1.0. Returns null
        /// when there are too few joined terms.
        /// </summary>
        private static List<FuzzyContentSearchScoredDoc> GetThirdQueryResults(List<SearchTerm> originalSearchTerms, 
            IndexerFullTextFuzzy indexToSearch,
            FullTextSearchSettings searchSettings, byte setMaxNumThreadsToUse, List<SearchTerm>smallTerms,
            byte proximityDistanceThreshold, bool findVariations, bool detectProximity,
            ushort maxVariationCombinations, int minTermComboSize)
        {
            List<FuzzyContentSearchScoredDoc> results = null;
            MultiThreadedIntersectionProcessor multiThreadedIntersectProcessor = null;
            
                // A pass with fewer terms than the first pass's minimum intersections is skipped;
                // for example, a four-term query with no frequent terms needs at least 2 joined
                // terms here.
                if (smallTerms.Count > 0 && smallTerms.Count >= minTermComboSize)
                {

                    //1) Sort terms first by least frequent to most frequent
                    smallTerms.Sort(new SearchTermSortFrequencyAsc());

                    // true selects the parent-based weighting, which reads the MaxSimilarity that
                    // the first pass already set on the original terms.
                    SetMaxSimPerSearchTerm(smallTerms, true);

                    //2) For each term, find TextualAspects, right site, etc.
                    //   Also, find variations and misspellings
                    FillSimilarSearchTerms(smallTerms, indexToSearch, searchSettings, findVariations);

                    //3) For each term, find TermClusterSets, which are sets of similar
                    //   to the query term in different ways
                    multiThreadedIntersectProcessor =
                        GetMultiThreadIntersectProcessor();

                    // FillSimilarSearchTerms may also drop joined terms that are in
                    // MostFrequentTerms, so the sets built below can cover fewer terms than the
                    // count just checked.
                    if (multiThreadedIntersectProcessor != null)
                    {

                        //4) Create intersect sets of queried terms and their similar term variations
                        BuildIntersectSets(multiThreadedIntersectProcessor, smallTerms, indexToSearch, maxVariationCombinations);

                        //5) Intersect term sets to create document cluster
                        results = multiThreadedIntersectProcessor.RunProcessing(
                            setMaxNumThreadsToUse, true, proximityDistanceThreshold, indexToSearch,
                            detectProximity, minTermComboSize, false);
                    }
                }

                return results;
        }

        /// <summary>
        /// Builds and runs the second pass. An original term of 7 to 10 characters is cut into two
        /// halves, and one of 11 or more into three pieces. A term of 5 or fewer characters that
        /// has a following term is joined with it and handed back through smallTerms for the third
        /// pass, and a 6-character term contributes nothing. Every new term links to its parents
        /// through OriginatingParentTerms so that SetMaxSimPerSearchTerm can weight it. Only the
        /// pieces from splitting run in this pass.
        /// </summary>
        private static List<FuzzyContentSearchScoredDoc> GetSecondQueryResults(List<SearchTerm>originalSearchTerms, 
            IndexerFullTextFuzzy indexToSearch,
            FullTextSearchSettings searchSettings, byte setMaxNumThreadsToUse, List<SearchTerm> smallTerms,
            byte proximityDistanceThreshold, bool findVariations, bool detectProximity,
            ushort maxVariationCombinations, int minTermComboSize)
        {
            List<FuzzyContentSearchScoredDoc> results = null;
            
                MultiThreadedIntersectionProcessor multiThreadedIntersectProcessor = null;

                List<SearchTerm> searchTerms = null;

                searchTerms = new List<SearchTerm>(originalSearchTerms.Count);
                // A byte index into originalSearchTerms, kept in step with the foreach so that the
                // term after the current one can be read. The caller only runs this pass for five
                // terms or fewer.
                byte i = 0;
                foreach (SearchTerm searchTerm in originalSearchTerms)
                {
                    if (searchTerm.Term.Length >= 7)
                    {
                        if (searchTerm.Term.Length <= 10)
                        {
                            // Two halves, with the odd character going to the second; for example,
                            // KEYBOARDS (9 characters) splits at 4 into KEYB and OARDS.
                            int substringDividingPoint = searchTerm.Term.Length / 2;
                            string part1 = searchTerm.Term.Substring(0, substringDividingPoint);
                            int part2Start = substringDividingPoint;
                            string part2 = searchTerm.Term.Substring(part2Start, searchTerm.Term.Length - part2Start);

                            // Hash and frequency must be filled before the frequency sort below,
                            // and before FillSimilarSearchTerms looks the piece up by TermHash.
                            SearchTerm searchTerm1 = new SearchTerm(0, part1, 0, 4);
                            // The single parent makes SetMaxSimPerSearchTerm weight the piece as
                            // the parent's MaxSimilarity times piece length over parent length;
                            // for example, KEYB from a parent at 0.6 gives 0.6 × 4/9 ≈ 0.267.
                            searchTerm1.OriginatingParentTerms = new List<SearchTerm>();
                            searchTerm1.OriginatingParentTerms.Add(searchTerm);
                            indexToSearch.FillSearchTermHashAndFrequency(searchTerm1);
                            searchTerms.Add(searchTerm1);

                            //Use a common suffix check to drop things like ED 
                            //and S and ES if found as a 2nd part suffix
                            if (part2.Length > 5 ||
                                part2.Length <= 5 && !indexToSearch.GetTermContainsCommonSuffixEnglish(part2))
                            {
                                // Reached only after the suffix test, because in this branch the
                                // second half is always 4 or 5 characters (7 splits as 3+4, 10 as
                                // 5+5), so the length test alone never admits it.
                                SearchTerm searchTerm2 = new SearchTerm(0, part2, 0, 4);
                                searchTerm2.OriginatingParentTerms = new List<SearchTerm>();
                                searchTerm2.OriginatingParentTerms.Add(searchTerm);
                                indexToSearch.FillSearchTermHashAndFrequency(searchTerm2);
                                searchTerms.Add(searchTerm2);
                            }

                        }
                        else
                        {
                            // Three pieces of length/3 characters each, with the last one taking
                            // the remainder; for example, 11 characters give 3+3+5 and 14 give
                            // 4+4+6.
                            int substringDividingPoint = searchTerm.Term.Length / 3;
                            string part1 = searchTerm.Term.Substring(0, substringDividingPoint);

                            int part2Start = substringDividingPoint;

                            string part2 = searchTerm.Term.Substring(part2Start, substringDividingPoint);

                            int part3Start = part2Start + substringDividingPoint;


                            string part3 = searchTerm.Term.Substring(part3Start, searchTerm.Term.Length - part3Start);

                            SearchTerm searchTerm1 = new SearchTerm(0, part1, 0, 4);

                            searchTerm1.OriginatingParentTerms = new List<SearchTerm>();
                            searchTerm1.OriginatingParentTerms.Add(searchTerm);


                            indexToSearch.FillSearchTermHashAndFrequency(searchTerm1);
                            searchTerms.Add(searchTerm1);

                            SearchTerm searchTerm2 = new SearchTerm(0, part2, 0, 4);

                            searchTerm2.OriginatingParentTerms = new List<SearchTerm>();
                            searchTerm2.OriginatingParentTerms.Add(searchTerm);

                            indexToSearch.FillSearchTermHashAndFrequency(searchTerm2);
                            searchTerms.Add(searchTerm2);

                            //Use a common suffix check to drop things like ED 
                            //and S and ES if found as a 2nd part suffix
                            if (part3.Length > 5 || 
                                part3.Length <= 5 && !indexToSearch.GetTermContainsCommonSuffixEnglish(part3))
                            {
                                // A last piece longer than 5 characters, such as the 6-character
                                // piece of a 14-character term, is kept without a suffix test.
                                SearchTerm searchTerm3 = new SearchTerm(0, part3, 0, 4);
                                searchTerm3.OriginatingParentTerms = new List<SearchTerm>();
                                searchTerm3.OriginatingParentTerms.Add(searchTerm);
                                indexToSearch.FillSearchTermHashAndFrequency(searchTerm3);
                                searchTerms.Add(searchTerm3);
                            }
                        }

                    }
                    else if (searchTerm.Term.Length <= 5 && i + 1 < originalSearchTerms.Count)
                    {
                        // Joins the short term with the next term in the caller's original order;
                        // for example, NEW then YORK gives NEWYORK, with both as parents. The last
                        // term has no neighbor and is left out, and the joined term goes to
                        // smallTerms rather than to this pass.
                        SearchTerm combinedSearchTerm = new SearchTerm(0, searchTerm.Term + originalSearchTerms[i + 1].Term, 0, 4);
                        combinedSearchTerm.OriginatingParentTerms = new List<SearchTerm>();
                        combinedSearchTerm.OriginatingParentTerms.Add(searchTerm);
                        combinedSearchTerm.OriginatingParentTerms.Add(originalSearchTerms[i + 1]);
                        indexToSearch.FillSearchTermHashAndFrequency(combinedSearchTerm);
                        smallTerms.Add(combinedSearchTerm);
                    }

                    // Advanced for every term, including those that matched no branch, so that i +
                    // 1 always names the following term.
                    i++;


                    
                }

            // Same gate as in the third pass: too few pieces for the minimum intersections means
            // this pass returns null.
            if (searchTerms.Count > 0 && searchTerms.Count >= minTermComboSize)
            {


                //1) Sort terms first by least frequent to most frequent
                searchTerms.Sort(new SearchTermSortFrequencyAsc());

                // Parent-based weighting: each piece gets its parent's weight in proportion to its
                // share of the parent's length.
                SetMaxSimPerSearchTerm(searchTerms, true);

                //2) For each term, find TextualAspects, right site, etc.
                //   Also, find variations and misspellings
                FillSimilarSearchTerms(searchTerms, indexToSearch, searchSettings, findVariations);

                //3) For each term, find TermClusterSets, which are sets of similar
                //   to the query term in different ways
                multiThreadedIntersectProcessor =
                    GetMultiThreadIntersectProcessor();

                // The pieces of one word each become a separate term here, so a split word is
                // intersected like several query terms, under the minimum carried over from the
                // first pass.
                if (multiThreadedIntersectProcessor != null)
                {

                    //4) Create intersect sets of queried terms and their similar term variations
                    BuildIntersectSets(multiThreadedIntersectProcessor, searchTerms, indexToSearch, maxVariationCombinations);

                    //5) Intersect term sets to create document cluster
                    results = multiThreadedIntersectProcessor.RunProcessing(
                        setMaxNumThreadsToUse, true, proximityDistanceThreshold, indexToSearch,
                        detectProximity, minTermComboSize, false);
                }
            }
            

            return results;
        }

        /// <summary>
        /// Sets the max sim per term. 
        /// 
        /// For non-parent based terms the formula is their length / the sum of search 
        /// term lengths, 
        /// 
        /// For 1 parent terms, the formula is term length / parent term length
        /// multiplied by the parent term max sim
        /// 
        /// For multi-parent terms, the formula is the sum of the parent term max sims
        /// </summary>
        /// <param name="searchTerms">List of search terms to work with</param>
        /// <param name="useOriginatingParentsAsRef"></param>
        private static void SetMaxSimPerSearchTerm(List<SearchTerm> searchTerms, bool useOriginatingParentsAsRef)
        {

            int searchTermLengthSum = 0;


            // In parent mode, terms without OriginatingParentTerms keep whatever MaxSimilarity
            // they already had.
            if (useOriginatingParentsAsRef)
            {

                foreach (SearchTerm searchTerm in searchTerms)
                {
                    if (searchTerm.OriginatingParentTerms != null)
                    {
                        if (searchTerm.OriginatingParentTerms.Count == 1)
                        {
                            SearchTerm parentSearchTerm = searchTerm.OriginatingParentTerms[0];
                            // The ratio is measured against the parent's length; for example, a
                            // 5-character piece of a 10-character term takes half of the parent's
                            // weight.
                            double searchTermLengthRatio = (double)searchTerm.Term.Length /
                                (double)parentSearchTerm.Term.Length;
                            searchTerm.MaxSimilarity = parentSearchTerm.MaxSimilarity * searchTermLengthRatio;
                        }
                        else
                        {
                            // Joined terms sum their parents' weights, so a joined term can
                            // outweigh either parent alone.
                            double sum = 0;
                            foreach (SearchTerm parentSearchTerm in searchTerm.OriginatingParentTerms)
                            {
                                sum += parentSearchTerm.MaxSimilarity;
                            }

                            searchTerm.MaxSimilarity = sum;
                        }
                    }
                }



            }
            else
            {
                // The sum covers the list as passed, so the weights within one call add up to 1;
                // for example, lengths 3, 4 and 5 give 0.25, 0.333 and 0.417.
                foreach (SearchTerm searchTerm in searchTerms)
                {
                    searchTermLengthSum += searchTerm.Term.Length;
                }

                foreach (SearchTerm searchTerm in searchTerms)
                {

                    searchTerm.MaxSimilarity = (double)searchTerm.Term.Length /
                        (double)searchTermLengthSum;
                }
            }

        }

        /// <summary>
        /// Based on the set of search terms, create intersect sets from each query
        /// term or its variations
        /// </summary>
        /// <param name="procToUse"></param>
        /// <param name="searchTerms"></param>
        /// <param name="indexToSearch"></param>
        private static void BuildIntersectSets(MultiThreadedIntersectionProcessor procToUse,
            List<SearchTerm> searchTerms, IndexerFullTextFuzzy indexToSearch,
            ushort maxVariationCombinations)
        {
            // Turns the prepared terms into the sets that the processor will intersect. The first
            // set holds every term that has document occurrences, each with similarity 1.
            // Variation sets are then added according to the count: a one-term query gets one set
            // per cluster item, two terms go to CreateTwoTermPairSets, three and four terms go to
            // their combo builders, and five or more go to CreateFiveOrGreaterTermComboSets. With
            // no terms, nothing is added.
            if (procToUse != null)
            {
                // The byte cast relies on the 255-term limit checked at entry.
                TermDocumentsIntersectSet termDocumentsIntersectSet = new TermDocumentsIntersectSet((byte)searchTerms.Count);
                

                foreach (SearchTerm searchTerm in searchTerms)
                {
                    // Terms without occurrences are left out, so this set can hold fewer members
                    // than searchTerms.Count, which is still passed as the term count.
                    if (searchTerm.DocOccurrences != null)
                    {
                        termDocumentsIntersectSet.TermsAndTheirOccurrences.
                            Add(new TermDocOccurences(searchTerm.TermHash, 1, searchTerm.DocOccurrences, searchTerm.MaxSimilarity, (byte)searchTerms.Count));

                        
                    }
                }

                // An empty set is never submitted, for example when no query term occurs in any
                // document.
                if (termDocumentsIntersectSet.TermsAndTheirOccurrences.Count > 0)
                {
                    procToUse.ParallelIntersectSets.Add(termDocumentsIntersectSet);
                }

                if (searchTerms.Count == 1)
                {
                    // Each variation of a single term forms a one-member set, with the item's own
                    // Similarity and the query term's MaxSimilarity.
                    foreach (TermClusterItem clusterItem in searchTerms[0].SimilarTerms.ClusterItems)
                    {
                        termDocumentsIntersectSet = new TermDocumentsIntersectSet((byte)searchTerms.Count);
                        if (clusterItem.DocOccurrences != null)
                        {
                            termDocumentsIntersectSet.TermsAndTheirOccurrences.
                                Add(new TermDocOccurences(clusterItem.TermHash, clusterItem.Similarity,
                                clusterItem.DocOccurrences, searchTerms[0].MaxSimilarity, (byte)searchTerms.Count));
                            
                            procToUse.ParallelIntersectSets.Add(termDocumentsIntersectSet);
                        }
                    }

                }
                else
                {

                    if (searchTerms.Count == 2)
                    {

                        CreateTwoTermPairSets(searchTerms, indexToSearch, procToUse, maxVariationCombinations);

                       

                    }
                    else if (searchTerms.Count == 3)
                    {
                        CreateThreeTermComboSets(searchTerms, indexToSearch, procToUse, maxVariationCombinations);

                    }
                    else if (searchTerms.Count == 4)
                    {
                        CreateFourTermComboSets(searchTerms, indexToSearch, procToUse, maxVariationCombinations);

                    }
                    else if (searchTerms.Count >= 5)
                    {
                        CreateFiveOrGreaterTermComboSets(searchTerms, indexToSearch, procToUse, maxVariationCombinations);
                    }
                }
            }


           
        }

        /// <summary>
        /// Returns the first pooled processor whose State is Available, or else creates one with
        /// the current maxNumThreadsToUse and adds it to the pool. Everything runs under lockObj;
        /// this method does not itself change the chosen processor's State.
        /// </summary>
        private static MultiThreadedIntersectionProcessor GetMultiThreadIntersectProcessor()
        {
            MultiThreadedIntersectionProcessor multiThreadedIntersectProcessor = null;

            lock (lockObj)
            {
                if (multiThreadedIntersectProcessors.Count == 0)
                {
                    multiThreadedIntersectProcessor = new MultiThreadedIntersectionProcessor(maxNumThreadsToUse);
                    multiThreadedIntersectProcessors.Add(multiThreadedIntersectProcessor);
                }
                else
                {
                    foreach (MultiThreadedIntersectionProcessor proc in multiThreadedIntersectProcessors)
                    {
                        // Null entries are skipped, and the first Available processor is taken.
                        if (proc != null && proc.State == IntersectProcessorStates.Available)
                        {
                            multiThreadedIntersectProcessor = proc;
                            break;
                        }
                    }

                    if (multiThreadedIntersectProcessor == null)
                    {
                        multiThreadedIntersectProcessor = new MultiThreadedIntersectionProcessor(maxNumThreadsToUse);
                        multiThreadedIntersectProcessors.Add(multiThreadedIntersectProcessor);
                    }
                }

            }

            return multiThreadedIntersectProcessor;
        }

        /// <summary>
        /// Takes a set of search terms and for each one creates
        /// TermClusterSet, which is a  list of similar term variations to
        /// each of the search terms (e.g. "frank" has a similar terms
        /// cluster of "frankenstine", "francais", "french", "frenchman"),
        /// in descending order of similarity percent.
        /// </summary>
        /// <param name="searchTerms">Terms to find variations for</param>            
        /// <param name="indexToSearch">THe index to search.</param>
        private static void FillSimilarSearchTerms(List<SearchTerm> searchTerms, 
            IndexerFullTextFuzzy indexToSearch, FullTextSearchSettings searchSettings,
            bool findVariations)
        {

            // Collects the query terms found in MostFrequentTerms; they get no DocOccurrences or
            // variations here and are removed from searchTerms at the end.
            List<SearchTerm> smallTerms = new List<SearchTerm>(5);
            HashSet<int> frequenctTerms = new HashSet<int>();

            // Term hashes already compared for any query term in this call. An item reached again
            // from a later term is dropped from that term's list, so each variation stays with the
            // first term, in frequency order, that found it.
            HashSet<int> comparedTerms = new HashSet<int>();

            // One comparer input, reused for every comparison and cleared before each use.
            CompareReferenceSetAttributeValueString compareSource =
                new CompareReferenceSetAttributeValueString(true);

            
            foreach (SearchTerm searchTerm in searchTerms)
            {
                // Only multi-term queries drop frequent terms; a single term is always kept, even
                // if it is in MostFrequentTerms.
                if (searchTerms.Count > 1 && indexToSearch.MostFrequentTerms.Contains(searchTerm.TermHash))
                {
                    frequenctTerms.Add(searchTerm.TermHash);
                    smallTerms.Add(searchTerm);
                }
            }

            int maxOccurranceForEachComparesPerformed = 0;

            // Per-term variation cap, chosen from the number of terms left after frequent ones are
            // set aside: 1 gives 20, 2 gives 14, 3 gives 10, 4 or more give 8, and 0 keeps the
            // default of 14. The list kept later holds at most one fewer, e.g. 19 items for a
            // single term.
            int maxCompaisonsAllowed = 14;
            {
                int remainingTermCount = searchTerms.Count - smallTerms.Count;
                if (remainingTermCount == 1)
                {
                    maxCompaisonsAllowed = maxComboSetDepthsBySearchTermCount[0];
                }
                else if (remainingTermCount == 2)
                {
                    maxCompaisonsAllowed = maxComboSetDepthsBySearchTermCount[1];
                }
                else if (remainingTermCount == 3)
                {
                    maxCompaisonsAllowed = maxComboSetDepthsBySearchTermCount[2];
                }
                else if (remainingTermCount >= 4)
                {
                    maxCompaisonsAllowed = maxComboSetDepthsBySearchTermCount[3];
                }
                
                foreach (SearchTerm searchTerm in searchTerms)
                {
                    bool isFrequentTerm = false;
                    // Reset for each term, so the frequency sort below normalizes by this term's
                    // own largest occurrence count.
                    maxOccurranceForEachComparesPerformed = 0;


                    if (searchTerms.Count > 1 && frequenctTerms.Contains(searchTerm.TermHash))
                    {
                        isFrequentTerm = true;
                    }

                    // Frequent terms skip this whole block; they leave searchTerms before any
                    // caller builds sets from it.
                    if (!isFrequentTerm)
                    {

                        DocOccurrencesAbstract docOccur = null;
                        // Exact-term occurrences; a term not found in TermsWithinDocsDict keeps
                        // its existing DocOccurrences value.
                        if (indexToSearch.TermsWithinDocsDict.TryGetValue(searchTerm.TermHash, out docOccur))
                        {
                            searchTerm.DocOccurrences = docOccur;
                        }

                        if (findVariations)
                        {
                            string searchTermString = searchTerm.Term;
                            int searchTermHash = searchTerm.TermHash;
                            // For terms of 8 or more characters that end in ING or IES, the
                            // aspects are taken from the stem with its own hash, e.g. BUILDING
                            // gives BUILD; the similarity comparisons below still use the full
                            // term.
                            if (searchTerm.Term.Length >= 8)
                            {
                                string suffix = searchTerm.Term.Substring(searchTerm.Term.Length - 3, 3);
                                if (suffix == "ING" || suffix == "IES")
                                {
                                    searchTermString = searchTermString.Substring(0, searchTermString.Length - 3);
                                    searchTermHash = indexToSearch.GetHashCodeForTerm(searchTermString);
                                }
                            }
                            TextualAspectGroup searchTermAspects =
                            AspectIsolator.GetTextualAspects(searchTermString, searchTermHash, string.Empty, false, -1);

                            // 0.33 is the general similarity threshold from which
                            // GetTermClusterBasedOnTextualAspects derives the required
                            // intersections. true skips list entries whose hash equals the aspect
                            // group's HashOfTextValue, and false scores each candidate against
                            // every remaining list.
                            searchTerm.SimilarTerms = GetTermClusterBasedOnTextualAspects(
                                indexToSearch.TermAspectToTermsDict,
                                searchTermAspects, 0.33, true, false);



                            // Counts comparisons for this term only, against
                            // NumTermSimComparesLimit.
                            int comparesPerformedThisSearchTerm = 0;
                            List<TermClusterItem> alreadyComparedItems = new List<TermClusterItem>(5);
                            foreach (TermClusterItem clusterItem in searchTerm.SimilarTerms.ClusterItems)
                            {
                                if (!comparedTerms.Contains(clusterItem.TermHash))
                                {
                                    // A limit of 1 or more stops comparing once it is reached, and
                                    // 0 or less means no limit. Items left after the break are
                                    // neither compared nor recorded in comparedTerms.
                                    if (searchSettings.NumTermSimComparesLimit >= 1 && 
                                        comparesPerformedThisSearchTerm >= searchSettings.NumTermSimComparesLimit)
                                    {
                                        break;
                                    }
                                    indexToSearch.FillTermClusterItemOccurAcrossDocsCount(clusterItem);

                                    // Tracks the largest occurrence count among the compared
                                    // items; it is the normalizer for the sort below.
                                    if (clusterItem.OccurrAcrossDocsCount > maxOccurranceForEachComparesPerformed)
                                    {
                                        maxOccurranceForEachComparesPerformed =
                                                clusterItem.OccurrAcrossDocsCount;
                                    }
                                    string variationTerm = null;

                                    // Items whose hash has no term string are not compared and not
                                    // counted, but they are still recorded in comparedTerms.
                                    if (indexToSearch.TermsDict.TryGetValue(clusterItem.TermHash, out variationTerm))
                                    {
                                        string sourceTerm = searchTerm.Term;
                                        string targetTerm = variationTerm;
                                        string swapTerm = null;

                                        //When one term starts with the other, score by the length ratio
                                        if (sourceTerm.Length >= 3 && targetTerm.Length >= 3)
                                        {
                                            // Makes sourceTerm the shorter string, so the prefix
                                            // test checks the shorter term at the start of the
                                            // longer one; GetTargetContainsSourceAtStart would
                                            // throw if source were longer. The swap also carries
                                            // into the generic comparison below.
                                            if (sourceTerm.Length > targetTerm.Length)
                                            {
                                                swapTerm = sourceTerm;
                                                sourceTerm = targetTerm;
                                                targetTerm = swapTerm;
                                            }

                                            if (GetTargetContainsSourceAtStart(targetTerm, sourceTerm))
                                            {
                                                // Prefix matches score by length ratio plus a bonus.
                                                // PLAN against PLANE gives 0.8 + 0.1 = 0.9. TEST
                                                // against TESTING gives 0.571, which is below 0.6,
                                                // so the second rule applies: 0.571 + 0.12 ≈ 0.691.
                                                // Ratios below 0.57, such as 3 of 6, set nothing.
                                                double lengthRatio = (double)sourceTerm.Length / (double)targetTerm.Length;
                                                if (sourceTerm.Length >= 3 && lengthRatio >= 0.6)
                                                {
                                                    clusterItem.Similarity = lengthRatio + 0.1;
                                                }
                                                else if (sourceTerm.Length >= 4 && lengthRatio >= 0.57)
                                                {
                                                    clusterItem.Similarity = lengthRatio + 0.12;
                                                }
                                            }
                                        }

                                        // Zero is read as not yet scored, so the generic string
                                        // similarity decides only when no prefix score was set.
                                        if (clusterItem.Similarity == 0)
                                        {
                                            compareSource.Clear();
                                            compareSource.Source.StartOrPreviousValue = sourceTerm;
                                            compareSource.Target.StartOrPreviousValue = targetTerm;

                                            clusterItem.Similarity = RalvotroStringComparer.GetGenericStringSimilarity(
                                                compareSource, null).Similarity;
                                        }

                                        // Both counters grow only for items that were actually
                                        // looked up and scored.
                                        comparesPerformedInQuery++;
                                        comparesPerformedThisSearchTerm++;
                                    }

                                    // Recorded even when the term string was missing, so no later
                                    // query term retries the item.
                                    comparedTerms.Add(clusterItem.TermHash);
                                }
                                else
                                {
                                    alreadyComparedItems.Add(clusterItem);
                                }
                            }

                            // Removal waits until after the foreach, because a List cannot be
                            // changed while it is being enumerated.
                            if (alreadyComparedItems.Count > 0)
                            {
                                foreach (TermClusterItem t in alreadyComparedItems)
                                {
                                    searchTerm.SimilarTerms.ClusterItems.Remove(t);
                                }
                            }

                            // TermClusterItemSortByFrequencySimilarityDesc receives the largest
                            // occurrence count seen for this term, and the selection below takes
                            // items in this order.
                            searchTerm.SimilarTerms.ClusterItems.Sort(
                                new TermClusterItemSortByFrequencySimilarityDesc(maxOccurranceForEachComparesPerformed));

                            // Keeps at most maxCompaisonsAllowed - 1 items that reach
                            // FineTermSimilarityThreashold and have document occurrences. k counts
                            // only kept items, so rejected items do not use up the cap; with a cap
                            // of 10, the first 9 qualifying items are kept.
                            List<TermClusterItem> items = new List<TermClusterItem>(maxCompaisonsAllowed - 1);
                            int k = 0;
                            foreach (TermClusterItem clusterItem in searchTerm.SimilarTerms.ClusterItems)
                            {
                                if (k >= maxCompaisonsAllowed - 1)
                                {
                                    break;
                                }

                                if (clusterItem.Similarity >= searchSettings.FineTermSimilarityThreashold)
                                {
                                    DocOccurrencesAbstract docData = null;
                                    if (indexToSearch.TermsWithinDocsDict.TryGetValue(clusterItem.TermHash, out docData))
                                    {
                                        clusterItem.DocOccurrences = docData;
                                        items.Add(clusterItem);
                                        k++;
                                    }

                                }

                            }

                            // Re-sorted by similarity alone, so position 0 holds the closest
                            // variation; the combo builders read positions through index x-1.
                            items.Sort(new TermClusterItemSortBySimilarityDesc());

                            // The cluster list is replaced, so afterwards it holds only kept
                            // items, each with DocOccurrences assigned.
                            searchTerm.SimilarTerms.ClusterItems = items;
                        }
                    }
                } 
                
                // Frequent terms leave the caller's list here, after the loop, which shrinks the
                // term count that every later step sees.
                foreach (SearchTerm t in smallTerms)
                {
                    searchTerms.Remove(t);
                }
                
            }
        }

        /// <summary>
        /// Determine if the source string is found within the target string as a contiguous substring starting
        /// at the first character of the target.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        private static bool GetTargetContainsSourceAtStart(string target, string source)
        {
            // Compares one character at a time from index 0. An empty source returns true, and
            // target must be at least as long as source or Substring throws.
            for (int i = 0; i < source.Length; i++)
            {
                if (source.Substring(i, 1) != target.Substring(i, 1))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the variation sets for two terms in three groups. First, the exact first term
        /// paired with each variation of the second; second, the exact second term paired with each
        /// variation of the first; third, each of the first 14 variations of the first term paired
        /// with each variation of the second. setCount starts at 1 and is shared by all groups, so
        /// a maxVariationCombinations of 5 allows 4 sets in total, and 0 means no cap. The exact
        /// pair set is built by BuildIntersectSets before this runs.
        /// </summary>
        private static void CreateTwoTermPairSets(List<SearchTerm> searchTerms, IndexerFullTextFuzzy indexToSearch,
            MultiThreadedIntersectionProcessor procToUse, ushort maxVariationCombinations)
        {
            TermDocumentsIntersectSet termDocumentsIntersectSet = null;

            ushort setCount = 1;

            if (searchTerms[0].DocOccurrences != null)
            {
                foreach (TermClusterItem clusterItem in searchTerms[1].SimilarTerms.ClusterItems)
                {
                    // Stops once a positive cap is reached, that is when setCount >=
                    // maxVariationCombinations; a cap of 1 admits no sets at all.
                    if (!(maxVariationCombinations == 0 ||
                        (maxVariationCombinations > 0 && setCount < maxVariationCombinations)))
                    {
                        break;
                    }

                    if (clusterItem.DocOccurrences != null)
                    {
                        termDocumentsIntersectSet = new TermDocumentsIntersectSet((byte)searchTerms.Count);
                        termDocumentsIntersectSet.TermsAndTheirOccurrences.
                                Add(new TermDocOccurences(searchTerms[0].TermHash, 1,
                                searchTerms[0].DocOccurrences, searchTerms[0].MaxSimilarity, (byte)searchTerms.Count));
                        termDocumentsIntersectSet.TermsAndTheirOccurrences.
                            Add(new TermDocOccurences(clusterItem.TermHash, clusterItem.Similarity, clusterItem.DocOccurrences,
                            searchTerms[1].MaxSimilarity, (byte)searchTerms.Count));

                        // Members are put in TermDocOccurrencesSortAsc order before the set is
                        // handed to the processor, as in every builder here.
                        termDocumentsIntersectSet.TermsAndTheirOccurrences.Sort(
                            new TermDocOccurrencesSortAsc());

                        procToUse.ParallelIntersectSets.Add(termDocumentsIntersectSet);

                        setCount++;
                    }

                }
            }

            // Same as above with the roles swapped. This still runs when the first group used up
            // the cap, in which case its first check breaks at once.
            if (searchTerms[1].DocOccurrences != null)
            {
                foreach (TermClusterItem clusterItem in searchTerms[0].SimilarTerms.ClusterItems)
                {
                    if (!(maxVariationCombinations == 0 ||
                        (maxVariationCombinations > 0 && setCount < maxVariationCombinations)))
                    {
                        break;
                    }

                    if (clusterItem.DocOccurrences != null)
                    {
                        termDocumentsIntersectSet = new TermDocumentsIntersectSet((byte)searchTerms.Count);
                        termDocumentsIntersectSet.TermsAndTheirOccurrences.
                                Add(new TermDocOccurences(searchTerms[1].TermHash, 1,
                                searchTerms[1].DocOccurrences, searchTerms[1].MaxSimilarity, (byte)searchTerms.Count));
                        termDocumentsIntersectSet.TermsAndTheirOccurrences.
                            Add(new TermDocOccurences(clusterItem.TermHash, clusterItem.Similarity, 
                            clusterItem.DocOccurrences, searchTerms[0].MaxSimilarity, (byte)searchTerms.Count));

                        termDocumentsIntersectSet.TermsAndTheirOccurrences.Sort(
                            new TermDocOccurrencesSortAsc());

                        procToUse.ParallelIntersectSets.Add(termDocumentsIntersectSet);

                        setCount++;
                    }

                }
            }

            for (int i = 0; i < searchTerms[0].SimilarTerms.ClusterItems.Count; i++)
            {

                // maxComboSetDepthsBySearchTermCount[1] limits the first term's side to 14
                // variations, while the second term's side is bounded only by its already trimmed
                // list.
                if (i >= maxComboSetDepthsBySearchTermCount[1])
                {
                    break;
                }
                if (searchTerms[0].SimilarTerms.ClusterItems[i].DocOccurrences != null)
                {
                    foreach (TermClusterItem clusterItem in searchTerms[1].SimilarTerms.ClusterItems)
                    {
                        if (!(maxVariationCombinations == 0 ||
                        (maxVariationCombinations > 0 && setCount < maxVariationCombinations)))
                        {
                            break;
                        }
                        if (clusterItem.DocOccurrences != null)
                        {
                            termDocumentsIntersectSet = new TermDocumentsIntersectSet((byte)searchTerms.Count);
                            termDocumentsIntersectSet.TermsAndTheirOccurrences.
                                    Add(new TermDocOccurences(searchTerms[0].SimilarTerms.ClusterItems[i].TermHash,
                                    searchTerms[0].SimilarTerms.ClusterItems[i].Similarity,
                                    searchTerms[0].SimilarTerms.ClusterItems[i].DocOccurrences, 
                                    searchTerms[0].MaxSimilarity, (byte)searchTerms.Count));
                            termDocumentsIntersectSet.TermsAndTheirOccurrences.
                                Add(new TermDocOccurences(clusterItem.TermHash, clusterItem.Similarity, 
                                clusterItem.DocOccurrences, searchTerms[1].MaxSimilarity, (byte)searchTerms.Count));

                            termDocumentsIntersectSet.TermsAndTheirOccurrences.Sort(
                                new TermDocOccurrencesSortAsc());

                            procToUse.ParallelIntersectSets.Add(termDocumentsIntersectSet);

                            setCount++;
                        }

                    }
                }

            }
        }

        /// <summary>
        /// Builds three-term sets from comboSets.ThreeItemSets. Each tuple gives one index per term
        /// position: 0 adds the exact term with similarity 1, and x above 0 adds cluster item x-1
        /// with its Similarity. The all-zero tuple is skipped because it would repeat the exact set
        /// from BuildIntersectSets. The first tuple containing an index of 10 or more ends the
        /// whole loop.
        /// </summary>
        private static void CreateThreeTermComboSets(List<SearchTerm> searchTerms, IndexerFullTextFuzzy indexToSearch,
            MultiThreadedIntersectionProcessor procToUse, ushort maxVariationCombinations)
        {
            bool exitSets = false;
            ushort setCount = 1;

            if (searchTerms.Count != 3)
            {
                throw new ArgumentOutOfRangeException("This method expects 3 search terms only.");
            }

            foreach (ComboSet comboSet in comboSets.ThreeItemSets)
            {

                // The cap counts sets the same way as in CreateTwoTermPairSets, and reaching it
                // ends the loop rather than skipping a tuple.
                if (!(maxVariationCombinations == 0 ||
                    (maxVariationCombinations > 0 && setCount < maxVariationCombinations)))
                {
                    break;
                }

                TermDocumentsIntersectSet termDocumentsIntersectSet = new TermDocumentsIntersectSet((byte)searchTerms.Count);

                int i = 0;

                bool skip = true;
                foreach (int j in comboSet.SetOfNumbers)
                {
                    if (j != 0)
                    {
                        skip = false;
                        break;
                    }
                }

                if (!skip)
                {
                    foreach (int x in comboSet.SetOfNumbers)
                    {

                        if (i >= searchTerms.Count)
                        {
                            break;
                        }

                        // Ends this tuple and, through exitSets, every later one.
                        if (x >= maxComboSetDepthsBySearchTermCount[2])
                        {
                            exitSets = true;
                            break;
                        }
                        // An index past the end of this term's variation list leaves that position
                        // out, so a set can have fewer than three members.
                        if (x == 0 || x - 1 < searchTerms[i].SimilarTerms.ClusterItems.Count)
                        {
                            if (x == 0)
                            {
                                if (searchTerms[i].DocOccurrences == null)
                                {
                                    // A null occurrence ends the filling of this tuple. Members
                                    // added before it stay in the set, which is still submitted if
                                    // it is not empty.
                                    break;
                                }

                                termDocumentsIntersectSet.TermsAndTheirOccurrences.
                                     Add(new TermDocOccurences(searchTerms[i].TermHash, 1,
                                     searchTerms[i].DocOccurrences, searchTerms[i].MaxSimilarity, (byte)searchTerms.Count));

                            }
                            else
                            {
                                if (searchTerms[i].SimilarTerms.ClusterItems[x - 1].DocOccurrences == null)
                                {
                                    break;
                                }
                                termDocumentsIntersectSet.TermsAndTheirOccurrences.
                                     Add(new TermDocOccurences(searchTerms[i].SimilarTerms.ClusterItems[x - 1].TermHash,
                                     searchTerms[i].SimilarTerms.ClusterItems[x - 1].Similarity,
                                     searchTerms[i].SimilarTerms.ClusterItems[x - 1].DocOccurrences,
                                     searchTerms[i].MaxSimilarity, (byte)searchTerms.Count));
                            }
                        }

                        i++;
                    }

                    if (exitSets)
                    {
                        break;
                    }

                    // Only non-empty sets are submitted and counted against
                    // maxVariationCombinations.
                    if (termDocumentsIntersectSet.TermsAndTheirOccurrences.Count > 0)
                    {
                        termDocumentsIntersectSet.TermsAndTheirOccurrences.Sort(
                            new TermDocOccurrencesSortAsc());

                        procToUse.ParallelIntersectSets.Add(termDocumentsIntersectSet);

                        setCount++;
                    }
                }
            }
        }

        /// <summary>
        /// Same procedure as CreateThreeTermComboSets, over comboSets.FourItemSets. The depth cut
        /// comes from maxComboSetDepthsBySearchTermCount[3], so the first tuple with an index of 8
        /// or more ends the loop.
        /// </summary>
        private static void CreateFourTermComboSets(List<SearchTerm> searchTerms, IndexerFullTextFuzzy indexToSearch,
            MultiThreadedIntersectionProcessor procToUse, ushort maxVariationCombinations)
        {
            bool exitSets = false;
            ushort setCount = 1;

            if (searchTerms.Count != 4)
            {
                throw new ArgumentOutOfRangeException("This method expects 4 search terms only.");
            }

            foreach (ComboSet comboSet in comboSets.FourItemSets)
            {


                if (!(maxVariationCombinations == 0 ||
                    (maxVariationCombinations > 0 && setCount < maxVariationCombinations)))
                {
                    break;
                }

                TermDocumentsIntersectSet termDocumentsIntersectSet = new TermDocumentsIntersectSet((byte)searchTerms.Count);

                int i = 0;

                bool skip = true;
                foreach (int j in comboSet.SetOfNumbers)
                {
                    if (j != 0)
                    {
                        skip = false;
                        break;
                    }
                }

                if (!skip)
                {

                    foreach (int x in comboSet.SetOfNumbers)
                    {
                        if (i >= searchTerms.Count)
                        {
                            break;
                        }

                        if (x >= maxComboSetDepthsBySearchTermCount[3])
                        {
                            exitSets = true;
                            break;
                        }
                        if (x == 0 || x - 1 < searchTerms[i].SimilarTerms.ClusterItems.Count)
                        {

                            if (x == 0)
                            {
                                if (searchTerms[i].DocOccurrences == null)
                                {
                                    break;
                                }
                                termDocumentsIntersectSet.TermsAndTheirOccurrences.
                                     Add(new TermDocOccurences(searchTerms[i].TermHash, 1,
                                     searchTerms[i].DocOccurrences, searchTerms[i].MaxSimilarity, (byte)searchTerms.Count));
                            }
                            else
                            {
                                if (searchTerms[i].SimilarTerms.ClusterItems[x - 1].DocOccurrences == null)
                                {
                                    break;
                                }
                                termDocumentsIntersectSet.TermsAndTheirOccurrences.
                                     Add(new TermDocOccurences(searchTerms[i].SimilarTerms.ClusterItems[x - 1].TermHash,
                                     searchTerms[i].SimilarTerms.ClusterItems[x - 1].Similarity,
                                     searchTerms[i].SimilarTerms.ClusterItems[x - 1].DocOccurrences, 
                                     searchTerms[i].MaxSimilarity, (byte)searchTerms.Count));
                            }
                        }

                        i++;
                    }

                    if (exitSets)
                    {
                        break;
                    }

                    if (termDocumentsIntersectSet.TermsAndTheirOccurrences.Count > 0)
                    {
                        termDocumentsIntersectSet.TermsAndTheirOccurrences.Sort(
                            new TermDocOccurrencesSortAsc());

                        procToUse.ParallelIntersectSets.Add(termDocumentsIntersectSet);

                        setCount++;
                    }
                }
            }
        }

        /// <summary>
        /// Builds sets for five or more terms. The FiveItemSets tuples pick the leading positions
        /// in frequency-sorted order, with the same depth cut of 8. Every term from index 5 onward
        /// is added as its exact self, with similarity 1, whenever it has occurrences; with seven
        /// terms, indexes 5 and 6 are always exact.
        /// </summary>
        private static void CreateFiveOrGreaterTermComboSets(List<SearchTerm> searchTerms, IndexerFullTextFuzzy indexToSearch,
            MultiThreadedIntersectionProcessor procToUse, ushort maxVariationCombinations)
        {
            bool exitSets = false;
            ushort setCount = 1;

            if (searchTerms.Count < 5)
            {
                throw new ArgumentOutOfRangeException("This method expects 5 or more search terms only.");
            }

            foreach (ComboSet comboSet in comboSets.FiveItemSets)
            {


                if (!(maxVariationCombinations == 0 ||
                    (maxVariationCombinations > 0 && setCount < maxVariationCombinations)))
                {
                    break;
                }

                TermDocumentsIntersectSet termDocumentsIntersectSet = new TermDocumentsIntersectSet((byte)searchTerms.Count);

                int i = 0;

                bool skip = true;
                foreach (int j in comboSet.SetOfNumbers)
                {
                    if (j != 0)
                    {
                        skip = false;
                        break;
                    }
                }

                if (!skip)
                {
                    foreach (int x in comboSet.SetOfNumbers)
                    {

                        if (i >= searchTerms.Count)
                        {
                            break;
                        }

                        if (x >= maxComboSetDepthsBySearchTermCount[3])
                        {
                            exitSets = true;
                            break;
                        }
                        if (x == 0 || x - 1 < searchTerms[i].SimilarTerms.ClusterItems.Count)
                        {
                            if (x == 0)
                            {
                                if (searchTerms[i].DocOccurrences == null)
                                {
                                    break;
                                }

                                termDocumentsIntersectSet.TermsAndTheirOccurrences.
                                     Add(new TermDocOccurences(searchTerms[i].TermHash, 1,
                                     searchTerms[i].DocOccurrences, searchTerms[i].MaxSimilarity, (byte)searchTerms.Count));

                            }
                            else
                            {
                                if (searchTerms[i].SimilarTerms.ClusterItems[x - 1].DocOccurrences == null)
                                {
                                    break;
                                }
                                termDocumentsIntersectSet.TermsAndTheirOccurrences.
                                     Add(new TermDocOccurences(searchTerms[i].SimilarTerms.ClusterItems[x - 1].TermHash,
                                     searchTerms[i].SimilarTerms.ClusterItems[x - 1].Similarity,
                                     searchTerms[i].SimilarTerms.ClusterItems[x - 1].DocOccurrences,
                                     searchTerms[i].MaxSimilarity, (byte)searchTerms.Count));
                            }
                        }

                        

                        i++;
                    }

                    // The exact tail is appended only for tuples that did not hit the depth cut; a
                    // tuple that did hit it ends the loop just after.
                    if (!exitSets)
                    {
                        if (searchTerms.Count > 5)
                        {
                            for (int k = 5; k < searchTerms.Count; k++)
                            {
                                if (searchTerms[k].DocOccurrences != null)
                                {
                                    termDocumentsIntersectSet.TermsAndTheirOccurrences.
                                        Add(new TermDocOccurences(searchTerms[k].TermHash, 1,
                                        searchTerms[k].DocOccurrences, searchTerms[k].MaxSimilarity, (byte)searchTerms.Count));


                                }
                            }
                        }

                    }

                    if (exitSets)
                    {
                        break;
                    }

                    if (termDocumentsIntersectSet.TermsAndTheirOccurrences.Count > 0)
                    {
                        termDocumentsIntersectSet.TermsAndTheirOccurrences.Sort(
                            new TermDocOccurrencesSortAsc());

                        procToUse.ParallelIntersectSets.Add(termDocumentsIntersectSet);

                        setCount++;

                    }
                }
            }
        }

        /// <summary>
        /// Given a dictionary of textual aspects in the format of hash of aspect value mapped to
        /// a list of hashes of terms found (e.g. "air" is found in (airplane, airport, airloads, et al),
        /// find all terms that closely match our terms to lookup (given the supplied hashes).
        /// 
        /// The first step is building arrays of value lists, each array being the list of terms containing
        /// the value. I.e.:
        /// 
        /// Item 0: air: (airplane, airport, airloads)
        /// Item 1: plan: (airplanes, planters, planed, planners, ...)
        /// Item 2: ANE_: (aircraft, airplane, airmails, airmens, airline, ainsane, airmanship, airwaves, aires, airy, ancillaries, ...)
        /// Item 3: PL_: (airplane, planters, planed, planners, ...)
        /// Item 4: _ANE: (airplane, humane, profane, sane, suzanne, vane, ...)
        /// 
        /// You would thus have 5 aspects for the term airplane, and each list contained 
        /// the exact aspect value, but others as well.
        /// 
        /// The second step is to get the intersection count of each term in each list with each
        /// term in each other list.  You need at least one more than the general similarity threshold to
        /// allow you to find variations with greater degrees of difference, such as the term difference
        /// match of "ra" yielding around 23% similarity of "brassiere".   This value also helps to eliminate list
        /// items that appear early in the arrays but not later in the arrays.
        /// </summary>
        /// <param name="dictionaryOfTextAspectsFoundInTerms"></param>
        /// <param name="textAspectsToLookup"></param>
        /// <param name="generalSimilarityThreshold"></param>
        /// <param name="skipExactValueHashIfFoundInList"></param>
        /// <param name="stopEarlyIfEnoughDetected">
        /// If true, do not fully continue the process if you've crossed the intersectsRequired
        /// threshold with your current index (e.g. air and plan have 10 intersects, you can 
        /// immediately add plane with intersection count 10 and move on).
        /// </param>
        /// <returns></returns>
        internal static TermClusterSet GetTermClusterBasedOnTextualAspects(
            Dictionary<ushort, List<int>> dictionaryOfTextAspectsFoundInTerms,
            TextualAspectGroup textAspectsToLookup, double generalSimilarityThreshold, bool skipExactValueHashIfFoundInList,
            bool stopEarlyIfEnoughDetected)
        {
            // Finds index terms that share enough textual aspects with the looked-up value. The
            // required count is 1 for a threshold of 0 or less, and 2 for at most 7 aspects.
            // Otherwise it is threshold × distinct aspects rounded down, plus one if the dropped
            // fraction is 0.20 or more. With 0.33, 9 distinct aspects give 2.97, so 3, and 10 give
            // 3.3, so 4. An empty aspect list throws.
            if (textAspectsToLookup.TextualAspects.Count < 1)
            {
                throw new Exception("No TextualAspects were passed to the method!");
            }

            int intersectsRequired = 0;
            double intersectsRequiredX = 0;
            int countOfArrayLists = 0;

            Dictionary<int, int> intersections = new Dictionary<int, int>(100);
            TermClusterSet response = new TermClusterSet(100);
            HashSet<int> instertedTerms = new HashSet<int>();
            List<int>[] arrayOfTextValueHashesLists;
            int numDupesInTextAspects = 0;


            // FillArrayOfTextValueHashesLists treats only neighboring equal HashOfTextPart values
            // as duplicates, so it depends on this sort.
            textAspectsToLookup.TextualAspects.Sort(new TextualAspectsSortAsc());
            arrayOfTextValueHashesLists = FillArrayOfTextValueHashesLists(
                    textAspectsToLookup.TextualAspects, dictionaryOfTextAspectsFoundInTerms,
                    out countOfArrayLists, out numDupesInTextAspects);

            // When no aspect has a non-empty term list, slot 0 is null and the response stays
            // empty.
            if (arrayOfTextValueHashesLists.Length > 0 &&
                arrayOfTextValueHashesLists[0] != null)
            {


                if (generalSimilarityThreshold <= 0)
                {
                    intersectsRequired = 1;
                }
                else if (textAspectsToLookup.TextualAspects.Count <= 7)
                {
                    intersectsRequired = 2;
                }
                else
                {
                    intersectsRequiredX = generalSimilarityThreshold *
                        (textAspectsToLookup.TextualAspects.Count - numDupesInTextAspects);
                    intersectsRequired = (int)intersectsRequiredX;
                    if (intersectsRequiredX - intersectsRequired >= .20)
                    {
                        intersectsRequired++;
                    }
                }

                // IntersectLists and CheckListsAheadForIntersect stop at the first null slot, so
                // this sort must place the empty slots after all filled lists.
                Array.Sort(arrayOfTextValueHashesLists, new ListsOfValuesTrailNullsSorterAsc());

                IntersectLists(response, arrayOfTextValueHashesLists, 
                    countOfArrayLists, intersectsRequired, textAspectsToLookup.HashOfTextValue,
                    skipExactValueHashIfFoundInList, stopEarlyIfEnoughDetected);


            }

            // Candidates with the most shared aspects come first.
            response.ClusterItems.Sort(
                new TermClusterItemSortByAspcectCountDesc());

            return response;

        }

        /// <summary>
        /// Given a list of TextualAspects and a dictionary of the textual
        /// aspects in each term, create an array of lists of values, all
        /// of which contain the value as an aspect in their own value.
        /// </summary>
        /// <param name="textualAspects"></param>
        /// <param name="dictionaryOfTextAspectsFoundInTerms"></param>
        /// <returns></returns>
        internal static List<int>[] FillArrayOfTextValueHashesLists(List<TextualAspect> textualAspects,
            Dictionary<ushort, List<int>> dictionaryOfTextAspectsFoundInTerms,
            out int countOfLists, out int numDuplicates)
        {
            // Maps each aspect hash to its list of term hashes. Filled lists are packed from slot
            // 0, countOfLists says how many there are, and the rest of the array, which is sized
            // to the aspect count, stays null. An aspect hash of 0 ends the scan. An aspect equal
            // to the one before it is skipped and counted in numDuplicates; aspects with no list
            // or an empty list are skipped without being counted.
            countOfLists = 0;

            bool skip = false;
            int i = 0;

            List<int> valueHashList = null;

            numDuplicates = 0;
            List<int>[] arrayOfTextValueHashesLists = new List<int>[textualAspects.Count];
            foreach (TextualAspect aspect in textualAspects)
            {
                skip = false;
                if (aspect.HashOfTextPart == 0)
                {
                    break;
                }
                // Only the immediate predecessor is compared, so duplicates are found only when
                // the input is sorted.
                if (i > 0 && textualAspects[i - 1].HashOfTextPart == aspect.HashOfTextPart)
                {
                    skip = true;
                    numDuplicates++;
                }

                if (!skip)
                {
                    valueHashList = null;
                    dictionaryOfTextAspectsFoundInTerms.TryGetValue(aspect.HashOfTextPart, out valueHashList);
                    if (valueHashList != null && valueHashList.Count > 0)
                    {
                        arrayOfTextValueHashesLists[countOfLists] = valueHashList;
                        countOfLists++;
                    }
                }

                i++;
            }

            return arrayOfTextValueHashesLists;
        }

        /// <summary>
        /// Given an array of lists of values, all of which contain the value as an aspect in their own value,
        /// and the minimum number of intersections required to proceed
        /// with the search, traverse the lists comparing them to find matches (intersections).
        /// 
        /// The first step is getting the count of intersects of each term with
        /// all other terms found in the lists (being the TextAspect value list,
        /// which then contains terms that have a text aspect value).  E.g. with 
        /// the value of "air" there may have been 25 matches.  These will then 
        /// run across all other lists with a greater count of intersections to the
        /// level of intersectsRequired until either they pass this number or lower
        /// than required number of intersects.  Bear in mind that the way the lists are
        /// ordered is from fewest results, to greatest amount, in hopes that the first
        /// term list is hitting against a comparatively low set of possibilities.
        ///
        /// E.g.:
        /// air = {airplane, Blockbuster Wars: The Empire Strikes First=
        /// ancil = {blockchain, blockburger, ..., far_cry_new_dawn, history_boys, ancillaries}
        /// wa = {advantage, about, active, also, after, abduction, advanced, advertising }
        /// ars = {1776, brassiere, charters, aliens, airplane, history_boys, alright }
        /// 
        /// Since the chances of matching terms here are very low - around 1.6%,
        /// we'll find only the maximum number we might be able to find for the terms 
        /// if they were in every list, and they're not - airplane is in three and 
        /// history_boys in two.
        /// 
        /// </summary>
        /// <param name="arrayOfTextValueHashesLists">An array of lists of term hashes, the term
        /// hashes being terms that contain the value as their value.</param>
        /// <param name="countOfLists">the count of how many lists are in the array.</param>
        /// <param name="intersectsRequired">The general min intersections required to reach the
        /// similarity percentage threshold.</param>
        /// <param name="stopEarlyIfEnoughDetected">
        /// If true, do not fully continue the process if you've crossed the intersectsRequired
        /// threshold with your current index (e.g. air and plan have 10 intersects, you can 
        /// immediately add plane with intersection count 10 and move on).
        /// </param>
        /// <param name="response">a list that collects all term hashes that have reached the
        /// intersectsRequired threshold.</param>
        internal static void IntersectLists(TermClusterSet response, List<int>[] arrayOfTextValueHashesLists,
            int countOfLists, int intersectsRequired, int hashOfTextValue,
            bool skipExactValueHashIfFoundInList, bool stopEarlyIfEnoughDetected)
        {


            // Walks the lists in order. Each term hash in list i scores 1, plus one for every
            // later list that holds it, and is added once to response with that score when it
            // reaches intersectsRequired. A term first seen in an earlier list is not scored again
            // later, because the earlier look-ahead already covered the later lists.
            bool found = false;

            List<int> list = null;
            int lhsIntersectCount = 0;


            // instertedTerms keeps a hash from being added twice, and iteratedTerms marks hashes
            // whose look-ahead count was already taken.
            HashSet<int> instertedTerms = new HashSet<int>();
            HashSet<int> iteratedTerms = new HashSet<int>();

            for (int i = 0; i < arrayOfTextValueHashesLists.Length && !found; i++)
            {
                // A term first met in list i can appear in at most countOfLists - i lists, so
                // below that no new candidate can qualify; for example, 5 lists with 2 required
                // stop at i = 4.
                if (countOfLists - i < intersectsRequired)
                {
                    break;
                }

                list = arrayOfTextValueHashesLists[i];

                if (list != null)
                {
                    foreach (int wholeTermHash in list)
                    {
                        // With the skip flag set, the looked-up value's own hash is passed over so
                        // the term does not come back as its own variation; object.Equals compares
                        // the two ints by value.
                        if (!skipExactValueHashIfFoundInList ||
                            skipExactValueHashIfFoundInList && !object.Equals(wholeTermHash, hashOfTextValue))
                        {
                            lhsIntersectCount = 1;
                            
                            if (i > 0)
                            {
                                // Later sightings of a hash keep lhsIntersectCount at 1, which
                                // only qualifies when 1 intersection is enough, and instertedTerms
                                // still prevents a second add.
                                if (!iteratedTerms.Contains(wholeTermHash))
                                {
                                    lhsIntersectCount = CheckListsAheadForIntersect(i, arrayOfTextValueHashesLists,
                                        wholeTermHash, intersectsRequired, stopEarlyIfEnoughDetected);
                                    iteratedTerms.Add(wholeTermHash);
                                }
                            }
                            else
                            {
                                // With a single list there is nothing to look ahead into, so every
                                // term in it scores 1.
                                if (countOfLists > 1)
                                {
                                    lhsIntersectCount = CheckListsAheadForIntersect(i, arrayOfTextValueHashesLists,
                                    wholeTermHash, intersectsRequired, stopEarlyIfEnoughDetected);
                                }

                                if (!iteratedTerms.Contains(wholeTermHash))
                                {
                                    iteratedTerms.Add(wholeTermHash);
                                }
                            }

                            if (lhsIntersectCount >= intersectsRequired && !instertedTerms.Contains(wholeTermHash))
                            {
                                instertedTerms.Add(wholeTermHash);
                                response.ClusterItems.Add(new TermClusterItem(wholeTermHash, lhsIntersectCount));

                            }
                        }

                    }
                }
                else
                {
                    // A null slot marks the end of the filled lists.
                    found = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Check remaining lists ahead of our index to see if other lists contain specific
        /// term and return the count of intersects.  Stop early if stopEarlyIfEnoughDetected
        /// is true, or stop if there are too few remaining lists to still reach the required
        /// number of intersects.
        /// </summary>
        /// <param name="valueHashListIndex">Which list index this referred list is at</param>
        /// <param name="arrayOfTextValueHashesLists">The entire array of lists of term hashes</param>
        /// <param name="wholeTextValueHash">The term hash to lookup in lists</param>
        /// <param name="intersectsRequired">The minimum number required in order to return a count</param>
        /// <param name="stopEarlyIfEnoughDetected">if true, stop early if we cross the intersectsRequired
        /// threshold for a specific term hash.</param>
        /// <returns></returns>
        private static int CheckListsAheadForIntersect(int valueHashListIndex, List<int>[] arrayOfTextValueHashesLists,
            int wholeTextValueHash, int intersectsRequired, bool stopEarlyIfEnoughDetected)
        {

            // Starts at 1 for the list the hash came from, and each later list is searched with
            // BinarySearch, which needs the lists sorted ascending. The loop stops at the first
            // null slot, or on reaching intersectsRequired when stopping early is allowed. It also
            // stops when even a hit in every remaining slot could not reach the target: with 8
            // slots, a count of 1 and k = 6, at most 2 is still possible, so 3 required breaks the
            // loop.
            int lhsIntersectCount = 1;

            for (int k = valueHashListIndex + 1; k < arrayOfTextValueHashesLists.Length; k++)
            {
                if (arrayOfTextValueHashesLists[k] == null)
                {
                    break;
                }

                if (arrayOfTextValueHashesLists[k].BinarySearch(wholeTextValueHash) > -1)
                {
                    lhsIntersectCount += 1;
                    if (stopEarlyIfEnoughDetected && lhsIntersectCount >= intersectsRequired)
                    {
                        break;
                    }
                    else
                    {
                        // After a hit, the reachable maximum cannot drop, so the pruning test is
                        // skipped.
                        continue;
                    }

                }
                // The bound uses the array length, so trailing null slots are counted as possible
                // hits.
                if ((arrayOfTextValueHashesLists.Length + lhsIntersectCount - (k + 1) < intersectsRequired))
                {
                    break;
                }
            }

            return lhsIntersectCount;
        }
    }
}
