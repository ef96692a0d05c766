using System;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.Calendar
{
    public static class CalendarFunctions
    {
        /// <summary>
        /// Gets the end date for a given ToDoDealineType
        /// </summary>
        /// <param name="deadlineType">The ToDoDeadlineType to which to get the end date</param>
        /// <returns>The end date for the given ToDoDeadlineType</returns>
        public static DateTime? GetToDoDateFromDeadlineType(ToDoDeadlineTypes deadlineType)
        {
            // Stays null for NoDate and for any enum value without a case here, so callers must
            // treat null as no deadline.
            DateTime? endOf = null;

            switch (deadlineType)
            {
                case ToDoDeadlineTypes.NoDate:
                    endOf = null;
                    break;
                case ToDoDeadlineTypes.Today:
                    endOf = GetTodayEndOf();
                    break;
                case ToDoDeadlineTypes.Tomorrow:
                    endOf = GetTomorrowEndOf();
                    break;
                case ToDoDeadlineTypes.ThisFriday:
                    // ThisFriday and NextFriday map to the Saturday helpers, so the deadline is
                    // the end of Saturday, one day after the Friday helpers would give.
                    endOf = GetThisSaturdayEndOf();
                    break;
                case ToDoDeadlineTypes.NextFriday:
                    endOf = GetNextSaturdayEndOf();
                    break;
                case ToDoDeadlineTypes.Yesterday:
                    // Equivalent to GetYesterdayEndOf: subtracting a day from 23:59:59 today lands
                    // on 23:59:59 yesterday.
                    endOf = GetTodayEndOf().AddDays(-1);
                    break;
            }

            return endOf;
        }

        /// <summary>
        /// Gets a DateTime of today at the end of the day
        /// </summary>
        /// <returns>Returns a DateTime of today at the end of the day</returns>
        public static DateTime GetTodayEndOf()
        {
            int dayOfMonth = 0;
            int month = 0;
            int year = 0;

            dayOfMonth = DateTime.Now.Day;
            month = DateTime.Now.Month;
            year = DateTime.Now.Year;

            // Rebuilding from the date parts drops the current time, so the result is always
            // 23:59:59 of the local day, with zero milliseconds.
            return new DateTime(year, month, dayOfMonth, 23, 59, 59);
        }

        /// <summary>
        /// Gets a DateTime of tomorrow at the end of the day
        /// </summary>
        /// <returns>Returns a DateTime of tomorrow at the end of the day</returns>
        public static DateTime GetTomorrowEndOf()
        {
            int dayOfMonth = 0;
            int month = 0;
            int year = 0;

            // AddDays runs before the parts are taken, so month and year rollover are handled; on
            // 31 December this yields 1 January of the next year.
            DateTime nowPlusOneDay = DateTime.Now.AddDays(1);

            dayOfMonth = nowPlusOneDay.Day;
            month = nowPlusOneDay.Month;
            year = nowPlusOneDay.Year;

            return new DateTime(year, month, dayOfMonth, 23, 59, 59);
        }

        /// <summary>
        /// Gets a DateTime of yesterday at the end of the day
        /// </summary>
        /// <returns>Returns a DateTime of yesterday at the end of the day</returns>
        public static DateTime GetYesterdayEndOf()
        {
            int dayOfMonth = 0;
            int month = 0;
            int year = 0;

            DateTime nowMinusOneDay = DateTime.Now.AddDays(-1);

            dayOfMonth = nowMinusOneDay.Day;
            month = nowMinusOneDay.Month;
            year = nowMinusOneDay.Year;

            return new DateTime(year, month, dayOfMonth, 23, 59, 59);
        }

        /// <summary>
        /// Gets a DateTime of this week's Friday at the end of the day
        /// </summary>
        /// <returns>Returns a DateTime of this week's Friday at the end of the day</returns>
        public static DateTime GetThisFridayEndOf()
        {
            int dayOfMonth = 0;
            int month = 0;
            int year = 0;
            // DayOfWeek.Friday is 5, so the offset counts days forward to Friday; on Sunday (0)
            // that is +5.
            int dayOfWeekThreshold = (int)DayOfWeek.Friday;

            DayOfWeek todayDayOfWeek = DateTime.Now.DayOfWeek;

            if (todayDayOfWeek == DayOfWeek.Saturday)
            {
                // Saturday is 6, past Friday, so the threshold jumps to 12 to reach next week's
                // Friday instead of going back one day (12 - 6 = 6).
                dayOfWeekThreshold = 12;                
            }

            DateTime fridayDate = DateTime.Now.AddDays(dayOfWeekThreshold - (int)todayDayOfWeek);

            dayOfMonth = fridayDate.Day;
            month = fridayDate.Month;
            year = fridayDate.Year;

            return new DateTime(year, month, dayOfMonth, 23, 59, 59);
        }

        /// <summary>
        /// Gets a DateTime of this week's Saturday at the end of the day
        /// </summary>
        /// <returns>Returns a DateTime of this week's Saturday at the end of the day</returns>
        public static DateTime GetThisSaturdayEndOf()
        {
            int dayOfMonth = 0;
            int month = 0;
            int year = 0;
            int dayOfWeek = (int)DayOfWeek.Saturday;

            DayOfWeek todayDayOfWeek = DateTime.Now.DayOfWeek;

            DateTime saturdayDate;

            // On Saturday the offset would be zero anyway; the explicit branch keeps today as the
            // result rather than moving a week ahead.
            if (todayDayOfWeek == DayOfWeek.Saturday)
            {
                saturdayDate = DateTime.Now;
            }
            else
            {
                // Sunday (0) gives +6 and Friday (5) gives +1, so the result always falls in the
                // Sunday-to-Saturday week containing today.
                saturdayDate = DateTime.Now.AddDays(dayOfWeek - (int)todayDayOfWeek);
            }

            dayOfMonth = saturdayDate.Day;
            month = saturdayDate.Month;
            year = saturdayDate.Year;

            return new DateTime(year, month, dayOfMonth, 23, 59, 59);
        }

        /// <summary>
        /// Gets a DateTime of last week's Friday at the end of the day
        /// </summary>
        /// <returns>Returns a DateTime of last week's Friday at the end of the day</returns>
        public static DateTime GetLastFridayEndOf()
        {
            // On Saturday GetThisFridayEndOf already points to the coming Friday, so this returns
            // yesterday, not the Friday of the week before.
            return GetThisFridayEndOf().AddDays(-7);
        }

        /// <summary>
        /// Gets a DateTime of next week's Friday at the end of the day
        /// </summary>
        /// <returns>Returns a DateTime of next week's Friday at the end of the day</returns>
        public static DateTime GetNextFridayEndOf()
        {
            int dayOfMonth = 0;
            int month = 0;
            int year = 0;
            int dayOfWeekThreshold = (int)DayOfWeek.Friday;

            DayOfWeek todayDayOfWeek = DateTime.Now.DayOfWeek;            

            // Adds a full week to this week's Friday offset; on Saturday it gives 7 + 5 - 6 = +6,
            // the very next day after Thursday's count.
            DateTime fridayDate = DateTime.Now.AddDays(7 + dayOfWeekThreshold - (int)todayDayOfWeek);

            dayOfMonth = fridayDate.Day;
            month = fridayDate.Month;
            year = fridayDate.Year;

            return new DateTime(year, month, dayOfMonth, 23, 59, 59);
        }

        /// <summary>
        /// Gets a DateTime of next week's Saturday at the end of the day
        /// </summary>
        /// <returns>Returns a DateTime of next week's Saturday at the end of the day</returns>
        public static DateTime GetNextSaturdayEndOf()
        {
            int dayOfMonth = 0;
            int month = 0;
            int year = 0;
            int dayOfWeekThreshold = (int)DayOfWeek.Saturday;

            DayOfWeek todayDayOfWeek = DateTime.Now.DayOfWeek;

            // Always 7 to 13 days ahead: Sunday gives +13, Saturday gives +7.
            DateTime saturdayDate = DateTime.Now.AddDays(7 + dayOfWeekThreshold - (int)todayDayOfWeek);

            dayOfMonth = saturdayDate.Day;
            month = saturdayDate.Month;
            year = saturdayDate.Year;

            return new DateTime(year, month, dayOfMonth, 23, 59, 59);
        }

        /// <summary>
        /// Gets a DateTime of the end of the current month
        /// </summary>
        /// <returns>Returns a DateTime of the end of the current month</returns>
        public static DateTime GetEndOfMonth()
        {
            int year = 0;
            int month = 0;
            int daysInMonth = 0;
            int daysToEnd = 0;

            year = DateTime.Now.Year;
            month = DateTime.Now.Month;
            // DaysInMonth accounts for leap years, so in February 2024 this is 29.
            daysInMonth = DateTime.DaysInMonth(year, month);
            daysToEnd = DateTime.Now.Day;
            
            // Unlike the other helpers this keeps the current time of day instead of 23:59:59; on
            // the 10th of a 30-day month it adds 20 days.
            DateTime monthToDoDate = DateTime.Now.AddDays(daysInMonth - daysToEnd);

            //Backdate to Friday if it's Sunday or Saturday
            if (monthToDoDate.DayOfWeek == DayOfWeek.Sunday) //Is Sunday
            {
                // Sunday goes back two days and Saturday one, so the deadline never falls on a
                // weekend and may end up before today only if today is that weekend day at month
                // end.
                monthToDoDate = monthToDoDate.AddDays(-2);
            }
            else if (monthToDoDate.DayOfWeek == DayOfWeek.Saturday) //Is saturday
            {
                monthToDoDate = monthToDoDate.AddDays(-1);
            }
            
            return monthToDoDate;
        }
    }
}
