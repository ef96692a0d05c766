/*
 * Scores one combination of search terms against indexed occurrences. The terms' text is joined
 * and compared lexically with the original query. Then each occurrence of one reference term is
 * paired with the nearest occurrence of every other term in the same document. A candidate becomes
 * a DocumentSearchResult only when every term is found, consecutive terms lie within maxProximity
 * words, and the whole word span fits in maxProximity; it carries the span, a fragmentation score
 * and per-term character offsets. Occurrence lists are searched by bisection and are expected to
 * be ordered by DocId then WordPos; cancellation stops the scan and returns the results gathered
 * so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DorneRix.Ralvotro.CommonAnalytics.Compare;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.SearchMatch.Analysis;
using DorneRix.Ralvotro.SearchMatch.SortingCompare;
using System.Threading;

namespace DorneRix.Ralvotro.SearchMatch
{
    /// <summary>
    /// Scoring sorts the combo list in place and overwrites each statistic's GroupId, so both the
    /// list and its statistics are changed by GetSimilarityAndProximtyResultsForSet.
    /// </summary>
    public class DocSearchComboSet
    {
        private List<TermEntryStatistic>        comboSet;
        
        /// <summary>
        /// Assigning a non-null list rebuilds ComboSetSB as the Term values joined by single
        /// spaces, e.g. "red" and "car" give "red car"; a null assignment leaves ComboSetSB holding
        /// its earlier text, and later in-place sorts of the list do not rebuild it.
        /// </summary>
        public List<TermEntryStatistic> ComboSet
        {
            get
            {
                return comboSet;
            }
            set
            {
                comboSet = value;
                if(null != value)
                {
                    // ComboSetSB is a public field that outside code may have set to null, so it
                    // is recreated before reuse.
                    if(null == ComboSetSB)
                    {
                        ComboSetSB = new StringBuilder(50);
                    }
                    ComboSetSB.Clear();
                    for(int i = 0; i < comboSet.Count; i++)
                    {
                        ComboSetSB.Append(comboSet[i].Term);
                        if(i < comboSet.Count - 1)
                        {
                            ComboSetSB.Append(" ");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// GetLexicalSimilarity reads this as the candidate text; it reflects the list order at the
        /// last assignment to ComboSet.
        /// </summary>
        public StringBuilder                ComboSetSB =  new StringBuilder(50);

        public DocSearchComboSet()
        {

        }

        /// <summary>
        /// Rejects a null or empty list; a single-term list is accepted here but yields no
        /// proximity results, because scoring needs at least two terms.
        /// </summary>
        public DocSearchComboSet(List<TermEntryStatistic> setComboSet)
        {
            if(null == setComboSet)
            {
                throw new ArgumentNullException("setComboSet");
            }

            if(setComboSet.Count == 0)
            {
                throw new ArgumentOutOfRangeException("setComboSet", "Set is empty!");
            }

            ComboSet = setComboSet;
        }

        /// <summary>
        /// Computes one lexical similarity for the whole combination and stamps it on every result,
        /// then hands positional matching to GetScoredOccurrenceResults; results come back in the
        /// order of the reference term's occurrences.
        /// </summary>
        public ICollection<DocumentSearchResult> GetSimilarityAndProximtyResultsForSet(
            string origSearchTermsString
            , UInt16 maxProximity
            , TermEntryStatisticSortByCountAsc termEntrySorter
            , TermEntryStatisticSortByGroupIdAsc groupIdSorter
            , TermStatisticPositionTupleSortAsc termStatPosTupleSorter
            , GenericStringCompareResult reusableRslt
            , CancellationToken cancelToken
            )
        {
            List<DocumentSearchResult>              fullResultSet = new List<DocumentSearchResult>(1000);
            
            // A window below two words could not hold two terms at distinct word positions, so
            // smaller values are rejected.
            if(maxProximity < 2)
            {
                throw new ArgumentOutOfRangeException("maxProximity cannot be less than 2");
            }

            double                              lexicalSimilarity = 0.0;
           
            lexicalSimilarity = GetLexicalSimilarity(origSearchTermsString, reusableRslt);
                
            fullResultSet = GetScoredOccurrenceResults(lexicalSimilarity, maxProximity, termEntrySorter, groupIdSorter, termStatPosTupleSorter, cancelToken);

            return fullResultSet;
        }

        /// <summary>
        /// Returns an empty list when ComboSet is null or holds fewer than two statistics;
        /// otherwise each occurrence of the reference statistic produces at most one result.
        /// </summary>
        private List<DocumentSearchResult> GetScoredOccurrenceResults(double lexicalSimilarity, UInt16 proximityGroupSize, TermEntryStatisticSortByCountAsc termEntrySorter, TermEntryStatisticSortByGroupIdAsc groupIdSorter, TermStatisticPositionTupleSortAsc termStatPosTupleSorter, CancellationToken cancelToken)
        {
            List<DocumentSearchResult>  rslt = new List<DocumentSearchResult>();
                    
            if(null != ComboSet && ComboSet.Count > 1)
            {
                // Stamps each statistic with its index in the incoming order so the closing sort
                // by GroupId can restore that order.
                UInt16              index = 0;
                foreach(TermEntryStatistic stat in comboSet)
                {
                    stat.GroupId = index;
                    index++;
                }

                // After this sort ComboSet[0] is the reference statistic whose occurrences drive
                // the scan; the distance checks between consecutive statistics follow this sorted
                // order.
                ComboSet.Sort(termEntrySorter);
                TermEntryStatistic      refStatistic = ComboSet[0];
                // One reusable tuple slot per statistic, with slot 0 holding the reference; the
                // slots are cleared after each reference occurrence.
                TermStatisticPositionTuple[]    closestPositionsArray = new TermStatisticPositionTuple[ComboSet.Count];
                int                         refStartCharPos = -1, refEndCharPos = -1, startCharPos = -1, endCharPos = -1, docId = -1;
                InitializeClosestPositionsArray(closestPositionsArray);
                // Per-statistic lower index for the bisection, carried across reference
                // occurrences so later searches start near the previous hit; slot 0 is never used
                // because the reference is not searched.
                UInt32 []                       minIndexFound = new UInt32[ComboSet.Count];
                foreach(TermEntryPosition pos in refStatistic.OccurrencePositions)
                {
                    if(cancelToken.IsCancellationRequested)
                    {
                        break;
                    }
                    docId = pos.DocId;

                    closestPositionsArray[0].Statistic = refStatistic;
                    closestPositionsArray[0].Position = pos;
                
                    refStartCharPos = (Int32)pos.StartCharPos;
                    // The reference span end comes from the term length rather than EndCharPos,
                    // e.g. StartCharPos 40 with Term "car" gives 42.
                    refEndCharPos = refStartCharPos + refStatistic.Term.Length -1;
                    for(int i = 1; i < ComboSet.Count; i++)
                    {
                        if(cancelToken.IsCancellationRequested)
                        {
                            break;
                        }

                        closestPositionsArray[i].Statistic = ComboSet[i];
                        // minIndexFound[i] is passed in as the starting bound before the out
                        // parameter overwrites the same slot with the new bound.
                        closestPositionsArray[i].Position = FindClosestPositionForOccurenceList(
                                            docId
                                            , ComboSet[i].OccurrencePositions
                                            , pos.WordPos
                                            , minIndexFound[i]
                                            , out minIndexFound[i]
                                            , out startCharPos
                                            , out endCharPos
                                            , ref proximityGroupSize
                                            , cancelToken
                                            );
                        
                        // Widens the character span to cover the matched term; a miss reports -1
                        // for both ends, which the check below handles by abandoning the
                        // occurrence.
                        if(startCharPos < refStartCharPos)
                        {
                            refStartCharPos = startCharPos;
                        }
                        if(endCharPos > refEndCharPos)
                        {
                            refEndCharPos = endCharPos;
                        }
                        
                        // Word distance between this term and the previous one in sorted order;
                        // WordPos is unsigned, so when the subtraction wraps negative it is redone
                        // the other way round, e.g. positions 12 and 15 give 3 either way.
                        Int32                   diff = 0;
                        if(null != closestPositionsArray[i].Position)
                        {
                            diff = (Int32)(closestPositionsArray[i].Position.WordPos - closestPositionsArray[i - 1].Position.WordPos);
                            if(diff < 0)
                            {
                                diff = (Int32)(closestPositionsArray[i - 1].Position.WordPos - closestPositionsArray[i].Position.WordPos);
                            }
                        }
                        // if no match is found, that means something very bad happened! no need to continue processing this doc...
                        if(startCharPos == -1 && endCharPos == -1 || diff > proximityGroupSize)
                        {
                            // Nulling this slot, with later slots still clear, makes the
                            // completeness check below fail, so this reference occurrence produces
                            // no result.
                            closestPositionsArray[i].Position = null;
                            refStartCharPos = -1;
                            refEndCharPos = -1;
                            break;
                        }
                    }
                    // Cancellation returns the results collected so far instead of throwing.
                    if(cancelToken.IsCancellationRequested)
                    {
                        break;
                    }
                    // Slots after a break stay null, so a non-null last slot means every statistic
                    // was matched.
                    if(null != closestPositionsArray[1].Position && null != closestPositionsArray[closestPositionsArray.Length-1].Position)
                    {
                        Int32                   minWordPos = -1;
                        Int32                   maxWordPos = -1;

                        // Sorting a copy keeps the slot array in statistic order; the span and
                        // CalculateFragmentation rely on this copy being in ascending WordPos
                        // order.
                        List<TermStatisticPositionTuple>    tplLst = closestPositionsArray.ToList<TermStatisticPositionTuple>();
                        tplLst.Sort(termStatPosTupleSorter);

                        minWordPos = (Int32)tplLst[0].Position.WordPos;
                        maxWordPos = (Int32)tplLst[closestPositionsArray.Length-1].Position.WordPos;

                        // Inclusive word span, e.g. positions 10, 12 and 15 give 15 - 10 + 1 = 6,
                        // which passes with a maxProximity of 6 and fails with 5.
                        Int32                   adjustedProx = maxWordPos - minWordPos + 1;
                        if(adjustedProx <= proximityGroupSize)
                        {
                            Int32                       frag = CalculateFragmentation(tplLst, ref adjustedProx);
                            DocumentSearchResult        resultPositionLst = new DocumentSearchResult();
                            
                            resultPositionLst.DocId = docId;
                            resultPositionLst.SimilarityScoreTotal = lexicalSimilarity;
                            resultPositionLst.ProximityScore = adjustedProx;
                            resultPositionLst.FragmentationScore = frag;
                            resultPositionLst.RelevanceGroup = 0;
                            resultPositionLst.TokensPhrasesFound = new List<DocumentSearchResultTokenPhrase>(ComboSet.Count);
                            Int32       tplIndex = 0;
                            // The previous phrase supplies the base for each relative character
                            // offset.
                            DocumentSearchResultTokenPhrase     prevPos = null;
                            foreach(TermStatisticPositionTuple tuple in tplLst)
                            {
                                DocumentSearchResultTokenPhrase     phrase = new DocumentSearchResultTokenPhrase();
                                phrase.TokenPhrase = tuple.Statistic.Term;
                                phrase.TokenPosition = tuple.Position.WordPos;
                                phrase.StartCharPosIndex = (Int32)tplLst[tplIndex].Position.StartCharPos;
                                if(null == prevPos)
                                {
                                    phrase.StartCharPosIndexRelative = 0;
                                }
                                else
                                {
                                    // Offset from the previous term's start, e.g. starts 40, 52
                                    // and 70 yield 0, 12 and 18.
                                    phrase.StartCharPosIndexRelative =(Int32)tuple.Position.StartCharPos - prevPos.StartCharPosIndex;
                                }
                                resultPositionLst.TokensPhrasesFound.Add(phrase);
                                prevPos = phrase;
                                tplIndex ++;
                            }
                            rslt.Add(resultPositionLst);
                        }
                    }

                    // Clears every slot so positions from this occurrence cannot satisfy the
                    // completeness check for the next one.
                    InitializeClosestPositionsArray(closestPositionsArray);
                }
                // Restores the incoming order from the GroupId stamps; ComboSetSB was never
                // touched by either sort.
                ComboSet.Sort(groupIdSorter);   // just for consistency purposes...
            }
            return rslt;
        }

        /// <summary>
        /// Wraps the query string and the joined combo text as source and target values, runs the
        /// generic string comparison into the caller's reusableRslt, and reads its Similarity back.
        /// </summary>
        private double GetLexicalSimilarity(string searchTermsString, GenericStringCompareResult reusableRslt)
        {
            Double                              similarity = 0.0;
            
            InfoValueString                     src = new InfoValueString();
            InfoValueString                     tgt = new InfoValueString();

            src.StartOrPreviousValue = searchTermsString;
            tgt.StartOrPreviousValue = ComboSetSB.ToString();
            
            RalvotroStringComparer.GetGenericStringSimilarity(
                new CompareReferenceSetAttributeValueString(false)
                {
                    Source                      = src,
                    Target                      = tgt
                }
                , reusableRslt
            );
     
            similarity = reusableRslt.Similarity;
            return similarity;
        }

        /// <summary>
        /// Bisects occurrLst from index minStartIndex for the entry in docId nearest to word
        /// position refPos. It returns null with both character outputs at -1 when the final
        /// bracket holds no entry of docId, or when cancellation is requested. minIndexFound
        /// becomes the bracket's lower index minus proxGroupSize, or stays 0 when that is not
        /// positive; e.g. a lower index of 12 with proxGroupSize 5 gives 7, so the next search for
        /// this term starts a few entries back.
        /// </summary>
        private TermEntryPosition FindClosestPositionForOccurenceList(int docId, List<TermEntryPosition> occurrLst, UInt32 refPos, UInt32 minStartIndex, out UInt32 minIndexFound, out Int32 startCharPos, out Int32 endCharPos, ref UInt16 proxGroupSize, CancellationToken cancelToken)
        {
            // After more than 10 halvings, the search tries to settle the position from the
            // neighbours of the midpoint instead of halving further.
            int                     shortcutTestVal = 10;
            int                     testCnt = 0;
            TermEntryPosition       rslt = null;
            minIndexFound = 0;
            // occurrLst must be non-empty and minStartIndex no larger than its last index, since
            // max is computed as an unsigned value.
            UInt32                  min = minStartIndex, max = (UInt32)(occurrLst.Count - 1);
            
            Int32                       eleIdx = GetHalfListAreaElementIndex(ref min, ref max);
            
            startCharPos = -1;
            endCharPos = -1;
           
            Boolean                 checkForRslts = true;
            
            while(checkForRslts)
            {
                if(cancelToken.IsCancellationRequested)
                {
                    return null;
                }
                testCnt ++;
                // Stops once the bracket is at most two entries wide or the midpoint meets an end;
                // a single entry is taken only if it is in docId, otherwise the nearer of the two
                // ends is chosen.
                if(min == max || min == eleIdx || max == eleIdx || (max - min) <= 1)
                {
                    if(min == max)
                    {
                        if(docId == occurrLst[(int)min].DocId)
                        {
                            rslt = occurrLst[(int)min];
                            startCharPos = (Int32)(occurrLst[(int)min].StartCharPos);
                            endCharPos = (Int32)(occurrLst[(int)min].EndCharPos);
                        }
                    }
                    else
                    {
                        rslt = GetClosestPositionOfMinMax(ref docId, ref refPos, ref min, ref max, occurrLst, out startCharPos, out endCharPos, cancelToken);
                    }
                    checkForRslts = false;

                    // min - proxGroupSize is unsigned, so when proxGroupSize is larger the result
                    // wraps and the unchecked cast turns it negative, e.g. 3 - 5 gives -2, and the
                    // bound stays 0.
                    Int32               tmpInt = (Int32)(min - proxGroupSize);
                    if(tmpInt <= 0)
                    {
                        break;
                    }
                    else
                    {
                        minIndexFound = (UInt32)tmpInt;
                        break;
                    }
                }
                else if(docId < occurrLst[eleIdx].DocId || (docId == occurrLst[eleIdx].DocId && refPos < occurrLst[eleIdx].WordPos))
                {
                    // The target sorts before the midpoint entry, so the midpoint becomes the
                    // upper end of the bracket.
                    max = (UInt32)eleIdx;
                    if(testCnt > shortcutTestVal && occurrLst[eleIdx].DocId == docId)
                    {
                        
                        // Shortcut: when refPos falls between the two entries just below the
                        // midpoint, the nearer of them is chosen at once.
                        if((eleIdx - 1) >= 0 && refPos > occurrLst[eleIdx - 1].WordPos)
                        {
                            min = (UInt32)(eleIdx - 1);
                            rslt = GetClosestPositionOfMinMax(ref docId, ref refPos, ref min, ref max, occurrLst, out startCharPos, out endCharPos, cancelToken);
                            checkForRslts = false;
                            
                            Int32               tmpInt = (Int32)(min - proxGroupSize);
                            if(tmpInt <= 0)
                            {
                                break;
                            }
                            else
                            {
                                minIndexFound = (UInt32)tmpInt;
                                break;
                            }
                        }
                        else if((eleIdx - 2) >= 0 && refPos > occurrLst[eleIdx - 2].WordPos && refPos < occurrLst[eleIdx - 1].WordPos)
                        {
                            min = (UInt32)(eleIdx - 2);
                            max = (UInt32)(eleIdx - 1);
                            rslt = GetClosestPositionOfMinMax(ref docId, ref refPos, ref min, ref max, occurrLst, out startCharPos, out endCharPos, cancelToken);
                            checkForRslts = false;

                            Int32               tmpInt = (Int32)(min - proxGroupSize);
                            if(tmpInt <= 0)
                            {
                                break;
                            }
                            else
                            {
                                minIndexFound = (UInt32)tmpInt;
                                break;
                            }
                        }
                    }
                    eleIdx = GetHalfListAreaElementIndex(ref min, ref max);
                }
                else if(docId > occurrLst[eleIdx].DocId || (docId == occurrLst[eleIdx].DocId && refPos > occurrLst[eleIdx].WordPos))
                {
                    // Mirror of the branch above for a target that sorts after the midpoint; the
                    // shortcut checks the entries just above it.
                    min = (UInt32)eleIdx;
                    if(testCnt > shortcutTestVal && occurrLst[eleIdx].DocId == docId)
                    {
                        
                        if((eleIdx + 1) <= (occurrLst.Count - 1) && refPos < occurrLst[eleIdx + 1].WordPos)
                        {
                            max = (UInt32)(eleIdx + 1);
                            rslt = GetClosestPositionOfMinMax(ref docId, ref refPos, ref min, ref max, occurrLst, out startCharPos, out endCharPos, cancelToken);
                            checkForRslts = false;
                            
                            Int32               tmpInt = (Int32)(min - proxGroupSize);
                            if(tmpInt <= 0)
                            {
                                break;
                            }
                            else
                            {
                                minIndexFound = (UInt32)tmpInt;
                                break;
                            }
                        }
                        else if((eleIdx + 2) <= (occurrLst.Count - 1) && refPos < occurrLst[eleIdx + 2].WordPos && refPos > occurrLst[eleIdx + 1].WordPos)
                        {
                            max = (UInt32)(eleIdx + 2);
                            min = (UInt32)(eleIdx + 1);
                            rslt = GetClosestPositionOfMinMax(ref docId, ref refPos, ref min, ref max, occurrLst, out startCharPos, out endCharPos, cancelToken);
                            checkForRslts = false;
                            
                            Int32               tmpInt = (Int32)(min - proxGroupSize);
                            if(tmpInt <= 0)
                            {
                                break;
                            }
                            else
                            {
                                minIndexFound = (UInt32)tmpInt;
                                break;
                            }
                        }
                    }
                    eleIdx = GetHalfListAreaElementIndex(ref min, ref max);
                }
                else if(refPos == occurrLst[eleIdx].WordPos)
                {
                    // Same document and same WordPos as the reference: the bracket moves past this
                    // entry instead of returning it.
                    min = (UInt32)(eleIdx + 1);
                    eleIdx = GetHalfListAreaElementIndex(ref min, ref max);
                }
            }
            return rslt;
        }

        /// <summary>
        /// Chooses between the two bracket ends: null if neither is in docId, the one that is if
        /// only one is, otherwise the nearer by word distance with ties going to min; e.g. refPos
        /// 20 against 17 and 22 picks 22, at distance 2 versus 3. The ref parameters are only read.
        /// </summary>
        private TermEntryPosition GetClosestPositionOfMinMax(ref int docId, ref UInt32 refPos, ref UInt32 min, ref UInt32 max, List<TermEntryPosition> occurrLst, out Int32 startCharPos, out Int32 endCharPos, CancellationToken cancelToken)
        {
            TermEntryPosition           rslt = null;

            Int32                       stDiff = 0;
            Int32                       endDiff = 0;
            startCharPos = -1;
            endCharPos = -1;
            if(cancelToken.IsCancellationRequested)
            {
                return null;
            }
            if(docId != occurrLst[(int)min].DocId && docId != occurrLst[(int)max].DocId)
            {
                return null;
            }
            else if(docId == occurrLst[(int)min].DocId && docId != occurrLst[(int)max].DocId)
            {
                rslt = occurrLst[(int)min];
                startCharPos = (Int32)(occurrLst[(int)min].StartCharPos);
                endCharPos = (Int32)(occurrLst[(int)min].EndCharPos);
            }
            else if(docId == occurrLst[(int)max].DocId && docId != occurrLst[(int)min].DocId)
            {
                rslt = occurrLst[(int)max];
                startCharPos = (Int32)(occurrLst[(int)max].StartCharPos);
                endCharPos = (Int32)(occurrLst[(int)max].EndCharPos);
            }
            else
            {
                // The distances are taken by branching rather than subtracting, because WordPos is
                // unsigned and a plain difference could wrap.
                if(refPos < occurrLst[(int)min].WordPos)
                {
                    stDiff = (Int32)(occurrLst[(int)min].WordPos - refPos);
                }
                else
                {
                    stDiff = (Int32)(refPos - occurrLst[(int)min].WordPos);
                }

                if(refPos < occurrLst[(int)max].WordPos)
                {
                    endDiff = (Int32)(occurrLst[(int)max].WordPos - refPos);
                }
                else
                {
                    endDiff = (Int32)(refPos - occurrLst[(int)max].WordPos);
                }

                if(stDiff < endDiff)
                {
                    rslt = occurrLst[(int)min];
                    startCharPos = (Int32)(occurrLst[(int)min].StartCharPos);
                    endCharPos = (Int32)(occurrLst[(int)min].EndCharPos);
                }
                else if(endDiff < stDiff)
                {
                    rslt = occurrLst[(int)max];
                    startCharPos = (Int32)(occurrLst[(int)max].StartCharPos);
                    endCharPos = (Int32)(occurrLst[(int)max].EndCharPos);
                }
                else
                {
                    rslt = occurrLst[(int)min];
                    startCharPos = (Int32)(occurrLst[(int)min].StartCharPos);
                    endCharPos = (Int32)(occurrLst[(int)min].EndCharPos);
                }
            }
            return rslt;

        }
        
        /// <summary>
        /// Midpoint computed as min plus half the width, e.g. min 4 and max 9 give 6; max must not
        /// be below min, or the unsigned width wraps.
        /// </summary>
        private Int32 GetHalfListAreaElementIndex(ref UInt32 min, ref UInt32 max)
        {
            UInt32              tmpMax = max - min;
            UInt32              halfDiff = tmpMax / 2;
            return (Int32)(min + halfDiff);
        }

        /// <summary>
        /// Sums the gaps between consecutive word positions, skipping zero gaps and capping each at
        /// the integer average prox / count. For example, positions 10, 12 and 15 with prox 6 give
        /// an average of 2, and gaps of 2 and 3 capped to 2 total 4, so one wide gap cannot
        /// dominate the score.
        /// </summary>
        private Int32 CalculateFragmentation(List<TermStatisticPositionTuple> positionList, ref Int32 prox)
        {
            Int32                   totalFragScore = 0;
            Int32                   avgDist = prox / positionList.Count;

            // since list is sorted from least to greatest, no need to generate abs values to get diffs...
            for(int i = 1; i < positionList.Count; i++)
            {
                Int32               diff = (Int32)(positionList[i].Position.WordPos - positionList[i-1].Position.WordPos);
                if(diff > 0)
                {
                    if(diff > avgDist)
                    {
                        diff = avgDist;
                    }
                    totalFragScore += diff;
                }
            }
            
            return totalFragScore;

        }
        
        /// <summary>
        /// Allocates the tuples on the first call and clears both fields on later calls, so one
        /// array serves every reference occurrence without new allocations.
        /// </summary>
        private void InitializeClosestPositionsArray(TermStatisticPositionTuple[] closestPositionsArray)
        {
            for(int i = 0; i < closestPositionsArray.Length; i++)
            {
                if(null == closestPositionsArray[i])
                {
                    closestPositionsArray[i] = new TermStatisticPositionTuple();
                }
                else
                {
                    closestPositionsArray[i].Statistic = null;
                    closestPositionsArray[i].Position = null;
                }

            }
        }

    }
}
