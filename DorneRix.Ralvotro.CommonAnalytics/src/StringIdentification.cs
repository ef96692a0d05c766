/*
 * Recognises month and day names and tests whether strings are numeric or contain no letters.
 */
using System;
using System.Linq;

namespace DorneRix.Ralvotro.CommonAnalytics
{
	public static class StringIdentification
	{
		#region Static Properties

		public static string MonthsInYear = "JANUARY, JAN, FEBRUARY, FEB, MARCH, MAR, APRIL, APR, MAY, JUNE, JUN, JULY, JUL, AUGUST, AUG, SEPTEMBER, SEP, OCTOBER, OCT, NOVEMBER, NOV, DECEMBER, DEC,";
		public static string DaysInWeek = "MONDAY, MON, TUESDAY, TUE, WEDNESDAY, WED, THURSDAY, THU, FRIDAY, FRI, SATURDAY, SAT, SUNDAY, SUN,";

		#endregion


		#region Static Methods

		#region DateTime

		/// <summary>
		/// Matches when the upper-cased text followed by a comma occurs anywhere in MonthsInYear,
		/// so "jan" and "January" both match. This is a substring search, and an empty string also
		/// returns true because "," occurs in the list.
		/// </summary>
		public static bool StringCorrespondsToMonthName(string textString)
		{
			bool outcome = false;

			if (MonthsInYear.Contains(textString.ToUpperInvariant() + ","))
			{
				outcome = true;
			}

			return outcome;
		}

		public static bool StringCorrespondsToDayName(string textString)
		{
			bool outcome = false;

			if (DaysInWeek.Contains(textString.ToUpperInvariant() + ","))
			{
				outcome = true;
			}

			return outcome;
		}

		#endregion

		#region Literals

		/// <summary>
		/// Uses int.TryParse with its default integer style and the current culture. So "42" is
		/// true, while "12.5" and values beyond the Int32 range are false.
		/// </summary>
		public static bool StringIsNumeric(string text)
		{
			if (int.TryParse(text, out int outcome))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// True when no character is a letter, and also for an empty string.
		/// </summary>
		public static bool StringIsAllNumericOrSpecialCharacter(string inputString)
		{
			foreach (char cc in inputString)
			{
				if (char.IsLetter(cc))
				{
					return false;
				}
			}

			return true;
		}
		#endregion

		#endregion
	}
}
