/*
 * Counts characters in strings and tests for a word suffix. Each method scans its input once and
 * compares characters ordinally.
 */
namespace DorneRix.Ralvotro.CommonAnalytics
{
	public static class StringFeatures
	{
		#region Projectwise Naming

		public static int GetCountOfBackSlashesInPath(string path)
		{
			int outcome = 0;

			foreach (char cc in path)
			{
				if (cc == '\\')
				{
					++outcome;
				}
			}

			return outcome;
		}

		#endregion

		#region Other

		public static int GetCountOfSpaces(string text)
		{
			int outcome = 0;

			foreach (char cc in text)
			{
				if (cc == ' ')
				{
					++outcome;
				}
			}

			return outcome;
		}

		/// <summary>
		/// The word must be at least three characters longer than the suffix, and the two are then
		/// compared case-sensitively from the end. For example, "reports" with "s" is true, but
		/// "its" with "s" is false because 3 &lt;= 1 + 2.
		/// </summary>
		public static bool GetWordHasSuffix(string word, string suffix)
		{
			char sc;
			char wordC;
			int charIdx = 0;

			if (word.Length <= suffix.Length + 2)
			{
				return false;
			}


			for (int ii = suffix.Length - 1; ii >= 0; ii--)
			{
				sc = suffix[ii];
				wordC = word[word.Length - 1 - charIdx];

				if (wordC != sc)
				{
					return false;
				}

				++charIdx;
			}

			return true;
		}

		#endregion
	}
}
