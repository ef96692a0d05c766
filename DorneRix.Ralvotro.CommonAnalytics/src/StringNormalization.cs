/*
 * Rewrites strings such as file names and mail subjects into forms suited for comparison and
 * display. NormalizeStringForGenericCompare chains three steps: NormalizeTextualFragmentation
 * rejoins letters spelled out with separators, RemoveFileExtension drops a trailing extension, and
 * a character pass turns punctuation into single spaces and strips symbols. The remaining methods
 * each work on their own: token deduplication, symbol stripping, title casing that keeps
 * extensions lowercase, and removal of mail reply and forward markers.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;

namespace DorneRix.Ralvotro.CommonAnalytics
{
	public static class StringNormalization
	{
		#region Internal Constants

		private const string BlankSpace = " ";
		private const char BlankSpaceChar = ' ';
		private const char BackSlashChar = '\\';
		private const char ForwardSlashChar = '/';
		private const char PeriodChar = '.';
		private const char HyphenChar = '-';

		#endregion


		#region Static Methods


		#region Genericized

		/// <summary>
		/// The order matters. Fragmentation runs first because it looks for the '_', '-' and space
		/// separators that the character pass rewrites. Extension removal needs the periods still
		/// in place.
		/// </summary>
		public static string NormalizeStringForGenericCompare(string stringToNormalize)
		{
			string charsToNormalize = ":-_.,\\/";
			string charsToStrip = "[]!~@#$%^&*()=+?><;`'\"";

			//--Normalize textual fragmentation (split words).
			stringToNormalize = NormalizeTextualFragmentation(stringToNormalize);

			//--Remove any file extensions from the string.
			stringToNormalize = RemoveFileExtension(stringToNormalize);

			//--Replace some characters with Spaces and strip others.
			StringBuilder sb = new StringBuilder(stringToNormalize.Length);
			string currChr = string.Empty;
			string prevChr = string.Empty;

			for (int ii = 0; ii < stringToNormalize.Length; ii++)
			{
				currChr = stringToNormalize.Substring(ii, 1);

				// A normalizing character becomes a space, or is dropped when it is last or
				// followed by a space. For example, "a-b" gives "a b" and "a, b" gives "a b".
				if (charsToNormalize.Contains(currChr))
				{
					if (ii + 1 == stringToNormalize.Length || stringToNormalize.Substring(ii + 1, 1) == BlankSpace)
					{
						currChr = string.Empty;
					}
					else
					{
						currChr = BlankSpace;
					}
				}

				if (charsToStrip.Contains(currChr))
				{
					currChr = string.Empty;
				}

				if (currChr == BlankSpace && prevChr == BlankSpace)
				{
					currChr = string.Empty;
				}

				sb.Append(currChr);
				prevChr = currChr;
			}

			return sb.ToString().Trim();
		}

		/// <summary>
		/// Splits on '.', rejoins every piece but the last, and keeps the last piece only when it
		/// has at least four characters and contains a space. Example: "Report.final.pdf" gives
		/// "Report final". A space is inserted only after a piece longer than one character, so
		/// "A.B.doc" gives "AB".
		/// </summary>
		public static string RemoveFileExtension(string stringValue)
		{
			char stringSplitChr = PeriodChar;
			StringBuilder sb = new StringBuilder(stringValue.Length);
			string[] toks = stringValue.Split(stringSplitChr);

			// A string with no period, or one starting with a period such as ".gitignore", is
			// returned unchanged.
			if (toks.Length > 1 && !string.IsNullOrEmpty(toks[0]))
			{
				for (int ii = 0; ii < toks.Length - 1; ii++)
				{
					if (ii > 0 && toks[ii - 1].Length > 1)
					{
						sb.Append(" ");
					}

					sb.Append(toks[ii]);
				}

				if (toks[toks.Length - 1].Length >= 4 && toks[toks.Length - 1].Contains(BlankSpace))
				{
					if (toks.Length > 1)
					{
						sb.Append(stringSplitChr);
					}

					sb.Append(toks[toks.Length - 1]);
				}
			}
			else
			{
				return stringValue;
			}

			return sb.ToString();
		}

		//--Example: MyDocument_V12_1506051424_V12_Final => MyDocument V12 1506051424 Final
		public static string DeduplicateTokensInString(string stringToDedupe)
		{
			// Each separator becomes one space in the output. A token whose upper-cased hash code
			// was already seen is dropped, so the first occurrence is kept.
			char[] stringSplitChr = new char[] { ' ', '_', '.', '-', '(', ')', '\\', '/', '?', ':', ';' };
			StringBuilder sb = new StringBuilder(stringToDedupe.Length);
			string[] toks = stringToDedupe.Split(stringSplitChr);
			HashSet<int> seenTokenHashes = new HashSet<int>();

			for (int ii = 0; ii < toks.Length; ii++)
			{
				bool dupe = false;
				int tokenHash = toks[ii].ToUpper().GetHashCode();

				if (ii > 0 && seenTokenHashes.Contains(tokenHash))
				{
					dupe = true;
				}

				if (!dupe)
				{
					sb.Append(toks[ii] + " ");
					seenTokenHashes.Add(tokenHash);
				}
			}

			return sb.ToString().TrimEnd();
		}

		#endregion


		#region English

		public static string RemoveNonAlphabeticCharacters(string inputString)
		{
			// Letters, digits, spaces, commas and quotes pass through unchanged. '-' and '_'
			// become spaces and the listed symbols are removed, so "a-b(c)" gives "a bc".
			string charsToStrip = ".()!%$#@*^=+/\\|}{[]:;";
			string charsToBecomeBlankSpace = "-_";
			StringBuilder sb = new StringBuilder(inputString.Length);
			string currentChar = null;
			bool bStrip = false;
			bool bArtificialBlankSpace = false;

			//--Step 01:) Replace the unwanted characters.
			for (int ii = 0; ii < inputString.Length; ii++)
			{
				bStrip = false;
				bArtificialBlankSpace = false;
				currentChar = inputString.Substring(ii, 1);

				if (charsToBecomeBlankSpace.Contains(currentChar))
				{
					bArtificialBlankSpace = true;
				}
				else if (charsToStrip.Contains(currentChar))
				{
					bStrip = true;
				}

				if (!bStrip && !bArtificialBlankSpace)
				{
					sb.Append(currentChar);
				}
				else if (bArtificialBlankSpace)
				{
					sb.Append(BlankSpace);
				}
			}

			return sb.ToString();
		}

		//-->	README: http://en.wikipedia.org/wiki/Letter_case, http://en.wikipedia.org/wiki/Capitalized_name
		public static string NormalizeToTitleCaseLongString(string text)
		{
			// Tokens are split on single spaces and empty ones are skipped, so runs of spaces
			// shrink to one. Only in the last token is the text after the first period lowercased,
			// so "my report.PDF" gives "My Report.pdf".
			if (!string.IsNullOrEmpty(text))
			{
				string[] tokens = text.Split(BlankSpaceChar);
				StringBuilder sb = new StringBuilder(text.Length);

				for (int ii = 0; ii < tokens.Length; ii++)
				{
					if (!string.IsNullOrEmpty(tokens[ii]))
					{
						if (ii == tokens.Length - 1)//--Make sure we don't mess with the file extension.
						{
							if (tokens[ii].Length > 0)
							{
								int periodIdx = tokens[ii].IndexOf(PeriodChar);

								if (periodIdx > -1)
								{
									if (tokens[ii].Length > periodIdx + 1)
									{
										int extIdxStart = periodIdx + 1;
										string tokenNoExt = tokens[ii].Substring(0, extIdxStart);
										string tokenExtOnly = tokens[ii].Substring(extIdxStart, tokens[ii].Length - extIdxStart).ToLowerInvariant();

										sb.Append(NormalizeToTitleCaseSpecialForSingleToken(tokenNoExt) + tokenExtOnly + BlankSpaceChar);
									}
									else
									{
										sb.Append(NormalizeToTitleCaseSpecialForSingleToken(tokens[ii]) + BlankSpaceChar);
									}
								}
								else
								{
									sb.Append(NormalizeToTitleCaseSpecialForSingleToken(tokens[ii]) + BlankSpaceChar);
								}
							}
							else
							{
								sb.Append(NormalizeToTitleCaseSpecialForSingleToken(tokens[ii]) + BlankSpaceChar);
							}
						}
						else
						{
							sb.Append(NormalizeToTitleCaseSpecialForSingleToken(tokens[ii]) + BlankSpaceChar);
						}
					}
				}

				return sb.ToString().Trim();
			}

			return string.Empty;
		}

		/// <summary>
		/// Upper-cases the first character when it is lowercase, and every character that follows
		/// '-', '.', ',' or '_'. Other characters are kept as they are, so "e-mail_x" gives
		/// "E-Mail_X". prevChr starts as '|', which is not in that set.
		/// </summary>
		public static string NormalizeToTitleCaseSpecialForSingleToken(string token)
		{
			StringBuilder sb = new StringBuilder(token.Length);
			int charIdx = 0;
			char prevChr = '|';

			foreach (char cc in token)
			{
				if ((charIdx == 0 && Char.IsLower(cc)) || ("-.,_".Contains(prevChr)))
				{
					sb.Append(cc.ToString().ToUpperInvariant());
				}
				else
				{
					sb.Append(cc);
				}

				prevChr = cc;
				charIdx++;
			}

			return sb.ToString();
		}

		/// <summary>
		/// Finds words spelled with one repeated separator between letters and drops those
		/// separators. A run starts at a letter that has letters at offsets 2 and 4 and the same
		/// space, '_' or '-' at offsets 1, 3 and 5. The inner loop then steps through every second
		/// position from offset 5 while that position holds the separator, and skipIdx marks where
		/// the run ends.
		/// </summary>
		public static string NormalizeTextualFragmentation(string inputString)
		{
			StringBuilder sb = new StringBuilder(inputString.Length);
			string splitChars = BlankSpace + ",_,-,";
			int skipIdx = -1;
			string separator = string.Empty;
			string currChar = string.Empty;

			//--Format should start like this:
			//--T_e_s_t_ _F_i_l_e.pdf
			for (int ii = 0; ii < inputString.Length; ii++)
			{
				currChar = inputString.Substring(ii, 1);

				if (Char.IsLetter(currChar, 0) && ii + 5 < inputString.Length && skipIdx == -1)
				{
					var c1 = inputString.Substring(ii + 1, 1);
					var u1 = inputString.Substring(ii + 2, 1);
					var c2 = inputString.Substring(ii + 3, 1);
					var u2 = inputString.Substring(ii + 4, 1);
					var c3 = inputString.Substring(ii + 5, 1);

					if (Char.IsLetter(u1, 0) && Char.IsLetter(u2, 0) && splitChars.Contains(c1 + ",")
						&& splitChars.Contains(c2 + ",") && splitChars.Contains(c3) && c1 == c2 && c2 == c3)
					{
						separator = c1;
						string charAtSeparatorPos = string.Empty;

						// Example: in "T_e_s_t_ _F_i_l_e.pdf", '_' fills each odd index up to 15,
						// so skipIdx becomes 17 at the period. Those underscores are dropped and
						// the space is kept, giving "Test File.pdf".
						for (int jj = ii + 5; jj < inputString.Length; jj += 2)
						{
							charAtSeparatorPos = inputString.Substring(jj, 1);

							if (charAtSeparatorPos != separator)
							{
								skipIdx = jj;
								break;
							}
							else if (jj == inputString.Length - 1)
							{
								skipIdx = jj;
							}
						}
					}
				}

				// Outside a run, or once ii reaches skipIdx, the character is kept and the run
				// state is cleared so that a later run can start.
				if (skipIdx == -1 || ii >= skipIdx)
				{
					sb.Append(currChar);
					skipIdx = -1;
					separator = string.Empty;
				}
				else if (currChar != separator)
				{
					sb.Append(currChar);
				}
			}

			string result = sb.ToString();

			// This method only removes characters, so a result no shorter than the input means no
			// run was found, and the original is returned.
			if (result.Length < inputString.Length)
			{
				inputString = result;
			}

			return inputString;
		}

		#endregion


		#region Mail Messages

		/// <summary>
		/// Cuts the string at its last '[', ignoring one at index 0 because the search starts at
		/// index 1. It then removes the listed reply, forward and cancel markers wherever they
		/// occur, deletes every hyphen and trims. Example: "RE: Budget - Q3 [EXT]" gives "Budget
		/// Q3", with a double space left where the hyphen was.
		/// </summary>
		public static string StripEmailItemRelatedTokensFromString(string emailName)
		{
			int bracketIdx = 0;
			int lastIdx = 0;

			while (bracketIdx > -1)
			{
				if (lastIdx + 1 >= emailName.Length)
				{
					break;
				}
				else
				{
					bracketIdx = emailName.IndexOf("[", lastIdx + 1);

					if (bracketIdx > -1)
					{
						lastIdx = bracketIdx;
					}
				}
			}

			string outcome = emailName;

			if (lastIdx > 0)
			{
				outcome = emailName.Substring(0, lastIdx);
			}

			outcome = outcome.Replace("RE:", string.Empty).Replace("Re:", string.Empty).Replace("re:", string.Empty)
				.Replace("FW:", string.Empty).Replace("Fw:", string.Empty).Replace("fw:", string.Empty)
				.Replace("Automatic Reply:", string.Empty).Replace("AUTOMATIC REPLY:", string.Empty)
				.Replace("automatic reply:", string.Empty)
				.Replace("Canceled:", string.Empty)
				.Replace("Cancelled:", string.Empty)
				.Replace("-", string.Empty).Trim();

			return outcome;
		}

		#endregion

		#endregion
	}
}
