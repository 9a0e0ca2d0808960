/*
 * Data shapes for time-based schedules. TvtSchedule and TvtDateSchedule each own a list of
 * TvtTimeBlock entries. TvtScheduleParameters bundles the settings and date schedules for one
 * level, and a small class carries a rename request. Constructors set lists, numbers and strings
 * to known starting values, so most members are not null after construction.
 */
using System;
using System.Collections.Generic;
using System.Web;
using QuaviZo.sources;

namespace DorvoMex.Models
{
    /// <summary>
    /// One start-to-end span, tied to a schedule by scheduleId and scheduleLevel.
    /// </summary>
    public class TvtTimeBlock
    {
        public int id { get; set; }
        public int scheduleLevel { get; set; }
        public int scheduleId { get; set; }
        public DateTime startTime { get; set; }
        public DateTime endTime { get; set; }
        public string lastModified { get; set; }

        /// <summary>
        /// Both times start at the year-1900 value rather than DateTime.MinValue. lastModified is
        /// left null here, while the schedule classes start it empty.
        /// </summary>
        public TvtTimeBlock()
        {
            id = 0;
            scheduleLevel = 0;
            scheduleId = 0;
            startTime = new DateTime(1900, 1, 1);
            endTime = new DateTime(1900, 1, 1);
        }
    }

    /// <summary>
    /// Holds its blocks in timeblocks; day is a plain int, and nothing here checks its range.
    /// </summary>
    public class TvtSchedule
    {
        public int id { get; set; }
        public int scheduleLevel { get; set; }
        public List<TvtTimeBlock> timeblocks { get; set; }
        public int day { get; set; }
        public string lastModified { get; set; }

        public TvtSchedule()
        {
            id = 0;
            scheduleLevel = 0;
            timeblocks = new List<TvtTimeBlock>();
            day = 0;
            lastModified = "";
        }
    }

    /// <summary>
    /// Has the same members as TvtSchedule plus sDate and param, but it is a separate class, so a
    /// TvtDateSchedule cannot be passed where a TvtSchedule is expected.
    /// </summary>
    public class TvtDateSchedule
    {
        public int id { get; set; }
        public int scheduleLevel { get; set; }
        public List<TvtTimeBlock> timeblocks { get; set; }
        public int day { get; set; }
        public string lastModified { get; set; }
        /// <summary>
        /// sDate is a string, so nothing here parses or validates it as a date.
        /// </summary>
        public string sDate { get; set; }
        public int param { get; set; }

        public TvtDateSchedule()
        {
            id = 0;
            scheduleLevel = 0;
            timeblocks = new List<TvtTimeBlock>();
            day = 0;
            lastModified = "";
            sDate = "";
            param = 0;
        }
    }

    /// <summary>
    /// Public fields rather than properties, starting as an empty string and zero.
    /// </summary>
    public class TvtUserVar
    {
        public string val = "";
        public int setVal = 0;
    }

    public class TvtScheduleParameters
    {
        public int scheduleLevel { get; set; }
        public int scheduleId { get; set; }
        public string tvtcond { get; set; }
        public string tvtcond2 { get; set; }
        public int deviceType { get; set; }
        public int deviceOrientation { get; set; }
        public int deviceInternalWidth { get; set; }
        public int deviceInternalHeight { get; set; }
        public string error { get; set; }
        public bool cannotEdit { get; set; }
        public bool advancedMode { get; set; }
        public List<TvtDateSchedule> dateSchedules { get; set; }
        public bool timeCannotBeChanged { get; set; }
        public bool notConcernedByEcowattSignals { get; set; }

        public bool mustChangeAllSubLevels { get; set; }
        public List<TvtUserVar> tvtUserVars { get; set; }
        public int Kasa { get; set; }
        public string Kasa1 { get; set; }
        public string Kasa2 { get; set; }
        public string Kasa3 { get; set; }
        public string timeZone { get; set; }

        /// <summary>
        /// dateSchedules and tvtUserVars start null rather than empty, so code that loops over them
        /// must check for null first. Every other member starts as an empty string, zero or false.
        /// </summary>
        public TvtScheduleParameters()
        {
            scheduleLevel = 0;
            scheduleId = 0;
            tvtcond = "";
            tvtcond2 = "";
            deviceType = 0;
            deviceOrientation = 0;
            deviceInternalWidth = 0;
            deviceInternalHeight = 0;
            error = "";
            cannotEdit = false;
            advancedMode = false;
            dateSchedules = null;
            timeCannotBeChanged = false;
            notConcernedByEcowattSignals = false;
            mustChangeAllSubLevels = false;
            tvtUserVars = null;
            Kasa = 0;
            Kasa1 = "";
            Kasa2 = "";
            Kasa3 = "";
            timeZone = "";
        }
    }

    public class TvtScheduleLevelRenameParameters
    {
        public int id { get; set; }
        public string newName { get; set; }

        public TvtScheduleLevelRenameParameters()
        {
            id = 0;
            newName = "";
        }
    }
}
