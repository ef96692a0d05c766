/*
 * Deadline buckets for to-do items, numbered 0 to 12, with None (0) as the unset default.
 * ThisFriday and NextFriday map onto ThisWeek and NextWeek; they do not name a day of their own.
 */
namespace DorneRix.Ralvotro.WCFSharedContracts
{
    public enum ToDoDeadlineTypes
    {
        None = 0,
        Today = 1,
        Tomorrow = 2,
        ThisWeek = 3,
        NextWeek = 4,
        ThisMonth = 5,
        SpecificDateTime = 6,
        Overdue = 7,
        Unscheduled = 8,
        // Names the callers use for the same deadlines
        Unspecified = None,
        Due_Today = Today,
        Date_ByEndOfToday = Today,
        Date_ByEndOfTomorrow = Tomorrow,
        Due_This_Week = ThisWeek,
        Date_ByEndOfThisWeek = ThisWeek,
        ThisFriday = ThisWeek,
        Due_Next_Week = NextWeek,
        Date_ByEndOfNextWeek = NextWeek,
        NextFriday = NextWeek,
        Date_ByEndOfThisMonth = ThisMonth,
        Specific_Day = SpecificDateTime,
        Date_Specific = SpecificDateTime,
        No_Deadline = Unscheduled,
        NoDate = Unscheduled,
        /// <summary>
        /// Numbering resumes at 9 after Unscheduled (8) for four separate buckets.
        /// </summary>
        Yesterday = 9,
        All = 10,
        NoEditOnly = 11,
        NoToDoAndNoDeadline = 12
    }
}
