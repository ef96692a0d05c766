/*
 * Wraps one FuzzyRelevanceTypesBuiltIn value as an IFuzzyRelevanceType and reports that enum
 * value's name as the relevance type name.
 */
using System;
using DorneRix.Ralvotro.ProcessManagement;

namespace DorneRix.Ralvotro.SearchMatch
{
    public class RalvotroFuzzyRelevanceType : IFuzzyRelevanceType
    {
        private FuzzyRelevanceTypesBuiltIn relevanceType;

        public String RelevanceTypeName
        {
            get
            {
                return relevanceType.ToString();
            }
        }

        public RalvotroFuzzyRelevanceType(FuzzyRelevanceTypesBuiltIn setRelevanceType)
        {
            relevanceType = setRelevanceType;
        }
    }
}
