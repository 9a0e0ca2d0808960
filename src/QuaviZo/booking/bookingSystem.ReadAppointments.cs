/*
 * Synchronises one room's calendar with the booking system in a single pass. It first carries out
 * queued work: the one-shot requests stored on the room (r.addEv, r.addEv1) and the matching job
 * entries in gpl, which create, extend, shorten or delete appointments through the EWS managed
 * API. Only after those writes does it query the calendar for the requested window, so the listing
 * already reflects them. Each returned appointment becomes a TVTRoomEvent, with its times shifted
 * into the zone named by Be.btimezoneStd. The room's flags then filter or rename it, and it may be
 * ended early when regardeSiDoitLibererSalle asks for that before it is appended to r.tvtr.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using QuaviZo.sources;

namespace QuaviZo.booking
{
    partial class bookingSystem
    {
        /// <summary>
        /// Pass fId for a specific calendar folder, or null to use the default calendar of the
        /// mailbox the service is bound to. Results are appended to r.tvtr and nothing is removed
        /// from it here, so repeated calls on the same room keep adding events. Exceptions raised
        /// by the queued-action phase are caught and reported through error. Exceptions from
        /// FindAppointments, LoadPropertiesForItems and several steps inside the appointment loop
        /// are not caught in this method and reach the caller.
        /// </summary>
        public void getAppointments2(Microsoft.Exchange.WebServices.Data.ExchangeService myService, Microsoft.Exchange.WebServices.Data.FolderId fId,
            Room r, Batiment bat, TVTBookingElt Be, bool doNotSaveID, List<GeneralParams> gpl, DateTime _StartDate, DateTime _EndDate, bool modeStats, ref String debugMess, ref String error)
        {

            // Every diagnostic is appended to debugMess with CRLF line ends. The method never
            // clears it, so the text keeps growing across calls that share the same string.
            debugMess = debugMess + "getAppointments2E from " + _StartDate.ToLongDateString() + " to " + _EndDate.ToLongDateString() + "\r\n";
            // The view covers _StartDate to _EndDate and returns at most p.maxEvents items. In the
            // EWS API a calendar view includes appointments that overlap the window and expands
            // recurring series into their single occurrences.
            Microsoft.Exchange.WebServices.Data.CalendarView cView = new Microsoft.Exchange.WebServices.Data.CalendarView(_StartDate, _EndDate, p.maxEvents);

            if (cView == null)
            {
                debugMess = debugMess + "view is null! for room " + r.name + " for calendar " + r.calendarName + "\r\n";
                return;
            }

            // The search itself asks for item ids only. The body, attendees and the custom
            // extended property are fetched later for all found items in one batched
            // LoadPropertiesForItems call, which keeps the search response small.
            cView.PropertySet = new Microsoft.Exchange.WebServices.Data.PropertySet(Microsoft.Exchange.WebServices.Data.BasePropertySet.IdOnly);

            Microsoft.Exchange.WebServices.Data.CalendarFolder AK_Calendar;
            // With a folder id the bind targets that folder; with null it falls back to the
            // well-known Calendar folder of the service's mailbox and loads no extra properties.
            if (fId != null)
                AK_Calendar = Microsoft.Exchange.WebServices.Data.CalendarFolder.Bind(myService, fId);
            else
                AK_Calendar = Microsoft.Exchange.WebServices.Data.CalendarFolder.Bind(myService, Microsoft.Exchange.WebServices.Data.WellKnownFolderName.Calendar, new Microsoft.Exchange.WebServices.Data.PropertySet());

            if (AK_Calendar == null)
            {
                debugMess = debugMess + "AK_Calendar is null! for room " + r.name + " for calendar " + r.calendarName + "\r\n";
                return;
            }

            Microsoft.Exchange.WebServices.Data.FindItemsResults<Microsoft.Exchange.WebServices.Data.Appointment> AK_Appointments;

            // The outer try guards the whole action phase. An exception that escapes the per-job
            // handler is logged as error2, and the method still goes on to list appointments.
            try
            {
                try
                {
                    // r.addEv is a one-shot request. It is cleared on success and also in the
                    // catch below, so a failed creation is not tried again on the next call.
                    if (r.addEv != null)
                    {
                        debugMess = debugMess + "room:" + r.name + " must add a Last Minute Booking event (1)\r\n";
                        int addLength = r.addEv.duree;
                        DateTime d2 = DateTime.Now;
                        // Seconds are dropped so the booking starts on a whole minute, and the end
                        // lies exactly duree minutes later. Example: now 10:07:42 with duree 30
                        // gives 10:07 to 10:37. Unlike job code 1 below, no quarter-hour rounding
                        // is applied here.
                        DateTime dStart = new DateTime(d2.Year, d2.Month, d2.Day, d2.Hour, d2.Minute, 0);

                        DateTime dEnd = dStart.AddMinutes(addLength);

                        // create a meeting request
                        Microsoft.Exchange.WebServices.Data.Appointment meeting = new Microsoft.Exchange.WebServices.Data.Appointment(myService);

                        // set the properties on the meeting request
                        meeting.Subject = bat.cleodeEventSubject;
                        meeting.Body = "automatic reservation by BraraLin due to sensor activity";
                        meeting.Start = new System.DateTime(dStart.Year, dStart.Month, dStart.Day, dStart.Hour, dStart.Minute, 0);
                        meeting.End = new System.DateTime(dEnd.Year, dEnd.Month, dEnd.Day, dEnd.Hour, dEnd.Minute, 0);

                        // The location is the room name and the subject comes from
                        // bat.cleodeEventSubject. Save with SendToNone stores the item without
                        // sending any invitation mail.
                        meeting.Location = r.name;

                        // send the meeting request
                        meeting.Save(fId, Microsoft.Exchange.WebServices.Data.SendInvitationsMode.SendToNone);
                        // AjouteDebugCleode records the success under bat.id, with start and end
                        // in short time format.
                        AjouteDebugCleode(bat.id, "Room:" + r.name + " OK pour créer booking from " + meeting.Start.ToShortTimeString() + " to " + meeting.End.ToShortTimeString());
                        r.addEv = null;
                    }
                }
                catch (System.Exception excep)
                {
                    // error is overwritten rather than appended, so when several steps fail only
                    // the last message survives; debugMess keeps all of them.
                    error = "addEv error:" + excep.Message;
                    debugMess = debugMess + "addEv error:" + excep.Message + "\r\n";
                    r.addEv = null;
                }

                //addEv1
                try
                {
                    // r.addEv1 asks for an existing appointment, identified by r.addEv1.ID, to be
                    // lengthened by r.addEv1.duree minutes with no rounding. Like r.addEv, it is
                    // cleared whether the update succeeds, the item is not returned or an
                    // exception occurs.
                    if (r.addEv1 != null)
                    {
                        debugMess = debugMess + "room:" + r.name + " must add " + r.addEv1.duree + " minutes for appointment ID=" + r.addEv1.ID + "\r\n";

                        // Only subject, start, end and IsMeeting are loaded: End is the value
                        // being changed and IsMeeting decides who is notified. Binding an id that
                        // no longer exists makes the EWS call throw, which lands in the catch
                        // below.
                        Microsoft.Exchange.WebServices.Data.Appointment appt = Microsoft.Exchange.WebServices.Data.Appointment.Bind(myService, new Microsoft.Exchange.WebServices.Data.ItemId(r.addEv1.ID),
                             new Microsoft.Exchange.WebServices.Data.PropertySet(
                                 Microsoft.Exchange.WebServices.Data.ItemSchema.Subject,
                                 Microsoft.Exchange.WebServices.Data.AppointmentSchema.Start,
                                 Microsoft.Exchange.WebServices.Data.AppointmentSchema.End,
                                 Microsoft.Exchange.WebServices.Data.AppointmentSchema.IsMeeting));
                        if (appt != null)
                        {
                            DateTime edate = appt.End;
                            // Example: an appointment ending at 11:00:00 with duree 20 now ends at
                            // 11:20:00. Any seconds in the original end are kept.
                            edate = edate.AddMinutes(r.addEv1.duree);
                            DateTime edate2 = edate;
                            debugMess = debugMess + "Set end Time to " + edate2.ToString("yyyy-MM-dd HH:mm:ss") + "\r\n";
                            appt.End = edate2;
                            // Meetings are updated with SendToAllAndSaveCopy, so attendees receive
                            // the change and a copy is kept; plain appointments are updated with
                            // no mail. AlwaysOverwrite makes the server apply the change even if
                            // the item was modified after it was bound.
                            Microsoft.Exchange.WebServices.Data.SendInvitationsOrCancellationsMode sendResponse = appt.IsMeeting ? Microsoft.Exchange.WebServices.Data.SendInvitationsOrCancellationsMode.SendToAllAndSaveCopy : Microsoft.Exchange.WebServices.Data.SendInvitationsOrCancellationsMode.SendToNone;

                            appt.Update(Microsoft.Exchange.WebServices.Data.ConflictResolutionMode.AlwaysOverwrite, sendResponse);
                            AjouteDebugCleode(bat.id, "Room:" + r.name + " OK pour étrendre jusqu'à " + appt.End.ToShortTimeString());
                        }
                        else
                        {
                            AjouteDebugCleode(bat.id, "Room:" + r.name + " doit étendre booking, mais événement non trouvé");
                        }
                        r.addEv1 = null;
                    }
                }
                catch (System.Exception excep)
                {
                    error = "addEv1 error:" + excep.Message;
                    debugMess = debugMess + "addEv1 error:" + excep.Message + "\r\n";
                    r.addEv1 = null;
                }


                // Each non-null GeneralParams entry is treated as a queued job. The code reads
                // command1 as the target room id, command2 as the room name, command3 as the job
                // code and command4 to command6 as job arguments. var10 marks a job as already
                // run.
                if (gpl != null && gpl.Count > 0)
                {
                    for (int i = 0; i < gpl.Count; i++)
                    {
                        GeneralParams bp = gpl[i];
                        if (bp != null)
                        {
                            int configID = 0;
                            // When command1 is missing or not an integer, configID stays 0, so
                            // such a job can only match a room whose id is 0.
                            try { configID = Int32.Parse(bp.command1); }
                            catch { }

                            debugMess = debugMess + "configID: " + configID + " idBElt:" + r.id + "\r\n";
                            if (configID == r.id)
                            { //must add event
                                try
                                {
                                    // The room name must match and var10 must still be 0. var10 is
                                    // set to 1 before the job runs, so a job that throws is not
                                    // attempted again by later calls that receive the same
                                    // GeneralParams instance.
                                    if (bp.command2 == r.name && bp.var10 == 0)
                                    {
                                        bp.var10 = 1;
                                        debugMess = debugMess + "getAppointments gereJobs doit faire:" + bp.command3 + "\r\n";
                                        AjouteDebug("getAppointments gereJobs doit faire:" + bp.command3);
                                        int commandFunc = 0;
                                        // A numeric command3 parses directly, so "3" and "03" both
                                        // give 3. Text that is not an integer leaves commandFunc
                                        // at 0, which matches no case in the switch below.
                                        try { commandFunc = Int32.Parse(bp.command3); }
                                        catch { }
                                        debugMess = debugMess + "getAppointments gereJobs doit faire1:" + commandFunc + "\r\n";
                                        AjouteDebug("getAppointments gereJobs doit faire1:" + commandFunc);

                                        if (commandFunc == 0)
                                        {
                                            if (bp.command3 == "01")
                                                commandFunc = 1;

                                            if (bp.command3 == "02")
                                                commandFunc = 2;

                                            if (bp.command3 == "03")
                                                commandFunc = 3;

                                            if (bp.command3 == "04")
                                                commandFunc = 4;

                                            if (bp.command3 == "05")
                                                commandFunc = 5;

                                            if (bp.command3 == "06")
                                                commandFunc = 6;

                                        }

                                        // Job codes: 1 creates a booking that starts now, 2
                                        // extends an appointment and rounds to a quarter hour, 3
                                        // ends one at the current minute, and 4 deletes one and
                                        // may queue a cancellation mail. 5 creates an event from
                                        // explicit dates, 6 extends with configurable rounding,
                                        // and 7 hands the room id and command4 to
                                        // ajouteConfirmation. Any other code does nothing but
                                        // still leaves var10 at 1.
                                        switch (commandFunc)
                                        {
                                            case 1: //addEv
                                                {
                                                    debugMess = debugMess + "must add event\r\n";
                                                    debugMess = debugMess + "room:" + r.name + " must add a Last Minute Booking event\r\n";
                                                    AjouteDebug("room:" + r.name + " must add a Last Minute Booking event");
                                                    string roomName = bp.command2;
                                                    int duration = 0;
                                                    // command4 holds the duration in minutes. If it does
                                                    // not parse, the duration is 0 and the end is the
                                                    // start itself, rounded up by the brackets below.
                                                    try { duration = Int32.Parse(bp.command4); }
                                                    catch { }

                                                    debugMess = debugMess + "try to create event for room=" + roomName + " duration=" + duration + " min\r\n";

                                                    DateTime d1 = DateTime.Now;
                                                    DateTime dStart = new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, d1.Minute, 0);

                                                    d1 = dStart.AddMinutes(duration);
                                                    DateTime dEnd = d1;


                                                    // The end is rounded up to the next quarter hour; an
                                                    // end already on :00, :15, :30 or :45 stays as it
                                                    // is. Example: 10:07 plus 30 minutes gives 10:37,
                                                    // stored as 10:45. For 10:50 an hour is added first
                                                    // (11:50) and the minutes are then set to 00, giving
                                                    // 11:00. Because the hour is added with AddHours,
                                                    // 23:50 rolls over to 00:00 of the next day.
                                                    if (d1.Minute == 0)
                                                    {
                                                        dEnd = new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, 0, 0);
                                                    }
                                                    if (d1.Minute > 0 && d1.Minute <= 15)
                                                    {
                                                        dEnd = new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, 15, 0);
                                                    }
                                                    if (d1.Minute > 15 && d1.Minute <= 30)
                                                    {
                                                        dEnd = new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, 30, 0);
                                                    }
                                                    if (d1.Minute > 30 && d1.Minute <= 45)
                                                    {
                                                        dEnd = new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, 45, 0);
                                                    }
                                                    if (d1.Minute > 45)
                                                    {
                                                        d1 = d1.AddHours(1);
                                                        dEnd = new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, 0, 0);
                                                    }

                                                    // create a meeting request
                                                    Microsoft.Exchange.WebServices.Data.Appointment meeting = new Microsoft.Exchange.WebServices.Data.Appointment(myService);
                                                    // set the properties on the meeting request
                                                    if (bp.command5 != "")
                                                    {
                                                        // A non-empty command5 is appended to the subject
                                                        // after "by"; an empty one gives the bare subject.
                                                        meeting.Subject = "Last Minute Booking by " + bp.command5;
                                                    }
                                                    else
                                                    {
                                                        meeting.Subject = "Last Minute Booking";
                                                    }
                                                    meeting.Start = new System.DateTime(dStart.Year, dStart.Month, dStart.Day, dStart.Hour, dStart.Minute, 0);
                                                    meeting.End = new System.DateTime(dEnd.Year, dEnd.Month, dEnd.Day, dEnd.Hour, dEnd.Minute, 0);
                                                    // The location is command2, which the job check
                                                    // above has already required to equal r.name.
                                                    meeting.Location = roomName;

                                                    // send the meeting request
                                                    meeting.Save(fId, Microsoft.Exchange.WebServices.Data.SendInvitationsMode.SendToNone);
                                                }
                                                break;
                                            case 2: //addEv1
                                                {
                                                    // Job 2: command4 is the item id and command5 the
                                                    // number of minutes to add. A non-numeric command5
                                                    // adds nothing, but the end is still rounded up to
                                                    // the quarter hour.
                                                    debugMess = debugMess + "room:" + r.name + " must add " + bp.command5 + " minutes for appointment ID=" + bp.command4 + "\r\n";
                                                    int addMinutes = 0;
                                                    try { addMinutes = Int32.Parse(bp.command5); }
                                                    catch { }

                                                    //now we can update the item.
                                                    Microsoft.Exchange.WebServices.Data.Appointment appt = Microsoft.Exchange.WebServices.Data.Appointment.Bind(myService, new Microsoft.Exchange.WebServices.Data.ItemId(bp.command4),
                                                         new Microsoft.Exchange.WebServices.Data.PropertySet(
                                                             Microsoft.Exchange.WebServices.Data.ItemSchema.Subject,
                                                             Microsoft.Exchange.WebServices.Data.AppointmentSchema.Start,
                                                             Microsoft.Exchange.WebServices.Data.AppointmentSchema.End,
                                                             Microsoft.Exchange.WebServices.Data.AppointmentSchema.IsMeeting));
                                                    if (appt != null)
                                                    {
                                                        DateTime d1 = appt.End;
                                                        d1 = d1.AddMinutes(addMinutes);
                                                        DateTime dEdate = d1;

                                                        // This is the same quarter-hour round-up as job 1,
                                                        // applied to the old end plus the added minutes.
                                                        // Example: an end of 11:00 plus 20 gives 11:20,
                                                        // stored as 11:30. Every bracket sets seconds to 0.
                                                        if (d1.Minute == 0)
                                                        {
                                                            dEdate = new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, 0, 0);
                                                        }
                                                        if (d1.Minute > 0 && d1.Minute <= 15)
                                                        {
                                                            dEdate = new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, 15, 0);
                                                        }
                                                        if (d1.Minute > 15 && d1.Minute <= 30)
                                                        {
                                                            dEdate = new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, 30, 0);
                                                        }
                                                        if (d1.Minute > 30 && d1.Minute <= 45)
                                                        {
                                                            dEdate = new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, 45, 0);
                                                        }
                                                        if (d1.Minute > 45)
                                                        {
                                                            d1 = d1.AddHours(1);
                                                            dEdate = new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, 0, 0);
                                                        }

                                                        debugMess = debugMess + "Set end Time to " + dEdate.ToString("yyyy-MM-dd HH:mm:ss") + "\r\n";
                                                        appt.End = dEdate;
                                                        Microsoft.Exchange.WebServices.Data.SendInvitationsOrCancellationsMode sendResponse = appt.IsMeeting ? Microsoft.Exchange.WebServices.Data.SendInvitationsOrCancellationsMode.SendToAllAndSaveCopy : Microsoft.Exchange.WebServices.Data.SendInvitationsOrCancellationsMode.SendToNone;

                                                        // In modeSpecialPost the item is hard-deleted
                                                        // instead of updated when the span between start and
                                                        // the new end is at most five minutes (300 seconds,
                                                        // sign ignored). In that mode handleActionsLogElt is
                                                        // not called.
                                                        if (p.modeSpecialPost)
                                                        {
                                                            DateTime t0 = appt.End;
                                                            dEdate = appt.Start;
                                                            TimeSpan duree = t0.Subtract(dEdate);
                                                            int duration = (int)duree.TotalSeconds;
                                                            if (duration < 0) duration = -duration;
                                                            // Example: start 10:00 with a new end of 10:04 gives
                                                            // 240 seconds, so the appointment is deleted and
                                                            // does not appear in the listing that follows. With
                                                            // an end of 10:15 (900 seconds) it is updated.
                                                            if (duration <= 5 * 60)
                                                            {
                                                                appt.Delete(Microsoft.Exchange.WebServices.Data.DeleteMode.HardDelete);
                                                            }
                                                            else
                                                            {
                                                                appt.Update(Microsoft.Exchange.WebServices.Data.ConflictResolutionMode.AlwaysOverwrite, sendResponse);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Outside modeSpecialPost the update is always
                                                            // saved. handleActionsLogElt then receives the room,
                                                            // bat, Be and the item id; it runs only after Update
                                                            // returns, so a failed update skips it.
                                                            appt.Update(Microsoft.Exchange.WebServices.Data.ConflictResolutionMode.AlwaysOverwrite, sendResponse);
                                                            handleActionsLogElt(r, bat, Be, bp.command4);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        debugMess = debugMess + "cannot get appointment\r\n";
                                                    }
                                                }
                                                break;
                                            case 3: //command5=endEvent
                                                {
                                                    // Job 3 ends appointment command4 at the current
                                                    // minute.
                                                    debugMess = debugMess + "room:" + r.name + " must end event ID=" + bp.command4 + "\r\n";
                                                    AjouteDebug("room:" + r.name + " must end event ID=" + bp.command4);
                                                    //now we can update the item.
                                                    Microsoft.Exchange.WebServices.Data.Appointment appt = Microsoft.Exchange.WebServices.Data.Appointment.Bind(myService, new Microsoft.Exchange.WebServices.Data.ItemId(bp.command4),
                                                         new Microsoft.Exchange.WebServices.Data.PropertySet(
                                                             Microsoft.Exchange.WebServices.Data.ItemSchema.Subject,
                                                             Microsoft.Exchange.WebServices.Data.AppointmentSchema.Start,
                                                             Microsoft.Exchange.WebServices.Data.AppointmentSchema.End,
                                                             Microsoft.Exchange.WebServices.Data.AppointmentSchema.IsMeeting));

                                                    if (appt != null)
                                                    {
                                                        // The new end is the current time truncated to the
                                                        // minute. If the appointment has not started yet,
                                                        // the end becomes start plus one minute instead, so
                                                        // the end never precedes the start. Example: start
                                                        // 14:00 and now 13:50 gives an end of 14:01.
                                                        DateTime edate = DateTime.Now;
                                                        edate = new DateTime(edate.Year, edate.Month, edate.Day, edate.Hour, edate.Minute, 0);
                                                        if (appt.Start > edate)
                                                        {
                                                            edate = appt.Start.AddMinutes(1);
                                                        }
                                                        appt.End = edate;
                                                        Microsoft.Exchange.WebServices.Data.SendInvitationsOrCancellationsMode sendResponse = appt.IsMeeting ? Microsoft.Exchange.WebServices.Data.SendInvitationsOrCancellationsMode.SendToAllAndSaveCopy : Microsoft.Exchange.WebServices.Data.SendInvitationsOrCancellationsMode.SendToNone;

                                                        // This is the same delete-or-update choice as job 2.
                                                        // Ending an appointment within five minutes of its
                                                        // start removes it; for example, start 10:00 ended
                                                        // at 10:03 is 180 seconds, and so is every
                                                        // one-minute item from the future-start case above.
                                                        if (p.modeSpecialPost)
                                                        {
                                                            DateTime t0 = appt.End;
                                                            DateTime t1 = appt.Start;
                                                            TimeSpan duree = t0.Subtract(t1);
                                                            int duration = (int)duree.TotalSeconds;
                                                            if (duration < 0) duration = -duration;
                                                            if (duration <= 5 * 60)
                                                            {
                                                                appt.Delete(Microsoft.Exchange.WebServices.Data.DeleteMode.HardDelete);
                                                            }
                                                            else
                                                            {
                                                                appt.Update(Microsoft.Exchange.WebServices.Data.ConflictResolutionMode.AlwaysOverwrite, sendResponse);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            appt.Update(Microsoft.Exchange.WebServices.Data.ConflictResolutionMode.AlwaysOverwrite, sendResponse);
                                                            handleActionsLogElt(r, bat, Be, bp.command4);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        debugMess = debugMess + "cannot get appointment\r\n";
                                                    }
                                                }
                                                break;
                                            case 4: //delete
                                                {
                                                    // Job 4 hard-deletes appointment command4. The bind
                                                    // also requests the organizer and the property
                                                    // defined by _extendedPropEventId, so a booking that
                                                    // carries a confirmation code can be reported by
                                                    // mail before it disappears.
                                                    debugMess = debugMess + "room:" + r.name + " must delete event ID=" + bp.command4 + "\r\n";
                                                    AjouteDebug("room:" + r.name + " must delete event ID=" + bp.command4);
                                                    Microsoft.Exchange.WebServices.Data.Appointment appt = Microsoft.Exchange.WebServices.Data.Appointment.Bind(myService, new Microsoft.Exchange.WebServices.Data.ItemId(bp.command4),
                                                         new Microsoft.Exchange.WebServices.Data.PropertySet(
                                                             Microsoft.Exchange.WebServices.Data.ItemSchema.Subject,
                                                             Microsoft.Exchange.WebServices.Data.AppointmentSchema.Start,
                                                             Microsoft.Exchange.WebServices.Data.AppointmentSchema.End,
                                                             Microsoft.Exchange.WebServices.Data.AppointmentSchema.Organizer,
                                                             _extendedPropEventId));

                                                    if (appt != null)
                                                    {
                                                        //We must see if it has some extended properties
                                                        try
                                                        {
                                                            // When several extended properties share the
                                                            // property set id of _extendedPropEventId, the last
                                                            // one in the collection wins. If none matches,
                                                            // extended stays empty and no mail is prepared.
                                                            if (appt.ExtendedProperties != null && appt.ExtendedProperties.Count > 0)
                                                            {
                                                                string extended = "";
                                                                for (int y = 0; y < appt.ExtendedProperties.Count; y++)
                                                                {
                                                                    if (appt.ExtendedProperties[y].PropertyDefinition.PropertySetId == _extendedPropEventId.PropertySetId)
                                                                    {
                                                                        extended = appt.ExtendedProperties[y].Value.ToString();
                                                                    }
                                                                }
                                                                if (extended != "")
                                                                {
                                                                    // TVTRoomEventBDD parses the stored text given in
                                                                    // Param1 through putArgument1, exposing confCode and
                                                                    // authorEmail among its fields. A cancellation mail
                                                                    // is prepared only when a confirmation code is
                                                                    // present.
                                                                    TVTRoomEventBDD rev = new TVTRoomEventBDD();
                                                                    rev.Param1 = extended;
                                                                    rev.putArgument1();
                                                                    AjouteDebug("room:" + r.name + " extended=" + extended + " confCode=" + rev.confCode);
                                                                    if (rev.confCode != "")
                                                                    {
                                                                        //on envoie un mail
                                                                        string name = "";
                                                                        string author = "";
                                                                        string authorMail = "";
                                                                        // Subject and organizer are read in their own try,
                                                                        // so a failure there leaves name, author or
                                                                        // authorMail empty instead of aborting the mail.
                                                                        try
                                                                        {
                                                                            if (appt.Subject != null)
                                                                                name = appt.Subject;


                                                                            Microsoft.Exchange.WebServices.Data.EmailAddress organizer = appt.Organizer;
                                                                            if (organizer != null)
                                                                            {
                                                                                author = author + organizer.Name;
                                                                                authorMail = authorMail + organizer.Address.ToString();
                                                                            }
                                                                        }
                                                                        catch
                                                                        {
                                                                        }
                                                                        // An authorEmail stored in the extended property
                                                                        // takes precedence over the organizer's address.
                                                                        if (rev.authorEmail != "")
                                                                        {
                                                                            authorMail = rev.authorEmail;
                                                                        }
                                                                        DateTime startTime = new DateTime(1900, 1, 1);
                                                                        DateTime endTime = new DateTime(1900, 1, 1);
                                                                        // The times come straight from the appointment,
                                                                        // without the Be.btimezoneStd shift used in the
                                                                        // listing below.
                                                                        startTime = Convert.ToDateTime(appt.Start);
                                                                        endTime = Convert.ToDateTime(appt.End);
                                                                        AjouteDebug("room:" + r.name + " organizerEMail=" + authorMail + " subject=" + name + " startt = " + startTime.ToShortDateString() + " endt=" + endTime.ToShortDateString());

                                                                        // No mail is queued when no recipient is known. The
                                                                        // mail is not sent here. It is written as a
                                                                        // GeneralParams XML file into a jobs directory under
                                                                        // TVToolsOptionsDir, holding the recipient in
                                                                        // command3, the subject in command1, the HTML body
                                                                        // in command2 and var7 set to 1.
                                                                        if (authorMail != "")
                                                                        {
                                                                            GeneralParams gpm = new GeneralParams();
                                                                            String calendarString = "Bonjour,<br/>";
                                                                            calendarString += "Votre réservation pour la salle " + r.name + "<br/>";
                                                                            calendarString += "du " + startTime.ToString("yyyy-MM-dd HH:mm") + " au " + endTime.ToString("yyyy-MM-dd HH:mm") + ",<br/>";
                                                                            calendarString += "Titre: " + name + ",<br/>";
                                                                            calendarString += "A été automatiquement annulée, suite à l'absence de confirmation de votre part 15mn après le début de la réunion.<br/>";
                                                                            calendarString += "<br/>";
                                                                            calendarString += "Mail généré automatiquement par le serveur BraraLin";

                                                                            // The file name uses the last group of a new GUID,
                                                                            // which in the default string form is the final 12
                                                                            // hex digits, giving mail_<12 hex digits>.xml. Each
                                                                            // queued mail therefore gets its own file.
                                                                            Guid g = Guid.NewGuid();
                                                                            string GuidString = g.ToString();
                                                                            int ii1 = GuidString.LastIndexOf('-');
                                                                            if (ii1 != -1)
                                                                            {
                                                                                GuidString = GuidString.Substring(ii1 + 1);
                                                                            }
                                                                            string configFileName = myTELREVEXHelper.TVToolsOptionsDir + "\\prive\\dotNET\\QuaviZoScanner\\jobs\\mail_" + GuidString + ".xml";
                                                                            myTELREVEXHelper.creeTousDirectory(configFileName);

                                                                            gpm.command3 = authorMail;
                                                                            string rName = r.signageName;
                                                                            // The mail subject names the room by its signage
                                                                            // name and falls back to r.name when that is empty.
                                                                            if (rName == "") rName = r.name;

                                                                            gpm.command1 = "Annulation Réservation salle " + rName;
                                                                            gpm.command2 = calendarString;
                                                                            gpm.var7 = 1;
                                                                            gpm.write(configFileName);
                                                                        }
                                                                    }
                                                                }

                                                            }
                                                            else
                                                            {
                                                                AjouteDebug("room:" + r.name + " no extended property");
                                                            }
                                                        }
                                                        catch { }

                                                        // The delete runs whatever happened to the mail,
                                                        // because any error in that step is swallowed by the
                                                        // empty catch. HardDelete removes the item
                                                        // permanently rather than moving it to a
                                                        // deleted-items folder.
                                                        appt.Delete(Microsoft.Exchange.WebServices.Data.DeleteMode.HardDelete);
                                                    }
                                                    else
                                                    {
                                                        debugMess = debugMess + "cannot get appointment\r\n";
                                                    }
                                                }
                                                break;
                                            case 5: //addEvent full parameters
                                                {
                                                    // Job 5 creates an appointment with explicit start
                                                    // and end taken from command4 and command5. Both
                                                    // must match the pattern day/month/year hour:minute.
                                                    // Otherwise ParseExact throws, the job-level catch
                                                    // reports it and no event is created.
                                                    debugMess = debugMess + "must create a full event\r\n";
                                                    string roomName = bp.command2;
                                                    debugMess = debugMess + "startDate " + bp.command4 + " enddate" + bp.command5 + "\r\n";
                                                    AjouteDebug("startDate " + bp.command4 + " enddate" + bp.command5);

                                                    CultureInfo culture = new CultureInfo("fr-FR");
                                                    // The quotes around / make the separator a literal
                                                    // slash, so the fr-FR culture does not change which
                                                    // separator is expected.
                                                    DateTime dtstart = DateTime.ParseExact(bp.command4,
                                                        "dd'/'MM'/'yyyy HH:mm",
                                                        culture);
                                                    DateTime dtend = DateTime.ParseExact(bp.command5,
                                                        "dd'/'MM'/'yyyy HH:mm",
                                                        culture);

                                                    // create a meeting request
                                                    Microsoft.Exchange.WebServices.Data.Appointment meeting = new Microsoft.Exchange.WebServices.Data.Appointment(myService);

                                                    // set the properties on the meeting request
                                                    string subject_r = "";
                                                    string author_r = "";
                                                    // command6 holds the subject, optionally followed by
                                                    // '¤' and an author. Example: "Review¤Desk A" gives
                                                    // subject "Review" and body "reserved by Desk A".
                                                    // Only the first '¤' splits, so any later one stays
                                                    // in the author part. Without the separator the
                                                    // whole value is the subject and the body is left
                                                    // unset.
                                                    int ii = bp.command6.IndexOf('¤');

                                                    if (ii != -1)
                                                    {
                                                        author_r = bp.command6.Substring(ii + 1);
                                                        subject_r = bp.command6.Substring(0, ii);
                                                    }
                                                    else
                                                    {
                                                        subject_r = bp.command6;
                                                    }
                                                    meeting.Subject = subject_r;
                                                    if (author_r != "")
                                                        meeting.Body = "reserved by " + author_r;
                                                    meeting.Start = dtstart;
                                                    meeting.End = dtend;
                                                    // When Be.btimezoneStd names a zone, the parsed
                                                    // times are read as wall-clock times in that zone
                                                    // and converted to this process's local zone before
                                                    // saving. Example: 14:00 in a zone one hour ahead of
                                                    // local becomes 13:00. This is the reverse of the
                                                    // shift applied when appointments are listed below.
                                                    // An id unknown to the system makes
                                                    // FindSystemTimeZoneById throw, which abandons the
                                                    // job.
                                                    if (Be.btimezoneStd != "")
                                                    {
                                                        TimeZoneInfo iSTtimeZone = TimeZoneInfo.FindSystemTimeZoneById(Be.btimezoneStd);
                                                        TimeZoneInfo localTimeZone = TimeZoneInfo.Local;

                                                        if (iSTtimeZone != null && localTimeZone != null)
                                                        {
                                                            // Convert our date/time to UTC
                                                            meeting.Start = DateTime.SpecifyKind(meeting.Start, DateTimeKind.Unspecified);
                                                            meeting.End = DateTime.SpecifyKind(meeting.End, DateTimeKind.Unspecified);
                                                            DateTime convertedToUTC = TimeZoneInfo.ConvertTimeToUtc(meeting.Start, iSTtimeZone);
                                                            // Convert UTC to our local time
                                                            meeting.Start = TimeZoneInfo.ConvertTimeFromUtc(convertedToUTC, localTimeZone);
                                                            // Convert our date/time to UTC
                                                            convertedToUTC = TimeZoneInfo.ConvertTimeToUtc(meeting.End, iSTtimeZone);
                                                            // Convert UTC to our local time
                                                            meeting.End = TimeZoneInfo.ConvertTimeFromUtc(convertedToUTC, localTimeZone);

                                                        }
                                                    }

                                                    // The location is command2, already checked to equal
                                                    // r.name, and the item is saved without sending
                                                    // invitations.
                                                    meeting.Location = roomName;

                                                    // send the meeting request
                                                    meeting.Save(fId, Microsoft.Exchange.WebServices.Data.SendInvitationsMode.SendToNone);
                                                    // This success trace is appended only after Save
                                                    // returns, so a missing trace in debugMess means the
                                                    // save failed.
                                                    debugMess = debugMess + "room:" + r.name + " must create a full event: startDate=" + bp.command4 + " enddate=" + bp.command5 + " name=" + subject_r + "\r\n";
                                                    AjouteDebug("room:" + r.name + " must create a full event: startDate=" + bp.command4 + " enddate=" + bp.command5 + " name=" + subject_r);
                                                }
                                                break;
                                            case 6: //addEv1
                                                {
                                                    // Job 6 extends appointment command4 by command5
                                                    // minutes, then rounds the new end up to a multiple
                                                    // of command6 minutes. A command6 of 0 or a
                                                    // non-number means no rounding, 15 uses the
                                                    // quarter-hour brackets, and any other value uses
                                                    // the general formula below.
                                                    debugMess = debugMess + "room:" + r.name + " must add " + bp.command5 + " minutes for appointment ID=" + bp.command4 + " arrondi=" + bp.command6 + "\r\n";

                                                    int addMinutes = 0;
                                                    int arrondir = 0;

                                                    try { addMinutes = Int32.Parse(bp.command5); }
                                                    catch { }

                                                    try { arrondir = Int32.Parse(bp.command6); }
                                                    catch { }

                                                    Microsoft.Exchange.WebServices.Data.Appointment appt = Microsoft.Exchange.WebServices.Data.Appointment.Bind(myService, new Microsoft.Exchange.WebServices.Data.ItemId(bp.command4),
                                                         new Microsoft.Exchange.WebServices.Data.PropertySet(
                                                             Microsoft.Exchange.WebServices.Data.ItemSchema.Subject,
                                                             Microsoft.Exchange.WebServices.Data.AppointmentSchema.Start,
                                                             Microsoft.Exchange.WebServices.Data.AppointmentSchema.End,
                                                             Microsoft.Exchange.WebServices.Data.AppointmentSchema.IsMeeting));
                                                    if (appt != null)
                                                    {
                                                        DateTime d1 = appt.End;
                                                        d1 = d1.AddMinutes(addMinutes);
                                                        DateTime dEdate = d1;
                                                        // Without rounding the end keeps its original
                                                        // seconds; each rounded branch sets seconds to 0.
                                                        if (arrondir != 0)
                                                        {
                                                            //quarter
                                                            if (arrondir == 15)
                                                            {
                                                                if (d1.Minute == 0)
                                                                {
                                                                    dEdate = new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, 0, 0);
                                                                }
                                                                if (d1.Minute > 0 && d1.Minute <= 15)
                                                                {
                                                                    dEdate = new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, 15, 0);
                                                                }
                                                                if (d1.Minute > 15 && d1.Minute <= 30)
                                                                {
                                                                    dEdate = new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, 30, 0);
                                                                }
                                                                if (d1.Minute > 30 && d1.Minute <= 45)
                                                                {
                                                                    dEdate = new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, 45, 0);
                                                                }
                                                                if (d1.Minute > 45)
                                                                {
                                                                    d1 = d1.AddHours(1);
                                                                    dEdate = new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, 0, 0);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // This is an integer ceiling to the next multiple of
                                                                // arrondir within the hour. Example with arrondir
                                                                // 10: minute 37 gives (37+9)/10*10 = 40, and minute
                                                                // 40 stays 40. Minute 55 gives 60, which moves the
                                                                // end to the next hour with minute 0.
                                                                int m2 = (d1.Minute + arrondir - 1) / arrondir * arrondir;

                                                                if (m2 >= 60)
                                                                {
                                                                    d1 = d1.AddHours(1);
                                                                    m2 -= 60;
                                                                }
                                                                dEdate = new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, m2, 0);
                                                            }
                                                        }

                                                        // Here the end time is traced only through
                                                        // AjouteDebug and only when p.modeDebug is set,
                                                        // whereas job 2 appends it to debugMess.
                                                        if( p.modeDebug )
                                                           AjouteDebug("Set end Time to " + dEdate.ToString("yyyy-MM-dd HH:mm:ss"));
                                                        appt.End = dEdate;
                                                        Microsoft.Exchange.WebServices.Data.SendInvitationsOrCancellationsMode sendResponse = appt.IsMeeting ? Microsoft.Exchange.WebServices.Data.SendInvitationsOrCancellationsMode.SendToAllAndSaveCopy : Microsoft.Exchange.WebServices.Data.SendInvitationsOrCancellationsMode.SendToNone;

                                                        // The same five-minute delete rule as jobs 2 and 3
                                                        // applies. Outside modeSpecialPost this job only
                                                        // updates and, unlike job 2, does not call
                                                        // handleActionsLogElt.
                                                        if (p.modeSpecialPost)
                                                        {
                                                            DateTime t0 = appt.End;
                                                            dEdate = appt.Start;
                                                            TimeSpan duree = t0.Subtract(dEdate);
                                                            int duration = (int)duree.TotalSeconds;
                                                            if (duration < 0) duration = -duration;
                                                            if (duration <= 5 * 60)
                                                            {
                                                                appt.Delete(Microsoft.Exchange.WebServices.Data.DeleteMode.HardDelete);
                                                            }
                                                            else
                                                            {
                                                                appt.Update(Microsoft.Exchange.WebServices.Data.ConflictResolutionMode.AlwaysOverwrite, sendResponse);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            appt.Update(Microsoft.Exchange.WebServices.Data.ConflictResolutionMode.AlwaysOverwrite, sendResponse);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        debugMess = debugMess + "cannot get appointment\r\n";
                                                    }
                                                }
                                                break;
                                            case 7:
                                                // Job 7 touches no appointment. It only passes the
                                                // room id, command4 and TVToolsDir to
                                                // ajouteConfirmation.
                                                ajouteConfirmation(r.id, bp.command4, myTELREVEXHelper.TVT.TVToolsDir);
                                                break;
                                        }
                                    }

                                }
                                catch (System.Exception excep)
                                {
                                    // A failing job is reported and the loop continues with the
                                    // next entry. error holds only the latest message.
                                    error = "getAppointments error1:" + excep.Message;
                                    debugMess = debugMess + "getAppointments error1:" + excep.Message + "\r\n";
                                    AjouteDebug("getAppointments error1:" + excep.Message);
                                }

                            }
                        }

                    }

                }
            }
            catch (System.Exception excep)
            {
                error = "getAppointments error2:" + excep.Message;
                debugMess = debugMess + "getAppointments error2:" + excep.Message + "\r\n";
            }

            // The search runs after all queued actions, so appointments created, shortened or
            // deleted above are already reflected. It sits outside every try, so a service failure
            // here propagates to the caller.
            AK_Appointments = AK_Calendar.FindAppointments(cView);

            // Process each appointment.  
            if (AK_Appointments == null)
            {
                debugMess = debugMess + "AK_appointments is null! for room " + r.name + " for calendar " + r.calendarName + "\r\n";
                return;
            }

            // An empty window returns early and leaves r.tvtr as it was.
            if (AK_Appointments.Items.Count == 0)
            {
                debugMess = debugMess + "no appointment!\r\n";
                return;
            }

            debugMess = debugMess + "Count: " + AK_Appointments.Items.Count.ToString() + "\r\n";

            // FirstClassProperties is extended with the body and the other fields read below, plus
            // the custom extended property.
            Microsoft.Exchange.WebServices.Data.PropertySet pset = new Microsoft.Exchange.WebServices.Data.PropertySet(
                Microsoft.Exchange.WebServices.Data.BasePropertySet.FirstClassProperties);

            // The body has to be requested explicitly. RequestedBodyType then decides whether it
            // comes back as HTML or converted to plain text.
            pset.Add(Microsoft.Exchange.WebServices.Data.ItemSchema.Body);
            // The doListExchange bit in Be.Flags1 selects the body format: HTML, later packed into
            // a base64 data URI, or text, later cut at a signature line.
            bool exList = getBitFromValue(Be.Flags1, (int)roomBe.Flags1.doListExchange);
            if (exList)
            {
                pset.RequestedBodyType = Microsoft.Exchange.WebServices.Data.BodyType.HTML;
            }
            else
            {
                pset.RequestedBodyType = Microsoft.Exchange.WebServices.Data.BodyType.Text;
            }
            pset.Add(Microsoft.Exchange.WebServices.Data.AppointmentSchema.AppointmentState);
            pset.Add(Microsoft.Exchange.WebServices.Data.AppointmentSchema.MyResponseType);
            pset.Add(Microsoft.Exchange.WebServices.Data.ItemSchema.Sensitivity);
            pset.Add(Microsoft.Exchange.WebServices.Data.ItemSchema.Subject);
            pset.Add(Microsoft.Exchange.WebServices.Data.ItemSchema.Id);
            pset.Add(Microsoft.Exchange.WebServices.Data.AppointmentSchema.Start);
            pset.Add(Microsoft.Exchange.WebServices.Data.AppointmentSchema.End);
            pset.Add(Microsoft.Exchange.WebServices.Data.ItemSchema.LastModifiedTime);
            pset.Add(Microsoft.Exchange.WebServices.Data.AppointmentSchema.Location);
            pset.Add(Microsoft.Exchange.WebServices.Data.ItemSchema.Attachments);
            pset.Add(Microsoft.Exchange.WebServices.Data.ItemSchema.Categories);
            pset.Add(Microsoft.Exchange.WebServices.Data.AppointmentSchema.Organizer);
            pset.Add(Microsoft.Exchange.WebServices.Data.AppointmentSchema.Resources);
            pset.Add(Microsoft.Exchange.WebServices.Data.AppointmentSchema.RequiredAttendees);
            pset.Add(Microsoft.Exchange.WebServices.Data.AppointmentSchema.OptionalAttendees);
            pset.Add(Microsoft.Exchange.WebServices.Data.AppointmentSchema.IsRecurring);
            pset.Add(Microsoft.Exchange.WebServices.Data.AppointmentSchema.AppointmentType);
            pset.Add(_extendedPropEventId);
            // A single batched call fills the requested properties on every found item, instead of
            // one bind per appointment.
            myService.LoadPropertiesForItems(AK_Appointments, pset);

            // Process each appointment.  
            foreach (Microsoft.Exchange.WebServices.Data.Appointment AK_appoint in AK_Appointments)
            {
                // Each appointment becomes a TVTRoomEvent carrying the room id and the item id
                // string. The signage name falls back to the room name when it is empty.
                TVTRoomEvent tvtr = new TVTRoomEvent();

                tvtr.room_name = r.name;
                tvtr.signage_name = r.signageName;
                if (tvtr.signage_name == "") tvtr.signage_name = tvtr.room_name;
                // ItemId.ToString yields the unique id string, the same form that new ItemId(...)
                // accepts in the job section above.
                tvtr.idEvent = AK_appoint.Id.ToString();
                tvtr.id = r.id;
                try
                {
                    if (AK_appoint.Subject != null)
                        tvtr.name = AK_appoint.Subject;
                    else
                        tvtr.name = "";
                }
                catch { tvtr.name = ""; }

                try
                {
                    // Private and confidential items are listed as "Confidential" instead of their
                    // real subject. This runs before the name filters below, so with r.parfs set
                    // such items are hidden, because the replacement name has no numeric prefix.
                    if (AK_appoint.Sensitivity == Microsoft.Exchange.WebServices.Data.Sensitivity.Confidential
                    || AK_appoint.Sensitivity == Microsoft.Exchange.WebServices.Data.Sensitivity.Private
                    )
                    {
                        tvtr.name = "Confidential";
                    }
                }
                catch
                {
                }


                // With Be.btimezoneStd set, times read from the service in this process's local
                // zone are shifted into that zone for display and comparison. With it empty, both
                // zones stay null and the times are used unchanged. FindSystemTimeZoneById runs
                // once per appointment, outside any try, so an unknown id ends the method here.
                TimeZoneInfo iSTtimeZone = null;
                TimeZoneInfo LocalTimeZone = null;
                if (Be.btimezoneStd != "")
                {
                    iSTtimeZone = TimeZoneInfo.FindSystemTimeZoneById(Be.btimezoneStd);
                    LocalTimeZone = TimeZoneInfo.Local;
                }

                try
                {
                    // The last-modified time is shifted into the same zone as start and end.
                    DateTime d1 = Convert.ToDateTime(AK_appoint.LastModifiedTime);
                    if (iSTtimeZone != null && LocalTimeZone != null)
                    {
                        DateTime convertedToUTC2 = TimeZoneInfo.ConvertTimeToUtc(d1, LocalTimeZone);
                        d1 = TimeZoneInfo.ConvertTimeFromUtc(convertedToUTC2, iSTtimeZone);
                    }

                    // r.lastModified is only ever raised, so it ends up as the latest modification
                    // time among the appointments listed on this room object.
                    if (r.lastModified < d1) r.lastModified = d1;

                    // Example: with local time at UTC and btimezoneStd naming a zone at UTC+2, a
                    // start of 08:00 becomes 10:00. start_time holds the same value as text in
                    // yyyy-MM-dd HH:mm:ss form.
                    DateTime d2 = Convert.ToDateTime(AK_appoint.Start);

                    if (iSTtimeZone != null && LocalTimeZone != null)
                    {
                        DateTime convertedToUTC = TimeZoneInfo.ConvertTimeToUtc(d2, LocalTimeZone);
                        d2 = TimeZoneInfo.ConvertTimeFromUtc(convertedToUTC, iSTtimeZone);
                    }

                    tvtr.start_time = d2.ToString("yyyy-MM-dd HH:mm:ss");
                    tvtr.startTime = d2;

                }
                catch
                {
                    // On failure the text field and the DateTime get different placeholder values.
                    // Only the DateTime placeholder is compared by the validity check that guards
                    // the inactivity test further down.
                    tvtr.start_time = "1900-01-01 00:00:00";
                    tvtr.startTime = new DateTime(2000, 1, 1);
                }

                try
                {
                    DateTime d3 = Convert.ToDateTime(AK_appoint.End);

                    if (iSTtimeZone != null && LocalTimeZone != null)
                    {
                        DateTime convertedToUTC2 = TimeZoneInfo.ConvertTimeToUtc(d3, LocalTimeZone);
                        d3 = TimeZoneInfo.ConvertTimeFromUtc(convertedToUTC2, iSTtimeZone);
                    }
                    // End is handled exactly like start, with the same zone shift and the same
                    // placeholders on failure.
                    tvtr.end_time = d3.ToString("yyyy-MM-dd HH:mm:ss");
                    tvtr.endTime = d3;
                }
                catch
                {
                    tvtr.end_time = "1900-01-01 00:00:00";
                    tvtr.endTime = new DateTime(2000, 1, 1);
                }


                string part = "";
                string author = "";
                string authorMail = "";
                try
                {
                    // author and authorMail come from the organizer's name and address. If reading
                    // them throws, whatever was already appended is kept, possibly nothing.
                    Microsoft.Exchange.WebServices.Data.EmailAddress organizer = AK_appoint.Organizer;
                    if (organizer != null)
                    {
                        author = author + organizer.Name;
                        authorMail = authorMail + organizer.Address.ToString();
                    }
                    if (AK_appoint.Resources != null && AK_appoint.Resources.Count > 0)
                    {

                        foreach (Microsoft.Exchange.WebServices.Data.Attendee a in AK_appoint.Resources)
                        {
                            if (part == "")
                                part = a.Name;
                            else
                                part = part + "," + a.Name;
                        }
                    }
                }
                catch
                {
                }
                tvtr.author = author;
                tvtr.authorMail = authorMail;

                string cat = "";
                try
                {
                    // Categories are joined with commas and no spaces, so Red and Blue give
                    // "Red,Blue"; an item with no categories gives an empty string.
                    if (AK_appoint.Categories != null)
                    {
                        if (AK_appoint.Categories.Count > 0)
                        {
                            foreach (string a in AK_appoint.Categories)
                            {
                                if (cat == "")
                                    cat = a;
                                else
                                    cat = cat + "," + a;
                            }
                        }
                    }
                }
                catch
                {
                }
                tvtr.categories = cat;




                try
                {
                    // The location is copied only when it is non-empty, so an appointment without
                    // one keeps whatever default TVTRoomEvent gives it.
                    if (AK_appoint.Location != null && AK_appoint.Location != "")
                    {
                        tvtr.location = AK_appoint.Location;
                        debugMess = debugMess + "location:" + tvtr.location + "\r\n";
                    }
                }
                catch
                {
                }
                part = "";
                try
                {
                    // participants lists required attendee names first, then optional ones, all
                    // separated by commas. For example, required A,B and optional C give "A,B,C".
                    // Only names are kept, not addresses.
                    if (AK_appoint.RequiredAttendees != null && AK_appoint.RequiredAttendees.Count > 0)
                    {
                        foreach (Microsoft.Exchange.WebServices.Data.Attendee a in AK_appoint.RequiredAttendees)
                        {
                            if (part == "")
                                part = a.Name;
                            else
                                part = part + "," + a.Name;
                        }
                    }
                }
                catch
                {
                }
                tvtr.participants = part;
                part = "";
                try
                {
                    if (AK_appoint.OptionalAttendees != null && AK_appoint.OptionalAttendees.Count > 0)
                    {
                        foreach (Microsoft.Exchange.WebServices.Data.Attendee a in AK_appoint.OptionalAttendees)
                        {
                            if (part == "")
                                part = a.Name;
                            else
                                part = part + "," + a.Name;
                        }
                    }
                }
                catch
                {
                }
                if (part != "")
                {
                    if (tvtr.participants != "")
                        tvtr.participants = tvtr.participants + "," + part;
                    else
                        tvtr.participants = part;
                }
                string descr = "";
                try
                {
                    // In HTML mode the fragment from the first "<div" up to "</body" is kept, or
                    // the whole text when there is no "<div". In text mode the trimmed body is cut
                    // before the first run of eight underscores and trimmed again. If the body
                    // starts with that run, the description is empty.
                    Microsoft.Exchange.WebServices.Data.MessageBody description = AK_appoint.Body;
                    if (description != null && description.Text != null)
                    {
                        exList = getBitFromValue(Be.Flags1, (int)roomBe.Flags1.doListExchange);
                        if (exList)
                        {
                            String es = description.Text;
                            string codeExchange = es;
                            int pos = codeExchange.IndexOf("<div");
                            if (pos != -1)
                            {
                                codeExchange = codeExchange.Substring(pos);
                                pos = codeExchange.IndexOf("</body");
                                if (pos != -1)
                                {
                                    codeExchange = codeExchange.Substring(0, pos);
                                }
                            }

                            // The fragment is UTF-8 encoded and stored as a data URI of type
                            // application/xml, so the markup travels as one string without
                            // escaping; readers must decode it to get the HTML back.
                            byte[] bigString = Encoding.UTF8.GetBytes(codeExchange);
                            String txtCode = System.Convert.ToBase64String(bigString);
                            descr = "data:application/xml;base64," + txtCode;
                        }
                        else
                        {
                            descr = description.Text.Trim();
                            // Example: "Agenda\r\n\r\n________________\r\nJoin online" becomes
                            // "Agenda".
                            if (descr.Contains("________"))
                            {
                                string chaine = "________";
                                int posc = descr.IndexOf(chaine);
                                if (posc != -1)
                                {
                                    if (posc != 0)
                                    {
                                        descr = descr.Substring(0, posc);
                                        descr = descr.Trim();
                                    }
                                    else
                                    {
                                        descr = "";
                                    }
                                }
                            }

                        }

                    }


                }
                catch (Exception e00)
                {
                    // A failure while reading the body is logged and the description stays empty.
                    debugMess = debugMess + "Exchange description error  for room " + r.name + " error=" + e00.Message + "\r\n";
                }
                tvtr.description = descr;

                //here we need to put attachment
                try
                {
                    // Only the first three attachments are examined. When logo_<idBElt>.txt exists
                    // in the booking directory under TVToolsDir, only attachments whose name
                    // starts with "logo" in any letter case are downloaded.
                    if (AK_appoint.HasAttachments)
                    {
                        bool hasLogo = false;
                        string logoFile = myTELREVEXHelper.TVT.TVToolsDir + "\\misc\\booking\\logo_" + Be.idBElt + ".txt";
                        if (File.Exists(logoFile))
                        {
                            AjouteDebug("logoFile detected");
                            hasLogo = true;
                        }
                        Microsoft.Exchange.WebServices.Data.AttachmentCollection collection = AK_appoint.Attachments;
                        if (collection != null)
                        {
                            int tot = 0;
                            for (int ii = 0; ii < collection.Count && ii < 3; ii++)
                            {
                                Microsoft.Exchange.WebServices.Data.FileAttachment file = collection[ii] as Microsoft.Exchange.WebServices.Data.FileAttachment;
                                bool doIt = true;
                                if (hasLogo)
                                {
                                    doIt = false;
                                    string nameF = file.Name;
                                    nameF = nameF.ToLower();
                                    if (nameF.StartsWith("logo"))
                                    {
                                        doIt = true;
                                    }
                                }
                                 
                                if( doIt )
                                {
                                    // downloadFileExchange's result goes into the next free slot,
                                    // attachment1 to attachment3, with the file name in attName1
                                    // to attName3. An empty result stores nothing.
                                    string resultDownload = downloadFileExchange(file);
                                    if (resultDownload != "")
                                    {
                                        switch (tot)
                                        {
                                            case 0:
                                                tvtr.attName1 = file.Name;
                                                tvtr.attachment1 = resultDownload;
                                                break;
                                            case 1:
                                                tvtr.attName2 = file.Name;
                                                tvtr.attachment2 = resultDownload;
                                                break;
                                            case 2:
                                                tvtr.attName3 = file.Name;
                                                tvtr.attachment3 = resultDownload;
                                                break;

                                        }
                                    }
                                    // tot counts every attachment that was tried, including one
                                    // whose download returned an empty string. A failed download
                                    // therefore leaves its slot empty, and the next file goes into
                                    // the following slot; if the first of two downloads fails, the
                                    // second lands in attachment2.
                                    tot++;
                                }
                            }
                        }
                    }
                }
                catch (Exception e1)
                {
                    // Any exception in the attachment block stops processing of the remaining
                    // attachments, but the appointment itself is still listed.
                    AjouteDebug("room " + r.name + " att exception=" + e1.Message);
                }
                string extented = "";
                // As in job 4, when several extended properties belong to the matching property
                // set, the last one wins.
                if (AK_appoint.ExtendedProperties != null && AK_appoint.ExtendedProperties.Count > 0)
                {
                    for (int y = 0; y < AK_appoint.ExtendedProperties.Count; y++)
                    {
                        if (AK_appoint.ExtendedProperties[y].PropertyDefinition.PropertySetId == _extendedPropEventId.PropertySetId)
                        {
                            extented = AK_appoint.ExtendedProperties[y].Value.ToString();
                        }
                    }
                }
                debugMess = debugMess + "Room: " + r.name + " Appointment:" + tvtr.name + " start_time: " + tvtr.start_time + " end_time: " + tvtr.end_time + "\r\n";
                if (extented != "")
                {
                    // The stored text is parsed by putArgument1 and its fields are copied into the
                    // event. These include confCode, which decides below whether a new
                    // confirmation code is needed.
                    TVTRoomEventBDD rev = new TVTRoomEventBDD();
                    rev.Param1 = extented;
                    rev.putArgument1();

                    tvtr.status = rev.status;
                    tvtr.linked = rev.linked;
                    tvtr.synchro = rev.synchro;
                    tvtr.realAuthor = rev.author;
                    tvtr.extented = rev.Param1;
                    tvtr.confCode = rev.confCode;
                    tvtr.doNotShow = rev.doNotShow;
                    debugMess = debugMess + "Room: " + r.name + " synchro=" + tvtr.synchro + " extented=" + extented + "\r\n";
                }
                // recurrenceType is 1 for a series master, 2 for an occurrence and 3 for a
                // modified occurrence. Single appointments keep TVTRoomEvent's default.
                if (AK_appoint.AppointmentType == Microsoft.Exchange.WebServices.Data.AppointmentType.RecurringMaster
                        || AK_appoint.AppointmentType == Microsoft.Exchange.WebServices.Data.AppointmentType.Occurrence
                        || AK_appoint.AppointmentType == Microsoft.Exchange.WebServices.Data.AppointmentType.Exception
                    )
                {
                    if (AK_appoint.AppointmentType == Microsoft.Exchange.WebServices.Data.AppointmentType.Occurrence)
                    {
                        tvtr.recurrenceType = 2;
                    }
                    if (AK_appoint.AppointmentType == Microsoft.Exchange.WebServices.Data.AppointmentType.Exception)
                    {
                        tvtr.recurrenceType = 3;
                    }
                    if (AK_appoint.AppointmentType == Microsoft.Exchange.WebServices.Data.AppointmentType.RecurringMaster)
                    {
                        tvtr.recurrenceType = 1;
                    }
                }

                try
                {
                    // For rooms with r.codeConfirmation set, an appointment without a stored code
                    // gets one. The new code is written back into the extended property and saved
                    // with SendToNone, so attendees receive no update. Because the code is now
                    // stored on the item, the next pass parses it back and does not issue another.
                    if (r.codeConfirmation)
                    {
                        if ( tvtr.confCode == "" )
                        {
                            int user = 100000000;
                            // The value 100000000 is passed to createUniqueIDSQL as its user
                            // argument, and both are logged with the result.
                            int uniqueID = myTELREVEXHelper.TVT.tvtEVW.createUniqueIDSQL(user);
                            AjouteDebug("uniqueID:" + uniqueID + " for user:" + user);
                            tvtr.confCode = uniqueID.ToString();
                            TVTRoomEventBDD rev = new TVTRoomEventBDD();
                            // The existing property text is parsed first and only confCode is
                            // replaced. The rev.Param1 value left after faitArgument is what gets
                            // stored on the appointment.
                            rev.Param1 = extented;
                            rev.putArgument1();
                            rev.confCode = tvtr.confCode;
                            rev.faitArgument();

                            AK_appoint.SetExtendedProperty(_extendedPropEventId, rev.Param1);
                            Microsoft.Exchange.WebServices.Data.SendInvitationsOrCancellationsMode sendResponse1;
                            sendResponse1 = Microsoft.Exchange.WebServices.Data.SendInvitationsOrCancellationsMode.SendToNone;
                            AK_appoint.Update(Microsoft.Exchange.WebServices.Data.ConflictResolutionMode.AlwaysOverwrite, sendResponse1);
                            AjouteDebug("uniqueID updated authorMail=" + tvtr.authorMail + " rev.author=" + rev.author + " rev.authorEmail=" + rev.authorEmail);
                            // As with the cancellation mail in job 4, a stored authorEmail
                            // replaces the organizer address as recipient. tvtr.authorMail is
                            // updated too, so the listed event carries that address.
                            if (rev.authorEmail != "")
                            {
                                tvtr.authorMail = rev.authorEmail;
                            }
                            if (tvtr.authorMail != "")
                            {

                                Guid g = Guid.NewGuid();
                                string GuidString = g.ToString();
                                int ii = GuidString.LastIndexOf('-');
                                if (ii != -1)
                                {
                                    GuidString = GuidString.Substring(ii + 1);

                                    string configFileName = myTELREVEXHelper.TVToolsOptionsDir + "\\prive\\dotNET\\QuaviZoScanner\\jobs\\mail_" + GuidString + ".xml";
                                    myTELREVEXHelper.creeTousDirectory(configFileName);
                                    AjouteDebug("uniqueID configFile=" + configFileName);
                                    GeneralParams gpm = new GeneralParams();
                                    String calendarString = "Bonjour,<br/>";
                                    calendarString += "Votre réservation pour la salle " + r.name + "<br/>";
                                    calendarString += "Du " + tvtr.startTime.ToString("yyyy-MM-dd HH:mm") + " au " + tvtr.endTime.ToString("yyyy-MM-dd HH:mm") + ",<br/>";
                                    calendarString += "Titre: " + tvtr.name + ",<br/>";
                                    calendarString += "a été effectuée<br/>";
                                    calendarString += "Le code de réservation est: <br/>";
                                    calendarString += uniqueID.ToString() + "<br/>";
                                    calendarString += "<br/>";
                                    calendarString += "Mail généré automatiquement par le serveur BraraLin<br/>";
                                    // An address without '@' is treated as missing. The mail then
                                    // goes to a fixed support address, with a note in the body,
                                    // instead of to the organizer.
                                    if (tvtr.authorMail == "" || !tvtr.authorMail.Contains("@"))
                                    {
                                        calendarString += "no authorMail...<br/>";
                                        gpm.command3 = "support@scheduler.example";
                                    }
                                    else
                                    {
                                        gpm.command3 = tvtr.authorMail;
                                    }

                                    string rName = r.signageName;
                                    if (rName == "") rName = r.name;


                                    gpm.command1 = "Code de confirmation pour Réservation salle " + rName;
                                    gpm.command2 = calendarString;
                                    gpm.var7 = 1;
                                    // The mail is queued as a GeneralParams XML file in the same
                                    // jobs directory and format as the cancellation mail. Any
                                    // failure in this whole block, including the item update, is
                                    // ignored; the event is still listed, carrying the new
                                    // confCode if one was assigned.
                                    gpm.write(configFileName);
                                }
                            }


                        }
                    }
                }
                catch
                {

                }
                // doAdd decides whether the event is listed, and each check below may clear it.
                bool doAdd = true;

                // With r.parfs set, only subjects beginning with "0001" or "001" are listed, with
                // that prefix text removed, so "0001Board" becomes "Board". Every other subject is
                // hidden.
                if (r.parfs)
                {
                    doAdd = false;
                    if (tvtr.name.StartsWith("0001"))
                    {
                        tvtr.name = tvtr.name.Replace("0001", "");
                        doAdd = true;
                    }
                    if (tvtr.name.StartsWith("001"))
                    {
                        tvtr.name = tvtr.name.Replace("001", "");
                        doAdd = true;
                    }
                }

                // r.parfsNot hides subjects with those prefixes. It runs after r.parfs, so when
                // both flags are set the prefix is already gone and a subject like "0001Board" is
                // still listed as "Board".
                if (r.parfsNot)
                {
                    if (tvtr.name.StartsWith("0001"))
                    {
                        doAdd = false;
                    }
                    if (tvtr.name.StartsWith("001"))
                    {
                        doAdd = false;
                    }
                }

                debugMess = debugMess + "r.parfs=" + r.parfs + " r.parfsNot=" + r.parfsNot + " doit=" + doAdd + "\r\n";

                // With r.parfsMonCul set, a leading word that parses as a non-zero integer is
                // removed together with the following space, so "12 Team sync" becomes "Team
                // sync". "0 Team sync", "A12 Team" and names without a space stay unchanged. This
                // only renames and never hides an event.
                if (r.parfsMonCul)
                {
                    string oName = tvtr.name;
                    int pos = oName.IndexOf(' ');
                    if (pos != -1)
                    {

                        string top = oName.Substring(0, pos);
                        oName = oName.Substring(pos + 1);
                        pos = 0;
                        try { pos = Int32.Parse(top); }
                        catch { }
                        if (pos != 0)
                        {
                            tvtr.name = oName;
                        }
                    }
                }

                // The inactivity check needs both real times. If either failed to read, it still
                // equals the placeholder set in the catch blocks above and the check is skipped.
                DateTime d125 = new DateTime(2000, 1, 1);
                if (tvtr.endTime != d125 && tvtr.startTime != d125)
                {
                    // Now is shifted into the same zone as tvtr.startTime and tvtr.endTime, so all
                    // three values share one clock. The check applies only to an appointment in
                    // progress, with both bounds included.
                    DateTime d1 = DateTime.Now;
                    if (iSTtimeZone != null && LocalTimeZone != null)
                    {
                        d1 = TimeZoneInfo.ConvertTimeFromUtc(TimeZoneInfo.ConvertTimeToUtc(d1, LocalTimeZone), iSTtimeZone);
                    }
                    if (d1 >= tvtr.startTime && d1 <= tvtr.endTime)
                    {
                        bool modeAnonymous = false;
                        // When regardeSiDoitLibererSalle returns true for this room, bat and the
                        // appointment start, the appointment is ended now and dropped from the
                        // listing.
                        bool sear = regardeSiDoitLibererSalle(r, bat, AK_appoint.Start, ref modeAnonymous); //compare name of room with list and perform action
                        if (sear)
                        {
                            AjouteDebug("must end appointment " + tvtr.name + " sur inactivité\r\n");
                            debugMess = debugMess + "must end appointment " + tvtr.name + " sur inactivité\r\n";
                            DateTime dd = DateTime.Now;
                            // As in job 3, the end becomes the current local minute, or start plus
                            // one minute when the start is still in the future.
                            dd = new DateTime(dd.Year, dd.Month, dd.Day, dd.Hour, dd.Minute, 0);
                            if (AK_appoint.Start > dd)
                            {
                                dd = AK_appoint.Start.AddMinutes(1);
                            }
                            AK_appoint.End = dd;
                            tvtr.end_time = dd.ToString("yyyy-MM-dd HH:mm:ss");
                            tvtr.endTime = dd;
                            // An occupied room is set free in memory and persisted through
                            // RoomUpdateOccupiedSQL. For a room already marked free, no write
                            // happens.
                            if (r.occupied)
                            {
                                r.occupied = false;
                                myTELREVEXHelper.TVT.tvtEVW.RoomUpdateOccupiedSQL(r.id, r.occupied);
                            }
                            Microsoft.Exchange.WebServices.Data.SendInvitationsOrCancellationsMode sendResponse = AK_appoint.IsMeeting ? Microsoft.Exchange.WebServices.Data.SendInvitationsOrCancellationsMode.SendToAllAndSaveCopy : Microsoft.Exchange.WebServices.Data.SendInvitationsOrCancellationsMode.SendToNone;

                            // The same five-minute rule as the jobs applies: in modeSpecialPost an
                            // appointment released within five minutes of its start is deleted
                            // rather than shortened.
                            if (p.modeSpecialPost)
                            {
                                DateTime t0 = AK_appoint.End;
                                DateTime t1 = AK_appoint.Start;
                                TimeSpan duree = t0.Subtract(t1);
                                int duration = (int)duree.TotalSeconds;
                                if (duration < 0) duration = -duration;
                                if (duration <= 5 * 60)
                                {
                                    AK_appoint.Delete(Microsoft.Exchange.WebServices.Data.DeleteMode.HardDelete);
                                }
                                else
                                {
                                    AK_appoint.Update(Microsoft.Exchange.WebServices.Data.ConflictResolutionMode.AlwaysOverwrite, sendResponse);
                                }
                            }
                            else
                            {
                                AK_appoint.Update(Microsoft.Exchange.WebServices.Data.ConflictResolutionMode.AlwaysOverwrite, sendResponse);
                            }
                            AjouteDebugCleode(bat.id, "Room:" + r.name + " doit libérer, termine à " + AK_appoint.End.ToShortTimeString());
                            // The release is logged under bat.id, and the appointment is left out
                            // of r.tvtr for this pass.
                            doAdd = false;
                        }
                    }
                }

                //gestion specific auditorium

                bool iAuditorium = false;

                // This special handling applies only to the four room ids listed here, and only
                // when the room name also starts with "auditorium" in any letter case.
                if (r.id == 152 && r.name.ToLower().StartsWith("auditorium")) { iAuditorium = true; }
                if (r.id == 153 && r.name.ToLower().StartsWith("auditorium")) { iAuditorium = true; }
                if (r.id == 154 && r.name.ToLower().StartsWith("auditorium")) { iAuditorium = true; }
                if (r.id == 166 && r.name.ToLower().StartsWith("auditorium")) { iAuditorium = true; }

                if (iAuditorium)
                {
                    // AppointmentState is compared through its text form, and this calendar's own
                    // response must be Tentative. The loop then looks for one specific optional
                    // attendee by address. If that attendee accepted, the appointment is accepted;
                    // if they declined, it is hard-deleted and hidden.
                    if (AK_appoint.AppointmentState.ToString() == "3" && AK_appoint.MyResponseType.ToString() == "Tentative")
                    {
                        if (AK_appoint.OptionalAttendees != null)
                        {
                            for (int ya = 0; ya < AK_appoint.OptionalAttendees.Count; ya++)
                            {
                                if (AK_appoint.OptionalAttendees[ya].Address == "roombooking@client.example")
                                {
                                    if (AK_appoint.OptionalAttendees[ya].ResponseType.Value.ToString() == "Accept")
                                    {
                                        try
                                        {
                                            // Accept(true) sends the acceptance. An exception is
                                            // logged and the appointment is still listed.
                                            AK_appoint.Accept(true);
                                        }
                                        catch (Exception e9)
                                        {
                                            AjouteDebug("!!! Auditorium Exception: " + e9.Message);
                                        }
                                    }
                                    if (AK_appoint.OptionalAttendees[ya].ResponseType.Value.ToString() == "Decline")
                                    {
                                        try
                                        {
                                            // doAdd is cleared before the delete, so the event
                                            // stays hidden even when the deletion fails.
                                            doAdd = false;
                                            AK_appoint.Delete(Microsoft.Exchange.WebServices.Data.DeleteMode.HardDelete);
                                        }
                                        catch (Exception e9)
                                        {
                                            AjouteDebug("!!! Auditorium Exception2: " + e9.Message);
                                        }
                                    }
                                    // The break means only the first optional attendee with that
                                    // address is considered.
                                    break;
                                }
                            }
                        }
                        else
                        {

                            AjouteDebug("Optional attendee is null");
                        }
                    }


                }
                // Events that pass the filters, the release check and the special handling are
                // appended to r.tvtr in the order the search returned them.
                if (doAdd)
                {
                    debugMess = debugMess + "Add:" + tvtr.name + "\r\n";
                    debugMess = debugMess + "Add1:" + tvtr.description + "\r\n";
                    r.tvtr.Add(tvtr);
                }
            }

        }
    }
}
