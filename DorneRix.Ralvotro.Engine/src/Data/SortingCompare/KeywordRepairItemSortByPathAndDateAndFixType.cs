/*
 * Orders repair items by path ascending, then by newest time stamp first, then with confident
 * fixes before any other fix type. Example: two items on the same path with equal time stamps, one
 * ConfidentFix and one of another type, put the confident one first. Two non-confident items of
 * different types compare equal.
 */
using System;
using System.Collections.Generic;


namespace DorneRix.Ralvotro.Engine.Data.SortingCompare
{
    public class KeywordRepairItemSortByPathAndDateAndFixType : System.Collections.Generic.IComparer<KeywordRepairItem>
    {
        #region IComparer<KeywordRepairItem> Members

        public int Compare(KeywordRepairItem x, KeywordRepairItem y)
        {
            if (x.FileDirPath.CompareTo(y.FileDirPath) < 0)
            {
                return -1;
            }
            else if (x.FileDirPath.CompareTo(y.FileDirPath) > 0)
            {
                return 1;
            }
            if (x.TimeStamp.CompareTo(y.TimeStamp) > 0)
            {
                return -1;
            }
            else if (x.TimeStamp.CompareTo(y.TimeStamp) < 0)
            {
                return 1;
            }
            else if (x.FixedType == KeywordRepairFixType.ConfidentFix && y.FixedType != KeywordRepairFixType.ConfidentFix)
            {
                return -1;
            }
            else if (x.FixedType != KeywordRepairFixType.ConfidentFix && y.FixedType == KeywordRepairFixType.ConfidentFix)
            {
                return 1;
            }
            return 0;
        }

        #endregion
    }
}
