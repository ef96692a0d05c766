/*
 * Static string helpers that reverse text, look up month names in fixed upper-case lists, reduce
 * email address text to keywords, adjust capitalisation, strip characters, rewrite and trim
 * backslash-delimited context paths, and sort and dedupe keyword lists. Two further methods turn a
 * string into a pipe-separated list of XORed byte values and back, and one writes exactly what the
 * other reads. The methods share no state beyond the month lists and constants.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace DorneRix.Ralvotro.CommonAnalytics
{
	public static class StringTransformation
	{

		/// <summary>
		/// Builds the reversal char by char from the end; null and empty both give an empty string,
		/// so callers never get null back.
		/// </summary>
		public static string ReverseString(string str)
		{
			if (string.IsNullOrEmpty(str))
				return string.Empty;

			{
				var reversed = new StringBuilder(str.Length);

				for (var i = str.Length - 1; i >= 0; i--)
				{
					reversed.Append(str[i]);
				}

				return reversed.ToString();
			}
		}



		/// <summary>
		/// The single space that ToProperTitleCase splits on and joins with.
		/// </summary>
		private static char BlankSpaceChar = ' ';
		/// <summary>
		/// Months in calendar order and upper case, because lookups use exact, case-sensitive
		/// equality after the input is upper-cased.
		/// </summary>
		public static List<string> MonthsFullNames = new List<string>()
		{
			"JANUARY", 
			"FEBRUARY", 
			"MARCH", 
			"APRIL", 
			"MAY", 
			"JUNE", 
			"JULY",
			"AUGUST", 
			"SEPTEMBER", 
			"OCTOBER", 
			"NOVEMBER", 
			"DECEMBER"
		};


		/// <summary>
		/// Three-letter forms in the same order; MAY is in both lists.
		/// </summary>
		public static List<string> MonthsShortNames = new List<string>()
		{
			"JAN", 
			"FEB", 
			"MAR", 
			"APR", 
			"MAY", 
			"JUN", 
			"JUL", 
			"AUG", 
			"SEP", 
			"OCT", 
			"NOV", 
			"DEC"
		};



		/// <summary>
		/// Returns the matching upper-case list entry, or null when nothing matches; for example
		/// "jan" gives "JAN" and "january" gives "JANUARY". A null input throws on
		/// ToUpperInvariant.
		/// </summary>
		public static string ConvertMonthNameToNumeric(string monthName)
		{
			monthName = monthName.ToUpperInvariant();
			var monthNumericName = string.Empty;
			if (monthName != "MAY" && monthName.Length <= 3)
			{
				monthNumericName = ConvertShortMonthNameToNumeric(monthName);
			}
			else
			{
				//The full name MAY -- is the stumbling block point -- since it also happens to be an abbreviation.
				monthNumericName = MonthsFullNames.Find(item => item == monthName);
			}

			return monthNumericName;
		}




		/// <summary>
		/// Names longer than three letters go to ConvertMonthNameToNumeric, which sends them
		/// straight to the full-name list, so the two methods call each other at most once.
		/// </summary>
		public static string ConvertShortMonthNameToNumeric(string shortMonthName)
		{
			shortMonthName = shortMonthName.ToUpperInvariant();
			var monthNumericName = string.Empty;
			if (shortMonthName.Length > 3)
			{
				monthNumericName = ConvertMonthNameToNumeric(shortMonthName);
			}
			else
			{
				monthNumericName = MonthsShortNames.Find(item => item == shortMonthName);
			}

			return monthNumericName;
		}




		public static string ParseOutPartsOfComplexOutlookEmailAddressAsKeywords(string text)
		{
			// Null or empty gives an empty string rather than null.
			if (string.IsNullOrEmpty(text))
			{
				return string.Empty;
			}

			const string charsToExclude = "'()[]\"";

			StringBuilder newText = new StringBuilder(text.Length);
			string aChar = null;
			// True while inside a skipped run; a space or any excluded character clears it.
			bool firstOuterEQSignFound = false;
			bool houseCodeInputStarted = false;

			for (int i = 0; i < text.Length; i++)
			{
				aChar = text.Substring(i, 1);
				if (!charsToExclude.Contains(aChar))
				{
					if (aChar != "@")
					{
						if (aChar == "/")
							firstOuterEQSignFound = true;
						if (aChar == " ")
							firstOuterEQSignFound = false;
						if (!firstOuterEQSignFound)
						{
							if (aChar != ".")
							{
								newText.Append(aChar);
							}
							else
							{
								newText.Append(" ");
							}
						}
					}
					else
						firstOuterEQSignFound = true;
				}
				else if (aChar == "'" && !houseCodeInputStarted)
				{
					// The first apostrophe is dropped like the other excluded characters and only
					// sets this flag.
					houseCodeInputStarted = true;
					firstOuterEQSignFound = false;
				}
				else if (aChar == "," && houseCodeInputStarted != false)
				{
					newText.Append(",");
					houseCodeInputStarted = false;
					firstOuterEQSignFound = false;
				}
				else
				{
					firstOuterEQSignFound = false;
				}
			}

			return newText.ToString();
		}



		/// <summary>
		/// Upper-cases only the first character after each space and leaves the rest as typed.
		/// Every space flushes the current word plus one space, so inner runs of spaces survive,
		/// and only the final Trim removes outer ones. For example "ab  cD" gives "Ab  CD". Null
		/// input throws.
		/// </summary>
		public static string UpperCaseFirstLetterOfEachToken(string text)
		{
			var spaceChar = " ";
			var charValue = string.Empty;

			StringBuilder wordCharacters = new StringBuilder(text.Length);
			StringBuilder correctedTextNew = new StringBuilder(text.Length);
			var charsInWord = 0;
			for (int i = 0; i < text.Length; i++)
			{
				charValue = text.Substring(i, 1);
				if (charValue != spaceChar)
				{
					if (charsInWord == 0)
					{
						charValue = charValue.ToUpperInvariant();
					}

					wordCharacters.Append(charValue);
					charsInWord++;
				}
				else
				{
					charsInWord = 0;
					correctedTextNew.Append(wordCharacters.ToString() + " ");
					wordCharacters = new StringBuilder(text.Length);
				}
			}

			// The last word has no following space to flush it, so it is appended here.
			if (wordCharacters.ToString().Length > 0)
			{
				correctedTextNew.Append(wordCharacters.ToString());
			}

			return correctedTextNew.ToString().Trim();
		}




		/// <summary>
		/// Title-cases each space-separated token with the current culture's TextInfo, so results
		/// can vary by culture, and ToTitleCase leaves words already in all capitals unchanged.
		/// Null or empty gives an empty string.
		/// </summary>
		public static string ToProperTitleCase(string text)
		{
			if (!string.IsNullOrEmpty(text))
			{
				var delinmitedText = text.Split(BlankSpaceChar);

				StringBuilder buildTitleCaseString = new StringBuilder(text.Length);
				for (int i = 0; i < delinmitedText.Length; i++)
				{
					buildTitleCaseString.Append(CultureInfo.CurrentCulture.TextInfo.ToTitleCase(delinmitedText[i]) + BlankSpaceChar);
				}

				return buildTitleCaseString.ToString().Trim();
			}

			return string.Empty;
		}




		/// <summary>
		/// Drops every apostrophe and turns each pair of backslashes into one; null input throws.
		/// </summary>
		public static string RemoveUnacceptableChars(string stringToStrip)
		{
			stringToStrip = stringToStrip.Replace("'", "").Replace(@"\\", @"\");

			return stringToStrip;
		}



		/// <summary>
		/// Copies the name character by character, skipping backslash, slash, colon, asterisk,
		/// double quote, angle brackets, pipe and question mark. Null or empty input returns null,
		/// and a name made only of these characters returns an empty string.
		/// </summary>
		public static string RemoveUnallowedFileNameCharacters(string fileNameText)
		{
			var charsNotAllowedInFileNames = new string('\u005C', 1) + @"/:*""<>|?";
			string strippedFileNameStr = null;
			if (!string.IsNullOrEmpty(fileNameText))
			{
				var charaValue = string.Empty;
				StringBuilder strippedFileName = new StringBuilder(fileNameText.Length);

				if (!string.IsNullOrEmpty(fileNameText))
				{
					for (int i = 0; i < fileNameText.Length; i++)
					{
						charaValue = fileNameText.Substring(i, 1);
						if (!charsNotAllowedInFileNames.Contains(charaValue))
						{
							strippedFileName.Append(charaValue);
						}
					}
				}

				strippedFileNameStr = strippedFileName.ToString();
			}

			return strippedFileNameStr;
		}




		/// <summary>
		/// Replaces one element of a backslash-separated path with newName. Without replaceParent
		/// the last element is replaced, so "A\B\C" with "X" gives "A\B\X". With replaceParent the
		/// search for origName starts one element before the last, so origName "A" gives "X\B\C".
		/// </summary>
		public static string ChangeNameInContextPath(string newName, string contextPath, bool replaceParent = false, string origName = null)
		{
			char[] slashChars = { '\\' };

			StringBuilder betterContextPath = new StringBuilder(contextPath.Length);
			// An empty path, or one ending in a backslash while replaceParent is off, gets newName
			// appended instead, and the result is trimmed.
			if (string.IsNullOrEmpty(contextPath) || (!replaceParent && contextPath.Substring(contextPath.Length - 1, 1) == "\\"))
			{
				betterContextPath.Append((contextPath + newName).Trim());
			}
			else
			{
				int count;
				var pathTokens = contextPath.Split(slashChars);

				var nxtParToken = pathTokens.Length - 1;
				if (replaceParent)
				{
					count = 0;
					// Walks back from the element before the last one until it finds origName. If
					// origName is missing, an exception is thrown once the index passes the first element.
					while (nxtParToken > -1)
					{
						nxtParToken -= 1;
						if (nxtParToken < 0)
						{
							throw new Exception("The while loop is likely spinning indefinitely because the parent origName cannot be found in the tokens to replace.");
						}
						if (pathTokens[nxtParToken] == origName)
						{
							break;
						}
						count += 1;
						if (count >= 500) //Just an arbitrarily large number for relatively safe tail safety -- below the upper limit of int32.
						{
							throw new Exception("The while loop is likely spinning indefinitely because the parent origName cannot be found in the tokens to replace.");
						}
					}
				}

				// Without replaceParent the index still points at the last element.
				pathTokens[nxtParToken] = newName; //So that it reflects the new name, instead of the origName.
				count = 0;
				// Rejoins with single backslashes, keeping any empty elements that came from
				// doubled slashes.
				foreach (var pathToken in pathTokens)
				{
					if (count > 0)
						betterContextPath.Append(@"\");
					betterContextPath.Append(pathToken);
					count++;
				}
			}

			return betterContextPath.ToString();
		}



		/// <summary>
		/// Splits on commas and semicolons, then sorts with the default string comparer. A token is
		/// skipped only when it equals the one just written, so only exact, case-sensitive
		/// duplicates are removed. For example "b; a, b" gives "a, b".
		/// </summary>
		public static string DeduplicateAndSortKeyWordsText(string keyWords)
		{
			StringBuilder dedupeSortKeyWordsText = new StringBuilder(keyWords.Length);
			var tokens = SplitKeyWordTokens(keyWords).ToList();
			tokens.Sort();

			string previousToken = null;
			var isFirstToken = true;
			foreach (var token in tokens)
			{
				if (token != previousToken)
				{
					if (!isFirstToken)
					{
						dedupeSortKeyWordsText.Append(", ");
					}
					else
					{
						isFirstToken = false;
					}

					dedupeSortKeyWordsText.Append(token);
					previousToken = token;
				}
			}

			return dedupeSortKeyWordsText.ToString();
		}



		/// <summary>
		/// Tokens are trimmed, and empty or whitespace-only ones are dropped, so doubled delimiters
		/// add nothing; empty input gives an empty list.
		/// </summary>
		private static List<string> SplitKeyWordTokens(string keyWords)
		{
			string textValue = null;
			StringBuilder singleToken = new StringBuilder(10);
			const string delimmiterCharOptions = ",;";

			List<string> tokens = new List<string>(10);

			for (int i = 0; i < keyWords.Length; i++)
			{
				textValue = keyWords.Substring(i, 1);
				// The last character is added to the token unless it is a delimiter, so "a,b,"
				// yields "b".
				if (delimmiterCharOptions.Contains(textValue) || i == keyWords.Length - 1)
				{
					if (i == keyWords.Length - 1 && !delimmiterCharOptions.Contains(textValue))
					{
						singleToken.Append(textValue);
					}

					if (!string.IsNullOrEmpty(singleToken.ToString().Trim())) //If an invalid next char creates a double delimiting situation.
					{
						tokens.Add(singleToken.ToString().Trim());
					}
					singleToken.Clear();
				}
				else
				{
					singleToken.Append(textValue);
				}
			}

			return tokens;
		}



		/// <summary>
		/// Cuts the text at the last backslash, so "A\B\C" gives "A\B". With no backslash, or one
		/// only at index 0, the path comes back unchanged.
		/// </summary>
		public static string RemoveLastNameFromContextOrFilePath(string path)
		{
			int idxOfLastBackSlash = -1;
			const string slashStr = @"\";

			for (int i = path.Length - 1; i > -1; i--)
			{
				if (path.Substring(i, 1) == slashStr)
				{
					idxOfLastBackSlash = i;
					break;
				}
			}

			if (idxOfLastBackSlash > 0)
			{
				path = path.Substring(0, idxOfLastBackSlash);
			}

			return path;
		}



		/// <summary>
		/// XORs every byte in place with one fixed byte, so calling it twice restores the original
		/// array; null or empty arrays are left alone.
		/// </summary>
		public static void ObfuscateDeObfuscateBytes(ref byte[] bytes)
		{
			const byte obfusCodeByte = (byte)'\x72';
			if (bytes != null && bytes.Length > 0)
			{
				for (int i = 0; i < bytes.Length; i++)
				{
					var newByte = (byte)(bytes[i] ^ obfusCodeByte);
					bytes[i] = newByte;
				}
			}
		}




		/// <summary>
		/// Encodes the string (UTF-8 when enc is null), XORs the bytes, and writes each as a
		/// decimal number with pipes between them, such as "12|200". Null gives null, and an empty
		/// string gives an empty string.
		/// </summary>
		public static string ObfuscateStringToByteString(string strToObfuscate, System.Text.Encoding enc)
		{
			if (strToObfuscate == null)
				return null;

			if (enc == null)
				enc = new UTF8Encoding();
			var bytesArr = enc.GetBytes(strToObfuscate);
			ObfuscateDeObfuscateBytes(ref bytesArr);

			var obfusCatedStr = new StringBuilder(1000);
			var isFirstByte = true;
			foreach (var strictByte in bytesArr)
			{
				if (!isFirstByte)
					obfusCatedStr.Append('|');	
				obfusCatedStr.Append(strictByte.ToString());
				isFirstByte = false;
			}

			return obfusCatedStr.ToString();
		}



		/// <summary>
		/// Undoes the method above: splits on pipes, parses each piece as a byte, XORs back and
		/// decodes, so enc must match the one used when the text was produced. Convert.ToByte
		/// throws on any piece that is empty, non-numeric or above 255, and an empty input string
		/// produces such a piece.
		/// </summary>
		public static string DecryptObfuscatedStringOfBytes(string obfusStrBytes, System.Text.Encoding enc)
		{
			if (obfusStrBytes == null)
				return null;

			if (enc == null)
				enc = new UTF8Encoding();			

			const char pipeSymbol = '|';
			var strByteArr = obfusStrBytes.Split(pipeSymbol);

			var byteArray = new byte[strByteArr.Length];
			var index = 0;
			foreach (var strictByte in strByteArr)
			{
				byteArray[index] = Convert.ToByte(strictByte);
				index++;
			}

			ObfuscateDeObfuscateBytes(ref byteArray);

			var desObfusCatedStr = enc.GetString(byteArray);

			return desObfusCatedStr;
		}




		private static UTF8Encoding utf8Encoding = new UTF8Encoding(false, false);
	}
}
