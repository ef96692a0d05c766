/*
 * Rates how alike two strings are by searching the longer string for each character of the shorter
 * one, and grading every hit by whether its neighbouring characters, its word and its offset
 * within that word agree with the source. RunSimilarityCompare gets a raw score from
 * GetCoreAspectSimilarity and, unless the core pass turned the flag off, passes it to
 * AdjustScoreBasedOnDetectedConditions for penalties and a containment-based rescore. The core
 * pass hands one result object to every helper. GetAspectCorrelation classifies each hit and
 * advances the sequential-containment state on that object. GetScoreBasedOnPresenceType turns that
 * class and two position flags into a per-character score, using
 * GetReductionMultiplierBasedOnPositionDistortion and the static multiplier table. Source and
 * Target may be swapped on the reference set during the core pass, and the adjustment reads them
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using DorneRix.Akin.CommonTypes;

namespace DorneRix.Akin.CommonAnalytics.Compare
{
    /// <summary>
    /// Holds no per-comparison fields; all working state lives in the result object and locals, and
    /// only the constants and the static multiplier table sit on the class.
    /// </summary>
    internal class GenericStringCompare : StringSimilarityCompare
    {
        #region Constants

        /// <summary>
        /// Characters are taken as one-character substrings and compared with this string, so words
        /// are split on single spaces only and tabs or other whitespace count as ordinary
        /// characters.
        /// </summary>
        private const string BlankSpace = " ";
        private const char BlankChar = ' ';

        #endregion

        /// <summary>
        /// Returns reUsableCompareResultObj itself when one is supplied, after Clear, so a caller
        /// looping over many pairs must read the result before the next call. The empty and
        /// identical early returns leave AdditionalAdjustRequired true. The adjustment then does
        /// nothing for the empty case, whose similarity is 0, and skips its containment rescoring
        /// for the identical case, whose similarity is 1.
        /// </summary>
        internal override GenericStringCompareResult RunSimilarityCompare(CompareReferenceSetAttributeValueString compareRefSet, GenericStringCompareResult reUsableCompareResultObj)
        {
            // A new config per call supplies the per-class weights that
            // GetScoreBasedOnPresenceType multiplies into each hit's score.
            GenericStringCompareConfig config = new GenericStringCompareConfig();
            GenericStringCompareResult result = GetCoreAspectSimilarity(compareRefSet, config, reUsableCompareResultObj);

            // Make adjustments based on specific detected conditions (e.g. number of characters not contained...)
            if (result.AdditionalAdjustRequired == true)
            {
                // Skipped only when the core pass found a single-word target ending in ING or IES,
                // whose stem weighting already shapes the score.
                AdjustScoreBasedOnDetectedConditions(result, compareRefSet);
            }
            return result;
        }

        /// <summary>
        /// Core scoring pass. It first reorders the pair so Source is the shorter string, then maps
        /// every target character to its word counter, its offset within the word and the blanks
        /// before it. It then walks the source; for each character it scans every occurrence in the
        /// target, classifies each one through GetAspectCorrelation, keeps the best score, and sums
        /// these into Similarity. It also tallies per-word matches to set the token containment
        /// counters that the adjustment step reads.
        /// </summary>
        private static GenericStringCompareResult GetCoreAspectSimilarity(CompareReferenceSetAttributeValueString compareRefSet, GenericStringCompareConfig config, GenericStringCompareResult reUsableCompareResultObj)
        {
            GenericStringCompareResult resultTmp = null;

            // Create new compare result obj
            if (reUsableCompareResultObj == null)
            {
                resultTmp = new GenericStringCompareResult();
            }
            else // Use supplied compare result obj
            {
                resultTmp = reUsableCompareResultObj;
                // Clear runs before any field is set, so the reused object starts each comparison
                // from its cleared values.
                resultTmp.Clear();
            }

            // Initialize result properties
            resultTmp.AdditionalAdjustRequired = true;

            // Update level variables
            float calculatedSimilarity = 0.0f;

            // Source word counter: it rises at a blank and again at the first character after it.
            // With single spaces the nth word (counting from zero) therefore gets 2n and the blank
            // before it an odd value, matching column 0 of posValues for the target.
            int presenceSimilarity = 0;
            // Blanks seen so far in the source, compared with column 2 of posValues to judge
            // whether a hit lies in a nearby word.
            int presenceSpacesSource = 0;
            // Target word counter built by the first loop; its final value sizes each per-word
            // match array below.
            int lastBlankSpace = 0;
            // Previous value of presenceSimilarity, used to spot a word change and reset
            // lastSourceBlankSpace.
            int presenceSimilarityLast = 0;
            // Offset of the current source character within its word; it is reset to 0 on a word
            // change, raised at the end of each iteration, and compared with column 1 of
            // posValues.
            int lastSourceBlankSpace = 0;

            // Both flags are recomputed for each target hit and passed to the scoring helpers as
            // the word-position and in-word-offset conditions.
            bool isClosePresence = false;
            bool isSameToken = false;
  
            // Highest target word counter already credited for the current source character, reset
            // to -1 for each character. Hits arrive left to right with non-decreasing counters, so
            // each target word is credited at most once per source character.
            int foundTargetSpace = -1;

            // The previous source window (preceding, current and following character). When the
            // new window equals it, as in the middle of a run like "AAAA", the target search
            // resumes after lastPresenceCharPos instead of restarting at position 0.
            string startStr = string.Empty;
            string endStr = string.Empty;
            string theEnd = string.Empty;

            // Check entire string match
            if (string.IsNullOrEmpty(compareRefSet.Source.CurrentValue) || string.IsNullOrEmpty(compareRefSet.Target.CurrentValue))
            {
                // Either value empty scores 0 and returns before anything besides the flag is set
                // in this method.
                resultTmp.Similarity = 0.0f;
                return resultTmp;
            }
            else if (compareRefSet.AreSame == true || compareRefSet.Source.CurrentValue == compareRefSet.Target.CurrentValue)
            {
                // AreSame is taken as given without comparing the text; LengthOfLongestString is
                // still filled in, but none of the counters are.
                resultTmp.Similarity = 1.0f;
                if (compareRefSet.Target.CurrentValue.Length < compareRefSet.Source.CurrentValue.Length)
                {
                    resultTmp.LengthOfLongestString = compareRefSet.Source.CurrentValue.Length;
                }
                else
                {
                    resultTmp.LengthOfLongestString = compareRefSet.Target.CurrentValue.Length;
                }
                return resultTmp;
            }

            // Reorder strings so as to compare the shortest string to the longest string
            if (compareRefSet.Target.CurrentValue.Length < compareRefSet.Source.CurrentValue.Length)
            {
                // Equal lengths are not swapped. Swapped records the exchange; the fully-contained
                // trim below and the size-ratio cap in the adjustment act only when it is set.
                InfoValueString tmpSwitch = compareRefSet.Source;
                compareRefSet.Source = compareRefSet.Target;
                compareRefSet.Target = tmpSwitch;
                resultTmp.Swapped = true;
            }

            resultTmp.LengthOfLongestString = compareRefSet.Target.CurrentValue.Length;
            resultTmp.LengthOfSource = compareRefSet.Source.CurrentValue.Length;
            // CompactSource and CompactTarget hold the strings without blanks. CompactTarget is
            // filled by the next loop and CompactSource during the source pass, so
            // GetAspectCorrelation reads CompactSource while it is still growing, which is why it
            // checks its length.
            resultTmp.CompactSource = new StringBuilder(resultTmp.LengthOfSource);
            resultTmp.CompactTarget = new StringBuilder(compareRefSet.Target.CurrentValue.Length);

            // Per-character weight: with a 10-character target each fast-path hit earns 0.1 before
            // stem weighting, so a 10-character source hit that way everywhere reaches 1.0.
            resultTmp.MaxPossiblePresenceScore = 1.0f / compareRefSet.Target.CurrentValue.Length;

            // Store position values
            int[,] posValues = new int[compareRefSet.Target.CurrentValue.Length, 4];
            // Column 2 value: the count of blanks at or before the current target position.
            int compactPosTarget = 0;

            string currentCharTarget = string.Empty;

            int last = 0;
            int targetPositionInToken = 0;
            bool performanceHasBlanksInTarget = false;
            int i;
            // Builds posValues with one row per target character: column 0 the word counter,
            // column 1 the offset within the current word, column 2 the blanks so far, and column
            // 3 set to 1 on a blank. For "AB CD" the rows are A(0,0,0,0), B(0,1,0,0),
            // blank(1,0,1,1), C(2,0,1,0) and D(2,1,1,0).
            for (i = 0; i < compareRefSet.Target.CurrentValue.Length; i++)
            {
                currentCharTarget = compareRefSet.Target.CurrentValue.Substring(i, 1);
                if (currentCharTarget == BlankSpace)
                {
                    // Current char is blank space
                    lastBlankSpace++;
                    compactPosTarget++;

                    resultTmp.BlanksInTarget++;
                    posValues[i, 3] = 1;
                }
                else
                {
                    if (resultTmp.BlanksInTarget > 0)
                    {
                        // Set only when a non-blank follows an earlier blank, so trailing blanks
                        // alone leave the target treated as a single word by the stem check below.
                        performanceHasBlanksInTarget = true;
                    }
                    resultTmp.CompactTarget.Append(currentCharTarget);

                    // Second step of the word counter, taken at the first character after a blank;
                    // it also triggers the offset reset below.
                    if (i > 0 && compareRefSet.Target.CurrentValue.Substring(i - 1, 1) == BlankSpace)
                    {
                        // Previous is blank space
                        lastBlankSpace++;
                    }
                }

                // Any change of the counter, at a blank or just after one, restarts the in-word
                // offset at 0.
                if (last != lastBlankSpace)
                {
                    targetPositionInToken = 0;
                }

                posValues[i, 0] = lastBlankSpace;
                posValues[i, 1] = targetPositionInToken;
                posValues[i, 2] = compactPosTarget;

                last = lastBlankSpace;

                targetPositionInToken++;
            }

            // Stem weighting for a single-word target of 7 or more characters ending in upper-case
            // ING or IES, since the comparison is case-sensitive. Stem positions earn Max plus a
            // bonus and suffix positions earn Max/2. For "RUNNING" Max is 1/7, the index is 3 and
            // the bonus is (1/14*3)/4 = 3/56. Four stem hits then give 4*(1/7+3/56) = 11/14 and
            // three suffix hits give 3/14, still 1.0 in total.
            if (performanceHasBlanksInTarget == false && compareRefSet.Target.CurrentValue.Length >= 7)
            {
                string endCheckString = compareRefSet.Target.CurrentValue.Substring(compareRefSet.Target.CurrentValue.Length - 3, 3);
                if (endCheckString == "ING" || endCheckString == "IES")
                {
                    // The last position before the suffix. A length of 7 or more keeps this index
                    // at 3 or above, so it cannot equal the 0 that both scoring paths read as "no
                    // stem weighting".
                    resultTmp.StemWeightAppliedIndex = compareRefSet.Target.CurrentValue.Length - 4;
                    resultTmp.StemWeightAddition = ((resultTmp.MaxPossiblePresenceScore/2.0f)*3.0f)/(resultTmp.StemWeightAppliedIndex + 1);

                    // Do not perform additional score adjustment
                    resultTmp.AdditionalAdjustRequired = false;
                }
            }

            // Start process
            float presenceLevel = 0.0f;
            float presenceLevelLast = 0.0f;
            // Target index where the next occurrence scan starts for the current source character.
            int nextSearchPosition = 0;
            int startPosition = 0;
            int currentPosition = 0;
            // Position of the last hit that went through the general scoring path; it is used for
            // the repeated-window resume.
            int lastPresenceCharPos = 0;
            // Index of the latest non-blank source character within CompactSource. It starts at -1
            // so the first non-blank is 0, and while on a blank it still holds the preceding
            // non-blank's index.
            int presenceSpacePosSource = -1;
            int tpos = -1;

            bool charPresence = false;

            // Window of the preceding, current and following source character, with a blank
            // standing in past either end; testReg2 holds the characters around a target hit in
            // the same way.
            string[] testReg = new string[3];
            string[] testReg2 = new string[2]; 

            // Blanks passed while scanning the target for the current source character, including
            // a hit that is itself a blank.
            int detectedSpaces = 0;

            DetectedAspectCorrelationTypes presenceType = DetectedAspectCorrelationTypes.NonDistorted;

            // True until the first source blank; it is passed on so GetAspectCorrelation can set
            // ContainedAtStartDetected.
            bool isOnFirstSourceToken = true;

            resultTmp.SourceTokenCount = 1;

            // One entry per source word. Each holds a count array indexed by target word counter,
            // sized lastBlankSpace+1 so the odd blank values have slots too, recording how many of
            // that word's characters were credited to each target word. tokenCharCount holds each
            // source word's non-blank length.
            List<Int16[]> tokenCharMatches = new List<Int16[]>(3);
            List<int> tokenCharCount = new List<int>(3);
            tokenCharMatches.Add(new Int16[lastBlankSpace + 1]);
            tokenCharCount.Add(0);

            // One byte per source character recording the target position of its last
            // sequential-containment credit, so the same pairing is not counted twice.
            resultTmp.PosOfSourceSequentialContainedInTarget = new byte[compareRefSet.Source.CurrentValue.Length];

            // One pass per source character, blanks included, so blanks are searched for and can
            // score against target blanks.
            for (int atSourcePosition = 0; atSourcePosition < compareRefSet.Source.CurrentValue.Length; atSourcePosition++)
            {
                foundTargetSpace = -1;
                // ContextContainmentDetected limits CharactersContainedInContextCount to one
                // increase per source character; SequentialContainmentDetected is read and set by
                // GetAspectCorrelation on each hit.
                resultTmp.ContextContainmentDetected = false;

                resultTmp.SequentialContainmentDetected = false;

                // Find current char in string
                if (atSourcePosition == 0)
                {
                    testReg[0] = " ";
                }
                else
                {
                    testReg[0] = compareRefSet.Source.CurrentValue.Substring(atSourcePosition - 1, 1);
                }
                testReg[1] = compareRefSet.Source.CurrentValue.Substring(atSourcePosition, 1);

                // Build out token arrays
                if (testReg[1] == BlankSpace)
                {
                    resultTmp.BlanksInSource++;
                    isOnFirstSourceToken = false;

                    // An array pair is added at every blank, including consecutive or trailing
                    // ones. SourceTokenCount moves on only when a non-blank follows, so the extra
                    // entries keep a zero count and are skipped by the summary loop.
                    tokenCharMatches.Add(new Int16[lastBlankSpace + 1]);
                    tokenCharCount.Add(0);

                    if (atSourcePosition + 1 < compareRefSet.Source.CurrentValue.Length &&
                        compareRefSet.Source.CurrentValue.Substring(atSourcePosition + 1, 1) != BlankSpace)
                    {
                        resultTmp.SourceTokenCount++;
                    }
                }
                else
                {
                    // SourceTokenCount is 1-based, so the current word sits at index
                    // SourceTokenCount - 1.
                    tokenCharCount[resultTmp.SourceTokenCount - 1]++;
                    resultTmp.CompactSource.Append(testReg[1]);
                    presenceSpacePosSource++;
                }

                if (atSourcePosition == compareRefSet.Source.CurrentValue.Length - 1)
                {
                    testReg[2] = " ";
                }
                else
                {
                    testReg[2] = compareRefSet.Source.CurrentValue.Substring(atSourcePosition + 1, 1);
                }

                // Same two-step counter as the target's column 0, so for matching word layouts
                // presenceSimilarity and a hit's column 0 agree.
                if (testReg[1] == BlankSpace)
                {
                    // Current char is blank space
                    presenceSimilarity++;
                    presenceSpacesSource++;
                }
                else if (atSourcePosition > 0 && compareRefSet.Source.CurrentValue.Substring(atSourcePosition - 1, 1) == BlankSpace)
                {
                    // Previous is blank space
                    presenceSimilarity++; 
                }

                if (presenceSimilarityLast != presenceSimilarity)
                {
                    // New token, reset position within token
                    lastSourceBlankSpace = 0;
                }

                presenceSimilarityLast = presenceSimilarity;

                if (testReg[0] == startStr && testReg[1] == endStr && testReg[2] == theEnd)
                {
                    nextSearchPosition = lastPresenceCharPos + 1;
                }
                else
                {
                    // Outside a repeated window every source character scans the target from
                    // position 0.
                    nextSearchPosition = 0;
                }

                currentPosition = 0;
                presenceLevel = 0.0f;
                presenceLevelLast = 0.0f;
                startPosition = 0;
                charPresence = false;
                detectedSpaces = 0;
                presenceType = DetectedAspectCorrelationTypes.NonDistorted;

                // Each pass finds the next occurrence of the current character from
                // nextSearchPosition, scores it and moves on until none is left. A strong hit ends
                // the loop early through break.
                while (currentPosition > -1)
                {
                    startPosition = nextSearchPosition;
                    charPresence = false;

                    if (nextSearchPosition < compareRefSet.Target.CurrentValue.Length)
                    {
                        // The loop stops right after the first match because charPresence is
                        // tested before the next step; each blank passed, including a blank match,
                        // adds to detectedSpaces.
                        for (; startPosition < compareRefSet.Target.CurrentValue.Length && charPresence==false; startPosition++ )
                        {
                            if (compareRefSet.Target.CurrentValue.Substring(startPosition, 1) == testReg[1])
                            {
                                currentPosition = startPosition;
                                charPresence = true;
                            }
                            else
                            {
                                // -1 persists only if no later position matches, which ends the
                                // while loop.
                                currentPosition = -1;
                            }
                            
                            if (posValues[startPosition, 3] == 1)
                            {
                                detectedSpaces++;
                            }
                        }
                    }
                    else
                    {
                        currentPosition = -1;
                    }

                    if (currentPosition > -1)
                    {
                        if (currentPosition == 0)
                        {
                            testReg2[0] = BlankSpace;
                        }
                        else
                        {
                            testReg2[0] = compareRefSet.Target.CurrentValue.Substring(currentPosition - 1, 1);
                        }

                        if (currentPosition == compareRefSet.Target.CurrentValue.Length - 1)
                        {
                            testReg2[1] = BlankSpace;
                        }
                        else
                        {
                            testReg2[1] = compareRefSet.Target.CurrentValue.Substring(currentPosition + 1, 1);
                        }

                        // True when the hit's word counter equals the source's, or when the blank
                        // counts before the two positions differ by 2 or less. For a source and
                        // target with at most two blanks each, this holds for every hit.
                        if (posValues[currentPosition, 0] == presenceSimilarity
                            || posValues[currentPosition, 2] == presenceSpacesSource
                            || (posValues[currentPosition, 2] <= presenceSpacesSource + 2
                                && posValues[currentPosition, 2] > presenceSpacesSource)
                            || (posValues[currentPosition, 2] >= presenceSpacesSource - 2
                                && posValues[currentPosition, 2] < presenceSpacesSource))
                        {
                            isClosePresence = true;
                        }
                        else
                        {
                            isClosePresence = false;
                        }

                        // Compares only offsets within words, so a character that starts some word
                        // in both strings passes whichever words they are.
                        if (posValues[currentPosition, 1] == lastSourceBlankSpace)
                        {
                            isSameToken = true;
                        }
                        else
                        {
                            isSameToken = false;
                        }

                        // When the scan began at 0 this is the hit's index in CompactTarget: in
                        // "AB CD" a hit on C at 3 has passed one blank, giving 2, the C in "ABCD".
                        // For a blank hit it lands on the preceding non-blank.
                        tpos = currentPosition - detectedSpaces;
                        // Classification also updates the sequential-containment fields and
                        // ContainedAtStartDetected on resultTmp, so it runs for every hit,
                        // including ones whose score is later outweighed.
                        presenceType = GetAspectCorrelation(testReg,
                            testReg2,
                            resultTmp,
                            compareRefSet,
                            presenceSpacePosSource,
                            tpos,
                            isOnFirstSourceToken: isOnFirstSourceToken,
                            targetTokenIndex: posValues[currentPosition, 0],
                            detectedPos: currentPosition,
                            sourceCharPosition: atSourcePosition);

                        // Word credit: NonDistorted hits count, while PartialPresence hits count
                        // only for sources over 5 characters. A source blank that opens a new word
                        // is credited to that new word's array, since SourceTokenCount was already
                        // advanced above.
                        if (presenceType == DetectedAspectCorrelationTypes.NonDistorted
                            || (presenceType == DetectedAspectCorrelationTypes.PartialPresence && compareRefSet.Source.CurrentValue.Length > 5))
                        {
                            if (foundTargetSpace == -1 || posValues[currentPosition, 0] > foundTargetSpace)
                            {
                                tokenCharMatches[resultTmp.SourceTokenCount - 1][posValues[currentPosition, 0]]++;
                                foundTargetSpace = posValues[currentPosition, 0];
                            }
                        }

                        // Strongest case: neighbours agree, the word position is close and the
                        // offset matches. The score is set directly with the same stem rule as the
                        // general scorer, and the context count is raised once. break then ends
                        // the search; this value replaces rather than maxes any earlier
                        // occurrence's score, and lastPresenceCharPos is left unchanged.
                        if (presenceType == DetectedAspectCorrelationTypes.NonDistorted)
                        {
                            // Same word / Close position
                            if (isClosePresence == true)
                            {
                                if (isSameToken == true)
                                {
                                    if (resultTmp.StemWeightAppliedIndex == 0)
                                    {
                                        presenceLevel = resultTmp.MaxPossiblePresenceScore;
                                    }
                                    else if (currentPosition <= resultTmp.StemWeightAppliedIndex)
                                    {
                                        presenceLevel = resultTmp.MaxPossiblePresenceScore + resultTmp.StemWeightAddition;
                                    }
                                    else
                                    {
                                        presenceLevel = resultTmp.MaxPossiblePresenceScore / 2.0f;
                                    }

                                    if (resultTmp.ContextContainmentDetected == false)
                                    {
                                        resultTmp.CharactersContainedInContextCount++;
                                        resultTmp.ContextContainmentDetected = true;
                                    }
                                    break;
                                }
                            }
                        }

                        // Every other hit goes through the general scorer, which is given the
                        // running best as presenceLevel.
                        presenceLevel = GetScoreBasedOnPresenceType(
                            presenceLevel,
                            resultTmp,
                            presenceType,
                            config,
                            isClosePresence,
                            isSameToken,
                            currentPosition
                        );

                        // Keeps the best score over all occurrences, so a later weaker hit cannot
                        // lower it.
                        if (presenceLevel <= presenceLevelLast)
                        {
                            presenceLevel = presenceLevelLast;
                        }

                        presenceLevelLast = presenceLevel;
                        lastPresenceCharPos = currentPosition;
                        // The next scan starts one past this hit, so every occurrence of the
                        // character is tried.
                        nextSearchPosition = currentPosition + 1;
                    }
                }

                startStr = testReg[0];
                endStr = testReg[1];
                theEnd = testReg[2];

                // A non-blank whose occurrences all scored 0, or that has none, counts as not
                // contained; blanks are excluded from this count.
                if (presenceLevel == 0.0f && testReg[1] != BlankSpace)
                {
                    resultTmp.CharactersNotContainedCount++;
                }

                // Sum of the best per-character scores, with the blanks' scores included.
                calculatedSimilarity = calculatedSimilarity + presenceLevel;
                // Advanced after every character, so after the word-change reset the first
                // character of a word sits at offset 0.
                lastSourceBlankSpace++;
            }

            if (calculatedSimilarity < 0)
            {
                calculatedSimilarity = 0.0f;
            }

            // Word summary: for each source word with characters, takes the best-matching target
            // word's credit count over the word's length and adds it to
            // TokensContainedPartialOrExact. A ratio of 1 or more marks the word fully contained;
            // a word of 5 or more characters at 0.8 or more counts as strongly matched. Example:
            // "HELLO" with 4 characters credited to one target word gives 0.8, which adds 0.8,
            // counts as strongly matched and is not fully contained.
            for (int tpc = 0; tpc < tokenCharCount.Count; tpc++)
            {
                if (tpc < tokenCharMatches.Count && tokenCharCount[tpc] > 0)
                {
                    float maxTokenMatches = 0;
                    for (int tm = 0; tm < tokenCharMatches[tpc].Length; tm++)
                    {
                        float tmMatch = tokenCharMatches[tpc][tm];
                        if (tmMatch > maxTokenMatches)
                        {
                            maxTokenMatches = tmMatch;
                        }
                    }

                    float percToken = maxTokenMatches/tokenCharCount[tpc];
                    resultTmp.TokensContainedPartialOrExact += maxTokenMatches/tokenCharCount[tpc];
                    if (maxTokenMatches >= tokenCharCount[tpc])
                    {
                        resultTmp.TokensFullyContained += 1;
                    }

                    if (tokenCharCount[tpc] >= 5 && percToken >= 0.8)
                    {
                        resultTmp.NumTokensStronglyMatched += 1;
                    }
                }
            }

            // After a swap, if every source word is fully contained but the source is under 0.75
            // of the target's length, one fully-contained word is taken off (1 becomes 0). For an
            // original Source "CATALOG" and Target "CAT" the ratio is 3/7, about 0.43, so the trim
            // applies.
            if (resultTmp.Swapped == true
                && resultTmp.TokensFullyContained == resultTmp.SourceTokenCount)
            {
                float sizeRatio = (float)compareRefSet.Source.CurrentValue.Length/(float)compareRefSet.Target.CurrentValue.Length;
                if (sizeRatio < 0.75)
                {
                    if (resultTmp.TokensFullyContained == 1)
                    {
                        resultTmp.TokensFullyContained = 0;
                    }
                    else
                    {
                        resultTmp.TokensFullyContained -= 1;
                    }
                }
            }

            // Raw sum stored; RunSimilarityCompare decides whether the adjustment follows.
            resultTmp.Similarity = calculatedSimilarity;

            return resultTmp;
        }

        /// <summary>
        /// Turns one hit into a score. The base weight is MaxPossiblePresenceScore, raised or
        /// halved by stem weighting, times the config weight for the class times the positional
        /// multiplier. For the five listed classes the return is at least currentScore, the running
        /// best for this source character; any other class returns 0. Example: a NonDistorted hit
        /// in a close word at a different offset gives Max times config.NonDistorted times 0.961.
        /// </summary>
        private static float GetScoreBasedOnPresenceType(float currentScore, GenericStringCompareResult currentResult, DetectedAspectCorrelationTypes presenceType, GenericStringCompareConfig config, bool hasEquivalentTokenPosition, bool hasEquivalentPositionWithinToken, int detectedPosition)
        {
            float score = 0.0f;
            float positionalReductionMulitplier = 1.0f;
            float typeReductionMultiplier = 0.0f;
            float maxScoreEquivalent = currentResult.MaxPossiblePresenceScore;

            // Same stem rule as the fast path: positions up to the index get the bonus, and later
            // ones get half the weight.
            if (currentResult.StemWeightAppliedIndex > 0)
            {
                if (detectedPosition <= currentResult.StemWeightAppliedIndex)
                {
                    maxScoreEquivalent = maxScoreEquivalent + currentResult.StemWeightAddition;
                }
                else
                {
                    maxScoreEquivalent = maxScoreEquivalent / 2.0f;
                }
            }

            if (presenceType == DetectedAspectCorrelationTypes.NonDistorted)
            {
                positionalReductionMulitplier = GetReductionMultiplierBasedOnPositionDistortion(presenceType, hasEquivalentTokenPosition, hasEquivalentPositionWithinToken);
                typeReductionMultiplier = config.NonDistorted * positionalReductionMulitplier;
                score = maxScoreEquivalent * typeReductionMultiplier;
                // NonDistorted hits scored here also count context containment, still only once
                // per source character thanks to the shared flag.
                if (currentResult.ContextContainmentDetected == false)
                {
                    currentResult.CharactersContainedInContextCount += 1;
                    currentResult.ContextContainmentDetected = true;
                }
                if (currentScore > score)
                {
                    score = currentScore;
                }
            }
            else if (presenceType == DetectedAspectCorrelationTypes.Distorted)
            {
                positionalReductionMulitplier = GetReductionMultiplierBasedOnPositionDistortion(presenceType, hasEquivalentTokenPosition, hasEquivalentPositionWithinToken);
                typeReductionMultiplier = config.Distorted * positionalReductionMulitplier;
                score = maxScoreEquivalent * typeReductionMultiplier;
                if (currentScore > score)
                {
                    score = currentScore;
                }
            }
            else if (presenceType == DetectedAspectCorrelationTypes.PartialPresence)
            {
                positionalReductionMulitplier = GetReductionMultiplierBasedOnPositionDistortion(presenceType, hasEquivalentTokenPosition, hasEquivalentPositionWithinToken);
                typeReductionMultiplier = config.PartialPresence * positionalReductionMulitplier;
                score = maxScoreEquivalent * typeReductionMultiplier;
                if (currentScore > score)
                {
                    score = currentScore;
                }
            }
            else if (presenceType == DetectedAspectCorrelationTypes.DistortedPartialPresence)
            {
                positionalReductionMulitplier = GetReductionMultiplierBasedOnPositionDistortion(presenceType, hasEquivalentTokenPosition, hasEquivalentPositionWithinToken);
                typeReductionMultiplier = config.DistortedPartialPresence * positionalReductionMulitplier;
                score = maxScoreEquivalent * typeReductionMultiplier;
                if (currentScore > score)
                {
                    score = currentScore;
                }
            }
            else if (presenceType == DetectedAspectCorrelationTypes.Isolated)
            {
                positionalReductionMulitplier = GetReductionMultiplierBasedOnPositionDistortion(presenceType, hasEquivalentTokenPosition, hasEquivalentPositionWithinToken);
                typeReductionMultiplier = config.Isolated * positionalReductionMulitplier;
                score = maxScoreEquivalent * typeReductionMultiplier;
                if (currentScore > score)
                {
                    score = currentScore;
                }
                else if (score > currentScore)
                {
                    currentResult.CharactersFoundWithoutContextInSameTokenCount += 1;
                }
            }

            return score;
        }

        /// <summary>
        /// Picks the positional multiplier from the table by class and the two flags.
        /// hasEquivalentTokenPosition is the caller's isClosePresence and
        /// hasEquivalentPositionWithinToken its isSameToken; index 3 holds 1.0, so the cases mapped
        /// there are unreduced.
        /// </summary>
        private static float GetReductionMultiplierBasedOnPositionDistortion(DetectedAspectCorrelationTypes presenceType, bool hasEquivalentTokenPosition, bool hasEquivalentPositionWithinToken)
        {
            // 1.0 also covers combinations not listed: NonDistorted with both flags true and any
            // class outside the five. GetCoreAspectSimilarity settles the NonDistorted case by its
            // early break instead of calling here.
            float reduceBy = 1.0f;

            if (presenceType == DetectedAspectCorrelationTypes.NonDistorted)
            {
                if (hasEquivalentTokenPosition == true && hasEquivalentPositionWithinToken == false)
                {
                    reduceBy = positionalDistortionReductionMultipliers[0];
                }
                else if (hasEquivalentTokenPosition == false && hasEquivalentPositionWithinToken == true)
                {
                    reduceBy = positionalDistortionReductionMultipliers[1];
                }
                else if (hasEquivalentTokenPosition == false && hasEquivalentPositionWithinToken == false)
                {
                    reduceBy = positionalDistortionReductionMultipliers[2];
                }
            }
            else if (presenceType == DetectedAspectCorrelationTypes.Distorted)
            {
                // For Distorted only a hit failing both position checks is reduced, through index
                // 4; the other three cases map to index 3.
                if (hasEquivalentTokenPosition == true && hasEquivalentPositionWithinToken == true)
                {
                    reduceBy = positionalDistortionReductionMultipliers[3];
                }
                else if (hasEquivalentTokenPosition == true && hasEquivalentPositionWithinToken == false)
                {
                    reduceBy = positionalDistortionReductionMultipliers[3];
                }
                else if (hasEquivalentTokenPosition == false && hasEquivalentPositionWithinToken == true)
                {
                    reduceBy = positionalDistortionReductionMultipliers[3];
                }
                else if (hasEquivalentTokenPosition == false && hasEquivalentPositionWithinToken == false)
                {
                    reduceBy = positionalDistortionReductionMultipliers[4];
                }
            }
            else if (presenceType == DetectedAspectCorrelationTypes.PartialPresence)
            {
                // PartialPresence grades all four combinations: both true uses index 3, close word
                // only 5, same offset only 6, and neither 7.
                if (hasEquivalentTokenPosition == true && hasEquivalentPositionWithinToken == true)
                {
                    reduceBy = positionalDistortionReductionMultipliers[3];
                }
                else if (hasEquivalentTokenPosition == true && hasEquivalentPositionWithinToken == false)
                {
                    reduceBy = positionalDistortionReductionMultipliers[5];
                }
                else if (hasEquivalentTokenPosition == false && hasEquivalentPositionWithinToken == true)
                {
                    reduceBy = positionalDistortionReductionMultipliers[6];
                }
                else if (hasEquivalentTokenPosition == false && hasEquivalentPositionWithinToken == false)
                {
                    reduceBy = positionalDistortionReductionMultipliers[7];
                }
            }
            else if (presenceType == DetectedAspectCorrelationTypes.DistortedPartialPresence)
            {
                // DistortedPartialPresence is unreduced only with both flags true; any miss uses
                // index 8.
                if (hasEquivalentTokenPosition == true && hasEquivalentPositionWithinToken == true)
                {
                    reduceBy = positionalDistortionReductionMultipliers[3];
                }
                else
                {
                    reduceBy = positionalDistortionReductionMultipliers[8];
                }
            }
            else if (presenceType == DetectedAspectCorrelationTypes.Isolated)
            {
                // Isolated hits keep their class weight unreduced by position.
                reduceBy = positionalDistortionReductionMultipliers[3];
            }

            return reduceBy;
        }

        /// <summary>
        /// Post-pass for results that scored above 0. It first subtracts a penalty for characters
        /// not found, scaled by source-length bands. If the score is still below 1, it computes a
        /// containment ratio and, when that reaches 0.84, replaces or raises the score with one
        /// built from compact lengths and blank counts. It finally clamps the score at 0.
        /// </summary>
        private static void AdjustScoreBasedOnDetectedConditions(GenericStringCompareResult resultToAdjust, CompareReferenceSetAttributeValueString compareRefSet)
        {
            if (resultToAdjust.Similarity > 0)
            {
                // Sources of 15 or more characters also pay a fraction of the isolated-hit count,
                // while shorter bands divide the charge. A source of 3 or fewer characters with
                // the same length as the target pays nothing. Example: a 12-character source
                // against a 16-character target has Max 0.0625, so 2 characters not contained take
                // 2 * 0.0625 / 2 = 0.0625 off.
                if (compareRefSet.Source.CurrentValue.Length >= 15)
                {
                    float adjAmt = (resultToAdjust.CharactersNotContainedCount + resultToAdjust.CharactersFoundWithoutContextInDiffTokenCount + (resultToAdjust.CharactersFoundWithoutContextInSameTokenCount / 4.989f)) * resultToAdjust.MaxPossiblePresenceScore;
                    resultToAdjust.Similarity = resultToAdjust.Similarity - adjAmt;
                }
                else if (compareRefSet.Source.CurrentValue.Length >= 10)
                {
                    float adjAmt = (resultToAdjust.CharactersNotContainedCount + resultToAdjust.CharactersFoundWithoutContextInDiffTokenCount) * resultToAdjust.MaxPossiblePresenceScore / 2.0f;
                    resultToAdjust.Similarity = resultToAdjust.Similarity - adjAmt;
                }
                else if (compareRefSet.Source.CurrentValue.Length >= 8)
                {
                    float adjAmt = (resultToAdjust.CharactersNotContainedCount + resultToAdjust.CharactersFoundWithoutContextInDiffTokenCount) * (resultToAdjust.MaxPossiblePresenceScore / 1.3f) / 2.3f;
                    resultToAdjust.Similarity = resultToAdjust.Similarity - adjAmt;
                }
                else if (compareRefSet.Source.CurrentValue.Length != compareRefSet.Target.CurrentValue.Length || compareRefSet.Source.CurrentValue.Length > 3)
                {
                    float adjAmt = (resultToAdjust.CharactersNotContainedCount + resultToAdjust.CharactersFoundWithoutContextInDiffTokenCount) * resultToAdjust.MaxPossiblePresenceScore / 4.0f;
                    resultToAdjust.Similarity = resultToAdjust.Similarity - adjAmt;
                }

                // Larger blank count of the two strings and the difference between them. They feed
                // the blank penalty below: 0.0111 per blank in the larger count plus 0.0012 per
                // blank of difference.
                int largestBlankCount = 0;
                int blankCountDiff = 0;

                if (resultToAdjust.BlanksInSource > resultToAdjust.BlanksInTarget)
                {
                    largestBlankCount = resultToAdjust.BlanksInSource;
                    blankCountDiff = largestBlankCount - resultToAdjust.BlanksInTarget;
                }
                else
                {
                    largestBlankCount = resultToAdjust.BlanksInTarget;
                    blankCountDiff = largestBlankCount - resultToAdjust.BlanksInSource;
                }

                if (resultToAdjust.Similarity < 1)
                {
                    string strippedSource = resultToAdjust.CompactSource.ToString().Trim();
                    string strippedTarget = resultToAdjust.CompactTarget.ToString().Trim();

                    // Containment is the share of compact source characters counted as contained
                    // in context. For a source over 5 characters, the sequential count is used
                    // instead when that is higher.
                    float containmentPerc = (float)resultToAdjust.CharactersContainedInContextCount / (float)resultToAdjust.CompactSource.Length;
                    if (resultToAdjust.CharactersSequentiallyContained > resultToAdjust.CharactersContainedInContextCount && resultToAdjust.LengthOfSource > 5)
                    {
                        containmentPerc = (float)resultToAdjust.CharactersSequentiallyContained / (float)resultToAdjust.CompactSource.Length;
                    }

                    // Every source word fully contained overrides the ratio to 1.0; the cap below
                    // stops the sequential route from exceeding 1.
                    if (resultToAdjust.TokensFullyContained >= resultToAdjust.SourceTokenCount)
                    {
                        containmentPerc = 1.0f;
                    }

                    if (containmentPerc > 1.0f)
                    {
                        containmentPerc = 1.0f;
                    }

                    // After a swap containment cannot exceed the compact size ratio. A 4-character
                    // compact source in a 10-character compact target caps it at 0.4, below the
                    // 0.84 threshold.
                    if (resultToAdjust.Swapped == true)
                    {
                        float sizeRatio = (float)resultToAdjust.CompactSource.Length / (float)resultToAdjust.CompactTarget.Length;
                        if (sizeRatio < containmentPerc)
                        {
                            containmentPerc = sizeRatio;
                        }
                    }

                    resultToAdjust.Containment = containmentPerc;

                    // Below 0.84 the penalised score stands.
                    if (resultToAdjust.Containment >= 0.84)
                    {
                        float adjustedSimilarity = 0.0f;
                        float blankSpaceAdjAmt = 0.0f;

                        // When the trimmed target is longer, a fully contained source without
                        // blanks scores its length over the target's times 0.9981; for example 5
                        // of 10 gives 0.49905. Otherwise the score is that ratio times containment
                        // less the blank penalty. Either result replaces the score only if higher.
                        if (strippedTarget.Length > strippedSource.Length)
                        {
                            if (resultToAdjust.Containment == 1.0f && resultToAdjust.BlanksInSource == 0)
                            {
                                adjustedSimilarity = 1.0f / resultToAdjust.CompactTarget.Length * (strippedSource.Length * 0.9981f);
                            }
                            else
                            {
                                adjustedSimilarity = 1.0f / resultToAdjust.CompactTarget.Length * strippedSource.Length * resultToAdjust.Containment;
                                blankSpaceAdjAmt = largestBlankCount * 0.0111f + blankCountDiff * 0.0012f;
                                adjustedSimilarity = adjustedSimilarity - blankSpaceAdjAmt;
                            }
                            if (adjustedSimilarity > resultToAdjust.Similarity)
                            {
                                resultToAdjust.Similarity = adjustedSimilarity;
                            }
                        }
                        else
                        {
                            // When the trimmed source is equal or longer, the score is replaced
                            // outright, even if that lowers it, by the target-to-source compact
                            // length ratio times containment less the blank penalty. Example: both
                            // 6 characters, containment 0.9 and one blank each give 0.9 - 0.0111 =
                            // 0.8889.
                            adjustedSimilarity = 1.0f / strippedSource.Length * resultToAdjust.CompactTarget.Length * resultToAdjust.Containment;
                            blankSpaceAdjAmt = largestBlankCount * 0.0111f + blankCountDiff * 0.0012f;
                            resultToAdjust.Similarity = adjustedSimilarity - blankSpaceAdjAmt;
                        }
                    }
                }

                // The penalties can take the score below 0, so it is clamped there.
                if (resultToAdjust.Similarity < 0)
                {
                    resultToAdjust.Similarity = 0.0f;
                }
            }
        }

        //
		// Results can vary based on values of beginning, middle, and ending.
		// For each character in the source string we aspectatin its placement and significance based on the previous and next characters
		// in the source string.  Then we compare those to the same positions in the target string.  We test to see if the actual 
		// previous, current, and next characters are the same characters in the source and target.  If not we test to see if the beginning
		// or ending characters in the source are the middle character in the target.  After that we test if the beginning and end match the 
		// target beginning and end.  Depending on the variation we adjust the matching score.
        //
        private static DetectedAspectCorrelationTypes GetAspectCorrelation(string[] sourceChunk, string[] targetChunk, GenericStringCompareResult resultToAdjust, CompareReferenceSetAttributeValueString compareRefSet, int sourceCompactPos, int targetCompactPos, bool isOnFirstSourceToken, int targetTokenIndex, int detectedPos, int sourceCharPosition)
        {
            // Besides returning the class, it updates sequential containment on resultToAdjust.
            // SequentialContainLastPositionAnalyzed holds the target position of the last credit,
            // or -1 when no chain is open, and CharactersSequentiallyContained counts the credits.
            // The byte slot per source character stops the same pairing being counted twice.
            DetectedAspectCorrelationTypes result = DetectedAspectCorrelationTypes.Isolated;
            // Indices of the compact characters just before the current source character and hit,
            // used by the fallback continuity checks.
            int sourceBeginCharacterCheckPos = sourceCompactPos - 1;
            int targetBeginCharacterCheckPos = targetCompactPos - 1;
            
            bool hasContinuityForNonDistortedAndDistorted = false;
            bool hasContinuityForStrongMatch = false;

            // For a blank source character, sourceCompactPos and targetCompactPos already point at
            // the preceding non-blanks, so the check positions are not moved back again.
            if (sourceChunk[1] == " ")
            {
                hasContinuityForNonDistortedAndDistorted = true;
            }

            if (hasContinuityForNonDistortedAndDistorted == true)
            {
                sourceBeginCharacterCheckPos = sourceCompactPos;
                targetBeginCharacterCheckPos = targetCompactPos;
            }

            // Both neighbours agree, giving NonDistorted. An open chain is closed when the hit is
            // more than 5 positions past the last credit or the source character begins a word. A
            // credit is then given if no chain is open or the hit sits right after the last
            // credit.
            if (sourceChunk[0] == targetChunk[0] && sourceChunk[2] == targetChunk[1])
            {
                int diffFromLastSeqCheck = detectedPos - resultToAdjust.SequentialContainLastPositionAnalyzed;
                if (resultToAdjust.SequentialContainLastPositionAnalyzed > -1) {
                    if (diffFromLastSeqCheck > 5 || sourceChunk[0] == BlankSpace)
                    {
                        resultToAdjust.SequentialContainLastPositionAnalyzed = -1;
                        resultToAdjust.SequentialContainmentDetected = false;
                    }
                }

                if (resultToAdjust.SequentialContainmentDetected == false)
                {
                    if (resultToAdjust.SequentialContainLastPositionAnalyzed == -1
                        || resultToAdjust.SequentialContainLastPositionAnalyzed + 1 == detectedPos)
                    {
                        if (resultToAdjust.PosOfSourceSequentialContainedInTarget[sourceCharPosition] != (byte)detectedPos)
                        {
                            resultToAdjust.PosOfSourceSequentialContainedInTarget[sourceCharPosition] = (byte)detectedPos;
                            resultToAdjust.CharactersSequentiallyContained = resultToAdjust.CharactersSequentiallyContained + 1;
                            resultToAdjust.SequentialContainLastPositionAnalyzed = detectedPos;
                            resultToAdjust.SequentialContainmentDetected = true;
                            hasContinuityForStrongMatch = true;
                        }
                    }
                }

                result = DetectedAspectCorrelationTypes.NonDistorted;
            }
            else if (sourceChunk[0] == targetChunk[1] && sourceChunk[2] == targetChunk[0])
            {
                if (resultToAdjust.SequentialContainmentDetected == false && sourceBeginCharacterCheckPos >= 0 && targetBeginCharacterCheckPos >= 0 && sourceBeginCharacterCheckPos < resultToAdjust.CompactSource.Length && targetBeginCharacterCheckPos < resultToAdjust.CompactTarget.Length) {
                    char cSource = resultToAdjust.CompactSource[sourceBeginCharacterCheckPos];
                    char cTarget = resultToAdjust.CompactTarget[targetBeginCharacterCheckPos];
                    if (cSource == cTarget)
                    {
                        if (resultToAdjust.SequentialContainLastPositionAnalyzed == -1
                            || resultToAdjust.SequentialContainLastPositionAnalyzed + 2 == detectedPos
                            || resultToAdjust.SequentialContainLastPositionAnalyzed + 1 == detectedPos)
                        {
                            if (resultToAdjust.PosOfSourceSequentialContainedInTarget[sourceCharPosition] != (byte)detectedPos)
                            {
                                resultToAdjust.PosOfSourceSequentialContainedInTarget[sourceCharPosition] = (byte)detectedPos;
                                resultToAdjust.CharactersSequentiallyContained = resultToAdjust.CharactersSequentiallyContained + 1;
                                resultToAdjust.SequentialContainLastPositionAnalyzed = detectedPos;
                                resultToAdjust.SequentialContainmentDetected = true;
                                hasContinuityForStrongMatch = true;
                            }
                        }
                    }
                }
                result = DetectedAspectCorrelationTypes.Distorted;
            }
            else if ( (sourceChunk[0] == targetChunk[0] && sourceChunk[2] != targetChunk[1]) || (sourceChunk[2] == targetChunk[1] && sourceChunk[0] != targetChunk[0]) )
            {
                if (resultToAdjust.SequentialContainmentDetected == false)
                {
                    if ((sourceChunk[2] != " " && sourceChunk[2] == targetChunk[1] && resultToAdjust.SequentialContainLastPositionAnalyzed == -1)  || (sourceChunk[2] != " " && sourceChunk[0] == targetChunk[0] && resultToAdjust.SequentialContainLastPositionAnalyzed + 1 == detectedPos))
                    {
                        if (resultToAdjust.PosOfSourceSequentialContainedInTarget[sourceCharPosition] != (byte)detectedPos)
                        {
                            resultToAdjust.PosOfSourceSequentialContainedInTarget[sourceCharPosition] = (byte)detectedPos;
                            resultToAdjust.CharactersSequentiallyContained = resultToAdjust.CharactersSequentiallyContained + 1;
                            resultToAdjust.SequentialContainLastPositionAnalyzed = detectedPos;
                            resultToAdjust.SequentialContainmentDetected = true;
                            hasContinuityForStrongMatch = true;
                        }
                    }
                }

                if (resultToAdjust.SequentialContainmentDetected == false && sourceBeginCharacterCheckPos >= 0 && targetBeginCharacterCheckPos >= 0 && sourceBeginCharacterCheckPos < resultToAdjust.CompactSource.Length && targetBeginCharacterCheckPos < resultToAdjust.CompactTarget.Length) {
                    char cSource = resultToAdjust.CompactSource[sourceBeginCharacterCheckPos];
                    char cTarget = resultToAdjust.CompactTarget[targetBeginCharacterCheckPos];
                    if (cSource == cTarget)
                    {
                        if (resultToAdjust.SequentialContainLastPositionAnalyzed == -1
                            || resultToAdjust.SequentialContainLastPositionAnalyzed + 2 == detectedPos
                            || resultToAdjust.SequentialContainLastPositionAnalyzed + 1 == detectedPos)
                        {
                            if (resultToAdjust.PosOfSourceSequentialContainedInTarget[sourceCharPosition] != (byte)detectedPos)
                            {
                                resultToAdjust.PosOfSourceSequentialContainedInTarget[sourceCharPosition] = (byte)detectedPos;
                                resultToAdjust.CharactersSequentiallyContained = resultToAdjust.CharactersSequentiallyContained + 1;
                                resultToAdjust.SequentialContainLastPositionAnalyzed = detectedPos;
                                resultToAdjust.SequentialContainmentDetected = true;
                                hasContinuityForStrongMatch = true;
                            }
                        }
                    }
                }
    
                result = DetectedAspectCorrelationTypes.PartialPresence;
            }
            else if (sourceChunk[0] == targetChunk[1] || sourceChunk[2] == targetChunk[0])
            {
                if (resultToAdjust.SequentialContainmentDetected == false && sourceBeginCharacterCheckPos >= 0 && targetBeginCharacterCheckPos >= 0 && sourceBeginCharacterCheckPos < resultToAdjust.CompactSource.Length && targetBeginCharacterCheckPos < resultToAdjust.CompactTarget.Length) {
                    char cSource = resultToAdjust.CompactSource[sourceBeginCharacterCheckPos];
                    char cTarget = resultToAdjust.CompactTarget[targetBeginCharacterCheckPos];

                    if (cSource == cTarget)
                    {
                        if (resultToAdjust.SequentialContainLastPositionAnalyzed == -1
                            || resultToAdjust.SequentialContainLastPositionAnalyzed + 2 == detectedPos
                            || resultToAdjust.SequentialContainLastPositionAnalyzed + 1 == detectedPos)
                        {
                            if (resultToAdjust.PosOfSourceSequentialContainedInTarget[sourceCharPosition] != (byte)detectedPos)
                            {
                                resultToAdjust.PosOfSourceSequentialContainedInTarget[sourceCharPosition] = (byte)detectedPos;
                                resultToAdjust.CharactersSequentiallyContained = resultToAdjust.CharactersSequentiallyContained + 1;
                                resultToAdjust.SequentialContainLastPositionAnalyzed = detectedPos;
                                resultToAdjust.SequentialContainmentDetected = true;
                                hasContinuityForStrongMatch = true;
                            }
                        }
                    }
                }
                result = DetectedAspectCorrelationTypes.DistortedPartialPresence;
            }
            else
            {
                if (resultToAdjust.SequentialContainmentDetected == false && sourceBeginCharacterCheckPos >= 0 && targetBeginCharacterCheckPos >= 0 && sourceBeginCharacterCheckPos < resultToAdjust.CompactSource.Length && targetBeginCharacterCheckPos < resultToAdjust.CompactTarget.Length) {
                    char cSource = resultToAdjust.CompactSource[sourceBeginCharacterCheckPos];
                    char cTarget = resultToAdjust.CompactTarget[targetBeginCharacterCheckPos];
                    if (cSource == cTarget)
                    {
                        if (resultToAdjust.SequentialContainLastPositionAnalyzed == -1
                            || resultToAdjust.SequentialContainLastPositionAnalyzed + 2 == detectedPos
                            || resultToAdjust.SequentialContainLastPositionAnalyzed + 1 == detectedPos)
                        { 
                            if (resultToAdjust.PosOfSourceSequentialContainedInTarget[sourceCharPosition] != (byte)detectedPos)
                            {
                                resultToAdjust.PosOfSourceSequentialContainedInTarget[sourceCharPosition] = (byte)detectedPos;
                                resultToAdjust.CharactersSequentiallyContained = resultToAdjust.CharactersSequentiallyContained + 1;
                                resultToAdjust.SequentialContainLastPositionAnalyzed = detectedPos;
                                resultToAdjust.SequentialContainmentDetected = true;
                                hasContinuityForStrongMatch = true;
                            }
                        }
                    }
                }
                result = DetectedAspectCorrelationTypes.Isolated;
            }

            // For hits of the first source word in the first target word, ContainedAtStartDetected
            // follows whether this hit earned a sequential credit, so the value left is that of
            // the last such hit examined.
            if (isOnFirstSourceToken == true
                && targetTokenIndex == 0)
            {
                if (hasContinuityForStrongMatch == true)
                {
                    resultToAdjust.ContainedAtStartDetected = true;
                }
                else
                {
                    resultToAdjust.ContainedAtStartDetected = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Positional multipliers read only by GetReductionMultiplierBasedOnPositionDistortion.
        /// Index 3 is the 1.0 shared by several cases, so changing any entry shifts every case
        /// mapped to it.
        /// </summary>
        private static float[] positionalDistortionReductionMultipliers = new float[] {
            0.961f,
            0.901f,
            0.951f,
            1.0f,
            0.125f,
            0.4125f,
            0.7219f,
            0.5156f,
            0.0985f
        };
    }
}
