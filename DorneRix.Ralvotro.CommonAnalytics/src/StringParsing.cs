using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DorneRix.Ralvotro.CommonAnalytics.Compare;

namespace DorneRix.Ralvotro.CommonAnalytics
{
	/// <summary>
	/// Static text helpers that work on upper-case tokens and backslash-separated paths; none of
	/// them guard against a null input string.
	/// </summary>
	public static class StringParsing
	{
		public const char SpaceChar = ' ';
		public const char CommaChar = ',';

		public const string SpaceString = " ";
		public const string CommaString = ",";

		/// <summary>
		/// Upper-case stop words, filled lazily by LoadMostCommonTerms. Lookups are case-sensitive,
		/// so only upper-case tokens are ever filtered out.
		/// </summary>
		public static HashSet<string> mostCommonTerms;


		/// <summary>
		/// Builds alternative search strings from the typed text and the chosen item's name. The
		/// result can be empty and is never null; searchText and selectedItemName must not be null.
		/// </summary>
		public static ICollection<string> GenerateNewQueriesBasedOnQueryAndSelectedItem(string searchText, string selectedItemName, bool selItemIsEmail, bool selItemIsPerson)
		{
			List<string> newQueryCandidates = new List<string>();

			// Lazy load with no locking, so two first calls at the same time can both run
			// LoadMostCommonTerms.
			if (mostCommonTerms == null)
			{
				LoadMostCommonTerms();
			}

			// Splitting on space, comma, hyphen and full stop leaves empty entries for runs of
			// separators, and the loop below skips them.
			string[] searchTextTokenArray = searchText.Split(new[]{' ', ',', '-', '.'});
			List<string> srcTextTokensWithoutCommonOnes = new List<string>(searchTextTokenArray.Length);
			foreach (string searchTextToken in searchTextTokenArray)
			{
				if (!string.IsNullOrEmpty(searchTextToken))
				{
					if(!mostCommonTerms.Contains(searchTextToken))
					{
						srcTextTokensWithoutCommonOnes.Add(searchTextToken);
					}
				}
			}

			// Mail names carry their own marker tokens, which are stripped before the name is
			// tokenised and compared.
			if (selItemIsEmail)
			{
				selectedItemName = StringNormalization.StripEmailItemRelatedTokensFromString(selectedItemName);
			}

			string[] selItemNameTokenArray = selectedItemName.Split(new[]{' ', ',', '-', '.'});
			List<string> selItemNameTokenArrayWithoutCommonOnes = new List<string>(selItemNameTokenArray.Length);
			foreach (string selItemNameToken in selItemNameTokenArray)
			{
				if(!string.IsNullOrEmpty(selItemNameToken))
				{
					if(!mostCommonTerms.Contains(selItemNameToken))
					{
						selItemNameTokenArrayWithoutCommonOnes.Add(selItemNameToken);
					}
				}
			}

			// The comparison uses the full searchText and selectedItemName, not the filtered token
			// lists built above; those lists only feed the token counts tested below.
			var tokenCompareResults = RalvotroStringComparer.GetClosestCorrespondingTokensFromTarget(searchText, selectedItemName).ToList();
			List<string> compareModifiedTokens;
			if (tokenCompareResults.Count > 0)
			{
				compareModifiedTokens = new List<string>(tokenCompareResults.Count);
				// Here is where I work out the translations of the tokens.
				if (selItemIsPerson && tokenCompareResults != null && tokenCompareResults.Count > 0)
				{
					// This count is taken after empty tokens and stop words are removed, so "the
					// smith" counts as one word.
					if (srcTextTokensWithoutCommonOnes.Count == 1)
					{
						// Only one word was typed into the search box, but the end result looks like a person's human name, so here I take the 
						// highest score token and add both it and the exactly typed string together in a 2 token formatted string
						if (tokenCompareResults[0].Similarity >= 1
						    && selectedItemName.ToUpperInvariant() != tokenCompareResults[0].TargetToken)
						{
							newQueryCandidates.Add(selectedItemName);
						}
						else
						{
							newQueryCandidates.Add(tokenCompareResults[0].TargetToken);
							newQueryCandidates.Add(selectedItemName);
						}
					}
					else if (srcTextTokensWithoutCommonOnes.Count > 1)
					{
						// Every matched target token is kept here, whatever its similarity score.
						foreach (var aCompresTokenVar in tokenCompareResults)
						{
							compareModifiedTokens.Add(aCompresTokenVar.TargetToken);
						}
						if (compareModifiedTokens.Count > 0)
						{
							var twoTokenStyleName = StringComposition.ComposeStringFromTokens(compareModifiedTokens);
							// A candidate identical to the upper-cased typed text would repeat the
							// current search, so it is dropped.
							if (twoTokenStyleName != searchText.ToUpperInvariant())
							{
								newQueryCandidates.Add(twoTokenStyleName);
							}
						}
					}
				}
				else if (tokenCompareResults != null && tokenCompareResults.Count > 0)
				{
					// Consecutive results with the same target token are collapsed, so a target
					// matched by several source tokens is added once.
					string previousTargetTokenValue = string.Empty;
					foreach (TokenCompareResult aCompareResultToken in tokenCompareResults)
					{
						if (aCompareResultToken.TargetToken != previousTargetTokenValue)
						{
							// Exact matches (1) and near-misses (0.1 or below) are skipped; only
							// partial matches become corrections.
							if (aCompareResultToken.Similarity > .1 && aCompareResultToken.Similarity < 1)
							{
								// A source token of three characters or fewer is always kept; for
								// longer ones the target token must be at least three characters.
								if (aCompareResultToken.SourceToken.Length <= 3 || aCompareResultToken.TargetToken.Length >= 3)
								{
									compareModifiedTokens.Add(aCompareResultToken.TargetToken);
								}
							}
						}

						previousTargetTokenValue = aCompareResultToken.TargetToken;
					}

					if (compareModifiedTokens.Count > 0)
					{
						// When several words were typed, a single corrected token is not offered
						// as a query on its own.
						if (srcTextTokensWithoutCommonOnes.Count > 1 && compareModifiedTokens.Count < 2)
						{
							//We aren't interested in combining it with itself into one token.
						}
						else
							newQueryCandidates.Add(StringComposition.ComposeStringFromTokens(compareModifiedTokens));
					}
				}
			}

			return newQueryCandidates;
		}


		/// <summary>
		/// Adds to the existing set rather than replacing it, so calling it again does nothing new
		/// because HashSet ignores duplicates.
		/// </summary>
		public static void LoadMostCommonTerms()
		{
			if (mostCommonTerms == null)
			{
				mostCommonTerms = new HashSet<string>();
			}

			mostCommonTerms.Add("THE");
			mostCommonTerms.Add("IS");
			mostCommonTerms.Add("BE");
			mostCommonTerms.Add("TO");
			mostCommonTerms.Add("OF");
			mostCommonTerms.Add("AND");
			mostCommonTerms.Add("A");
			mostCommonTerms.Add("THAT");
			mostCommonTerms.Add("HAVE");
			mostCommonTerms.Add("I");
			mostCommonTerms.Add("IT");
			mostCommonTerms.Add("FOR");
			mostCommonTerms.Add("WITH");
			mostCommonTerms.Add("HE");
			mostCommonTerms.Add("AS");
			mostCommonTerms.Add("DO");
			mostCommonTerms.Add("AT");
			mostCommonTerms.Add("THIS");
			mostCommonTerms.Add("BUT");
			mostCommonTerms.Add("HIS");
			mostCommonTerms.Add("BY");
			mostCommonTerms.Add("FROM");
			mostCommonTerms.Add("THEY");
			mostCommonTerms.Add("WE");
			mostCommonTerms.Add("SAY");
			mostCommonTerms.Add("HER");
			mostCommonTerms.Add("SHE");
			mostCommonTerms.Add("OR");
			mostCommonTerms.Add("AN");
			mostCommonTerms.Add("WILL");
			mostCommonTerms.Add("MY");
			mostCommonTerms.Add("WOULD");
			mostCommonTerms.Add("COULD");
			mostCommonTerms.Add("SHOULD");
			mostCommonTerms.Add("THERE");
			mostCommonTerms.Add("THEIR");
			mostCommonTerms.Add("WHAT");
			mostCommonTerms.Add("SO");
			mostCommonTerms.Add("IF");
			mostCommonTerms.Add("ABOUT");
			mostCommonTerms.Add("WHO");
			mostCommonTerms.Add("WHICH");
			mostCommonTerms.Add("GO");
			mostCommonTerms.Add("ME");
			mostCommonTerms.Add("IVE");
			mostCommonTerms.Add("IM");
			mostCommonTerms.Add("WHEN");
			mostCommonTerms.Add("CAN");
			mostCommonTerms.Add("NO");
			mostCommonTerms.Add("HIM");
			mostCommonTerms.Add("YOU");
			mostCommonTerms.Add("YOUR");
			mostCommonTerms.Add("THEM");
			mostCommonTerms.Add("THAN");
			mostCommonTerms.Add("THEN");
			mostCommonTerms.Add("ONLY");
			mostCommonTerms.Add("ITS");
			mostCommonTerms.Add("ALSO");
			mostCommonTerms.Add("HOW");
			mostCommonTerms.Add("OUR");
			mostCommonTerms.Add("BECAUSE");
			mostCommonTerms.Add("THESE");
			mostCommonTerms.Add("INTO");
			mostCommonTerms.Add("â€“");
		}




		/// <summary>
		/// Extracts all of the relevant email address (and display name) path info -- from an email item name, for the purpose of searching for other emails.
		/// </summary>
		/// <code>
		/// Ex: 1.) "RE: [R:  <b>...</b> ]"; //* What you get back is the last bracketed part of the name.
		/// </code>
		public static string GetEmailInformationFromItemName(string emailName)
		{
			string emailInfo = null;
			int nextLeftBracketPos = 0;
			int previousPos = 0;

			// The name is only parsed when it contains an "[R:" or "[S:" marker; otherwise the
			// result is null.
			if (emailName.Contains("[R:") || emailName.Contains("[S:"))
			{
				// Steps forward through every "[" and keeps the last position found, so the result
				// is the text from the final bracket to the end.
				while (nextLeftBracketPos > -1)
				{
					if (previousPos + 1 < emailName.Length)
					{
						nextLeftBracketPos = emailName.IndexOf("[", previousPos + 1);
						if (nextLeftBracketPos > -1)
						{
							previousPos = nextLeftBracketPos; //Store the number before it's set back to -1
						}
					}
					else
						break;
				}

				// previousPos only moves past a "[" that is found; since the search starts at
				// previousPos + 1, a bracket in the first character is never the start.
				emailInfo = emailName.Substring(previousPos, emailName.Length - previousPos);
			}

			return emailInfo;
		}



		/// <summary>
		/// Returns the literal name of an object from the Ralvotro data store. Whether the request for it comes from client browser code or from server code, the context path contains the object's
		/// name only once -- even if the name's are repeated repeatedly at various levels of the hierarchy that contains it.
		/// </summary>
		/// <param name="contextPath"></param>
		/// <returns></returns>
		public static string ParseParentNameFromContextPath(string contextPath)
		{
			char slashChar = '\\';

			string[] pathElements = contextPath.Split(slashChar);
			// "A\B\C" returns "B". A path with no backslash returns itself.
			if (pathElements.Length > 1)
			{
				return pathElements[pathElements.Length - 2];
			}
			else
				return pathElements[0];
		}



		public static string ParseLastElementNameFromFileOrContextPath(string filePath)
		{
			var finalElementName = filePath;  //Start off by assuming there's no wack slahes to find.

			var finalElementNameStartIdx = -1;
			string aPathChar = string.Empty;
			// The loop stops before index 0, so a backslash in the first character is not counted
			// as a separator.
			for (int i = filePath.Length - 1; i > 0; i--)
			{
				aPathChar = filePath.Substring(i, 1);
				if (aPathChar == @"\")
				{
					finalElementNameStartIdx = i + 1;
					break;	//We've found it.
				}
			}

			if (finalElementNameStartIdx > -1)
			{
				finalElementName = filePath.Substring(finalElementNameStartIdx, filePath.Length - finalElementNameStartIdx);
			}

			return finalElementName;
		}



		public static string ParseParentDirectoryFromFileOrDirPath(string filePath)
		{
			string directoryNames = null;
			string aPathChar = string.Empty;
			var finalWackSlashPos = -1;
			// Returns null when there is no backslash; a path of "\x" gives an empty string.
			for (int i = filePath.Length - 1; i > -1; i--)
			{
				aPathChar = filePath.Substring(i, 1);
				if (aPathChar == @"\")
				{
					finalWackSlashPos = i;
					break;  //We've found the last slash. There's no further parent names to get.
				}
			}

			if (finalWackSlashPos > -1)
			{
				directoryNames = filePath.Substring(0, finalWackSlashPos);
			}

			return directoryNames;
		}



		public static string ParseAppendedNumericFromFileName(string fileName)
		{
			var foundFullStop = false;
			var fullStopLocation = -1;
			var foundUnderLine = false;
			var underLineLocation = -1;
			string aChar = null;
			// Scans backwards and stops at the last "_", so the "." kept is the first one after it.
			for (int i = fileName.Length - 1; i > -1; i--)
			{
				aChar = fileName.Substring(i, 1);
				if (aChar == ".")
				{
					foundFullStop = true;
					fullStopLocation = i;
					continue;
				}
				else if (aChar == "_")
				{
					foundUnderLine = true;
					underLineLocation = i + 1;
					break;
				}
			}

			// "report_12.pdf" gives "12". With no "." after the last "_" the result is null.
			if (underLineLocation > -1 && foundFullStop)
			{
				if (foundUnderLine && fullStopLocation > -1)
				{
					return fileName.Substring(underLineLocation, fullStopLocation - underLineLocation);
				}
			}

			return null;
		}




		public static string ParseObjectNameFromItsContextPath(string contextPath)
		{
			char slashChar = '\\';

			string[] pathElements = contextPath.Split(slashChar);
			// Split always returns at least one element, so the last element always exists.
			if (pathElements.Length > 0)
			{
				return pathElements[pathElements.Length - 1];
			}
			else
				return string.Empty;
		}



		public static string GetRootOfContextPath(string contextPath)
		{
			string rootName = string.Empty;
			char slashChar = '\\';

			string[] pathElements = contextPath.Split(slashChar);
			if (pathElements.Length > 0)
			{
				rootName = pathElements[0];
			}

			return rootName;
		}




		public static string ParseFileExtensionFromItemName(string itemName, bool ignoreExtensionLength, bool preserveCase)
		{
			const char fullStopChar = '.';
			var extensionName = string.Empty;

			var tokensOfItemName = itemName.Split(fullStopChar);
			if (tokensOfItemName.Length > 1)
			{
				// Unless ignoreExtensionLength is set, an extension longer than 6 characters gives
				// an empty string.
				if (!ignoreExtensionLength && tokensOfItemName[tokensOfItemName.Length - 1].Length <= 6)
				{
					if (!preserveCase)
						return tokensOfItemName[tokensOfItemName.Length - 1].ToUpperInvariant();
					else
						return tokensOfItemName[tokensOfItemName.Length - 1];
				}
				else if (ignoreExtensionLength)
				{
					if (!preserveCase)
						return tokensOfItemName[tokensOfItemName.Length - 1].ToUpperInvariant();
					else
						return tokensOfItemName[tokensOfItemName.Length - 1];
				}
			}

			return extensionName;
		}



		public static bool GetIsNamePrefix(string textToCheck)
		{
			// This is a whole-entry test: the input, wrapped in ", " and ",", must match one full
			// entry of the list, itself wrapped the same way.
			var commonNamePrefixesStr = "MR, MRS, MS, 1ST LT, ADM, ATTY, BROTHER, CAPT, CHIEF, CMDR, COL, DEAN, DR, DOCTOR, ELDER, FATHER, GEN, GOV, HON, LT COL, MAJ, MSGT, PRINCE, PROF, RABBI, REV";

			if ((", " + commonNamePrefixesStr + ",").Contains(", " + textToCheck.ToUpperInvariant().Replace(".", string.Empty).Replace("'", string.Empty).Replace("-", string.Empty) + ","))
				return true;

			return false;
		}


		public static bool GetIsNameSuffix(string textToCheck)
		{
			// The same whole-entry match as for prefixes.
			var commonNameSuffixesStr = "JUNIOR, SENIOR, JR, SR, II, III, IV, CPA, DDS, ESQ, JD, LLD, MD, PHD, RET, RN, DO, NURSE PRACTIONER";

			if ((", " + commonNameSuffixesStr + ",").Contains(", " + textToCheck.ToUpperInvariant().Replace(".", string.Empty).Replace("'", string.Empty).Replace("-", string.Empty) + ","))
				return true;

			return false;
		}





		/// <summary>
		/// For an empty string both slots stay null; for one character the second slot is null.
		/// </summary>
		public static string[] GetFirstAndLastLetterOfName(string textValue)
		{
			var firstAndLastLettersArray = new string[2];
			textValue = textValue.ToUpperInvariant();
			if (textValue.Length == 1)
			{
				firstAndLastLettersArray[0] = textValue; //There is no last letter, if there's only one character in the name.
			}
			else if (textValue.Length >= 2)
			{
				firstAndLastLettersArray[0] = textValue.Substring(0, 1);
				firstAndLastLettersArray[1] = textValue.Substring(textValue.Length - 1, 1);
			}

			return firstAndLastLettersArray;
		}
	}
}
