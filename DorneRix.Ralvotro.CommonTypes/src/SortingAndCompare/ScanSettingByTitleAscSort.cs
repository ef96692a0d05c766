/*
 * Orders scan settings by Title, ascending, using string.CompareTo, which compares by the current
 * culture. A null Title on x throws.
 */
using System;
using System.Collections.Generic;

using DorneRix.Ralvotro.CommonTypes.Settings;

namespace DorneRix.Ralvotro.CommonTypes.SortingAndCompare
{
    public class ScanSettingByTitleAscSort : IComparer<ScanSettingBase>
    {
        #region Methods

        public virtual int Compare(ScanSettingBase x, ScanSettingBase y)
        {
            // Clamped to -1, 0 or 1; a null title on y makes CompareTo positive, so y sorts first.
            int compareResult = x.Title.CompareTo(y.Title);
            if (compareResult > 0)
            {
                return 1;
            }
            else if (compareResult < 0)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        #endregion Methods
    }
}
