/*
 * Builds every fixed-length tuple of digits below a given depth, for three-, four- and five-item
 * sets, and records each tuple's largest digit and digit sum. The constructor calls
 * GenerateComboSets once per set size. GenerateComboSets counts upward and keeps only the numbers
 * whose digits all lie below the depth. WriteComboSet turns each kept number into a ComboSet, and
 * SumSet then fills in its sum.
 */
using System;
using System.Collections.Generic;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.ClusterGeneration
{
    internal class CombinationSetGenerator
    {
        internal List<ComboSet> TwoItemSets { get; set; }

        internal List<ComboSet> ThreeItemSets { get; set; }

        internal List<ComboSet> FourItemSets { get; set; }

        internal List<ComboSet> FiveItemSets { get; set; }

        /// <summary>
        /// The depth array is read at index 2 for three-item sets and index 3 for four-item sets,
        /// so it needs at least four entries. Five-item sets always use depth 5, which gives 5^5 =
        /// 3125 sets.
        /// </summary>
        internal CombinationSetGenerator(int[] maxComboSetDepthsBySearchTermCount)
        {
            ThreeItemSets = new List<ComboSet>(100);

            FourItemSets = new List<ComboSet>(300);

            FiveItemSets = new List<ComboSet>(500);

            GenerateComboSets(maxComboSetDepthsBySearchTermCount[2], 3, ThreeItemSets);

            GenerateComboSets(maxComboSetDepthsBySearchTermCount[3], 4, FourItemSets);

            GenerateComboSets(5, 5, FiveItemSets);
        }

        internal void GenerateComboSets(int depth, int setSize, List<ComboSet> setToAddTo)
        {
            // Any exception ends generation quietly and keeps whatever was already added. A
            // setSize of 0 leaves calcNum empty, Convert.ToInt32 then throws, and nothing is
            // added.
            try
            {
                // calcNum repeats the depth digit setSize times to get an upper bound above every
                // valid tuple. For depth 3 and size 3 this gives 333, while the largest kept
                // number is 222.
                string calcNum = string.Empty;
                for (int i = 0; i < setSize; i++)
                {
                    calcNum = calcNum + depth.ToString();
                }

                for (int i = 0; i < (Convert.ToInt32(calcNum)); i++)
                {
                    int currentMaxNumeric = 0;
                    bool depthExceeded = false;
                    string tryNum = i.ToString();

                    foreach (char numChar in tryNum)
                    {
                        int numDigit = Convert.ToInt16(numChar.ToString());

                        // A number with any digit at or above depth is skipped, so the kept
                        // numbers are exactly the base-depth tuples. For depth 3, i = 12 is kept
                        // with max 2, and i = 13 is skipped.
                        if (numDigit >= depth)
                        {
                            depthExceeded = true;
                            break;
                        }
                        else if(numDigit > currentMaxNumeric)
                        {
                            currentMaxNumeric = numDigit;
                        }
                    }

                    if(!depthExceeded)
                    {
                        string zerosToPrepend = string.Empty;
                        // Leading zeros are put back because i.ToString drops them, so 12 becomes
                        // "012" for size 3. Zeros cannot change the max digit already found.
                        for(int j = 0; j < (setSize - tryNum.Length); j++)
                        {
                            zerosToPrepend = zerosToPrepend + "0";
                        }
                        tryNum = zerosToPrepend + tryNum;

                        this.WriteComboSet(tryNum, currentMaxNumeric, setSize, setToAddTo);
                    }    
                }

            }
            catch (Exception)
            {

            }
        }

        internal void WriteComboSet(string comboString, int maxNumeric, int setSize, List<ComboSet> setToAddTo)
        {
            ComboSet newCombo = new ComboSet(setSize);

            foreach (char comboDigit in comboString)
            {
                newCombo.SetOfNumbers.Add(Convert.ToInt16(comboDigit.ToString()) );
            }

            newCombo.MaxNumeric = (byte)maxNumeric;

            SumSet(newCombo);

            setToAddTo.Add(newCombo);
        }

        /// <summary>
        /// This adds onto the current NumericSum instead of resetting it, so it must run once per
        /// new set. For "012" the sum is 3.
        /// </summary>
        internal void SumSet(ComboSet combSet)
        {
            foreach (int elem in combSet.SetOfNumbers)
            {
                combSet.NumericSum = (byte)(combSet.NumericSum + (byte)elem);
            }
        }

        
    }
}
