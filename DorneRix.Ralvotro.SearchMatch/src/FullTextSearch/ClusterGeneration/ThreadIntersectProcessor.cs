/*
 * Scores documents against term sets on a background task. Each processor waits on a shared
 * ManualResetEvent, then intersects its inclusive slice of parallelIntersectSets and keeps one
 * FuzzyContentSearchScoredDoc per document id, keeping the higher Score when a document recurs.
 * IntersectSet walks each root term's occurrence list and binary-searches the same document in
 * each later term's list. It adds term similarity, occurrence and formatting bonuses through
 * SetRelevanceScoreForDocument and AlterDocOccurrenceScore. When position lists are gathered,
 * DoProximityScoringForMultiProfileOccurrences rates how many terms sit close together, using a
 * halving search over sorted positions. When the task ends, even by exception, the kept documents
 * go into the caller's results list at index ProcId and the completion callback runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.SortingAndCompare;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.ClusterGeneration
{
    internal class ThreadIntersectProcessor
    {
        private Task processorTask = null;
        /// <summary>
        /// Holds the task started by the constructor; the setter only swaps the stored reference
        /// and does not affect the task already running.
        /// </summary>
        internal Task ProcessorTask
        {
            get { return processorTask; }
            set { processorTask = value; }
        }

        /// <summary>
        /// Index of this processor's slot in processorResultsByProcIDIndex. It is read in the
        /// task's finally block, so it must be assigned before manResetEvent is signalled.
        /// </summary>
        internal byte ProcId { get; set; }

        private CancellationToken cancelToken;
        /// <summary>
        /// Holds the token given to the constructor, which was passed to Task.Factory.StartNew.
        /// Assigning a new token here does not reach the task already started, and the loop over
        /// sets does not check either token.
        /// </summary>
        internal CancellationToken CancelToken
        {
            get
            {
                return cancelToken;
            }
            set
            {
                cancelToken = value;
            }
        }


        /// <summary>
        /// Invoked once from the task's finally block, after the results slot is filled.
        /// </summary>
        private System.Action notifyTaskCompleteCallback;
        
        /// <summary>
        /// Best scored document per DocId across every set this processor handles. It is read and
        /// written only from this processor's task and copied into the shared results list when the
        /// task ends; 100 is only an initial capacity.
        /// </summary>
        private Dictionary<uint, FuzzyContentSearchScoredDoc> scoredDocumentsDict = new Dictionary<uint, FuzzyContentSearchScoredDoc>(100);

        /// <summary>
        /// Starts the processing task at once, but the task blocks on manResetEvent, so the caller
        /// can build every processor and assign ProcId before releasing them all with one Set.
        /// processorResultsByProcIDIndex must already hold an element at index ProcId, because the
        /// finally block assigns through the indexer rather than adding.
        /// </summary>
        internal ThreadIntersectProcessor(
            CancellationToken setCancelToken, 
            Action setNotifyTaskCompleteCallback, 
            ManualResetEvent manResetEvent,
            List<TermDocumentsIntersectSet> parallelIntersectSets,
            int startIndex,
            int endIndex,
            List<List<FuzzyContentSearchScoredDoc>> processorResultsByProcIDIndex,
            bool fullIntersectRequired,
            byte proximityDistanceThreshold,
            IndexerFullTextFuzzy indexToSearch,
            bool detectProximity,
            int minTermComboSize,
            bool setProximityOneForSingleTokenSearch)
        {
            cancelToken = setCancelToken;

            notifyTaskCompleteCallback = setNotifyTaskCompleteCallback;

            processorTask = Task.Factory.StartNew(() =>
            {
                manResetEvent.WaitOne();
                try
                {
                    // Both bounds are inclusive: startIndex 4 and endIndex 7 process four sets,
                    // and an endIndex below startIndex processes none. An exception in one set
                    // skips the rest of the slice.
                    for (var i = startIndex; i <= endIndex; i++)
                    {
                        IntersectSet(
                            parallelIntersectSets[i], 
                            fullIntersectRequired, 
                            proximityDistanceThreshold, 
                            indexToSearch, 
                            detectProximity,
                            minTermComboSize,
                            setProximityOneForSingleTokenSearch);
                    }
                }
                finally
                {
                    // Replaces the slot with a fresh list sized to the dictionary; the documents
                    // follow the dictionary's enumeration order, not score order.
                    processorResultsByProcIDIndex[ProcId] = new List<FuzzyContentSearchScoredDoc>(scoredDocumentsDict.Count);

                    foreach (var doc in scoredDocumentsDict.Values)
                    {
                        processorResultsByProcIDIndex[ProcId].Add(doc);
                    }

                    // Called only after the results are stored, so a listener can read this
                    // processor's slot at once; also when a set throws, so RunProcessing, which
                    // waits for every processor, always ends with the results read so far.
                    notifyTaskCompleteCallback();
                }

            }, cancelToken);
        }

        /// <summary>
        /// Scores one set. Each term in turn acts as root, and for every distinct document in the
        /// root's occurrence list the later terms are probed for that document. The resulting
        /// FuzzyContentSearchScoredDoc is kept only if it found at least minTermComboSize terms.
        /// Earlier terms are never probed from a later root, so combinations are counted forward
        /// only.
        /// </summary>
        private void IntersectSet(
            TermDocumentsIntersectSet setToIntersect,
            bool fullIntersectRequired,
            byte proximityDistanceThreshold,
            IndexerFullTextFuzzy indexToSearch,
            bool detectProximity,
            int minTermComboSize,
            bool setProximityOneForSingleTokenSearch)
        {
            // Documents already accepted from an earlier root in this set; later roots skip them.
            var setOfValidDocIds = new HashSet<uint>();


            var i = 0;

            // Compares occurrences by DocId only, so BinarySearch below finds a later term's entry
            // for the same document.
            var comparer = new OccurrenceProfileAbstractComparerAsc();

            foreach (var rootSetTerm in setToIntersect.TermsAndTheirOccurrences)
            {

                // Previous DocId seen in this root's list, so a run of entries for one document is
                // scored once. Starting at 0 means an entry with DocId 0 is never scored.
                uint currentDocId = 0;


                // Stops once too few terms remain from this root to reach the minimum. With 5
                // terms and minTermComboSize 3, roots at i 0, 1 and 2 run, and i 3 breaks because
                // only 2 terms are left.
                if (setToIntersect.TermsAndTheirOccurrences.Count - i < minTermComboSize)
                {
                    break;
                }

                // Read by position, not by an enumerator, since the index may add to this live list
                // while a search reads it.
                var rootOccurrences = rootSetTerm.DocOccurrences.ListOfOccurrences;
                for (var k = 0; k < rootOccurrences.Count; k++)
                {
                    var profile = rootOccurrences[k];
                    var foundInPreviousTermSet = false;

                    // Gathers position-based occurrences for proximity scoring. The list is
                    // created only when the root entry is a MultiProfileOccurrence, so a
                    // single-profile root gets no proximity scoring even when later terms have
                    // positions.
                    List<MultiProfileOccurrence> multiProfilesToDetectProximity = null;

                    if (profile != null)
                    {
                        if (profile.GetType() == typeof(MultiProfileOccurrence))
                        {
                            multiProfilesToDetectProximity = new List<MultiProfileOccurrence>(5);
                        }

                        if (profile.DocId != currentDocId)
                        {
                            // On the first root the set is still empty, so only later roots skip.
                            // A document enters setOfValidDocIds only after an earlier root
                            // reached minTermComboSize. That root's inner loop therefore never
                            // broke early and already probed every later term, so starting again
                            // from here could only find a subset.
                            if (i > 0 && setOfValidDocIds.Contains(profile.DocId))
                            {
                                foundInPreviousTermSet = true;
                            }

                            if (foundInPreviousTermSet == false)
                            {
                                var newScoreDoc = 
                                    new FuzzyContentSearchScoredDoc(profile.DocId, setToIntersect.TermsAndTheirOccurrences.Count);
                                newScoreDoc.SearchTermCount = rootSetTerm.SearchTermCount;

                                // The base score per found term is Similarity times MaxSimForTerm.
                                // For example, 0.8 and 1.0 give 0.8, and a second term found with
                                // 0.5 and 0.9 adds 0.45.
                                var maxRelScore = 
                                    rootSetTerm.Similarity * rootSetTerm.MaxSimForTerm;

                                newScoreDoc.Score = maxRelScore;

                                newScoreDoc.termsFoundHashes.Add(rootSetTerm.TermHash);

                                // RelevanceScore accumulates alongside Score and is scaled by any
                                // low-relevance factor, while Score also takes the occurrence
                                // bonuses added next.
                                SetRelevanceScoreForDocument(newScoreDoc, rootSetTerm.TermHash, maxRelScore, indexToSearch);

                                AlterDocOccurrenceScore(profile, newScoreDoc, multiProfilesToDetectProximity);
                                                                
                                if (i < setToIntersect.TermsAndTheirOccurrences.Count - 1)
                                {
                                    for (var j = i + 1; j < setToIntersect.TermsAndTheirOccurrences.Count; j++)
                                    {

                                        // Gives up on later terms once finding all of them could
                                        // not reach the minimum. With 6 terms, minTermComboSize 4
                                        // and only the root found, j 3 gives 6 - 3 + 1 = 4 and
                                        // continues, but j 4 gives 3 and the loop ends.
                                        if (setToIntersect.TermsAndTheirOccurrences.Count - j + newScoreDoc.termsFoundHashes.Count < minTermComboSize)
                                        {
                                            break;
                                        }

                                        var nextSetOccurrences = 
                                            setToIntersect.TermsAndTheirOccurrences[j].DocOccurrences.ListOfOccurrences;

                                        // Needs each term's occurrence list sorted by DocId
                                        // ascending. A non-negative result is the index of an
                                        // entry for the same document; a negative one means the
                                        // document lacks this term.
                                        var testOccurrencePositionInNextSet =
                                            nextSetOccurrences.BinarySearch(profile, comparer);                                     

                                        if (testOccurrencePositionInNextSet > -1)
                                        {
                                            maxRelScore =
                                                setToIntersect.TermsAndTheirOccurrences[j].Similarity *
                                                setToIntersect.TermsAndTheirOccurrences[j].MaxSimForTerm;

                                            newScoreDoc.Score += maxRelScore;

                                            newScoreDoc.termsFoundHashes.Add(setToIntersect.TermsAndTheirOccurrences[j].TermHash);

                                            SetRelevanceScoreForDocument(
                                                newScoreDoc, 
                                                setToIntersect.TermsAndTheirOccurrences[j].TermHash,
                                                maxRelScore,
                                                indexToSearch);


                                            AlterDocOccurrenceScore(
                                                nextSetOccurrences[testOccurrencePositionInNextSet],
                                                newScoreDoc,
                                                multiProfilesToDetectProximity);
                                        }
                                    }
                                }


                                // Documents below the minimum are dropped and not marked valid, so
                                // a later root may still score them.
                                if (newScoreDoc.termsFoundHashes.Count >= minTermComboSize)
                                {
                                    // Proximity needs at least two gathered position lists. With
                                    // exactly one, PrimaryProximityScore is set to 1 only when
                                    // setProximityOneForSingleTokenSearch is true; otherwise it is
                                    // not set here.
                                    if (multiProfilesToDetectProximity != null && 
                                        detectProximity != false && 
                                        multiProfilesToDetectProximity.Count > 1)
                                    {
                                        DoProximityScoringForMultiProfileOccurrences(
                                            newScoreDoc, 
                                            multiProfilesToDetectProximity,
                                            ref proximityDistanceThreshold);
                                    }
                                    else if(detectProximity && multiProfilesToDetectProximity != null && multiProfilesToDetectProximity.Count == 1)
                                    {
                                        if (setProximityOneForSingleTokenSearch)
                                        {
                                            newScoreDoc.PrimaryProximityScore = 1;
                                        }
                                    }
                                    
                                    newScoreDoc.termsFoundHashes.Sort();
                                    
                                    FuzzyContentSearchScoredDoc testScoredDoc = null;
                                    // Another set or root may already have stored this document,
                                    // and the new one replaces it only with a strictly higher
                                    // Score. For example, a stored 1.2 is replaced by a new 1.3
                                    // but not by a new 1.2, so on a tie the first one stays.
                                    if (scoredDocumentsDict.TryGetValue(newScoreDoc.DocId, out testScoredDoc))
                                    {
                                        if (newScoreDoc.Score > testScoredDoc.Score)
                                        {
                                            scoredDocumentsDict[newScoreDoc.DocId] = newScoreDoc;
                                        }
                                    }
                                    else
                                    {
                                        scoredDocumentsDict.Add(newScoreDoc.DocId, newScoreDoc);
                                    }
                                    setOfValidDocIds.Add(profile.DocId);
                                }
                            }
                        }

                        // Updated even for skipped or rejected documents, so a run of entries for
                        // one document is evaluated only at its first entry.
                        currentDocId = profile.DocId;
                    }

                }

                // With a full intersect only the first term acts as root, so every accepted
                // document contains that term; i is never advanced.
                if (fullIntersectRequired)
                {
                    break;
                }

                i++;
            }
        }


        /// <summary>
        /// Adds maxRelScore to doc.RelevanceScore, multiplied by the term's factor from
        /// LowRelevanceTerms when the hash is listed. For example, 0.8 with a factor of 0.25 adds
        /// 0.2, while an unlisted hash adds the full 0.8. A null or empty table means every term
        /// adds its full value.
        /// </summary>
        private void SetRelevanceScoreForDocument(
            FuzzyContentSearchScoredDoc doc, 
            int termHashFound, 
            double maxRelScore, 
            IndexerFullTextFuzzy indexToSearch)
        {
            var relValue = 0.0;

            if (indexToSearch.LowRelevanceTerms != null && indexToSearch.LowRelevanceTerms.Count > 0)
            {
                double lowRelScore;
                if (indexToSearch.LowRelevanceTerms.TryGetValue(termHashFound, out lowRelScore) == false)
                {
                    relValue = maxRelScore;
                }
                else
                {
                    relValue = maxRelScore * lowRelScore;
                }

            }
            else
            {
                relValue = maxRelScore;
            }

            doc.RelevanceScore += relValue;
        }


        /// <summary>
        /// Adds small occurrence bonuses to Score. A SingleProfileOccurrence adds 0.0001 per
        /// counted occurrence plus one formatting bonus. Any other profile type is cast to
        /// MultiProfileOccurrence: it adds 0.0001 per position, gets no formatting bonus, and is
        /// appended to the proximity list when one exists. Example: a single profile with 3
        /// occurrences in a heading adds 0.0003 + 0.05.
        /// </summary>
        private void AlterDocOccurrenceScore(
            OccurrenceProfileAbstract profile,
            FuzzyContentSearchScoredDoc docToScore,
            List<MultiProfileOccurrence> multiProfileOccurrences)
        {
            if (profile.GetType() == typeof(SingleProfileOccurrence))
            {
                var profileLocal = (SingleProfileOccurrence)profile;

                docToScore.Score += profileLocal.CountOfOccurrences * .0001;

                // Only the highest matching tier counts, so a title word that is also bold gets
                // 0.1, not 0.125.
                if (profileLocal.IsInTitle || profileLocal.IsInSubTitle)
                {
                    docToScore.Score += .1;
                }
                else if (profileLocal.IsInHeadingOrStandAlonePhrase)
                {
                    docToScore.Score += .05;
                }
                else if (
                    profileLocal.IsBold ||
                    profileLocal.IsItalic ||
                    profileLocal.IsHighlighted ||
                    profileLocal.IsInBulletOrNumberedItem ||
                    profileLocal.IsInHyperLink ||
                    profileLocal.IsSpecialColor)
                {
                    docToScore.Score += .025;
                }

            }
            else
            {
                var profileLocal = (MultiProfileOccurrence)profile;

                docToScore.Score += (profileLocal.PositionsInDoc.Count * .0001);

                if (multiProfileOccurrences != null)
                {
                    multiProfileOccurrences.Add(profileLocal);
                }
            }
        }

        /// <summary>
        /// Sets PrimaryProximityScore to the largest group of terms found near one position, as a
        /// fraction of the gathered lists. Each position of list i is checked against every later
        /// list, counting the lists that have a position within the threshold; the best count plus
        /// one for the reference term is the cluster size. Example: with 3 lists, a position in the
        /// first with neighbours in both others gives 2 + 1 = 3, so 3 × 1/3 = 1.0; a neighbour in
        /// only one gives 2/3. With no neighbours anywhere the score is left untouched.
        /// </summary>
        private void DoProximityScoringForMultiProfileOccurrences(
            FuzzyContentSearchScoredDoc docToScore,
            List<MultiProfileOccurrence> multiProfileOccurrences,
            ref byte proximityDistanceThreshold)
        {
            var i = 0;
            var clusterSize = 0;

            foreach (var multiProfile in multiProfileOccurrences)
            {
                // The last list has no later list to compare against.
                if (i == multiProfileOccurrences.Count - 1)
                {
                    break;
                }

                foreach (var position in multiProfile.PositionsInDoc)
                {
                    var curClusterSize = 0;
                    for (var j = i + 1; j < multiProfileOccurrences.Count; j++)
                    {
                        var testSearchList = multiProfileOccurrences[j];

                        var foundProxy =
                            DetectTermProximityInPositionsList(position, testSearchList, ref proximityDistanceThreshold);
                        if (foundProxy)
                        {
                            curClusterSize++;
                        }
                    }

                    if (curClusterSize > clusterSize)
                    {
                        clusterSize = curClusterSize;
                    }
                }

                i++;
            }

            if (clusterSize > 0)
            {
                clusterSize++;

                var maxPossCluster = 1.0 / multiProfileOccurrences.Count;

                docToScore.PrimaryProximityScore = maxPossCluster * clusterSize;
            }
        }

        /// <summary>
        /// Halving search over listToSearch.PositionsInDoc, which must be ascending, for any
        /// position within the threshold of refPos. Each step tests the midpoint and its neighbour
        /// toward refPos, then narrows to the half that could still hold a match.
        /// </summary>
        private bool DetectTermProximityInPositionsList(ushort refPos, MultiProfileOccurrence listToSearch, ref byte proximityDistanceThreshold)
        {
            var giveUp = false;
            var foundProx = false;
            var startPos = listToSearch.PositionsInDoc.Count - 1;
            var endPos = startPos;
            var bottomRange = 0;
            // Starts at the middle, so 3 positions start at index 1. An empty list gives (-1) / 2,
            // which truncates to 0, fails the bounds check below and returns false.
            startPos = startPos / 2;


            while (!giveUp)
            {

                if (startPos > -1 && startPos < listToSearch.PositionsInDoc.Count)
                {
                    foundProx = GetIsPositionProximate(refPos, listToSearch.PositionsInDoc[startPos], ref proximityDistanceThreshold);
                    if (foundProx)
                    {
                        return true;
                    }

                    // The midpoint is above the window, so test the element just below it, then
                    // continue in bottomRange through startPos - 1.
                    if (listToSearch.PositionsInDoc[startPos] > refPos + proximityDistanceThreshold)
                    {
                        if (startPos - 1 > -1 && startPos > bottomRange)
                        {
                            foundProx = GetIsPositionProximate(refPos, listToSearch.PositionsInDoc[startPos - 1],
                                ref proximityDistanceThreshold);
                            if (foundProx)
                            {
                                return true;
                            }

                            endPos = startPos - 1;
                            startPos = bottomRange + ((endPos - bottomRange) / 2);
                            if (startPos < bottomRange)
                            {
                                return false;
                            }

                            continue;
                        }
                        else
                        {
                            giveUp = true;
                            break;
                        }
                    }
                    else if (listToSearch.PositionsInDoc[startPos] < refPos - proximityDistanceThreshold)
                    {
                        // The midpoint is below the window, so test the element just above it,
                        // then continue in startPos + 1 through endPos, rounding the new midpoint
                        // up.
                        if (startPos + 1 <= endPos)
                        {
                            foundProx = GetIsPositionProximate(refPos, listToSearch.PositionsInDoc[startPos + 1],
                                ref proximityDistanceThreshold);
                            if (foundProx)
                            {
                                return true;
                            }

                            bottomRange = startPos + 1;
                            startPos = bottomRange + ((endPos - bottomRange + 1) / 2);
                            // Trace with positions [2, 10, 30], refPos 25 and threshold 3: index 1
                            // holds 10, which is under 22, so index 2 (30) is tested and fails.
                            // bottomRange and startPos both become 2, and since 30 was just tested
                            // the search returns false.
                            if (startPos == bottomRange || startPos > endPos)
                            {
                                return false;
                            }

                            continue;
                        }
                        else
                        {
                            giveUp = true;
                            break;
                        }
                    }

                    continue;
                }
                else
                {
                    giveUp = true;
                    break;
                }
            }

            return false;
        }

        /// <summary>
        /// True when targetPos lies within proximityDistanceThreshold of refPos on either side,
        /// bounds included. The ushort and byte operands are promoted to int, so refPos 2 with
        /// threshold 5 gives a lower bound of -3 rather than wrapping.
        /// </summary>
        private bool GetIsPositionProximate(ushort refPos, ushort targetPos, ref byte proximityDistanceThreshold)
        {
            if (targetPos == refPos || 
                (targetPos < refPos && targetPos >= refPos - proximityDistanceThreshold) || 
                (targetPos > refPos && targetPos <= refPos + proximityDistanceThreshold))
            {
                return true;
            }
            return false;
        }
    }
}
