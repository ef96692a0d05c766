/*
 * Converts between the text labels used in forms and the values stored for to-do items: deadline
 * labels to and from deadline types and end-of-period dates, required-time labels to and from
 * hours, and a tick count to an hours:minutes:seconds:milliseconds string. The label constants are
 * the shared keys: the switches match form text against them and the reverse lookups return them,
 * so a label can be turned into a value and back. Deadline boundaries come from CalendarFunctions
 * on each call, and the class holds no state between calls.
 */
using System;

using DorneRix.Ralvotro.CommonOperationsAndControls.Calendar;
using DorneRix.Ralvotro.WCFSharedContracts;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public static class TimeTransformsForForms
    {
        /// <summary>
        /// Deadline labels, matched exactly and case-sensitively by the switches below, so editing
        /// one changes which form text converts, and any list shown in a form must use these same
        /// strings.
        /// </summary>
        public const string DeadlineNone = "Unscheduled";
        public const string DeadlineToday = "Today";
        public const string DeadlineTomorrow = "Tomorrow";
        public const string DeadlineThisWeek = "This Week";
        public const string DeadlineNextWeek = "Next Week";
        public const string DeadlineThisMonth = "This Month";
        public const string DeadlineSpecificDateTime = "Specific DateTime";

        /// <summary>
        /// Required-time labels, each paired with a fixed hour value in
        /// ConvertToDoTimeRequiredTextToDouble and matched back by exact equality in
        /// ConvertToDoTimeRequiredHoursToText.
        /// </summary>
        public const string FiveMinutes = "5 Minutes";
        public const string TenMinutes = "10 Minutes";
        public const string FifteenMinutes = "15 Minutes";
        public const string TwentyMinutes = "20 Minutes";
        public const string ThirtyMinutes = "30 Minutes";
        public const string FortyFiveMinutes = "45 Minutes";
        public const string OneHour = "1 Hour";
        public const string OnePointFiveHours = "1.5 Hours";
        public const string TwoHours = "2 Hours";
        public const string ThreeHours = "3 Hours";
        public const string HalfDay = "Half Day";
        public const string AllDay = "All Day";        

        /// <summary>
        /// Formats ticks as h:mm:ss:fff by dividing down to whole milliseconds (10,000 ticks each)
        /// and then taking off hours, minutes and seconds in turn; hours are not wrapped at 24 and
        /// sub-millisecond ticks are dropped. Example: 37,230,450,000 ticks is 3,723,045 ms, giving
        /// 1 hour with 123,045 ms left, 2 minutes with 3,045 ms left, 3 seconds and 45 ms, so the
        /// result is 1:02:03:045.
        /// </summary>
        public static string TimeFromTicks(long ticks)
        {
            long totalMilliseconds = ticks / 10000;

            long hours = (totalMilliseconds) / 3600000;

            string minutes = ((totalMilliseconds - (hours * 3600000)) / 60000).ToString();

            string seconds = ((totalMilliseconds - (hours * 3600000) - ((totalMilliseconds - (hours * 3600000)) / 60000 * 60000)) / 1000).ToString();

            // Milliseconds left after removing hours, whole minutes and whole seconds.
            string TotaltMilliseconds = (totalMilliseconds - (hours * 3600000) - ((totalMilliseconds - (hours * 3600000)) / 60000 * 60000) - ((totalMilliseconds - (hours * 3600000) - ((totalMilliseconds - (hours * 3600000)) / 60000 * 60000)) / 1000 * 1000)).ToString();

            if (minutes.Length < 2)
            {
                minutes = "0" + minutes;
            }

            if (seconds.Length < 2)
            {
                seconds = "0" + seconds;
            }

            // Left-pads milliseconds to three digits, matching the two-digit padding of minutes
            // and seconds above.
            switch (TotaltMilliseconds.Length)
            {
                case 1:
                    TotaltMilliseconds = "00" + TotaltMilliseconds;
                    break;
                case 2:
                    TotaltMilliseconds = "0" + TotaltMilliseconds;
                    break;
            }

            return hours.ToString() + ":" + minutes + ":" + seconds + ":" + TotaltMilliseconds;
        }

        public static ToDoDeadlineTypes ConvertStringToToDoType(string text)
        {
            ToDoDeadlineTypes toDoDeadlineType = default(ToDoDeadlineTypes);
            switch (text)
            {
                case DeadlineNone:
                    toDoDeadlineType = ToDoDeadlineTypes.Unscheduled;
                    break;
                case DeadlineToday:
                    toDoDeadlineType = ToDoDeadlineTypes.Date_ByEndOfToday;
                    break;
                case DeadlineTomorrow:
                    toDoDeadlineType = ToDoDeadlineTypes.Date_ByEndOfTomorrow;
                    break;
                case DeadlineThisWeek:
                    toDoDeadlineType = ToDoDeadlineTypes.Date_ByEndOfThisWeek;
                    break;
                case DeadlineNextWeek:
                    toDoDeadlineType = ToDoDeadlineTypes.Date_ByEndOfNextWeek;
                    break;
                case DeadlineThisMonth:
                    toDoDeadlineType = ToDoDeadlineTypes.Date_ByEndOfThisMonth;
                    break;
                case DeadlineSpecificDateTime:
                    toDoDeadlineType = ToDoDeadlineTypes.Date_Specific;
                    break;
            }
            return toDoDeadlineType;
        }

        /// <summary>
        /// Classifies a date by checking in order: null, exact equality with the end of today,
        /// exact equality with the end of tomorrow, then the ranges ending at this Saturday's end,
        /// next Saturday's end and month end. Earlier checks win, so a date equal to tomorrow's end
        /// is labelled Tomorrow even if it also lies in a later range. A date only partway through
        /// today fails both equality checks and the ranges starting after today's end, and falls
        /// through to Specific DateTime.
        /// </summary>
        public static string GetDeadlineTextFromDate(DateTime? date)
        {
            string deadlineText = string.Empty;

            if (date == null)
            {
                deadlineText = DeadlineNone;
            }
            else if (date == CalendarFunctions.GetTodayEndOf())
            {
                deadlineText = DeadlineToday;
            }
            else if (date == CalendarFunctions.GetTomorrowEndOf())
            {
                deadlineText = DeadlineTomorrow;
            }
            else if (date <= CalendarFunctions.GetThisSaturdayEndOf() && date > CalendarFunctions.GetTodayEndOf())
            {
                deadlineText = DeadlineThisWeek;
            }
            else if (date > CalendarFunctions.GetThisSaturdayEndOf() && date.Value <= CalendarFunctions.GetNextSaturdayEndOf())
            {
                deadlineText = DeadlineNextWeek;
            }
            else if (date > CalendarFunctions.GetNextSaturdayEndOf() && date.Value <= CalendarFunctions.GetEndOfMonth())
            {
                deadlineText = DeadlineThisMonth;
            }
            else
            {
                deadlineText = DeadlineSpecificDateTime;
            }

            return deadlineText;
        }

        /// <summary>
        /// Turns a deadline label back into a date: period labels return the matching
        /// CalendarFunctions end-of-period value, while Unscheduled and unrecognised text return
        /// null. For Specific DateTime both pickers must be non-null, or the result stays null.
        /// </summary>
        public static DateTime? GetDeadlineDateFromText(string text, DateTimePicker specificDatePicker, DateTimePicker specificTimePicker)
        {
            DateTime? deadlineDate = null;
            switch (text)
            {
                case DeadlineToday:
                    deadlineDate = CalendarFunctions.GetTodayEndOf();
                    break;
                case DeadlineTomorrow:
                    deadlineDate = CalendarFunctions.GetTomorrowEndOf();
                    break;
                case DeadlineThisWeek:
                    deadlineDate = CalendarFunctions.GetThisSaturdayEndOf();
                    break;
                case DeadlineNextWeek:
                    deadlineDate = CalendarFunctions.GetNextSaturdayEndOf();
                    break;
                case DeadlineThisMonth:
                    deadlineDate = CalendarFunctions.GetEndOfMonth();
                    break;
                case DeadlineSpecificDateTime:
                    if (specificDatePicker != null && specificTimePicker != null)
                    {
                        int day = specificDatePicker.Value.Day;
                        int month = specificDatePicker.Value.Month;
                        int year = specificDatePicker.Value.Year;
                        int hour = specificTimePicker.Value.Hour;
                        int minute = specificTimePicker.Value.Minute;
                        int second = specificTimePicker.Value.Second;
                        // The day, month and year come from the date picker and the hour, minute
                        // and second from the time picker, so milliseconds are dropped; this
                        // constructor sets Kind to Unspecified.
                        deadlineDate = new DateTime(year, month, day, hour, minute, second);
                    }
                    break;
            }
            return deadlineDate;
        }

        /// <summary>
        /// Looks up the label by exact double equality against the same literals
        /// ConvertToDoTimeRequiredTextToDouble returns, so a stored value round-trips (0.083 gives
        /// 5 Minutes) but any other value, such as 5.0/60, returns an empty string. The checks are
        /// not chained with else, but the literals are distinct, so at most one sets the text.
        /// </summary>
        public static string ConvertToDoTimeRequiredHoursToText(double timeInHours)
        {
            string text = string.Empty;
            if (timeInHours == 0.083)
            {
                text = FiveMinutes;
            }
            if (timeInHours == 0.16)
            {
                text = TenMinutes;
            }
            if (timeInHours == 0.25)
            {
                text = FifteenMinutes;
            }
            if (timeInHours == 0.33)
            {
                text = TwentyMinutes;
            }
            if (timeInHours == 0.5)
            {
                text = ThirtyMinutes;
            }
            if (timeInHours == 0.75)
            {
                text = FortyFiveMinutes;
            }
            if (timeInHours == 1.0)
            {
                text = OneHour;
            }
            if (timeInHours == 1.5)
            {
                text = OnePointFiveHours;
            }
            if (timeInHours == 2.0)
            {
                text = TwoHours;
            }
            if (timeInHours == 3.0)
            {
                text = ThreeHours;
            }
            if (timeInHours == 4.0)
            {
                text = HalfDay;
            }
            if (timeInHours == 8.0)
            {
                text = AllDay;
            }
            return text;
        }


        /// <summary>
        /// Trims surrounding whitespace before matching, so " 1 Hour " gives 1.0; the text must not
        /// be null, and unmatched text returns 0.
        /// </summary>
        public static double ConvertToDoTimeRequiredTextToDouble(string timeRequiredText)
        {
            double timeRequiredInHours = 0;
            switch (timeRequiredText.Trim())
            {
                case FiveMinutes:
                    timeRequiredInHours = 0.083;
                    break;
                case TenMinutes:
                    timeRequiredInHours = 0.16;
                    break;
                case FifteenMinutes:
                    timeRequiredInHours = 0.25;
                    break;
                case TwentyMinutes:
                    timeRequiredInHours = 0.33;
                    break;
                case ThirtyMinutes:
                    timeRequiredInHours = 0.50;
                    break;
                case FortyFiveMinutes:
                    timeRequiredInHours = 0.75;
                    break;
                case OneHour:
                    timeRequiredInHours = 1.0;
                    break;
                case OnePointFiveHours:
                    timeRequiredInHours = 1.5;
                    break;
                case TwoHours:
                    timeRequiredInHours = 2.0;
                    break;
                case ThreeHours:
                    timeRequiredInHours = 3.0;
                    break;
                case HalfDay:
                    timeRequiredInHours = 4.0;
                    break;
                case AllDay:
                    timeRequiredInHours = 8.0;
                    break;
            }
            return timeRequiredInHours;
        }


    }
}
