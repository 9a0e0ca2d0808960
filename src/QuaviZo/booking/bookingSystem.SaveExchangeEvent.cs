/*
 * Creates or updates an Exchange calendar appointment for a room booking through the EWS managed
 * API, and returns the Exchange item id, or an empty string when nothing was kept. creeEventE
 * picks its branch from rev.eventId. With no id, it resolves a target folder from the room's
 * calendarName list and builds the appointment: body, times shifted from the booking's time zone
 * to the local machine's zone, attachments, an optional confirmation code and recurrence. It saves
 * it, then searches the same folder over the new item's time span and hard-deletes it if another
 * meeting overlaps. With an id, it binds the existing item, or its series through
 * recurringEventId, and overwrites either the subject alone or the full set of fields. It needs
 * r.myService, which GetExchangeService fills when absent; any exception inside the method is
 * caught at the end, recorded in the error field and turned into an empty return.
 */
using System;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Exchange.WebServices.Data;
using QuaviZo.Helper;
using QuaviZo.sources;
using System.ServiceProcess;

namespace QuaviZo.booking
{
    partial class bookingSystem
    {
        #region creeEventE

        /// <summary>
        /// Returns the Exchange item id on success. An empty string means failure, an item that was
        /// not found, or a detected conflict; rev.reason is non-empty only in the conflict case.
        /// The method also writes back into rev: eventId, CreatedDate, lastModifiedDate, confCode
        /// and the Kind of StartDate and EndDate. It also raises zero recurrence counts in
        /// rev.myRecurBooking to 1.
        /// </summary>
        public async Task<string> creeEventE(TVTBookingElt Be, Batiment bat, Room r, TVTRoomEventBDD rev)
        {
            // Collects exception text across the method's two catch blocks.
            string debugMess = "";
            try
            {
                AjouteDebug("creeEventE " + rev.title + " room=" + r.name + " r.calendarName=" + r.calendarName);
                // Cleared first so a conflict description from an earlier call on the same rev
                // cannot survive a successful create or update.
                rev.reason = "";
                //Access the Public Folders
                string PublicFolder = r.calendarName;
                // The service is created lazily on the room, so every later Bind, Save and
                // FindAppointments call below relies on this having run.
                if (r.myService == null)
                {
                    await GetExchangeService(Be, r);
                }
                Appointment appointment;
                // A null or empty eventId means the booking has never been written to Exchange, so
                // a new item is created. Otherwise the else branch updates the existing one.
                if ((rev.eventId == null) || (rev.eventId == ""))
                {
                    AjouteDebug("rev.eventId=null");
                    // Stays null when the room has a calendarId or no calendarName. The save and
                    // the conflict search then get no explicit folder.
                    FolderId fId = null;
                    if (r.calendarId != "")
                    {
                    }
                    else if (PublicFolder == "")
                    {
                    }
                    else
                    {
                        // calendarName may hold several comma-separated entries. Each entry is
                        // read by its prefix: "ID:" is a raw folder id, "mail:" is a mailbox whose
                        // calendar is used, and anything else is a folder name to search for.
                        List<string> folderPaths = PublicFolder.Split(',').ToList();
                        if (folderPaths.Count > 0)
                        {
                            for (int fp = 0; fp < folderPaths.Count; fp++)
                            {
                                if (folderPaths[fp].StartsWith("ID:"))
                                {
                                    // Drops the three-character "ID:" prefix and relies on
                                    // FolderId's implicit conversion from a string id. A later
                                    // "ID:" or "mail:" entry in the list replaces this value.
                                    fId = folderPaths[fp].Substring(3);
                                }
                                else if (folderPaths[fp].StartsWith("mail:"))
                                {
                                    fId = new FolderId(WellKnownFolderName.Calendar, folderPaths[fp].Substring(5));
                                }
                                else
                                {
                                    Folder myPublicFoldersRoot;
                                    // A name entry is searched only while no folder has been found
                                    // yet. Once one name matches, later plain names are skipped;
                                    // later "ID:" or "mail:" entries still overwrite the result.
                                    if (fId == null)
                                    {
                                        // The name is looked up under three roots in turn: the
                                        // service's Calendar, then the public folders root, then
                                        // the message folder root. The first non-null result from
                                        // FindPublicFolder stops the search.
                                        myPublicFoldersRoot = Microsoft.Exchange.WebServices.Data.Folder.Bind(r.myService, WellKnownFolderName.Calendar);
                                        if (myPublicFoldersRoot != null)
                                        {
                                            fId = FindPublicFolder(r.myService, myPublicFoldersRoot.Id, folderPaths[fp]);
                                        }
                                    }
                                    if (fId == null)
                                    {
                                        myPublicFoldersRoot = Microsoft.Exchange.WebServices.Data.Folder.Bind(r.myService, WellKnownFolderName.PublicFoldersRoot);
                                        if (myPublicFoldersRoot != null)
                                        {
                                            fId = FindPublicFolder(r.myService, myPublicFoldersRoot.Id, folderPaths[fp]);
                                        }
                                    }
                                    if (fId == null)
                                    {
                                        myPublicFoldersRoot = Microsoft.Exchange.WebServices.Data.Folder.Bind(r.myService, WellKnownFolderName.MsgFolderRoot);
                                        if (myPublicFoldersRoot != null)
                                        {
                                            fId = FindPublicFolder(r.myService, myPublicFoldersRoot.Id, folderPaths[fp]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    try
                    {
                        // Logging only. If fId is still null, ToString throws and the empty catch
                        // swallows it, so the create continues.
                        AjouteDebug("fid:" + fId.ToString());
                    }
                    catch
                    {
                    }

                    appointment = new Appointment(r.myService);

                    // Set properties on the appointment.
                    appointment.Subject = rev.title;
                    // A description carrying this data-URI prefix holds base64-encoded UTF-8
                    // markup. The 28 characters of the prefix are cut off, the rest is decoded and
                    // set as an HTML body. Any other description is assigned as given.
                    if ((rev.description != null) && (rev.description.StartsWith("data:application/xml;base64,")))
                    {
                        string s = rev.description.Substring(28);
                        // Convert.FromBase64String throws FormatException on malformed input. That
                        // ends the whole create through the outer catch, before anything is saved.
                        byte[] data = Convert.FromBase64String(s);
                        s = System.Text.Encoding.UTF8.GetString(data);
                        appointment.Body = new MessageBody(BodyType.HTML, s);
                    }
                    else
                    {
                        appointment.Body = rev.description;
                    }
                    AjouteDebug("rev.StartDate=" +rev.StartDate.ToShortTimeString() + " rev.EndDate=" + rev.EndDate.ToShortTimeString());
                    // These untranslated times are used only when no booking time zone is
                    // configured; the block below overwrites them otherwise.
                    appointment.Start = rev.StartDate;
                    appointment.End = rev.EndDate;
                    // Booking times are wall-clock times in the booking's zone Be.btimezoneStd.
                    // They are moved into the machine's local zone by going through UTC. For
                    // example, with a booking zone one hour ahead of the machine, 10:00 becomes
                    // 09:00 UTC and then 09:00 local. FindSystemTimeZoneById throws for an unknown
                    // id, which ends the method through the outer catch.
                    if (Be.btimezoneStd != "")
                    {
                        // https://stackoverflow.com/questions/18874606/api-to-get-a-list-of-all-the-time-zones-microsoft-exchange-server-2010-works
                        TimeZoneInfo zone = TimeZoneInfo.FindSystemTimeZoneById(Be.btimezoneStd);
                        TimeZoneInfo localZone = TimeZoneInfo.Local;
                        if ((zone != null) && (localZone != null))
                        {
                            // ConvertTimeToUtc with an explicit source zone rejects a DateTime
                            // whose Kind is Local or Utc when that zone differs. Marking the
                            // values Unspecified keeps the clock value and avoids that exception.
                            // The change is written back into rev.
                            rev.StartDate = DateTime.SpecifyKind(rev.StartDate, DateTimeKind.Unspecified);
                            rev.EndDate = DateTime.SpecifyKind(rev.EndDate, DateTimeKind.Unspecified);

                            DateTime dtt = TimeZoneInfo.ConvertTimeToUtc(rev.StartDate, zone);
                            DateTime doffsetStart = TimeZoneInfo.ConvertTimeFromUtc(dtt, localZone);
                            appointment.Start = doffsetStart;
                            dtt = TimeZoneInfo.ConvertTimeToUtc(rev.EndDate, zone);
                            DateTime doffsetEnd = TimeZoneInfo.ConvertTimeFromUtc(dtt, localZone);
                            appointment.End = doffsetEnd;                            
                        }
                    }        
                    AjouteDebug("suite appointment.Start=" + appointment.Start.ToShortTimeString() + " appointment.End=" + appointment.End.ToShortTimeString());
                    // The room name becomes the appointment's location on both create and update.
                    appointment.Location = r.name;
                    AjouteDebug("attachmentP1");
                    addAttachments(appointment
                        , rev.attachment1
                        , rev.attachment2
                        , rev.attachment3);

                    // Creation and modification stamps start equal. faitArgument then runs after
                    // they are set, so it sees the final values.
                    rev.CreatedDate = DateTime.Now;
                    rev.lastModifiedDate = rev.CreatedDate;
                    rev.faitArgument();
                    // For rooms that require a confirmation code, a missing code is filled once
                    // from createUniqueIDSQL. A code already present on rev is kept. The code is
                    // assigned before the second faitArgument call and before Param1 is read
                    // below.
                    if (r.codeConfirmation == true)
                    {
                        if (rev.confCode == "")
                        {
                            Int32 userId = 100000000;
                            Int32 id = myTELREVEXHelper.TVT.tvtEVW.createUniqueIDSQL(userId);
                            rev.putArgument1();
                            rev.confCode = id.ToString();
                            rev.faitArgument();
                        }
                    }

                    // A non-empty Param1 is stored in the _extendedPropEventId extended property.
                    // This lets the appointment carry the booking's own data into Exchange.
                    if (rev.Param1 != "")
                    {
                        appointment.SetExtendedProperty(_extendedPropEventId, rev.Param1);
                    }
                    AjouteDebug("attachmentP1a");
                    try
                    {
                        // Recurrence is built inside its own try. A bad pattern or an unparsable
                        // date is logged and appended to debugMess, and the appointment is still
                        // saved, just without the failing part of the recurrence.
                        if (rev.myRecurBooking != null)
                        {
                            // Recurrence dates are parsed as French-culture strings, so day comes
                            // before month: "05/03/2024" is 5 March. When startDate is empty, the
                            // appointment's already-converted start is used.
                            var CultureInfo = new System.Globalization.CultureInfo("fr-FR");
                            DateTime dtr = appointment.Start;
                            AjouteDebug("rev.myRecurBooking.startDate=" + rev.myRecurBooking.startDate);
                            if (rev.myRecurBooking.startDate != "")
                                dtr = DateTime.Parse(rev.myRecurBooking.startDate, provider: CultureInfo);
                            AjouteDebug("rev.myRecurBooking.recurrenceType=" + rev.myRecurBooking.recurrenceType);
                            // recurrenceType 0 to 3 selects daily, weekly, monthly or yearly. Any
                            // other value leaves Recurrence null, so the item is saved as a single
                            // occurrence.
                            switch (rev.myRecurBooking.recurrenceType)
                            {
                                case 0:
                                    AjouteDebug("rev.myRecurBooking.dailyEveryMode=" + rev.myRecurBooking.dailyEveryMode);
                                    // A zero interval from the booking is raised to 1 so the
                                    // pattern means every day rather than an invalid interval. The
                                    // same rule is applied to each zero count in the cases below.
                                    if (rev.myRecurBooking.dailyEveryMode == 0) rev.myRecurBooking.dailyEveryMode = 1;
                                    appointment.Recurrence = new Recurrence.DailyPattern(dtr, rev.myRecurBooking.dailyEveryMode);
                                    break;
                                case 1:
                                    if (rev.myRecurBooking.weeklyEvery == 0) rev.myRecurBooking.weeklyEvery = 1;
                                    List<DayOfTheWeek> dow = new List<DayOfTheWeek> { };
                                    // Bit positions 0 through 6 of weeklyDays, as read by
                                    // getBitFromValue, map in turn to Sunday through Saturday.
                                    // Each set bit adds that day. A zero mask passes null for the
                                    // days instead of an empty array.
                                    if (rev.myRecurBooking.weeklyDays != 0)
                                    {
                                        bool val = getBitFromValue(rev.myRecurBooking.weeklyDays, 0);
                                        if (val) { dow.Add(DayOfTheWeek.Sunday); }
                                        val = getBitFromValue(rev.myRecurBooking.weeklyDays, 1);
                                        if (val) { dow.Add(DayOfTheWeek.Monday); }
                                        val = getBitFromValue(rev.myRecurBooking.weeklyDays, 2);
                                        if (val) { dow.Add(DayOfTheWeek.Tuesday); }
                                        val = getBitFromValue(rev.myRecurBooking.weeklyDays, 3);
                                        if (val) { dow.Add(DayOfTheWeek.Wednesday); }
                                        val = getBitFromValue(rev.myRecurBooking.weeklyDays, 4);
                                        if (val) { dow.Add(DayOfTheWeek.Thursday); }
                                        val = getBitFromValue(rev.myRecurBooking.weeklyDays, 5);
                                        if (val) { dow.Add(DayOfTheWeek.Friday); }
                                        val = getBitFromValue(rev.myRecurBooking.weeklyDays, 6);
                                        if (val) { dow.Add(DayOfTheWeek.Saturday); }
                                        appointment.Recurrence = new Recurrence.WeeklyPattern(dtr
                                            , rev.myRecurBooking.weeklyEvery
                                            , dow.ToArray());
                                    }
                                    else
                                    {
                                        appointment.Recurrence = new Recurrence.WeeklyPattern(dtr
                                                , rev.myRecurBooking.weeklyEvery
                                                , null);
                                    }
                                    break;
                                case 2:
                                    // monthlyMode 0 means a fixed day of the month (monthlyDay);
                                    // any other value means a relative day. The relative form
                                    // combines a weekday index and a position within the month,
                                    // both cast directly from their stored integers to the EWS
                                    // enums.
                                    if (rev.myRecurBooking.monthlyMode == 0)
                                    {
                                        if (rev.myRecurBooking.monthlyEveryMonth == 0) rev.myRecurBooking.monthlyEveryMonth = 1;
                                        if (rev.myRecurBooking.monthlyDay == 0) rev.myRecurBooking.monthlyDay = 1;
                                        appointment.Recurrence = new Recurrence.MonthlyPattern(dtr
                                        , rev.myRecurBooking.monthlyEveryMonth
                                        , rev.myRecurBooking.monthlyDay);
                                    }
                                    else
                                    {
                                        if (rev.myRecurBooking.monthlyEveryMonth == 0) rev.myRecurBooking.monthlyEveryMonth = 1;
                                        if (rev.myRecurBooking.monthlyThe == 0) rev.myRecurBooking.monthlyThe = 1;
                                        if (rev.myRecurBooking.monthlyTheDay == 0) rev.myRecurBooking.monthlyTheDay = 1;
                                        appointment.Recurrence = new Recurrence.RelativeMonthlyPattern(dtr
                                        , rev.myRecurBooking.monthlyEveryMonth
                                        , (DayOfTheWeek)rev.myRecurBooking.monthlyTheDay
                                        , (DayOfTheWeekIndex)rev.myRecurBooking.monthlyThe);
                                    }
                                    break;
                                case 3:
                                    if (rev.myRecurBooking.yearlyEvery == 0) rev.myRecurBooking.yearlyEvery = 1;
                                    if (rev.myRecurBooking.yearlyMonth == 0) rev.myRecurBooking.yearlyMonth = 1;
                                    // yearlyMode 0 gives a fixed month and day. Any other mode
                                    // gives a weekday in a given week of yearlyMonth; its week
                                    // index is taken from monthlyThe, the same field the relative
                                    // monthly case uses.
                                    if (rev.myRecurBooking.yearlyMode == 0)
                                    {
                                        if (rev.myRecurBooking.yearlyDay == 0) rev.myRecurBooking.yearlyDay = 1;
                                        appointment.Recurrence = new Recurrence.YearlyPattern(dtr
                                        , (Month)rev.myRecurBooking.yearlyMonth
                                        , rev.myRecurBooking.yearlyDay);
                                    }
                                    else
                                    {
                                        appointment.Recurrence = new Recurrence.RelativeYearlyPattern(dtr
                                        , (Month)rev.myRecurBooking.yearlyMonth
                                        , (DayOfTheWeek)rev.myRecurBooking.yearlyWeekDay
                                        , (DayOfTheWeekIndex)rev.myRecurBooking.monthlyThe);
                                    }
                                    break;
                            }
                            if (appointment.Recurrence != null)
                            {
                                // The pattern's start is always reset to the appointment's
                                // converted start, whatever date was parsed into dtr. dtr is still
                                // used below as the reference for the end date.
                                appointment.Recurrence.StartDate = appointment.Start;
                                AjouteDebug("rev.myRecurBooking.endDate=" + rev.myRecurBooking.endDate);
                                // endMode 0 ends on a date, 1 ends after a count of occurrences,
                                // and 2 never ends. Any other value keeps the pattern's default
                                // end.
                                switch (rev.myRecurBooking.endMode)
                                {
                                    case 0:
                                        if (rev.myRecurBooking.endDate != "")
                                        {
                                            AjouteDebug("P1");
                                            DateTime dtr1 = DateTime.Parse(rev.myRecurBooking.endDate, provider: CultureInfo);
                                            // An end date not later than the recurrence start
                                            // cannot bound a series. The series is instead limited
                                            // to a single occurrence, and that is also done when
                                            // no end date is given. For example, a start of 10/06
                                            // with an end of 01/06 yields one occurrence.
                                            if (dtr1 > dtr)
                                            {
                                                appointment.Recurrence.EndDate = dtr1;
                                            }
                                            else
                                            {
                                                // NeverEnds clears any end date before the
                                                // occurrence count is set, so the count is the only
                                                // limit on the series.
                                                appointment.Recurrence.NeverEnds();
                                                appointment.Recurrence.NumberOfOccurrences = 1;
                                            }
                                        }
                                        else
                                        {
                                            appointment.Recurrence.NeverEnds();
                                            appointment.Recurrence.NumberOfOccurrences = 1;
                                        }
                                        break;
                                    case 1:
                                        // A zero occurrence count is raised to 1, so "end after"
                                        // always yields at least one occurrence.
                                        if (rev.myRecurBooking.endAfter == 0) rev.myRecurBooking.endAfter = 1;
                                        AjouteDebug("P3");
                                        appointment.Recurrence.NeverEnds();
                                        appointment.Recurrence.NumberOfOccurrences = rev.myRecurBooking.endAfter;
                                        break;
                                    case 2:
                                        AjouteDebug("P4");
                                        appointment.Recurrence.NeverEnds();
                                        break;

                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        AjouteDebug("getAppointmentsForRoom recurrence Exceptionap: " + ex.Message);
                        debugMess += "getAppointmentsForRoom recurrence Exception: " + ex.Message + "\r\n"; // Trace the Exception Message
                    }
                    // Save the appointment to the Microsoft Exchange server. 
                    // This method creates a new appointment in the specified folder.
                    // The SendToNone value indicates that no meeting request messages are sent to the attendees.  

                    AjouteDebug("attachmentP1b fid avant");
                    AjouteDebug("attachmentP1b fid=" + fId);
                    AjouteDebug("attachmentP1b fid après");
                    appointment.Save(fId, SendInvitationsMode.SendToNone);
                    // The new id is stored on rev before the conflict search, so the loop below
                    // can recognise the saved item by its id.
                    rev.eventId = appointment.Id.ToString();
                    AjouteDebug("appointment créé:" + appointment.Id.ToString());
                    bool conflitDetected = false;
                    // The view searches in server time, the time appointments are stored in, so its
                    // window is appointment.Start to appointment.End. rev.StartDate stays in the
                    // booking's zone, so the found meetings are converted back to that zone before
                    // the overlap test below.
                    DateTime dts = appointment.Start;
                    dts.AddMinutes(1);
                    DateTime dte = appointment.End;
                    dte.AddMinutes(-1);
                    // The search window is the saved appointment's own start and end, in server
                    // time. Any appointment that overlaps it, including the new one, can come
                    // back.
                    CalendarView view = new CalendarView(dts,dte,p.maxEvents);
                    if (view == null)
                    {
                        AjouteDebug("creeEventE: no view");
                    }
                    else
                    {
                        // The first search fetches ids only. Full properties are loaded in one
                        // batch call, and only when there is more than one hit.
                        view.PropertySet = new PropertySet(BasePropertySet.IdOnly);
                        // The search runs in the folder the appointment was saved to. Without a
                        // resolved folder, it runs in the service's default calendar.
                        CalendarFolder AK_Calendar = fId != null
                            ? CalendarFolder.Bind(r.myService, fId)
                            : CalendarFolder.Bind(r.myService, WellKnownFolderName.Calendar, new PropertySet());
                        if (AK_Calendar != null)
                        {
                            FindItemsResults<Appointment> AK_appointments = AK_Calendar.FindAppointments(view);
                            if (AK_appointments == null)
                            {
                                AjouteDebug("creeEventE: no appointment");
                            }
                            else if (AK_appointments.Items.Count == 0)
                            {
                                AjouteDebug("creeEventE: no appointment1");
                            }
                            else
                            {
                                AjouteDebug("creeEventE: appointment count=" + AK_appointments.Items.Count);
                                // With zero or one hit, no overlap test runs and the new
                                // appointment is kept.
                                if (AK_appointments.Items.Count > 1)
                                {
                                    PropertySet p1 = new PropertySet(
                                         BasePropertySet.FirstClassProperties);
                                    p1.Add(ItemSchema.Subject);
                                    p1.Add(ItemSchema.Id);
                                    p1.Add(AppointmentSchema.Start);
                                    p1.Add(AppointmentSchema.End);
                                    p1.Add(AppointmentSchema.Organizer);
                                    p1.Add(AppointmentSchema.ConflictingMeetings);
                        
                                    r.myService.LoadPropertiesForItems(AK_appointments, p1);
                                    string rString = string.Empty;
                                    foreach (Appointment AK_appoint in AK_appointments)
                                    {
                                        TVTRoomEvent e = new TVTRoomEvent();
                                        e.room_name = r.name;
                                        e.signage_name = r.signageName;
                                        // The signage name falls back to the room name when the
                                        // room has none.
                                        if (e.signage_name == "") e.signage_name = e.room_name;
                                        e.idEvent = AK_appoint.Id.ToString();
                                        try
                                        {
                                            if (AK_appoint.Subject != null)
                                                e.name = AK_appoint.Subject;
                                            else
                                                e.name = "";
                                        }
                                        catch
                                        {
                                            e.name = "";
                                        }
                                        try
                                        {
                                            // If reading a time fails, fixed placeholder dates are
                                            // used so the event can still be compared. Such an
                                            // event almost always ends before the booking starts,
                                            // so it is skipped by the overlap test.
                                            bool tt = AK_appoint.Start != null;
                                            if (tt == true)
                                            {
                                                DateTime d = Convert.ToDateTime(AK_appoint.Start);
                                                e.start_time = d.ToString("yyyy-MM-dd HH:mm:ss");
                                                e.startTime = d;
                                            }
                                            else
                                            {
                                                e.start_time = "1900-01-01 00:00:00";
                                                e.startTime = new DateTime(2000, 1, 1);
                                            }
                                        }
                                        catch
                                        {
                                            e.start_time = "1900-01-01 00:00:00";
                                            e.startTime = new DateTime(2000, 1, 1);
                                         }
                                        try
                                        {
                                            bool tt = AK_appoint.End != null;
                                            if (tt == true)
                                            {
                                                DateTime d = Convert.ToDateTime(AK_appoint.End);
                                                e.end_time = d.ToString("yyyy-MM-dd HH:mm:ss");
                                                e.endTime = d;
                                            }
                                            else
                                            {
                                                e.end_time = "1900-01-01 00:00:00";
                                                e.endTime = new DateTime(2000, 1, 1);
                                            }
                                        }
                                        catch
                                        {
                                            e.end_time = "1900-01-01 00:00:00";
                                            e.endTime = new DateTime(2000, 1, 1);
                                        }
                                        // This is the inverse of the conversion done at creation:
                                        // server-local times go back into the booking's zone. That
                                        // way they can be compared with rev.StartDate and
                                        // rev.EndDate, which are in that zone.
                                        if (Be.btimezoneStd != "")
                                        {
                                            // https://stackoverflow.com/questions/18874606/api-to-get-a-list-of-all-the-time-zones-microsoft-exchange-server-2010-works
                                            TimeZoneInfo zone = TimeZoneInfo.FindSystemTimeZoneById(Be.btimezoneStd);
                                            TimeZoneInfo localZone = TimeZoneInfo.Local;
                                            if ((zone != null) && (localZone != null))
                                            {
                                                e.startTime = DateTime.SpecifyKind(e.startTime, DateTimeKind.Unspecified);
                                                e.endTime = DateTime.SpecifyKind(e.endTime, DateTimeKind.Unspecified);

                                                DateTime dtt = TimeZoneInfo.ConvertTimeToUtc(e.startTime, localZone);
                                                DateTime doffsetStart = TimeZoneInfo.ConvertTimeFromUtc(dtt, zone);
                                                e.startTime = doffsetStart;
                                                dtt = TimeZoneInfo.ConvertTimeToUtc(e.endTime, localZone);
                                                DateTime doffsetEnd = TimeZoneInfo.ConvertTimeFromUtc(dtt, zone);
                                                e.endTime = doffsetEnd;                            
                                            }
                                        }        
                                        // The organizer's name and address are only used to
                                        // describe a conflict in rev.reason.
                                        EmailAddress ema = AK_appoint.Organizer;
                                        if (ema != null)
                                        {
                                            e.author += ema.Name;
                                            e.authorMail += ema.Address.ToString();
                                        }
                                        AjouteDebug("creeEventE: appointment créé trouvé:" + e.name + " id=" + e.idEvent + " " + rev.eventId);
                                        // An item is treated as the booking itself either when its
                                        // id matches the saved id, or when its subject and
                                        // converted start equal the booking's title and start.
                                        // Such an item never counts as a conflict.
                                        if (e.idEvent == rev.eventId)
                                        {
                                            AjouteDebug("creeEventE: appointment créé trouvé");
                                        }
                                        else if ((e.name==rev.title) && (e.startTime == rev.StartDate))
                                        {
                                            AjouteDebug("creeEventE: appointment créé trouvé (1)");
                                        }
                                        else
                                        {
                                            AjouteDebug("creeEventE: pas le même");
                                            // The overlap test uses half-open intervals, so
                                            // touching bookings do not conflict. With a booking
                                            // from 10:00 to 11:00, an event from 11:00 to 12:00
                                            // hits this continue, while an event from 10:30 to
                                            // 11:30 is a conflict.
                                            if (e.endTime <= rev.StartDate)
                                            {
                                                continue;
                                            }
                                            else if (e.startTime >= rev.EndDate)
                                            {
                                                continue;
                                            }
                                            else
                                            {
                                                // The loop continues after a hit, so when several
                                                // meetings overlap, rev.reason describes the last
                                                // one examined.
                                                conflitDetected = true;
                                                var CultureInfo = new System.Globalization.CultureInfo("fr-FR");
                                                // rev.reason holds six fields separated by "¤": the
                                                // marker, the subject, the organizer mail, the
                                                // organizer name, and the start and end formatted as
                                                // dd/MM/yyyy HH:mm in the booking's zone.
                                                rev.reason = "conflitDetected¤" + e.name + "¤" + e.authorMail + "¤" + e.author + "¤" + e.startTime.ToString("dd/MM/yyyy HH:mm", provider: CultureInfo) + "¤" + e.endTime.ToString("dd/MM/yyyy HH:mm", provider: CultureInfo);
                                            }
                                        }
                                    }
                                }
                             
                            }

                        }
                        else
                        {
                            AjouteDebug("creeEventE: no view1");
                        }
                    }
                    // On conflict, the just-saved item is removed permanently with HardDelete and
                    // an empty id is returned. rev.eventId still holds the deleted item's id, and
                    // rev.reason explains the refusal.
                    if (conflitDetected)
                    {
                        AjouteDebug("creeEventE: conflitDetected == true");
                        appointment.Delete(DeleteMode.HardDelete);
                        return ""; // pas de rééssai
                    }
 
                    return appointment.Id.ToString();
                }
                else
                {
                    // When the booking belongs to a series, recurringEventId points the update at
                    // the series item rather than at the single occurrence. That id is also what
                    // gets returned.
                    string eventId = rev.eventId;
                    if (rev.recurringEventId != "")
                    {
                        eventId = rev.recurringEventId;
                    }
                    // A limited update binds the item with only its subject loaded and changes
                    // nothing but the subject and the extended property. Times, body, location and
                    // attachments stay as they are in Exchange.
                    if (rev.limitedUpdate == 1)
                    {
                        appointment = Microsoft.Exchange.WebServices.Data.Appointment.Bind(r.myService, new ItemId(eventId),
                         new PropertySet(ItemSchema.Subject));
                        if (appointment != null)
                        {
                            appointment.Subject = rev.title;
                            rev.lastModifiedDate = DateTime.Now;
                            rev.faitArgument();
                            AjouteDebug("appointment rev.Param1 (1):" + rev.Param1);
                            if (rev.Param1 != "")
                            {
                                appointment.SetExtendedProperty(_extendedPropEventId, rev.Param1);
                            }

                            AjouteDebug("appointment P1");
                            // AlwaysOverwrite makes these values replace whatever Exchange holds,
                            // even if the item changed since it was bound. SendToNone keeps
                            // attendees from being notified.
                            appointment.Update(ConflictResolutionMode.AlwaysOverwrite, SendInvitationsOrCancellationsMode.SendToNone);
                            AjouteDebug("appointment updaté1:" + eventId);
                            return eventId;
                        }
                        // Reached only if Bind returns null; the method then falls through to the
                        // final empty return.
                        AjouteDebug("appointment cannot find event1 id=" + eventId);
                    }
                    else
                    {
                        PropertySet p1 = new PropertySet(
                             BasePropertySet.FirstClassProperties);
                        p1.Add(ItemSchema.Body);
                        // Bit 27 of the booking's Flags1, as read by getBitFromValue, chooses
                        // whether the existing body is loaded as HTML or as plain text.
                        bool val = getBitFromValue(Be.Flags1, 27);
                        if (val)
                        {
                            p1.RequestedBodyType = BodyType.HTML;
                        }
                        else
                        {
                            p1.RequestedBodyType = BodyType.Text;
                        }
                        p1.Add(ItemSchema.Subject);
                        p1.Add(ItemSchema.Id);
                        p1.Add(AppointmentSchema.Start);
                        p1.Add(AppointmentSchema.End);
                        p1.Add(AppointmentSchema.ConflictingMeetings);
                        p1.Add(AppointmentSchema.Location);
                        p1.Add(ItemSchema.Attachments);
                        p1.Add(AppointmentSchema.Recurrence);
                        appointment = Microsoft.Exchange.WebServices.Data.Appointment.Bind(r.myService, new ItemId(eventId),
                        p1);
                        if (appointment != null)
                        {
                            appointment.Subject = rev.title;
                            if ((rev.description != null) && (rev.description.StartsWith("data:application/xml;base64,")))
                            {
                                string s = rev.description.Substring(28);
                                byte[] data = Convert.FromBase64String(s);
                                s = System.Text.Encoding.UTF8.GetString(data);
                                appointment.Body = new MessageBody(BodyType.HTML, s);
                            }
                            else
                            {
                                appointment.Body = rev.description;
                            }
                            // The booking's times are assigned first and then translated in place
                            // on the appointment. The same zone-to-local conversion as on creation
                            // is applied to appointment.Start and appointment.End.
                            appointment.Start = rev.StartDate;
                            appointment.End = rev.EndDate;
                            // An existing recurrence is only logged. This branch does not rebuild
                            // or change the series pattern.
                            if (appointment.Recurrence != null)
                            {
                                AjouteDebug("updateEvent Recurrence!=null");
                            }
                            if (Be.btimezoneStd != "")
                            {
                                // https://stackoverflow.com/questions/18874606/api-to-get-a-list-of-all-the-time-zones-microsoft-exchange-server-2010-works
                                TimeZoneInfo zone = TimeZoneInfo.FindSystemTimeZoneById(Be.btimezoneStd);
                                TimeZoneInfo localZone = TimeZoneInfo.Local;
                                if ((zone != null) && (localZone != null))
                                {
                                    // The Kind is reset to Unspecified on the appointment's own
                                    // values so that ConvertTimeToUtc accepts them with the
                                    // booking zone as source.
                                    appointment.Start = DateTime.SpecifyKind(appointment.Start, DateTimeKind.Unspecified);
                                    appointment.End = DateTime.SpecifyKind(appointment.End, DateTimeKind.Unspecified);

                                    DateTime dtt = TimeZoneInfo.ConvertTimeToUtc(appointment.Start, zone);
                                    DateTime doffsetStart = TimeZoneInfo.ConvertTimeFromUtc(dtt, localZone);
                                    appointment.Start = doffsetStart;
                                    dtt = TimeZoneInfo.ConvertTimeToUtc(appointment.End, zone);
                                    DateTime doffsetEnd = TimeZoneInfo.ConvertTimeFromUtc(dtt, localZone);
                                    appointment.End = doffsetEnd;                            
                                }
                            }
                            appointment.Location = r.name;
                            AjouteDebug("attachmentP2");
                            // Attachments from rev are added to the bound item before the update.
                            addAttachments(appointment
                                , rev.attachment1
                                , rev.attachment2
                                , rev.attachment3);
                            rev.lastModifiedDate = DateTime.Now;
                            rev.faitArgument();
                            AjouteDebug("appointment rev.Param1:" + rev.Param1);
                            if (rev.Param1 != "")
                            {
                                appointment.SetExtendedProperty(_extendedPropEventId, rev.Param1);
                            }
                            // Unlike the create branch, an update runs no conflict search. The new
                            // times are written even if they overlap another meeting.
                            appointment.Update(ConflictResolutionMode.AlwaysOverwrite, SendInvitationsOrCancellationsMode.SendToNone);
                            AjouteDebug("appointment updaté:" + eventId);
                            return eventId;
                        }
                        AjouteDebug("appointment cannot find event id=" + rev.eventId); 
                    }
                }


            }
            catch (Exception ex)
            {
                // Any failure in either branch ends here: the message goes to the debug log, the
                // class's error field and debugMess. The method then falls through to the empty
                // return.
                AjouteDebug("getAppointmentsForRoom Exceptionappoint: " + ex.Message);
                error = "creeEventE error:" + ex.Message;
                debugMess += "getAppointmentsForRoom Exception: " + ex.Message + "\r\n"; // Trace the Exception Message
            }
            // An empty string covers every path that did not return an id: exception, item not
            // found, or, through the earlier return, a conflict.
            return "";
        }



        #endregion




    }

}
