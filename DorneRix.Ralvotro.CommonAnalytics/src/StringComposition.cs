/*
 * Joins a collection of tokens into one string, in enumeration order, with a single space between
 * neighbours. For example, {"Q3", "Report"} gives "Q3 Report", and an empty collection gives an
 * empty string.
 */
using System.Collections.Generic;
using System.Text;

namespace DorneRix.Ralvotro.CommonAnalytics
{
    public static class StringComposition
    {
        #region Static Methods

        public static string ComposeStringFromTokens(ICollection<string> tokens)
        {
            StringBuilder sb = new StringBuilder(30);
            bool bFirstItem = true;

            foreach (string tok in tokens)
            {
                if (!bFirstItem)
                {
                    sb.Append(" ");
                }

                sb.Append(tok);

                if (bFirstItem)
                    bFirstItem = false;
            }

            return sb.ToString();
        }

        #endregion
    }
}
