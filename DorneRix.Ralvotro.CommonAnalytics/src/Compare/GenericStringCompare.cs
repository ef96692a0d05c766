/*
 * Scores how similar two strings are, from 0 to 1. Each character of the shorter string earns a
 * share of at most 1 divided by the longer string's length, plus any stem bonus, weighted by how
 * well its neighbours and token position agree with a matching character in the longer string.
 * RunSimilarityCompare calls GetCoreAspectSimilarity and then, unless the ING/IES stem weighting
 * switched it off, AdjustScoreBasedOnDetectedConditions. GetCoreAspectSimilarity walks the shorter
 * string and scans the longer one for each character. GetAspectCorrelation classifies each hit by
 * its neighbours, and GetScoreBasedOnPresenceType turns that class into a score using the config
 * weights and GetReductionMultiplierBasedOnPositionDistortion. Counters and compacted strings are
 * shared through the GenericStringCompareResult, and the adjustment step reads them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.CommonAnalytics.Compare
{
    /// <summary>
    /// Holds no instance state, since its fields are constants or a static array that is never
    /// written. All per-call data lives in the result object and in the passed reference set, both
    /// of which a call modifies.
    /// </summary>
    public class GenericStringCompare : IStringSimilarityCompare
    {
        private const string BlankSpace = " ";
        private const char BlankChar = ' ';
        /// <summary>
        /// Reduction factors chosen by GetReductionMultiplierBasedOnPositionDistortion. Index 3
        /// holds the neutral 1, used wherever a case needs no reduction. The array is static, so
        /// changing a value affects every comparison.
        /// </summary>
        private static double[] positionalDistortionReductionMultipliers = new double[9] { 0.9610, 0.9010, 0.9510, 1, 0.1250, 0.4125, 0.7219, 0.5156, 0.0985 };

        /// <summary>
        /// When reUsableCompareResultObj is given, it is cleared, refilled and returned in place of
        /// a new object. On return, compareRefSet may have its Source and Target exchanged, because
        /// GetCoreAspectSimilarity swaps them on the passed object itself.
        /// </summary>
        public GenericStringCompareResult RunSimilarityCompare(CompareReferenceSetAttributeValueString compareRefSet, GenericStringCompareResult reUsableCompareResultObj)
        {
            // A new config with default weights on every call, so scores here always use the
            // defaults in GenericStringCompareConfig.
            GenericStringCompareConfig dataObjStringInfoConfig = new GenericStringCompareConfig();

            GenericStringCompareResult finalCompareResult = GetCoreAspectSimilarity(compareRefSet, dataObjStringInfoConfig, reUsableCompareResultObj);

            // False only when the longer string is at least 7 chars, has no non-blank after a
            // blank, and ends in ING or IES. In that case the stem weighting replaces the penalty
            // and containment step.
            if (finalCompareResult.AdditionalAdjustRequired)
            {
                AdjustScoreBasedOnDetectedConditions(finalCompareResult, compareRefSet);                
            }

            return finalCompareResult;
        }

        /// <summary>
        /// Produces the raw similarity as the sum of per-source-char scores. It also fills the
        /// result's counters (chars not contained, contained in context, sequentially contained),
        /// its compact strings and its token statistics, which AdjustScoreBasedOnDetectedConditions
        /// consumes.
        /// </summary>
        private static GenericStringCompareResult GetCoreAspectSimilarity(CompareReferenceSetAttributeValueString compareRefSet, GenericStringCompareConfig config, GenericStringCompareResult reUsableCompareResultObj)
        {
            GenericStringCompareResult compareResult = null;
            if (reUsableCompareResultObj == null)
            {
                compareResult = new GenericStringCompareResult();
            }
            else
            {
                compareResult = reUsableCompareResultObj;
                compareResult.Clear();
            }

            // Set after Clear so that every run starts with the adjustment enabled; only the stem
            // branch below clears it.
            compareResult.AdditionalAdjustRequired = true;
            double superBasicSimilarity = 0;

            // Source token index, counted the same way as the target's: each blank advances it,
            // and so does each first non-blank after a blank.
            int relSourcePos = 0;
            // Number of blanks seen so far in the source, compared against column 2 of the target
            // position table.
            int sourceBlanksPos = 0;
            int relTargetValuePos = 0;
            // relSourcePos of the previous char, used to detect a token change and restart
            // relSourceValuePos.
            int filteredSourceLastPos = 0;
            // Position of the current source char within its token, compared against column 1 of
            // the target position table.
            int relSourceValuePos = 0;
            bool hasTargetPartEquivalentPosInSource = false;
            bool hasTargetPartRealEquivalentPosInSource = false;
            
            // The three-char window of the previous source char. If the next char has the same
            // window, the target scan resumes after lastCorrelationScanPos instead of at 0, so a
            // run such as "AAAA" is spread over successive target occurrences.
            string lastPreviousChar = string.Empty;
            string lastCurrentChar = string.Empty;
            string lastNextChar = string.Empty;

            // Either side null or empty gives 0 before any counter is filled. The adjustment step
            // may still run but does nothing, because it requires Similarity above 0.
            if (string.IsNullOrEmpty(compareRefSet.Source.CurrentValue) || string.IsNullOrEmpty(compareRefSet.Target.CurrentValue))
            {
                compareResult.Similarity = 0;
                return compareResult;
            }

            // Identical values, or a set flagged AreSame, score exactly 1; only
            // LengthOfLongestString is recorded besides.
            if (compareRefSet.AreSame || compareRefSet.Source.CurrentValue == compareRefSet.Target.CurrentValue)
            {
                compareResult.Similarity = 1;
                if (compareRefSet.Target.CurrentValue.Length < compareRefSet.Source.CurrentValue.Length)
                {
                    compareResult.LengthOfLongestString = compareRefSet.Source.CurrentValue.Length;
                }
                else
                {
                    compareResult.LengthOfLongestString = compareRefSet.Target.CurrentValue.Length;
                }
                return compareResult;
            }

            InfoValueString swapValue;
            // From here on, Source is the shorter string; equal lengths are not swapped. The
            // exchange is made on the caller's compareRefSet, so
            // AdjustScoreBasedOnDetectedConditions and the caller see the swapped sides, and
            // Swapped records it.
            if (compareRefSet.Target.CurrentValue.Length < compareRefSet.Source.CurrentValue.Length)
            {
                swapValue = compareRefSet.Source;
                compareRefSet.Source = compareRefSet.Target;
                compareRefSet.Target = swapValue;
                compareResult.Swapped = true;
            }

            compareResult.LengthOfLongestString = compareRefSet.Target.CurrentValue.Length;
            compareResult.LengthOfSource = compareRefSet.Source.CurrentValue.Length;
            compareResult.CompactSource = new StringBuilder(compareResult.LengthOfSource);
            compareResult.CompactTarget = new StringBuilder(compareRefSet.Target.CurrentValue.Length);
            // Base share per matched char. For an 8-char target each char is worth 0.125, so
            // full-score hits for all 8 chars of an equal-length source add up to 1.
            compareResult.MaxPossiblePresenceScore = (double)1 / compareRefSet.Target.CurrentValue.Length;

            //Array position 0 = Token position ; 1 = Position within token ; 2 = Blanks found so far ; 3 = Is blank
            int[,] targetValuePositionInfoArray = new int[compareRefSet.Target.CurrentValue.Length, 4];

            int currentSeekBlanks = 0;
            string compareResultCurrentChar = string.Empty;
            int lastComparedCompactIndex = 0;
            int currentComparedCompactIndex = 0;
            bool currentTargetHasSpaceInMiddle = false;

            int i = 0;
            // Builds the per-char table for the target and the blank-free CompactTarget. For "AB
            // CD" it gives token indexes 0,0,1,2,2, within-token positions 0,1,0,0,1 and
            // blanks-so-far 0,0,1,1,1, with column 3 set only at the blank.
            for (i = 0; i < compareRefSet.Target.CurrentValue.Length; i++)
            {
                compareResultCurrentChar = compareRefSet.Target.CurrentValue.Substring(i, 1);
                if (compareResultCurrentChar == BlankSpace)
                {
                    relTargetValuePos++;
                    currentSeekBlanks++;
                    compareResult.BlanksInTarget++;
                    targetValuePositionInfoArray[i, 3] = 1;
                }
                else
                {
                    // Becomes true once any non-blank follows a blank, which includes the case of
                    // leading blanks.
                    if (compareResult.BlanksInTarget > 0 == true)
                    {
                        currentTargetHasSpaceInMiddle = true;
                    }

                    compareResult.CompactTarget.Append(compareResultCurrentChar);

                    // The first non-blank after a blank opens a new token index, so a blank and
                    // the word after it each get their own index.
                    if (i > 0 && compareRefSet.Target.CurrentValue.Substring(i - 1, 1) == BlankSpace)
                    {
                        relTargetValuePos++;
                    }
                }

                // Restart the within-token counter whenever the token index changed on this char.
                if (lastComparedCompactIndex != relTargetValuePos)
                {
                    currentComparedCompactIndex = 0;
                }

                targetValuePositionInfoArray[i, 0] = relTargetValuePos;
                targetValuePositionInfoArray[i, 1] = currentComparedCompactIndex;
                targetValuePositionInfoArray[i, 2] = currentSeekBlanks;

                lastComparedCompactIndex = relTargetValuePos;
                currentComparedCompactIndex++;
            }

            string targetStem;
            //Optional weighting for stems like -ing
            if ((currentTargetHasSpaceInMiddle == false) && (compareRefSet.Target.CurrentValue.Length >= 7))
            {
                targetStem = compareRefSet.Target.CurrentValue.Substring(compareRefSet.Target.CurrentValue.Length - 3, 3);
                // The comparison is ordinal and case-sensitive, so only the uppercase suffixes
                // qualify.
                if (targetStem == "ING" || targetStem == "IES")
                {
                    compareResult.StemWeightAppliedIndex = compareRefSet.Target.CurrentValue.Length - 4;
                    compareResult.StemWeightAddition = (compareResult.MaxPossiblePresenceScore / 2) * 3 / (compareResult.StemWeightAppliedIndex + 1);
                    compareResult.AdditionalAdjustRequired = false;
                }
            }
                        
            double basicScore = 0;
            double lastScore = 0;
            int startPos = 0;
            int detPos = 0;
            int endPos = 0;
            int lastCorrelationScanPos = 0;
            // Index in CompactSource of the latest non-blank source char. It starts at -1 and is
            // not advanced over blanks.
            int filteredSourcePos = -1;
            int filteredOffSetPositionForced = -1;
            // Source window as previous, current and next char; the target window holds only the
            // chars before and after a hit. Text edges are read as blanks.
            string[] currentSourceValuesAnalysis = new string[3];
            string[] currentTargetValuesAnalysis = new string[2];
            int blanksFoundBeforeCurrentCompactPosition = 0;

            DetectedAspectCorrelationTypes correlation = DetectedAspectCorrelationTypes.NonDistorted;
            // Stays true until the first blank of the source is reached.
            bool isTargetOnFirstToken = true;

            compareResult.SourceTokenCount = 1;
            // One row per source token and one column per target token index. Each cell counts how
            // many chars of that source token were found in that target token.
            List<short[]> targetTokenValuesDetected = new List<short[]>(3);
            List<int> targetTokenValueActualLengths = new List<int>(3);
            targetTokenValuesDetected.Add(new short[relTargetValuePos + 1]);
            targetTokenValueActualLengths.Add(0);

            // For each source char, the target position last recorded as a sequential hit, so the
            // same pairing is not counted twice.
            compareResult.PosOfSourceSequentialContainedInTarget = new byte[compareRefSet.Source.CurrentValue.Length];

            for (int sourceCharPosition = 0; sourceCharPosition < compareRefSet.Source.CurrentValue.Length; sourceCharPosition++)
            {
                // Both flags are per source char, so each char can add to the context and
                // sequential counters afresh.
                compareResult.ContextContainmentDetected = false;
                compareResult.SequentialContainmentDetected = false;

                if (sourceCharPosition == 0)
                {
                    currentSourceValuesAnalysis[0] = BlankSpace;
                }
                else
                {
                    currentSourceValuesAnalysis[0] = compareRefSet.Source.CurrentValue.Substring(sourceCharPosition - 1, 1);
                }

                currentSourceValuesAnalysis[1] = compareRefSet.Source.CurrentValue.Substring(sourceCharPosition, 1);

                if (currentSourceValuesAnalysis[1] == BlankSpace)
                {
                    compareResult.BlanksInSource++;
                    isTargetOnFirstToken = false;

                    // A row is added for every source blank, but SourceTokenCount rises only when
                    // a non-blank follows. Runs of blanks, leading blanks and trailing blanks
                    // therefore leave empty rows, while non-blank chars always go to row
                    // SourceTokenCount - 1.
                    targetTokenValuesDetected.Add(new short[relTargetValuePos + 1]);
                    targetTokenValueActualLengths.Add(0);

                    if (sourceCharPosition + 1 < compareRefSet.Source.CurrentValue.Length)
                    {
                        // Only a blank followed by a non-blank starts a new token.
                        if (compareRefSet.Source.CurrentValue.Substring(sourceCharPosition + 1, 1) != BlankSpace)
                        {
                            compareResult.SourceTokenCount++;
                        }
                    }
                }
                else
                {
                    // Length of the current source token, counting its non-blank chars.
                    targetTokenValueActualLengths[compareResult.SourceTokenCount - 1]++;
                    compareResult.CompactSource.Append(currentSourceValuesAnalysis[1]);
                    filteredSourcePos++;
                }

                if (sourceCharPosition == compareRefSet.Source.CurrentValue.Length - 1)
                {
                    currentSourceValuesAnalysis[2] = BlankSpace;
                }
                else
                {
                    currentSourceValuesAnalysis[2] = compareRefSet.Source.CurrentValue.Substring(sourceCharPosition + 1, 1);
                }


                if (currentSourceValuesAnalysis[1] == BlankSpace)
                {
                    relSourcePos++;
                    sourceBlanksPos++;
                }
                else
                {
                    if (sourceCharPosition > 0)
                    {
                        if (compareRefSet.Source.CurrentValue.Substring(sourceCharPosition - 1, 1) == BlankSpace)
                        {
                            relSourcePos++;
                        }
                    }
                }

                //Reset the relative position within the token when the source token changes
                if (filteredSourceLastPos != relSourcePos)
                {
                    relSourceValuePos = 0;
                }

                filteredSourceLastPos = relSourcePos;

                // Same window as the previous char, so skip past the target position used last.
                if (currentSourceValuesAnalysis[0] == lastPreviousChar && currentSourceValuesAnalysis[1] == lastCurrentChar && currentSourceValuesAnalysis[2] == lastNextChar)
                {
                    startPos = lastCorrelationScanPos + 1;
                }
                else
                {
                    startPos = 0;
                }

                endPos = 0;
                basicScore = 0;
                lastScore = 0;
                detPos = 0;

                hasTargetPartRealEquivalentPosInSource = false;
                blanksFoundBeforeCurrentCompactPosition = 0;
                correlation = DetectedAspectCorrelationTypes.NonDistorted;

                // Each pass finds one more occurrence of the char in the target, and ends with
                // endPos at -1 when none is left. A full positional NonDistorted hit breaks out
                // early.
                while (endPos > -1)
                {
                    detPos = startPos;

                    hasTargetPartRealEquivalentPosInSource = false;
                    if (startPos < compareRefSet.Target.CurrentValue.Length)
                    {
                        // Stops right after the first target position at or beyond startPos
                        // holding the same char; a blank source char matches target blanks too.
                        for (; detPos < compareRefSet.Target.CurrentValue.Length && hasTargetPartRealEquivalentPosInSource == false; detPos++)
                        {
                            if (compareRefSet.Target.CurrentValue.Substring(detPos, 1) == currentSourceValuesAnalysis[1])
                            {
                                endPos = detPos;
                                hasTargetPartRealEquivalentPosInSource = true;
                            }
                            else
                            {
                                endPos = -1;
                            }

                            // Blanks passed while scanning, accumulated over every pass for this
                            // source char. This lets endPos be turned into a compact index below.
                            if (targetValuePositionInfoArray[detPos, 3] == 1)
                            {
                                blanksFoundBeforeCurrentCompactPosition++;
                            }
                        }
                    }
                    else
                    {
                        endPos = -1;
                    }

                    if (endPos > -1)
                    {
                        if (endPos == 0)
                        {
                            currentTargetValuesAnalysis[0] = BlankSpace;
                        }
                        else
                        {
                            currentTargetValuesAnalysis[0] = compareRefSet.Target.CurrentValue.Substring(endPos - 1, 1);
                        }

                        if (endPos == compareRefSet.Target.CurrentValue.Length - 1)
                        {
                            currentTargetValuesAnalysis[1] = BlankSpace;
                        }
                        else
                        {
                            currentTargetValuesAnalysis[1] = compareRefSet.Target.CurrentValue.Substring(endPos + 1, 1);
                        }

                        // Token positions count as equivalent when the token indexes match or the
                        // blank counts differ by at most two. For example, a target position with
                        // 3 blanks before it against a source at 1 blank qualifies.
                        if (targetValuePositionInfoArray[endPos, 0] == relSourcePos || targetValuePositionInfoArray[endPos, 2] == sourceBlanksPos || ((targetValuePositionInfoArray[endPos, 2] <= sourceBlanksPos + 2) && targetValuePositionInfoArray[endPos, 2] > sourceBlanksPos) || ((targetValuePositionInfoArray[endPos, 2] >= sourceBlanksPos - 2) && targetValuePositionInfoArray[endPos, 2] < sourceBlanksPos))
                        {
                            hasTargetPartEquivalentPosInSource = true;
                        }
                        else
                        {
                            hasTargetPartEquivalentPosInSource = false;
                        }

                        // Within-token position must match exactly for the stronger flag.
                        if (targetValuePositionInfoArray[endPos, 1] == relSourceValuePos)
                        {
                            hasTargetPartRealEquivalentPosInSource = true;
                        }
                        else
                        {
                            hasTargetPartRealEquivalentPosInSource = false;
                        }

                        // Compact target index of the hit when the scan began at 0. For 'C' in "AB
                        // CD", endPos 3 minus 1 blank gives 2, its index in "ABCD".
                        filteredOffSetPositionForced = endPos - blanksFoundBeforeCurrentCompactPosition;

                        correlation = GetAspectCorrelation(currentSourceValuesAnalysis, currentTargetValuesAnalysis, compareResult, compareRefSet, filteredSourcePos, filteredOffSetPositionForced, isTargetOnFirstToken, targetValuePositionInfoArray[endPos, 0], endPos, sourceCharPosition);

                        // Records the hit in the token matrix. PartialPresence hits count only for
                        // sources longer than 5 chars.
                        if (correlation == DetectedAspectCorrelationTypes.NonDistorted || (correlation == DetectedAspectCorrelationTypes.PartialPresence && compareRefSet.Source.CurrentValue.Length > 5))
                        {
                            targetTokenValuesDetected[compareResult.SourceTokenCount - 1][targetValuePositionInfoArray[endPos, 0]]++;
                        }

                        if (correlation == DetectedAspectCorrelationTypes.NonDistorted)
                        {
                            if (hasTargetPartEquivalentPosInSource == true)
                            {
                                if (hasTargetPartRealEquivalentPosInSource == true)
                                {
                                    // Without a stem the full base share applies. With a stem, a
                                    // hit inside the stem adds StemWeightAddition and a hit in the
                                    // suffix gets half.
                                    if (compareResult.StemWeightAppliedIndex == 0)
                                    {
                                        basicScore = compareResult.MaxPossiblePresenceScore;
                                    }
                                    else
                                    {
                                        if (endPos <= compareResult.StemWeightAppliedIndex)
                                        {
                                            basicScore = compareResult.MaxPossiblePresenceScore + compareResult.StemWeightAddition;
                                        }
                                        else
                                        {
                                            basicScore = compareResult.MaxPossiblePresenceScore / 2;
                                        }
                                    }

                                    // Either branch leaves the loop with this score. Later
                                    // occurrences are not examined and lastCorrelationScanPos
                                    // keeps its previous value.
                                    if (compareResult.ContextContainmentDetected == true)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        compareResult.CharactersContainedInContextCount++;
                                        compareResult.ContextContainmentDetected = true;
                                    }

                                    break;
                                }
                            }
                        }

                        // Not a full positional match, so the weighted score for this hit is
                        // computed and the scan goes on to the next occurrence.
                        basicScore = GetScoreBasedOnPresenceType(basicScore, compareResult, correlation, config, hasTargetPartEquivalentPosInSource, hasTargetPartRealEquivalentPosInSource, endPos);

                        // Keeps the best score found so far for this source char.
                        if (basicScore <= lastScore)
                        {
                            basicScore = lastScore;
                        }

                        lastScore = basicScore;

                        // Remember where this hit was, for the repeated-window skip, and continue
                        // the scan just after it.
                        lastCorrelationScanPos = endPos;
                        startPos = endPos + 1;
                    }
                }

                lastPreviousChar = currentSourceValuesAnalysis[0];
                lastCurrentChar = currentSourceValuesAnalysis[1];
                lastNextChar = currentSourceValuesAnalysis[2];

                // A non-blank char with no usable hit anywhere in the target counts as not
                // contained, which feeds the adjustment penalty.
                if (basicScore == 0 && currentSourceValuesAnalysis[1] != BlankSpace)
                {
                    compareResult.CharactersNotContainedCount++;
                }

                // Raw similarity is the plain sum of per-char scores.
                superBasicSimilarity += basicScore;

                relSourceValuePos++;
            }

            if (superBasicSimilarity < 0)
            {
                superBasicSimilarity = 0;
            }

            // For each source token, the peak column is the target token holding most of its
            // chars. A 5-char token with 4 hits in one target token gives 0.8, which counts as
            // strongly matched but not fully contained.
            for (int tokenIndex = 0; tokenIndex < targetTokenValueActualLengths.Count; tokenIndex++)
            {
                if (tokenIndex < targetTokenValuesDetected.Count)
                {
                    double highestPeakDetectedValue = (double)0;
                    double detectedValue;

                    for (int valueIndex = 0; valueIndex < targetTokenValuesDetected[tokenIndex].Length; valueIndex++)
                    {
                        detectedValue = (double)targetTokenValuesDetected[tokenIndex][valueIndex];

                        if (detectedValue > highestPeakDetectedValue)
                        {
                            highestPeakDetectedValue = detectedValue;
                        }
                    }

                    // The divisor is 0 for empty token rows, such as those after consecutive
                    // blanks. Such rows count as 0 contained in TokensContainedExact and are not
                    // fully contained.
                    double contained = targetTokenValueActualLengths[tokenIndex] > 0 ? highestPeakDetectedValue / (double)targetTokenValueActualLengths[tokenIndex] : (double)0;
                    // Fractions add up, so a source of two tokens found 100% and 50% gives 1.5.
                    compareResult.TokensContainedExact += contained;
                    if (targetTokenValueActualLengths[tokenIndex] > 0 && highestPeakDetectedValue >= targetTokenValueActualLengths[tokenIndex])
                    {
                        compareResult.TokensFullyContained++;
                    }
                    // Only tokens of 5 or more chars can count as strongly matched.
                    if (targetTokenValueActualLengths[tokenIndex] >= 5 && contained >= 0.80)
                    {
                        compareResult.NumTokensStronglyMatched++;
                    }
                }
            }

            // When the shorter string was originally the target and all its tokens are fully
            // contained, but it is under 75% of the longer length, one token is taken off
            // TokensFullyContained. For "CAT" against "CATALOG", 3/7 = 0.43 lowers the count from
            // 1 to 0. The adjustment then no longer forces containment to 1.
            if (compareResult.Swapped)
            {
                if (compareResult.TokensFullyContained == compareResult.SourceTokenCount)
                {
                    double lengthsRelation = (double)compareRefSet.Source.CurrentValue.Length / compareRefSet.Target.CurrentValue.Length;
                    if (lengthsRelation < 0.750)
                    {
                        if (compareResult.TokensFullyContained == 1)
                        {
                            compareResult.TokensFullyContained = 0;
                        }
                        else
                        {
                            compareResult.TokensFullyContained -= 1;
                        }
                    }
                }
            }

            compareResult.Similarity = superBasicSimilarity;
            return compareResult;
        }

        /// <summary>
        /// Score for one hit is the base share times the config weight for the correlation type
        /// times the positional multiplier. It is raised to currentScore, the char's best so far,
        /// when that is higher.
        /// </summary>
        private static double GetScoreBasedOnPresenceType(double currentScore, GenericStringCompareResult resultToAdjust, DetectedAspectCorrelationTypes presenceType, GenericStringCompareConfig config,
            bool hasEquivalentTokenPosition, bool hasEquivalentPositionWithinToken, int detectedPosition)
        {
            double score = (double)0;

            double equivalentPositionDistortionMultiplier = (double)1;
            double presenceTypeMultiplier = (double)0;
            double maxPossiblePresenceScoreAdjustedByMarkers = (double)resultToAdjust.MaxPossiblePresenceScore;

            // Same stem split as in the main loop. Hits at or before the stem index get the bonus,
            // and suffix hits get half the base share.
            if (resultToAdjust.StemWeightAppliedIndex > 0)
            {
                if (detectedPosition <= resultToAdjust.StemWeightAppliedIndex)
                {
                    maxPossiblePresenceScoreAdjustedByMarkers += resultToAdjust.StemWeightAddition;
                }
                else
                {
                    maxPossiblePresenceScoreAdjustedByMarkers = maxPossiblePresenceScoreAdjustedByMarkers / 2;
                }
            }

            if (presenceType == DetectedAspectCorrelationTypes.NonDistorted)
            {
                equivalentPositionDistortionMultiplier = GetReductionMultiplierBasedOnPositionDistortion(presenceType, hasEquivalentTokenPosition, hasEquivalentPositionWithinToken);
                presenceTypeMultiplier = (config.NonDistorted * equivalentPositionDistortionMultiplier);
                score = maxPossiblePresenceScoreAdjustedByMarkers * presenceTypeMultiplier;

                // Counts the char as contained in context once, even for a NonDistorted hit whose
                // positions do not agree.
                if (resultToAdjust.ContextContainmentDetected == false)
                {
                    resultToAdjust.CharactersContainedInContextCount++;
                    resultToAdjust.ContextContainmentDetected = true;
                }
                if (currentScore > score)
                {
                    score = currentScore;
                }
            }
            else if (presenceType == DetectedAspectCorrelationTypes.Distorted)
            {
                equivalentPositionDistortionMultiplier = GetReductionMultiplierBasedOnPositionDistortion(presenceType, hasEquivalentTokenPosition, hasEquivalentPositionWithinToken);
                presenceTypeMultiplier = (config.Distorted * equivalentPositionDistortionMultiplier);
                score = maxPossiblePresenceScoreAdjustedByMarkers * presenceTypeMultiplier;

                if (currentScore > score)
                {
                    score = currentScore;
                }
            }
            else if (presenceType == DetectedAspectCorrelationTypes.PartialPresence)
            {
                equivalentPositionDistortionMultiplier = GetReductionMultiplierBasedOnPositionDistortion(presenceType, hasEquivalentTokenPosition, hasEquivalentPositionWithinToken);
                presenceTypeMultiplier = (config.PartialPresence * equivalentPositionDistortionMultiplier);
                score = maxPossiblePresenceScoreAdjustedByMarkers * presenceTypeMultiplier;

                if (currentScore > score)
                {
                    score = currentScore;
                }
            }
            else if (presenceType == DetectedAspectCorrelationTypes.DistortedPartialPresence)
            {
                equivalentPositionDistortionMultiplier = GetReductionMultiplierBasedOnPositionDistortion(presenceType, hasEquivalentTokenPosition, hasEquivalentPositionWithinToken);
                presenceTypeMultiplier = (config.DistortedPartialPresence * equivalentPositionDistortionMultiplier);
                score = maxPossiblePresenceScoreAdjustedByMarkers * presenceTypeMultiplier;

                if (currentScore > score)
                {
                    score = currentScore;
                }
            }
            else if (presenceType == DetectedAspectCorrelationTypes.Isolated)
            {
                // Isolated hits always use multiplier 1, so with a 10-char target one is worth
                // 0.1*0.0105 = 0.00105.
                equivalentPositionDistortionMultiplier = GetReductionMultiplierBasedOnPositionDistortion(presenceType, hasEquivalentTokenPosition, hasEquivalentPositionWithinToken);
                presenceTypeMultiplier = (config.Isolated * equivalentPositionDistortionMultiplier);
                score = maxPossiblePresenceScoreAdjustedByMarkers * presenceTypeMultiplier;

                if (currentScore > score)
                {
                    score = currentScore;
                }
                else if (score > currentScore)
                {
                    // Counted only when this isolated hit beats the char's earlier best; the 15+
                    // char penalty band subtracts a share of it.
                    resultToAdjust.CharactersFoundWithoutContextInSameTokenCount++;
                }
            }           

            return score;
        }

        /// <summary>
        /// Maps the correlation type and the two position flags to a factor. Both flags true, and
        /// any Isolated hit, give 1. NonDistorted gives 0.9610 for token-only, 0.9010 for
        /// within-token-only and 0.9510 for neither. Distorted gives 0.1250 only when neither flag
        /// holds.
        /// </summary>
        private static double GetReductionMultiplierBasedOnPositionDistortion(DetectedAspectCorrelationTypes presenceType, bool hasEquivalentTokenPosition, bool hasEquivalentPositionWithinToken)
        {
            //For fully same token positioning correlation (Same source and target token position for each)
            //For fully same token relative (within token) positioning correlation (Same source and target token relative position of the character for each)
            //For fully same token and token relative positioning correlation (Same source and target token and relative position things)
            //For swapped token and relative positioning correlation (Different token but same relative position, and different token and relative position)
            double multiplier = 1;
            
            if (presenceType == DetectedAspectCorrelationTypes.NonDistorted)
            {
                if (hasEquivalentTokenPosition == true && hasEquivalentPositionWithinToken == false)
                {
                    multiplier = positionalDistortionReductionMultipliers[0];
                }
                else if (hasEquivalentTokenPosition == false && ((hasEquivalentPositionWithinToken == true) == true))
                {
                    multiplier = positionalDistortionReductionMultipliers[1];
                }
                else if (hasEquivalentTokenPosition == false && hasEquivalentPositionWithinToken == false)
                {
                    multiplier = positionalDistortionReductionMultipliers[2];
                }
            }
            else if (presenceType == DetectedAspectCorrelationTypes.Distorted)
            {
                if (hasEquivalentTokenPosition == true && ((hasEquivalentPositionWithinToken == true) == true))
                {
                    multiplier = positionalDistortionReductionMultipliers[3];
                }
                else if (hasEquivalentTokenPosition == true && hasEquivalentPositionWithinToken == false)
                {
                    multiplier = positionalDistortionReductionMultipliers[3];
                }
                else if (hasEquivalentTokenPosition == false && ((hasEquivalentPositionWithinToken == true) == true))
                {
                    multiplier = positionalDistortionReductionMultipliers[3];
                }
                else if (hasEquivalentTokenPosition == false && hasEquivalentPositionWithinToken == false)
                {
                    multiplier = positionalDistortionReductionMultipliers[4];
                }
            }
            else if (presenceType == DetectedAspectCorrelationTypes.PartialPresence)
            {
                if (hasEquivalentTokenPosition == true && ((hasEquivalentPositionWithinToken == true) == true))
                {
                    multiplier = positionalDistortionReductionMultipliers[3];
                }
                else if (hasEquivalentTokenPosition == true && hasEquivalentPositionWithinToken == false)
                {
                    multiplier = positionalDistortionReductionMultipliers[5];
                }
                else if (hasEquivalentTokenPosition == false && ((hasEquivalentPositionWithinToken == true) == true))
                {
                    multiplier = positionalDistortionReductionMultipliers[6];
                }
                else if (hasEquivalentTokenPosition == false && hasEquivalentPositionWithinToken == false)
                {
                    multiplier = positionalDistortionReductionMultipliers[7];
                }
            }
            else if (presenceType == DetectedAspectCorrelationTypes.DistortedPartialPresence)
            {
                if (hasEquivalentTokenPosition == true && ((hasEquivalentPositionWithinToken == true) == true))
                {
                    multiplier = positionalDistortionReductionMultipliers[3];
                }
                else
                {
                    multiplier = positionalDistortionReductionMultipliers[8];
                }
            }
            else if (presenceType == DetectedAspectCorrelationTypes.Isolated)
            {
                multiplier = positionalDistortionReductionMultipliers[3];
            }

            return multiplier;
        }

        /// <summary>
        /// Post-processes the raw sum. It subtracts a penalty for chars missing or out of context
        /// that depends on source length, then may replace or raise the result with a length ratio
        /// when containment reaches 0.8. Finally it clamps at 0. Source here is the shorter string,
        /// because of the earlier swap.
        /// </summary>
        private static void AdjustScoreBasedOnDetectedConditions(GenericStringCompareResult resultToAdjust, CompareReferenceSetAttributeValueString compareRefSet)
        {
            double wordSubtraction;

            // Zero similarity, including the empty-input case, is left as it is.
            if (resultToAdjust.Similarity > (double)0)
            {
                // Longer sources pay more per missed char. A 12-char source against a 16-char
                // target (max 0.0625) with 2 missing chars loses 2*0.03125 = 0.0625. Only the 15+
                // band also charges same-token isolated hits, at a fifth of the rate.
                if (compareRefSet.Source.CurrentValue.Length >= 15)
                {
                    wordSubtraction = (((double)resultToAdjust.CharactersNotContainedCount + (double)resultToAdjust.CharactersFoundWithoutContextInDiffTokenCount + ((double)resultToAdjust.CharactersFoundWithoutContextInSameTokenCount / 4.9890)) * resultToAdjust.MaxPossiblePresenceScore);
                    resultToAdjust.Similarity = resultToAdjust.Similarity - wordSubtraction;
                }
                else if (compareRefSet.Source.CurrentValue.Length >= 10)
                {
                    wordSubtraction = ((double)resultToAdjust.CharactersNotContainedCount + (double)resultToAdjust.CharactersFoundWithoutContextInDiffTokenCount) * (resultToAdjust.MaxPossiblePresenceScore / (double)2);
                    resultToAdjust.Similarity = resultToAdjust.Similarity - wordSubtraction;
                }
                else if (compareRefSet.Source.CurrentValue.Length >= 8)
                {
                    wordSubtraction = ((double)resultToAdjust.CharactersNotContainedCount + (double)resultToAdjust.CharactersFoundWithoutContextInDiffTokenCount) * (resultToAdjust.MaxPossiblePresenceScore / 1.30) / 2.30;
                    resultToAdjust.Similarity = resultToAdjust.Similarity - wordSubtraction;
                }
                else if (compareRefSet.Source.CurrentValue.Length != compareRefSet.Target.CurrentValue.Length || compareRefSet.Source.CurrentValue.Length > 3)
                {
                    wordSubtraction = ((double)resultToAdjust.CharactersNotContainedCount + (double)resultToAdjust.CharactersFoundWithoutContextInDiffTokenCount) * (resultToAdjust.MaxPossiblePresenceScore / (double)4);
                    resultToAdjust.Similarity = resultToAdjust.Similarity - wordSubtraction;
                }

                int maxBlanks = 0;
                int minBlanks = 0;

                // maxBlanks is the larger blank count and minBlanks the difference between the
                // two. A source with 1 blank against a target with 3 gives 3 and 2, which costs
                // 3*0.0111+2*0.0012 = 0.0357 below.
                if (resultToAdjust.BlanksInSource > resultToAdjust.BlanksInTarget)
                {
                    maxBlanks = resultToAdjust.BlanksInSource;
                    minBlanks = maxBlanks - resultToAdjust.BlanksInTarget;
                }
                else
                {
                    maxBlanks = resultToAdjust.BlanksInTarget;
                    minBlanks = maxBlanks - resultToAdjust.BlanksInSource;
                }

                if (resultToAdjust.Similarity < 1)
                {

                    string compactSource = resultToAdjust.CompactSource.ToString().Trim();
                    string compactTarget = resultToAdjust.CompactTarget.ToString().Trim();

                    // Share of compact source chars found in context.
                    double containment = (double)resultToAdjust.CharactersContainedInContextCount / (double)resultToAdjust.CompactSource.Length;

                    // For sources over 5 chars, the sequential count is used instead when it is
                    // the larger.
                    if (resultToAdjust.CharactersSequentiallyContained > resultToAdjust.CharactersContainedInContextCount && resultToAdjust.LengthOfSource > 5)
                    {
                        containment = (double)resultToAdjust.CharactersSequentiallyContained / (double)resultToAdjust.CompactSource.Length;
                    }

                    // Every source token fully contained forces full containment, unless the swap
                    // rule above lowered the token count.
                    if (resultToAdjust.TokensFullyContained >= resultToAdjust.SourceTokenCount)
                    {
                        containment = 1;
                    }

                    if (containment > 1)
                    {
                        containment = 1;
                    }

                    // When sides were swapped, containment can be no higher than the compact
                    // length ratio of the shorter to the longer string.
                    if (resultToAdjust.Swapped == true)
                    {
                        double containmentSwapped = (double)resultToAdjust.CompactSource.Length / (double)resultToAdjust.CompactTarget.Length;
                        if (containmentSwapped < containment)
                        {
                            containment = containmentSwapped;
                        }
                    }

                    resultToAdjust.Containment = containment;
                    // High containment replaces the char-based score with one based on the ratio
                    // of compact lengths.
                    if (resultToAdjust.Containment >= 0.8)
                    {
                        // Here the score can only rise. With a 4-char compact source in a 5-char
                        // compact target, containment 1 and no source blanks, it becomes
                        // 4/5*0.9981 = 0.79848.
                        if (compactTarget.Length > compactSource.Length)
                        {
                            double recalcContainedDifferenceSimilarity = 0;
                            if (resultToAdjust.Containment == 1 && resultToAdjust.BlanksInSource == 0)
                            {
                                recalcContainedDifferenceSimilarity = ((double)1 / resultToAdjust.CompactTarget.Length) * (compactSource.Length * 0.998100);
                            }
                            else
                            {
                                recalcContainedDifferenceSimilarity = ((double)1 / resultToAdjust.CompactTarget.Length) * compactSource.Length * 0.998100 - (((double)maxBlanks * 0.011100) + ((double)minBlanks * 0.0012));
                            }
                            if (recalcContainedDifferenceSimilarity > resultToAdjust.Similarity)
                            {
                                resultToAdjust.Similarity = recalcContainedDifferenceSimilarity;
                            }
                        }
                        else
                        {
                            // Compact source not shorter: similarity is overwritten by
                            // target/source compact length times 0.9981, minus the blank penalty,
                            // even if this lowers it.
                            resultToAdjust.Similarity = ((double)1 / compactSource.Length) * resultToAdjust.CompactTarget.Length * (double)0.998100 - (((double)maxBlanks * 0.011100) + ((double)minBlanks * 0.0012));
                        }
                    }
                }

                // The blank penalty and subtractions can go negative, so the result is clamped at
                // 0.
                if (resultToAdjust.Similarity < (double)0)
                {
                    resultToAdjust.Similarity = (double)0;
                }
            }
        }


        /// <summary>
        /// Classifies one hit by comparing the source's previous and next chars with the target's.
        /// It can also record a sequential hit, which extends a chain of target positions kept in
        /// SequentialContainLastPositionAnalyzed (-1 when no chain) and feeds
        /// CharactersSequentiallyContained.
        /// </summary>
        private static DetectedAspectCorrelationTypes GetAspectCorrelation(string[] sourceChunk, string[] targetChunk, GenericStringCompareResult resultToAdjust, CompareReferenceSetAttributeValueString compareRefSet,
            int sourceCompactPos, int targetCompactPos, bool isOnFirstSourceToken, int targetTokenIndex, int detectedPos, int sourceCharPosition)
        {
            DetectedAspectCorrelationTypes correlatioResult = DetectedAspectCorrelationTypes.Isolated;

            //If the current char is a blank then use the current compact positions instead of the previous ones
            int sourceCompactPosR = sourceCompactPos - 1;
            int targetCompactPosR = targetCompactPos - 1;

            bool resultSourceCurrentUseNext = false;
            bool detectedSequentialContained = false;

            // For a blank, sourceCompactPos and targetCompactPos already point at the last
            // non-blank before it: filteredSourcePos is not advanced over blanks, and the scanned
            // blanks are subtracted from endPos. So they are used directly instead of one step
            // back.
            if (sourceChunk[1] == BlankSpace)
            {
                resultSourceCurrentUseNext = true;
            }

            if (resultSourceCurrentUseNext == true)
            {
                sourceCompactPosR = sourceCompactPos;
                targetCompactPosR = targetCompactPos;
            }

            // Both neighbours agree, giving NonDistorted.
            if (sourceChunk[0] == targetChunk[0] && sourceChunk[2] == targetChunk[1])
            {
                int posDistance = detectedPos - resultToAdjust.SequentialContainLastPositionAnalyzed;
                if (resultToAdjust.SequentialContainLastPositionAnalyzed > -1)
                {
                    // A gap of more than 5 target positions, or a source char at a token start,
                    // breaks the chain so a new one can begin here.
                    if (posDistance > 5 || sourceChunk[0] == BlankSpace)
                    {
                        resultToAdjust.SequentialContainLastPositionAnalyzed = -1;
                        resultToAdjust.SequentialContainmentDetected = false;
                    }
                }

                if (resultToAdjust.SequentialContainmentDetected == false)
                {
                    // Counts only when no chain exists or this hit directly follows the last
                    // chained target position.
                    if (resultToAdjust.SequentialContainLastPositionAnalyzed == -1 || (resultToAdjust.SequentialContainLastPositionAnalyzed + 1) == detectedPos)
                    {
                        // Skips a pairing of this source char with the same target position that
                        // was recorded before.
                        if (resultToAdjust.PosOfSourceSequentialContainedInTarget[sourceCharPosition] != (byte)detectedPos)
                        {
                            resultToAdjust.PosOfSourceSequentialContainedInTarget[sourceCharPosition] = (byte)detectedPos;
                            resultToAdjust.CharactersSequentiallyContained++;
                            resultToAdjust.SequentialContainLastPositionAnalyzed = detectedPos;
                            resultToAdjust.SequentialContainmentDetected = true;
                            detectedSequentialContained = true;
                        }
                    }
                }

                correlatioResult = DetectedAspectCorrelationTypes.NonDistorted;
            }
            else if (sourceChunk[0] == targetChunk[1] && sourceChunk[2] == targetChunk[0])
            {
                if (resultToAdjust.SequentialContainmentDetected == false && sourceCompactPosR >= 0 && targetCompactPosR >= 0)
                {
                    char char1;
                    char char2;
                    char1 = resultToAdjust.CompactSource[sourceCompactPosR];
                    char2 = resultToAdjust.CompactTarget[targetCompactPosR];
                    // Fallback used in every non-NonDistorted branch: if the compact chars one
                    // step back match, the hit may extend a chain with a gap of one or two
                    // positions.
                    if (char1 == char2)
                    {
                        if (resultToAdjust.SequentialContainLastPositionAnalyzed == -1 || (resultToAdjust.SequentialContainLastPositionAnalyzed + 2) == detectedPos || (resultToAdjust.SequentialContainLastPositionAnalyzed + 1) == detectedPos)
                        {
                            if (resultToAdjust.PosOfSourceSequentialContainedInTarget[sourceCharPosition] != (byte)detectedPos)
                            {
                                resultToAdjust.PosOfSourceSequentialContainedInTarget[sourceCharPosition] = (byte)detectedPos;
                                resultToAdjust.CharactersSequentiallyContained++;
                                resultToAdjust.SequentialContainLastPositionAnalyzed = detectedPos;
                                resultToAdjust.SequentialContainmentDetected = true;
                                detectedSequentialContained = true;
                            }
                        }
                    }
                }
                correlatioResult = DetectedAspectCorrelationTypes.Distorted;
            }
            else if ((sourceChunk[0] == targetChunk[0] && sourceChunk[2] != targetChunk[1]) || (sourceChunk[2] == targetChunk[1] && sourceChunk[0] != targetChunk[0]))
            {
                if (resultToAdjust.SequentialContainmentDetected == false)
                {
                    // A matching next char may start a chain, while a matching previous char must
                    // continue the chain directly.
                    if ((sourceChunk[2] == targetChunk[1] && resultToAdjust.SequentialContainLastPositionAnalyzed == -1) || (sourceChunk[0] == targetChunk[0] && (resultToAdjust.SequentialContainLastPositionAnalyzed + 1) == detectedPos))
                    {
                        if (resultToAdjust.PosOfSourceSequentialContainedInTarget[sourceCharPosition] != (byte)detectedPos)
                        {
                            resultToAdjust.PosOfSourceSequentialContainedInTarget[sourceCharPosition] = (byte)detectedPos;
                            resultToAdjust.CharactersSequentiallyContained++;
                            resultToAdjust.SequentialContainLastPositionAnalyzed = detectedPos;
                            resultToAdjust.SequentialContainmentDetected = true;
                            detectedSequentialContained = true;
                        }
                    }
                }

                if (resultToAdjust.SequentialContainmentDetected == false && sourceCompactPosR >= 0 && targetCompactPosR >= 0)
                {
                    char char1;
                    char char2;
                    char1 = resultToAdjust.CompactSource[sourceCompactPosR];
                    char2 = resultToAdjust.CompactTarget[targetCompactPosR];
                    if (char1 == char2)
                    {
                        if (resultToAdjust.SequentialContainLastPositionAnalyzed == -1 || (resultToAdjust.SequentialContainLastPositionAnalyzed + 2) == detectedPos || (resultToAdjust.SequentialContainLastPositionAnalyzed + 1) == detectedPos)
                        {
                            if (resultToAdjust.PosOfSourceSequentialContainedInTarget[sourceCharPosition] != (byte)detectedPos)
                            {
                                resultToAdjust.PosOfSourceSequentialContainedInTarget[sourceCharPosition] = (byte)detectedPos;
                                resultToAdjust.CharactersSequentiallyContained++;
                                resultToAdjust.SequentialContainLastPositionAnalyzed = detectedPos;
                                resultToAdjust.SequentialContainmentDetected = true;
                                detectedSequentialContained = true;
                            }
                        }
                    }
                }
                correlatioResult = DetectedAspectCorrelationTypes.PartialPresence;
            }
            else if ((sourceChunk[0] == targetChunk[1] || sourceChunk[2] == targetChunk[0]))
            {
                if (resultToAdjust.SequentialContainmentDetected == false && sourceCompactPosR >= 0 && targetCompactPosR >= 0)
                {
                    char char1;
                    char char2;
                    char1 = resultToAdjust.CompactSource[sourceCompactPosR];
                    char2 = resultToAdjust.CompactTarget[targetCompactPosR];
                    if (char1 == char2)
                    {
                        if (resultToAdjust.SequentialContainLastPositionAnalyzed == -1 || (resultToAdjust.SequentialContainLastPositionAnalyzed + 2) == detectedPos || (resultToAdjust.SequentialContainLastPositionAnalyzed + 1) == detectedPos)
                        {
                            if (resultToAdjust.PosOfSourceSequentialContainedInTarget[sourceCharPosition] != (byte)detectedPos)
                            {
                                resultToAdjust.PosOfSourceSequentialContainedInTarget[sourceCharPosition] = (byte)detectedPos;
                                resultToAdjust.CharactersSequentiallyContained++;
                                resultToAdjust.SequentialContainLastPositionAnalyzed = detectedPos;
                                resultToAdjust.SequentialContainmentDetected = true;
                                detectedSequentialContained = true;
                            }
                        }
                    }
                }
                correlatioResult = DetectedAspectCorrelationTypes.DistortedPartialPresence;
            }
            else
            {
                if (resultToAdjust.SequentialContainmentDetected == false && sourceCompactPosR >= 0 && targetCompactPosR >= 0)
                {
                    char char1;
                    char char2;
                    char1 = resultToAdjust.CompactSource[sourceCompactPosR];
                    char2 = resultToAdjust.CompactTarget[targetCompactPosR];
                    if (char1 == char2)
                    {
                        if (resultToAdjust.SequentialContainLastPositionAnalyzed == -1 || (resultToAdjust.SequentialContainLastPositionAnalyzed + 2) == detectedPos || (resultToAdjust.SequentialContainLastPositionAnalyzed + 1) == detectedPos)
                        {
                            if (resultToAdjust.PosOfSourceSequentialContainedInTarget[sourceCharPosition] != (byte)detectedPos)
                            {
                                resultToAdjust.PosOfSourceSequentialContainedInTarget[sourceCharPosition] = (byte)detectedPos;
                                resultToAdjust.CharactersSequentiallyContained++;
                                resultToAdjust.SequentialContainLastPositionAnalyzed = detectedPos;
                                resultToAdjust.SequentialContainmentDetected = true;
                                detectedSequentialContained = true;
                            }
                        }
                    }
                }
                correlatioResult = DetectedAspectCorrelationTypes.Isolated;
            }

            // Overwritten on every call that pairs the first source token with target token 0, so
            // it reflects the latest such hit.
            if (isOnFirstSourceToken == true && targetTokenIndex == 0)
            {
                if (detectedSequentialContained == true)
                {
                    resultToAdjust.ContainedAtStartDetected = true;
                }
                else
                {
                    resultToAdjust.ContainedAtStartDetected = false;
                }
            }

            return correlatioResult;
        }

        public GenericStringCompare()
        {
        }
    }
}
