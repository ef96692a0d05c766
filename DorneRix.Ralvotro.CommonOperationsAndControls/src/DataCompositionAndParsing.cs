/*
 * Turns free-text person entries into structured name parts and back. ParseNameForPersonItem
 * drives the flow: it parses the person's current value, copies the seven name slots onto the
 * item, rebuilds the display value with ComposePersonName, and returns phone and email tokens
 * found in the text as key/value pairs. The parser picks surname-first handling when the text has
 * a comma. Otherwise it makes a left-to-right positional guess that consults prefix and suffix
 * helpers and a first-name lookup through IDataAccess. ParseEmailParts separately splits an email
 * value into local and domain parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public static class DataCompositionAndParsing
    {
        /// <summary>
        /// Joins the non-empty parts in the order prefix, first, middle, three last names, suffix,
        /// each after a space; the final Trim drops the leading space left when there is no prefix.
        /// Example: FirstName "Ann" and LastName "Lee" build " Ann Lee", returned as "Ann Lee".
        /// </summary>
        public static string ComposePersonName(PersonItem person)
        {
            string newValue = string.Empty;
            if (!string.IsNullOrEmpty(person.Prefix))
            {
                newValue += person.Prefix;
            }
            if (!string.IsNullOrEmpty(person.FirstName))
            {
                newValue += " " + person.FirstName;
            }
            if (!string.IsNullOrEmpty(person.MiddleName))
            {
                newValue += " " + person.MiddleName;
            }
            if (!string.IsNullOrEmpty(person.LastName))
            {
                newValue += " " + person.LastName;
            }
            if (!string.IsNullOrEmpty(person.LastName2))
            {
                newValue += " " + person.LastName2;
            }
            if (!string.IsNullOrEmpty(person.LastName3))
            {
                newValue += " " + person.LastName3;
            }
            if (!string.IsNullOrEmpty(person.Suffix))
            {
                newValue += " " + person.Suffix;
            }

            return newValue.Trim();
        }

        /// <summary>
        /// Overwrites all seven name fields, even with empty strings, and replaces CurrentValue
        /// with the recomposed name, so phone and email tokens no longer appear in it.
        /// </summary>
        public static ICollection<KeyValuePair<string,string>> ParseNameForPersonItem(PersonItem person, IDataAccess dataAccess)
        {
            var nameParts = ParsePersonNameEnglishGeneric(person.CurrentValue, dataAccess);
            person.Prefix = nameParts[0];
            person.FirstName = nameParts[1];
            person.MiddleName = nameParts[2];
            person.LastName = nameParts[3];
            person.LastName2 = nameParts[4];
            person.LastName3 = nameParts[5];
            person.Suffix = nameParts[6];
            var name = ComposePersonName(person);
            person.CurrentValue = name;
            // Capacity 2 is only a starting size: up to four pairs come back, and keys repeat when
            // two phones or two emails were found.
            var contactItems = new List<KeyValuePair<string,string>>(2);
            if (!string.IsNullOrEmpty(nameParts[7]))
            {
                var phoneContact = new KeyValuePair<string, string>("PhoneNumber",nameParts[7]);
                contactItems.Add(phoneContact);
            }
            if (!string.IsNullOrEmpty(nameParts[8]))
            {
                var phoneContact = new KeyValuePair<string, string>("PhoneNumber",nameParts[8]);
                contactItems.Add(phoneContact);
            }

            if (!string.IsNullOrEmpty(nameParts[9]))
            {
                var emailContact = new KeyValuePair<string, string>("EmailAddress",nameParts[9]);
                contactItems.Add(emailContact);
            }
            if (!string.IsNullOrEmpty(nameParts[10]))
            {
                var emailContact = new KeyValuePair<string, string>("EmailAddress",nameParts[10]);
                contactItems.Add(emailContact);
            }

            return contactItems;
        }

        /// <summary>
        /// This returns certain parts of a name based on some assumptions...
        /// 
        /// Returns name split in these 11 indices of the retuned string[]
        /// [0]: Prefix, 
        /// [1]: First Name, 
        /// [2]: Middle Name,
        /// [3]: Last Name, 
        /// [4]: Second Last Name, 
        /// [5]: Third Last Name, 
        /// [6]: Suffix,
        /// [7]: SuspectPhoneNumber1
        /// [8]: SuspectPhoneNumber2
        /// [9]: SuspectEmail1
        /// [10]: SuspectEmail2
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataAccess"></param>
        /// <returns></returns>
        public static string[] ParsePersonNameEnglishGeneric(string name, IDataAccess dataAccess)
        {
            var possiblePhones = new List<string>(2);
            var possibleEmails = new List<string>(2);
            var retName = new[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
            bool isPreSorted = false;
            // A comma selects surname-first parsing. Adding a space after each comma makes the
            // split yield an empty entry there, which marks the boundary between surnames and
            // given names. Example: "Lee,Ann" becomes "Lee, Ann" and splits into "Lee", "", "Ann".
            if(name.Contains(",")) { isPreSorted = true; name = name.Replace(",", ", "); }
            // Two passes collapse runs of up to four spaces into one; a run of five ends as two
            // and yields an extra empty entry.
            name = name.Replace("  ", " ").Replace("  ", " ");
            var nameParts = name.Split(new[]{' ', ','});
            int i = 0;
            int yCount = 0;
            int zCount = 0;
            var nameList = new List<string>(nameParts.Length);
            foreach (var nameItem in nameParts)
            {
                bool isAllNumeric = false;
                bool isEmail = false;
                // In comma mode an empty entry is never taken as a phone, so the comma marker
                // stays among the name parts.
                if (StringIdentification.StringIsAllNumericOrSpecialCharacter(nameItem) && (nameItem.Length > 0 || !isPreSorted)) { isAllNumeric = true; } // Phone number (possibly)
                if (nameItem.Contains("@")) { isEmail = true;}                                                    // Email (possibly)
                // An entry with both flags set goes to both the phone and the email list.
                if (!isAllNumeric && !isEmail)
                {
                    nameList.Add(nameItem);
                }
                else
                {
                    if (isAllNumeric) { possiblePhones.Add(nameItem);}
                    if (isEmail) { possibleEmails.Add(nameItem); }
                }
            }

            // Runs only when some entry was removed as a phone or email. Only the first two of
            // each kind are kept in slots 7 to 10; further ones are dropped.
            if (nameList.Count < nameParts.Length)
            {
                nameParts = new string[nameList.Count];
                foreach (var nameItem in nameList)
                {
                    nameParts[i] = nameItem;
                    i++;
                }

                if (possiblePhones.Count > 0)
                {
                    retName[7] = possiblePhones[0];
                    if (possiblePhones.Count > 1)
                    {
                        retName[8] = possiblePhones[1];
                    }
                }

                if (possibleEmails.Count > 0)
                {
                    retName[9] = possibleEmails[0];
                    if (possibleEmails.Count > 1)
                    {
                        retName[10] = possibleEmails[1];
                    }
                }
            }

            int j = 0;
            // Entries before the first empty marker are surnames filling slots 3, 4 and 5; a
            // fourth one is counted but dropped. Example: "Smith Jones, John Paul" gives last
            // names Smith and Jones, first name John and middle name Paul, if no prefix or suffix
            // is detected.
            if (isPreSorted)
            {
                bool skipToNextIndex = false;
                for (i = 0; i < nameParts.Length; i++)
                {
                    bool skipNamePart = false;
                    var namePart = nameParts[i];
                    // Empty entries are skipped; once one is seen, every later entry is treated as
                    // a given-name part.
                    if (namePart == string.Empty)
                    {
                        skipNamePart = true;
                        skipToNextIndex = true;
                    }

                    if (!skipToNextIndex && !skipNamePart)
                    {
                        if (zCount < 3)
                        {
                            retName[zCount + 3] = namePart;
                        }

                        zCount++;
                    }
                    else if(!skipNamePart)
                    {
                        // Try to contibute to First Name
                        bool isPrefix = false;
                        bool isSuffix = false;
                        // The first entry after the marker is always the first name; the second is
                        // the middle name unless the helpers report it as a prefix or suffix, in
                        // which case it is appended to those slots instead.
                        if (yCount == 0)
                        {
                            retName[yCount + 1] = namePart;
                        }
                        else if (yCount == 1)
                        {
                            isPrefix = StringParsing.GetIsNamePrefix(namePart);
                            isSuffix = StringParsing.GetIsNameSuffix(namePart);
                            if (!isPrefix && !isSuffix)
                            {
                                retName[yCount + 1] = namePart;
                            }
                            else
                            {
                                if (isPrefix)
                                {
                                    retName[0] += " " + namePart;
                                    retName[0] = retName[0].Trim();
                                }

                                if (isSuffix)
                                {
                                    retName[6] += " " + namePart;
                                    retName[6] = retName[6].Trim();
                                }
                            }
                        }
                        else if (yCount > 1)
                        {
                            // The third entry after the marker is only checked as prefix or suffix
                            // and ends the loop either way, so anything after it is ignored.
                            isPrefix = StringParsing.GetIsNamePrefix(namePart);
                            isSuffix = StringParsing.GetIsNameSuffix(namePart);
                            if (isPrefix)
                            {
                                retName[0] += " " + namePart;
                                retName[0] = retName[0].Trim();
                            }

                            if (!isSuffix)
                            {
                                break;
                            }

                            retName[6] += " " + namePart;
                            retName[6] = retName[6].Trim();

                            break;
                        }
                        yCount++;
                    }
                }
            }
            // Skip pre-work and try using the whole thing (disjointed or not) as a name for starters at index 1 which is FirstName 
            else if(nameParts.Length > 0)
            {
                // Without a comma, parts are read left to right and a leading prefix shifts every
                // position by one through j. The branch is skipped when every entry was taken as a
                // phone or email.
                var isPrefix = StringParsing.GetIsNamePrefix(nameParts[0]);
                bool skipSubsectionAssignedToLastName = false;
                if (!isPrefix)
                {
                    j = 0;
                }
                else
                {
                    j = 1;
                    retName[0] = nameParts[0];                      // prefix
                }

                if (j < nameParts.Length)
                {
                    retName[1] = nameParts[j];                      // first name
                }

                if (j + 1 < nameParts.Length)
                {
                    // if the name is only 2 sections and the 2nd section is a suffix...
                    // OR if the name it is 3 sections and the 3rd section is a suffix
                    if (j + 2 >= nameParts.Length || StringParsing.GetIsNameSuffix(nameParts[j + 2]))
                    {
                        retName[3] = nameParts[j + 1];              // surname/last name  
                        if (j + 2 < nameParts.Length)               
                        {
                            retName[6] = nameParts[j + 2];          // suffix
                        }
                        // Early return: with two parts, or three ending in a suffix, any parts
                        // after the suffix are ignored. Example: "John Smith Jr." gives first name
                        // John, last name Smith and suffix "Jr." if the helper treats it as a
                        // suffix.
                        return retName;
                    }

                    // A single letter once periods are removed, such as "Q.", is a middle initial;
                    // otherwise the data access lookup decides between a middle name and a last
                    // name.
                    if (nameParts[j + 1].Replace(".", string.Empty).Length == 1)
                    {
                        retName[2] = nameParts[j + 1];              // middle name/initial
                    }
                    else if(dataAccess.GetIsFirstNameUSA(nameParts[j+1]))
                    {
                        retName[2] = nameParts[j + 1];              // middle name/initial
                    }
                    else
                    {
                        retName[3] = nameParts[j + 1];              // surname/last name
                        // With the second part taken as a surname, each later part moves one slot
                        // along. Example: in "John Garcia Lopez", with Garcia not reported as a
                        // first name, the last names are Garcia and Lopez.
                        skipSubsectionAssignedToLastName = true;
                    }

                    if (j + 2 < nameParts.Length)
                    {
                        if (!skipSubsectionAssignedToLastName)
                        {
                            retName[3] = nameParts[j + 2];          // surname/last name  
                        }
                        else
                        {
                            retName[4] = nameParts[j + 2];          // 2nd surname/last name
                        }


                        if (j + 3 < nameParts.Length)
                        {
                            // The fourth part becomes the suffix, or the next surname slot (4, or
                            // 5 when shifted).
                            bool is3rdSectionSuffix = StringParsing.GetIsNameSuffix(nameParts[j + 3]);
                            if (!is3rdSectionSuffix)
                            {
                                if (!skipSubsectionAssignedToLastName)
                                {
                                    retName[4] = nameParts[j+3];    // 2nd surname/last name  
                                }
                                else
                                {
                                    retName[5] = nameParts[j + 3];  // 3rd surname/last name 
                                }
                            }
                            else
                            {
                                retName[6] = nameParts[j+3];        // suffix 
                            }

                            // If the fourth part was a suffix, a fifth part becomes the third last
                            // name. Otherwise the fifth is a suffix when the helper says so, and
                            // else the third last name, or the suffix slot once the shift has used
                            // every surname slot.
                            if (j + 4 < nameParts.Length)
                            {
                                if (!is3rdSectionSuffix)
                                {
                                    is3rdSectionSuffix = StringParsing.GetIsNameSuffix(nameParts[j + 4]);
                                    if (!is3rdSectionSuffix)
                                    {
                                        if (!skipSubsectionAssignedToLastName)
                                        {
                                            retName[5] = nameParts[j + 4];  // 3rd surname/last name 
                                        }
                                        else
                                        {
                                            retName[6] = nameParts[j + 4];  // suffix 
                                        }
                                    }
                                    else
                                    {
                                        retName[6] = nameParts[j + 4]; // suffix
                                    }
                                }
                                else
                                {
                                    retName[5] = nameParts[j + 4]; // 3rd surname/last name
                                }

                                if (j + 5 < nameParts.Length && j+5 < nameParts.Length)
                                {
                                    // A sixth part always goes to the suffix slot, replacing what
                                    // was there; parts after it are ignored.
                                    retName[6] = nameParts[j+5];        // suffix || There shouldn't be any above this
                                }
                            }
                        }
                    }
                }
            }

            return retName;
        }

        public static void ParsePhoneParts(PhoneNumberItem phoneItem)
        {
            int len = phoneItem.PhoneNumber.Length;
        }

        public static void ParseEmailParts(EmailAddressItem emailAddr)
        {
            // Fields are set only when the value holds exactly one '@'; with none or several,
            // LocalPart and DomainPart keep their earlier values. Example: "x@y" gives "x" and
            // "y".
            var possibleSplitParts = emailAddr.CurrentValue.Split(new [] { '@' });
            if (possibleSplitParts.Length == 2)
            {
                emailAddr.LocalPart = possibleSplitParts[0];
                emailAddr.DomainPart = possibleSplitParts[1];
            }
        }
    }
}
