/*
 * Carries the result of a sample analysis as three separate lists of Sample objects, so a caller
 * can read high-frequency long texts, low-frequency short texts and other suspects independently.
 */
using System.Collections.Generic;

namespace DorneRix.Ralvotro.SearchMatch.Analysis
{
    /// <summary>
    /// Groups suspect samples by category; every list starts empty, never null.
    /// </summary>
    public class SampleAnalysisResult
    {
        public List<Sample> HighFrequencyLongTextSamples
        {
            get;
            set;
        }

        public List<Sample> LowFrequencyShortTextSamples
        {
            get;
            set;
        }

        public List<Sample> AdditionalSuspectSamples
        {
            get;
            set;
        }

        public SampleAnalysisResult()
        {
            // Each list reserves room for 100 samples up front; adding more only makes it grow,
            // with no cap.
            HighFrequencyLongTextSamples = new List<Sample>(100);
            LowFrequencyShortTextSamples = new List<Sample>(100);
            AdditionalSuspectSamples = new List<Sample>(100);
        }
    }

    
    
}
