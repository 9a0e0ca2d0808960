// Stand-in for the Exchange Web Services managed API: the recurrence patterns the booking code
// sets on an appointment. A series keeps its start and its end; nothing reads the pattern's own
// values back, so they are not kept.
using System;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum DayOfTheWeek
    {
        Sunday,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        Day,
        Weekday,
        WeekendDay,
    }

    public enum DayOfTheWeekIndex
    {
        First,
        Second,
        Third,
        Fourth,
        Last,
    }

    public enum Month
    {
        January = 1,
        February,
        March,
        April,
        May,
        June,
        July,
        August,
        September,
        October,
        November,
        December,
    }

    public abstract class Recurrence
    {
        protected Recurrence(DateTime startDate)
        {
            StartDate = startDate;
        }

        public DateTime StartDate { get; set; }

        // Setting an end date clears the count of occurrences, and setting the count clears the end
        // date: a series ends one way at most.
        DateTime? endDate;
        int? numberOfOccurrences;

        public DateTime? EndDate
        {
            get { return endDate; }
            set { endDate = value; if (value != null) numberOfOccurrences = null; }
        }

        public int? NumberOfOccurrences
        {
            get { return numberOfOccurrences; }
            set { numberOfOccurrences = value; if (value != null) endDate = null; }
        }

        public void NeverEnds()
        {
            endDate = null;
            numberOfOccurrences = null;
        }

        public abstract class IntervalPattern : Recurrence
        {
            protected IntervalPattern(DateTime startDate, int interval) : base(startDate) { }
        }

        public class DailyPattern : IntervalPattern
        {
            public DailyPattern(DateTime startDate, int interval) : base(startDate, interval) { }
        }

        public class WeeklyPattern : IntervalPattern
        {
            public WeeklyPattern(DateTime startDate, int interval, params DayOfTheWeek[] daysOfTheWeek) : base(startDate, interval) { }
        }

        public class MonthlyPattern : IntervalPattern
        {
            public MonthlyPattern(DateTime startDate, int interval, int dayOfMonth) : base(startDate, interval) { }
        }

        public class RelativeMonthlyPattern : IntervalPattern
        {
            public RelativeMonthlyPattern(DateTime startDate, int interval, DayOfTheWeek dayOfTheWeek, DayOfTheWeekIndex dayOfTheWeekIndex) : base(startDate, interval) { }
        }

        public class YearlyPattern : Recurrence
        {
            public YearlyPattern(DateTime startDate, Month month, int dayOfMonth) : base(startDate) { }
        }

        public class RelativeYearlyPattern : Recurrence
        {
            public RelativeYearlyPattern(DateTime startDate, Month month, DayOfTheWeek dayOfTheWeek, DayOfTheWeekIndex dayOfTheWeekIndex) : base(startDate) { }
        }
    }
}
