/*
 * Finds, for a list of term entries, the placement of all their occurrences that lies closest
 * together in one document, and records that document, the span, a fragmentation value and the
 * character range. The constructor takes a non-empty list. SetBestProximityScore numbers the
 * entries and sorts them, so that the first entry's occurrences act as anchors. For each anchor it
 * runs a halving search over every other entry's occurrence list for the nearest word position in
 * the same document, resuming each entry's search from an index carried between anchors. A
 * candidate replaces the stored score when its span is shorter, or equal with lower fragmentation;
 * afterwards the list is put back in its numbered order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.SearchMatch.SortingCompare;
using DorneRix.Ralvotro.SearchMatch.Analysis;

namespace DorneRix.Ralvotro.SearchMatch
{
    /// <summary>
    /// Handles results for document phrase suggestion combination set.
    /// </summary>
    public class DocSearchPhraseSuggestComboSet
    {
        /// <summary>
        /// Term entry statistic combination set.
        /// </summary>
        public List<TermEntryStatistic> 
            ComboSet { get; set; }

        /// <summary>
        /// Proximity score.
        /// </summary>
        public DocSearchPhraseSuggestProxScore 
            ProximityScore { get; set; }

        /// <summary>
        /// Lexical result count.
        /// </summary>
        public int 
            LexicalResultCount { get; set; }

        /// <summary>
        /// Transitive result count.
        /// </summary>
        public int 
            TransitiveResultCount { get; set; }

        /// <summary>
        /// Document id.
        /// </summary>
        public int 
            DocId { get; set; }

        /// <summary>
        /// Start position.
        /// </summary>
        public int 
            StartPosAbsolute { get; set; }

        /// <summary>
        /// End position.
        /// </summary>
        public int
            EndPosAbsolute { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="setComboSet">Set for combination set.</param>
        public DocSearchPhraseSuggestComboSet(List<TermEntryStatistic> setComboSet)
        {
            // Null and empty lists are rejected here; a single-entry list is accepted, but
            // SetBestProximityScore only scores two or more entries, so such a set keeps its
            // initial score.
            if (setComboSet == null)
                throw new ArgumentNullException("setComboSet");
            if (setComboSet.Count == 0)
                throw new ArgumentOutOfRangeException("setComboSet", "Set is empty!");

            ComboSet = setComboSet;
            // The new score starts with Proximity and Fragmentation at -1, and
            // SetBestProximityScore reads a negative Proximity as nothing recorded yet, so the
            // first qualifying candidate always wins.
            ProximityScore = new DocSearchPhraseSuggestProxScore();
        }

        /// <summary>
        /// Gets and sets the best proximity score.
        /// </summary>
        /// <param name="termEntrySorter">Term entries sorter.</param>
        /// <param name="groupIdSorter">Group Id sorter.</param>
        /// <param name="proximityGroupSize">Proximity group size.</param>
        /// <param name="cancelToken">Cancellation token for tasks.</param>
        public void SetBestProximityScore(TermEntryStatisticSortByCountAsc termEntrySorter,
                                          TermEntryStatisticSortByGroupIdAsc groupIdSorter,
                                          int proximityGroupSize,
                                          CancellationToken cancelToken)
        {
            // A token already cancelled leaves group ids, counters and list order untouched.
            if (cancelToken.IsCancellationRequested)
                return;

            // With fewer than two entries there is no pair to measure, so DocId, StartPosAbsolute
            // and EndPosAbsolute keep their current values.
            if (ComboSet != null && ComboSet.Count > 1)
            {
                // Group ids record each entry's place in the list as given (0, 1, 2, ...) so the
                // groupIdSorter at the end can restore that order after the sort below; the two
                // counters are only incremented here, never reset.
                ushort groupId = 0;
                foreach (TermEntryStatistic item in ComboSet)
                {
                    item.GroupId = groupId;
                    groupId++;

                    if (item.IsLexicalResult)
                        LexicalResultCount++;

                    if (item.IsTransitiveResult)
                        TransitiveResultCount++;
                }

                // After this sort ComboSet[0] is the anchor entry, and the sorted order also
                // decides which neighbouring entries are compared against proximityGroupSize
                // below.
                ComboSet.Sort(termEntrySorter);

                TermEntryStatistic refTE = ComboSet[0];

                // positionIndices holds one chosen word position per entry in sorted order, with
                // -1 meaning not found; slot 0 is always the anchor.
                int[] positionIndices = new int[ComboSet.Count];
                int prox, frag, l;
                // positionSwitch and l receive the start and end character positions of each found
                // occurrence, and the current character range widens to cover them.
                int positionSwitch = -1,
                    currentStartCharPos = -1,
                    currentEndCharPos = -1;
                List<int> sortlist;
                //typically the pivot value is the smallest pos value from the lowest frequency term entry.
                InitializeClosestPositionsArray(positionIndices);
                // minIndices keeps, per entry, the index its next search starts from; it begins at
                // 0 and is not reset between anchors, so later anchors skip entries far behind
                // earlier matches.
                uint[] minIndices = new uint[ComboSet.Count];

                foreach (TermEntryPosition refTEP in refTE.OccurrencePositions)
                {
                    if (cancelToken.IsCancellationRequested)
                        break;

                    int
                        docId = refTEP.DocId;
                    positionIndices[0] = (Int32)refTEP.WordPos;

                    currentStartCharPos = (int)refTEP.StartCharPos;
                    // The anchor's end character is derived from the term length, e.g. a term of
                    // length 3 starting at character 40 ends at 42; other entries report their own
                    // EndCharPos instead.
                    currentEndCharPos = currentStartCharPos + refTE.Term.Length - 1;

                    for (int i = 1; i < ComboSet.Count; i++)
                    {
                        if (cancelToken.IsCancellationRequested)
                            break;

                        // minIndices[i] is read as the start index before the out argument
                        // overwrites the same slot with the start index for the next anchor.
                        positionIndices[i] = 
                            FindClosestPositionForOccurenceList(docId, 
                                                                ComboSet[i].OccurrencePositions, 
                                                                refTEP.WordPos, 
                                                                minIndices[i], 
                                                                out 
                                                                minIndices[i], 
                                                                out 
                                                                positionSwitch, 
                                                                out 
                                                                l, 
                                                                ref proximityGroupSize, 
                                                                cancelToken);
                        // When nothing was found both outs are -1, which pulls the start to -1
                        // here; the check below resets the range in that case.
                        if (positionSwitch < currentStartCharPos)
                            currentStartCharPos = positionSwitch;

                        if (l > currentEndCharPos)
                            currentEndCharPos = l;

                        // The anchor is abandoned as soon as an entry has no occurrence in the
                        // document or lies more than proximityGroupSize words from the previous
                        // entry's chosen position in either direction; e.g. with group size 5,
                        // positions 10 then 17 differ by 7. Later slots keep -1 from the reset.
                        if ((positionSwitch == -1 && l == -1) || 
                             (positionIndices[i] - positionIndices[i - 1] > proximityGroupSize || 
                             positionIndices[i - 1] - positionIndices[i] > proximityGroupSize))
                        {
                            //nothing usable was found so there is no need to test any further.
                            positionIndices[i] = -1;
                            currentStartCharPos = -1;
                            currentEndCharPos = -1;
                            break;
                        }
                    }

                    if (cancelToken.IsCancellationRequested)
                        break;

                    //the second and the last positions must have been found.
                    if (positionIndices[1] > -1 && positionIndices[positionIndices.Length - 1] > -1)
                    {
                        // A break leaves the failing slot and all later ones at -1, so a
                        // non-negative last slot means every entry was placed for this anchor.
                        int minPos = -1,
                            maxPos = -1;
                        // A sorted copy keeps positionIndices in its per-entry slots; the span
                        // counts both ends, e.g. positions 12, 10, 14 sort to 10, 12, 14 and give
                        // prox 14 - 10 + 1 = 5.
                        sortlist = positionIndices.ToList();
                        sortlist.Sort();
                        minPos = sortlist[0];
                        maxPos = sortlist[positionIndices.Length - 1];
                        prox = maxPos - minPos + 1;

                        // The step checks only bound adjacent entries, so the whole span is
                        // checked again; with group size 5, positions 10, 14, 18 pass each step
                        // but give prox 9 and are skipped.
                        if (prox <= proximityGroupSize)
                        {
                            frag = CalculateFragmentation(sortlist, ref prox);
                            // A shorter span wins; on an equal span lower fragmentation wins; a
                            // full tie keeps the earlier candidate.
                            if (ProximityScore.Proximity < 0 || prox < ProximityScore.Proximity ||
                                (prox == ProximityScore.Proximity && frag < ProximityScore.Fragmentation))
                            {
                                // Document and character range are stored only together with a
                                // winning score, so they always describe the same candidate; if
                                // none qualifies they keep their previous values and Proximity
                                // stays -1.
                                DocId = docId;
                                ProximityScore.Proximity = prox;
                                ProximityScore.Fragmentation = frag;
                                StartPosAbsolute = currentStartCharPos;
                                EndPosAbsolute = currentEndCharPos;
                            }
                        }
                    }

                    // Clearing the slots keeps this anchor's positions from passing the not-found
                    // checks for the next anchor.
                    InitializeClosestPositionsArray(positionIndices);
                }

                // Sorting by the group ids assigned above returns the list to the order it had on
                // entry.
                ComboSet.Sort(groupIdSorter);
            }
        }

        /// <summary>
        /// Find closest position for target.
        /// </summary>
        /// <param name="docId">Document id.</param>
        /// <param name="occurrLst">Occurence list.</param>
        /// <param name="refPos">Reference position.</param>
        /// <param name="minStartIndex">Minimum starting index.</param>
        /// <param name="minIndexFound">Minimum index found.</param>
        /// <param name="startCharPos">Character start position.</param>
        /// <param name="endCharPos">Character end position.</param>
        /// <param name="proxGroupSize">Proximity group size.</param>
        /// <param name="cancelToken">Cancellation token for task.</param>
        /// <returns></returns>
        private int FindClosestPositionForOccurenceList(int docId, 
                                                        List<TermEntryPosition> occurrLst, 
                                                        uint refPos,
                                                        uint minStartIndex,
                                                        out uint minIndexFound,
                                                        out int startCharPos,
                                                        out int endCharPos,
                                                        ref int proxGroupSize,
                                                        CancellationToken cancelToken)
        {
            // Halving search over occurrLst from minStartIndex to the last index, comparing
            // document id first and word position second, so it relies on the list being ordered
            // that way. It narrows the bounds until they meet or are adjacent, then picks the
            // nearer same-document entry. It returns that word position, or 0 with both character
            // outs at -1 when none is picked, and -1 on cancellation. After more than numIter
            // halvings, the digressive checks test the midpoint's neighbours directly.
            int numIter = 10;
            int iter = 0;
            int targetPos = 0;

            // minIndexFound stays 0 unless an exit path raises it, so by default the next search
            // for this entry restarts at the front.
            minIndexFound = 0;
            uint currentMinIndex = minStartIndex;
            uint currentMaxIndex = (uint)(occurrLst.Count - 1);
            int midElePos = GetHalfListAreaElementIndex(ref currentMinIndex, ref currentMaxIndex);
            
            startCharPos = -1;
            endCharPos = -1;
            // Despite its name, exitLoop is true while searching continues; each exit path sets it
            // false and breaks.
            bool exitLoop = true;

            while (exitLoop == true)
            {
                if (cancelToken.IsCancellationRequested)
                    return -1;
                iter++;
                //no need for further deliberation. Use what is available.
                if (currentMinIndex == currentMaxIndex || 
                    currentMinIndex == midElePos || 
                    currentMaxIndex == midElePos || currentMaxIndex - currentMinIndex <= 1)
                {
                    // With a single element left it is taken only when it belongs to the anchor's
                    // document; otherwise targetPos stays 0 and the character positions stay -1.
                    if (currentMinIndex == currentMaxIndex)
                    {
                        if (docId == occurrLst[(int)currentMinIndex].DocId)
                        {
                            targetPos = (int)occurrLst[(int)currentMinIndex].WordPos;
                            startCharPos = (int)occurrLst[(int)currentMinIndex].StartCharPos;
                            endCharPos = (int)occurrLst[(int)currentMinIndex].EndCharPos;
                        }
                    }
                    else
                    {
                        targetPos = GetClosestPositionOfMinMax(ref docId, ref refPos, ref currentMinIndex, ref currentMaxIndex, occurrLst, out startCharPos, out endCharPos, cancelToken);
                    }
                    
                    exitLoop = false;

                    // The next start index trails the final lower bound by proxGroupSize entries,
                    // e.g. bound 20 with group size 5 gives 15, while bound 3 gives -2 and leaves
                    // 0; uint minus int is computed as long, so it does not wrap before the cast.
                    int iMinIndex = (int)(currentMinIndex - proxGroupSize);
                    if (iMinIndex > 0)
                    {
                        minIndexFound = (uint)iMinIndex;
                    }

                    break;
                }
                else
                {
                    //1.
                    if (docId < occurrLst[midElePos].DocId ||
                        (docId == occurrLst[midElePos].DocId && refPos < occurrLst[midElePos].WordPos))
                    {
                        // The target lies before the midpoint (earlier document, or same document
                        // with a smaller word position), so the upper bound drops to mid, keeping
                        // mid as a candidate.
                        currentMaxIndex = (uint)midElePos;

                        #region Digressive Check
                        // If the entry just before mid is below refPos, the answer lies between
                        // mid-1 and mid; otherwise, if refPos falls between mid-2 and mid-1, those
                        // two are compared. The neighbours' documents are not checked here but in
                        // GetClosestPositionOfMinMax.
                        if (iter > numIter && occurrLst[midElePos].DocId == docId)
                        {
                            //immediate previous is the target with index max - 1.
                            if (midElePos - 1 >= 0 && refPos > occurrLst[midElePos - 1].WordPos)
                            {
                                currentMinIndex = (uint)midElePos - 1;
                                targetPos = GetClosestPositionOfMinMax(ref docId, ref refPos, ref currentMinIndex, ref currentMaxIndex, occurrLst, out startCharPos, out endCharPos, cancelToken);
                                exitLoop = false;

                                int iMinIndex = (int)(currentMinIndex - proxGroupSize);
                                if (iMinIndex > 0)
                                {
                                    minIndexFound = (uint)iMinIndex;
                                }

                                break;
                            }
                            //immediate previous is not the target with index max - 2.
                            else if (midElePos - 2 >= 0 && refPos > occurrLst[midElePos - 2].WordPos &&
                                     refPos < occurrLst[midElePos - 1].WordPos)
                            {
                                currentMinIndex = (uint)midElePos - 2;
                                currentMaxIndex = (uint)midElePos - 1;
                                targetPos = GetClosestPositionOfMinMax(ref docId, ref refPos, ref currentMinIndex, ref currentMaxIndex, occurrLst, out startCharPos, out endCharPos, cancelToken);
                                exitLoop = false;

                                int iMinIndex = (int)(currentMinIndex - proxGroupSize);
                                if (iMinIndex > 0)
                                {
                                    minIndexFound = (uint)iMinIndex;
                                }

                                break;
                            }
                        }
                        #endregion

                        midElePos = GetHalfListAreaElementIndex(ref currentMinIndex, ref currentMaxIndex);
                    }
                    //2.
                    else if (docId > occurrLst[midElePos].DocId ||
                              (docId == occurrLst[midElePos].DocId && refPos > occurrLst[midElePos].WordPos))
                    {
                        // The target lies after the midpoint, so the lower bound rises to mid,
                        // keeping mid as a candidate.
                        currentMinIndex = (uint)midElePos;

                        #region Digressive Check
                        // Mirror of the check above: the entry just after mid, or the pair mid+1
                        // and mid+2, is compared directly when refPos falls before it or between
                        // them.
                        if (iter > numIter && occurrLst[midElePos].DocId == docId)
                        {
                            //immediate next is the target whose index will be chosen as mid + 1.
                            if (midElePos + 1 <= occurrLst.Count - 1 && refPos < occurrLst[midElePos + 1].WordPos)
                            {
                                currentMaxIndex = (uint)midElePos + 1;
                                targetPos = GetClosestPositionOfMinMax(ref docId, ref refPos, ref currentMinIndex, ref currentMaxIndex, occurrLst, out startCharPos, out endCharPos, cancelToken);
                                exitLoop = false;

                                int iMinIndex = (int)(currentMinIndex - proxGroupSize);
                                if (iMinIndex > 0)
                                {
                                    minIndexFound = (uint)iMinIndex;
                                }

                                break;
                            }
                            //immediate next is not the target whose index is chosen as mid + 1 and mid + 2.
                            else if (midElePos + 2 <= occurrLst.Count - 1 &&
                                     refPos < occurrLst[midElePos + 2].WordPos && refPos > occurrLst[midElePos + 1].WordPos)
                            {
                                currentMaxIndex = (uint)midElePos + 2;
                                currentMinIndex = (uint)midElePos + 1;
                                targetPos = GetClosestPositionOfMinMax(ref docId, ref refPos, ref currentMinIndex, ref currentMaxIndex, occurrLst, out startCharPos, out endCharPos, cancelToken);
                                exitLoop = false;

                                int iMinIndex = (int)(currentMinIndex - proxGroupSize);
                                if (iMinIndex > 0)
                                {
                                    minIndexFound = (uint)iMinIndex;
                                }

                                break;
                            }
                        }
                        #endregion

                        midElePos = GetHalfListAreaElementIndex(ref currentMinIndex, ref currentMaxIndex);
                    }
                    //3.
                    else if (refPos == occurrLst[midElePos].WordPos)
                    {
                        // Reached only for the same document and exactly the anchor's word
                        // position; that entry is stepped over and the search continues to its
                        // right.
                        currentMinIndex = (uint)(midElePos + 1);
                        midElePos = GetHalfListAreaElementIndex(ref currentMinIndex, ref currentMaxIndex);
                    }
                }
            }

            // targetPos stays 0 when no path picked a same-document entry.
            return targetPos;
        }

        /// <summary>
        /// Gets the closest position of min max.
        /// </summary>
        /// <param name="occurrLst">Current occurence list.</param>
        /// <param name="refPos">Reference position.</param>
        /// <param name="min">Minimum value.</param>
        /// <param name="max">Maximum value.</param>
        /// <returns></returns>
        private int GetClosestPositionOfMinMax(ref int docId, 
                                               ref uint refPos, 
                                               ref uint min, 
                                               ref uint max,
                                               List<TermEntryPosition> occurrLst, 
                                               out int startCharPos,
                                               out int endCharPos,
                                               CancellationToken cancelToken)
        {
            // Chooses between the entries at min and max: an entry from another document is never
            // chosen, a single matching one wins regardless of distance, and when both match the
            // smaller word distance wins with ties going to min. Neither matching gives 0 and
            // cancellation gives -1, both with character positions at -1.
            int currentPos = 0;
            int posLeft = 0;
            int posRight = 0;
            startCharPos = -1;
            endCharPos = -1;

            if (cancelToken.IsCancellationRequested)
                return -1;

            if (docId != occurrLst[(int)min].DocId && docId != occurrLst[(int)max].DocId)
            {
                return 0;
            }
            else if (docId == occurrLst[(int)min].DocId && docId != occurrLst[(int)max].DocId)
            {
                currentPos = (int)occurrLst[(int)min].WordPos;
                startCharPos = (int)occurrLst[(int)min].StartCharPos;
                endCharPos = (int)occurrLst[(int)min].EndCharPos;
            }
            else if (docId == occurrLst[(int)max].DocId && docId != occurrLst[(int)min].DocId)
            {
                currentPos = (int)occurrLst[(int)max].WordPos;
                startCharPos = (int)occurrLst[(int)max].StartCharPos;
                endCharPos = (int)occurrLst[(int)max].EndCharPos;
            }
            else
            {
                // Each distance is subtracted in the order that keeps the unsigned result
                // non-negative, since the reverse would wrap; e.g. refPos 50 against 47 and 52
                // gives 3 and 2, so max wins.
                if (refPos < occurrLst[(int)min].WordPos)
                    posLeft = (int)(occurrLst[(int)min].WordPos - refPos);
                else
                    posLeft = (int)(refPos - occurrLst[(int)min].WordPos);

                if (refPos < occurrLst[(int)max].WordPos)
                    posRight = (int)(occurrLst[(int)max].WordPos - refPos);
                else
                    posRight = (int)(refPos - occurrLst[(int)max].WordPos);

                if (posLeft < posRight)
                {
                    currentPos = (int)occurrLst[(int)min].WordPos;
                    startCharPos = (int)occurrLst[(int)min].StartCharPos;
                    endCharPos = (int)occurrLst[(int)min].EndCharPos;
                }
                else if (posRight < posLeft)
                {
                    currentPos = (int)occurrLst[(int)max].WordPos;
                    startCharPos = (int)occurrLst[(int)max].StartCharPos;
                    endCharPos = (int)occurrLst[(int)max].EndCharPos;
                }
                else
                {
                    currentPos = (int)occurrLst[(int)min].WordPos;
                    startCharPos = (int)occurrLst[(int)min].StartCharPos;
                    endCharPos = (int)occurrLst[(int)min].EndCharPos;
                }
            }

            return currentPos; 
        }

        /// <summary>
        /// Gets the list area half element index.
        /// </summary>
        /// <param name="min">Minimum index.</param>
        /// <param name="max">Maximum index.</param>
        /// <returns></returns>
        private int GetHalfListAreaElementIndex(ref uint min, ref uint max)
        {
            // Adding half the distance to min rounds down and stays within the bounds, e.g. 4 and
            // 9 give 6; max must not be below min or the unsigned subtraction wraps.
            uint listArea = max - min;
            uint halfListArea = listArea / 2U;

            return (int)(min + halfListArea);
        }

        /// <summary>
        /// Calculates the fragmentation.
        /// </summary>
        /// <param name="positionList">Position list.</param>
        /// <param name="prox">Proximity (location) score.</param>
        /// <returns></returns>
        private int CalculateFragmentation(List<int> positionList, ref int prox)
        {
            // Sums the gaps between neighbouring sorted positions, each capped at prox divided by
            // the count; equal positions add nothing. For 10, 12, 14 with prox 5 the cap is 5 / 3
            // = 1, so the total is 2. Integer division can make the cap 0, e.g. 5, 5, 6 with prox
            // 2, giving 0.
            int total = 0;
            int gap = prox / positionList.Count;

            for (int i = 1; i < positionList.Count; i++)
            {
                int value = positionList[i] - positionList[i - 1];
                if (value > 0)
                {
                    if (value > gap)
                        value = gap;

                    total += value;
                }
            }
            return total;
        }

        /// <summary>
        /// Initializes the closest positions array.
        /// </summary>
        /// <param name="closestPositionsArray">Closest positions array.</param>
        private void InitializeClosestPositionsArray(int[] closestPositionsArray)
        {
            // -1 is the not-found marker that SetBestProximityScore tests with > -1.
            for (int i = 0; i < closestPositionsArray.Length; i++)
                closestPositionsArray[i] = -1;
        }
    }
}
