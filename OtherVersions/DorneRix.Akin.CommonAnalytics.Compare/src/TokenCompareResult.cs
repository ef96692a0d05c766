/*
 * Holds the result of comparing a source token with a target token: a similarity score and an
 * IsContained flag.
 */
using DorneRix.Akin.CommonTypes;
using System;

namespace DorneRix.Akin.CommonAnalytics.Compare
{
    public class TokenCompareResult : ICompareResult
    {
        public float Similarity
        {
            get;
            set;
        }

        public String SourceToken
        {
            get;
            set;
        }

        public String TargetToken
        {
            get;
            set;
        }

        public Boolean IsContained
        {
            get;
            set;
        }

        /// <summary>
        /// The argument order is tokens first, then similarity and flag; every value can still be
        /// changed later through the public setters.
        /// </summary>
        public TokenCompareResult(String setSourceToken, String setTargetToken, float setSimilarity, Boolean setIsContained)
        {
            this.Similarity = setSimilarity;
            this.SourceToken = setSourceToken;
            this.TargetToken = setTargetToken;
            this.IsContained = setIsContained;
        }
    }
}
