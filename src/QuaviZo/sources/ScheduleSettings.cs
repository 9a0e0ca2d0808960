using System;

namespace QuaviZo.sources
{
    /// <summary>
    /// Grid of the day column that hourBlock draws on: the day starts at startHour and lasts
    /// nbHours, cut in TimeSlot seconds of TimeSlotSliceHeight pixels (values of hourBlock's
    /// examples). The sources give no width or forced height; 50 is hourBlock's minimum height.
    /// </summary>
    public static class ScheduleSettings
    {
        public static int startHour = 6;
        public static int nbHours = 24;
        public static int TimeSlot = 900;
        public static double TimeSlotSliceHeight = 10;
        public static double DayColumnWidth = 150;
        public static double extentedHeightSchedulerElement = 50;
    }
}
