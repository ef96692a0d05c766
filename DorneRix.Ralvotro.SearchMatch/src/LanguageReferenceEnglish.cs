/*
 * Supplies English and United States culture settings to the generic reference set, and fills its
 * most frequent word and suffix lists with fixed uppercase entries. The base constructor loads the
 * word stream and, through InitializeMostFrequentWordsHashset, calls the GetMostFrequentWords
 * override before either constructor body here runs. So the word list is in place when its string
 * and hash sets are built. Both lists are built on the first call made while they are empty, then
 * kept in the base fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.SearchMatch
{
    public class LanguageReferenceEnglish : LanguageReferenceGeneric
    {
        /// <summary>
        /// Hashes with Globals.ValueHasherGeneric. The final true makes the load drop any stored
        /// word that carries a DomainId, so such a word gets no entry, no aspects and no
        /// short-phrase record.
        /// </summary>
        public LanguageReferenceEnglish(Stream setStream)
            : base(setStream, "English Language Knowledge-Base Reference Set", "EngLangKBRef1",
            
            new GeoLinguisticCulture(ThreeLetterISOLanguage.eng, ThreeLetterISOCountryRegion.usa, TwoLetterStateProvince.NotSet), 
            
            true)
        {          
        }

        /// <summary>
        /// A null setValueHasher falls back to Globals.ValueHasherGeneric; otherwise this matches
        /// the other constructor.
        /// </summary>
        public LanguageReferenceEnglish(Stream setStream, ValueHasher setValueHasher)
            : base(setStream, setValueHasher, "English Language Knowledge-Base Reference Set", "EngLangKBRef1",
            new GeoLinguisticCulture(ThreeLetterISOLanguage.eng, ThreeLetterISOCountryRegion.usa, TwoLetterStateProvince.NotSet),
            true)
        {
        }

        /// <summary>
        /// Runs from the base constructor, before this class's constructor body. It relies only on
        /// the base field, which its initializer has already created.
        /// </summary>
        public override ICollection <string> GetMostFrequentWords()
        {
            // The list is rebuilt only while empty. Later changes do not reach
            // MostFrequentWordsString or MostFrequentWordsInt, which are filled only during
            // construction.
            if (mostFrequentWords == null || mostFrequentWords.Count == 0)
            {
                List<string> mostFrequentWordsSet = new List<string>();
                mostFrequentWordsSet.Add("THE");
                mostFrequentWordsSet.Add("IS");
                mostFrequentWordsSet.Add("BE");
                mostFrequentWordsSet.Add("TO");
                mostFrequentWordsSet.Add("OF");
                mostFrequentWordsSet.Add("AND");
                mostFrequentWordsSet.Add("ARE");
                mostFrequentWordsSet.Add("A");
                mostFrequentWordsSet.Add("THAT");
                mostFrequentWordsSet.Add("HAVE");
                mostFrequentWordsSet.Add("I");
                mostFrequentWordsSet.Add("IN");
                mostFrequentWordsSet.Add("IT");
                mostFrequentWordsSet.Add("FOR");
                mostFrequentWordsSet.Add("WITH");
                mostFrequentWordsSet.Add("HE");
                mostFrequentWordsSet.Add("AS");
                mostFrequentWordsSet.Add("DO");
                mostFrequentWordsSet.Add("AT");
                mostFrequentWordsSet.Add("THIS");
                mostFrequentWordsSet.Add("BUT");
                mostFrequentWordsSet.Add("HIS");
                mostFrequentWordsSet.Add("BY");
                mostFrequentWordsSet.Add("FROM");
                mostFrequentWordsSet.Add("THEY");
                mostFrequentWordsSet.Add("WE");
                mostFrequentWordsSet.Add("SAY");
                mostFrequentWordsSet.Add("HER");
                mostFrequentWordsSet.Add("SHE");
                mostFrequentWordsSet.Add("OR");
                mostFrequentWordsSet.Add("AN");
                mostFrequentWordsSet.Add("WILL");
                mostFrequentWordsSet.Add("MY");
                mostFrequentWordsSet.Add("WOULD");
                mostFrequentWordsSet.Add("COULD");
                mostFrequentWordsSet.Add("SHOULD");
                mostFrequentWordsSet.Add("THERE");
                mostFrequentWordsSet.Add("THEIR");
                mostFrequentWordsSet.Add("WHAT");
                mostFrequentWordsSet.Add("SO");
                mostFrequentWordsSet.Add("IF");
                mostFrequentWordsSet.Add("ABOUT");
                mostFrequentWordsSet.Add("WHO");
                mostFrequentWordsSet.Add("WHICH");
                mostFrequentWordsSet.Add("GO");
                mostFrequentWordsSet.Add("ME");
                // Entries are uppercase with apostrophes removed, the same form the base class
                // gives words before hashing, so contractions appear as IVE and IM.
                mostFrequentWordsSet.Add("IVE");
                mostFrequentWordsSet.Add("IM");
                mostFrequentWordsSet.Add("WHEN");
                mostFrequentWordsSet.Add("CAN");
                mostFrequentWordsSet.Add("NO");
                mostFrequentWordsSet.Add("HIM");
                mostFrequentWordsSet.Add("YOU");
                mostFrequentWordsSet.Add("YOUR");
                mostFrequentWordsSet.Add("THEM");
                mostFrequentWordsSet.Add("THAN");
                mostFrequentWordsSet.Add("THEN");
                mostFrequentWordsSet.Add("ONLY");
                mostFrequentWordsSet.Add("ITS");
                mostFrequentWordsSet.Add("ALSO");
                mostFrequentWordsSet.Add("HOW");
                mostFrequentWordsSet.Add("OUR");
                mostFrequentWordsSet.Add("BECAUSE");
                mostFrequentWordsSet.Add("THESE");
                mostFrequentWordsSet.Add("INTO");
                mostFrequentWordsSet.Add("");
                // SetMostFrequentWords clears the base list and copies these entries into it; the
                // local list is not kept.
                SetMostFrequentWords(mostFrequentWordsSet);                
            }
            return mostFrequentWords;
        }

        /// <summary>
        /// Prefixes have no override here, so GetCommonWordPrefixes returns the base list, which
        /// stays empty unless SetCommonWordPrefixes fills it.
        /// </summary>
        public override ICollection <String> GetCommonWordSuffixes()
        {
            if (commonWordSuffixes == null || commonWordSuffixes.Count == 0)
            {
                List<string> commonWordSuffixesSet = new List<string>(25)
                {
                    "ACY",
                    "ANCE",
                    "ENCE",
                    "DOM",
                    "ISM",
                    "IST",
                    "ITY",
                    "MENT",
                    "NESS",
                    "SHIP",
                    "SION",
                    "TION",
                    "ING",
                    "IFY",
                    "ESQUE",
                    "IOUS",
                    "OUS",
                    "ISH",
                    "IVE",
                    "LESS",
                    "PLE",
                    "URE"
                };
                // Copies the entries into the base commonWordSuffixes field, which this call and
                // later calls return.
                SetCommonWordSuffixes(commonWordSuffixesSet);
            }
            return commonWordSuffixes;
        }
    }
}
