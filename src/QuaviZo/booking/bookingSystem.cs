/*
 * Applies queued room-booking commands to a local event store and regenerates each room's booking
 * file from that store. traiteTVToolsCalendarEvents scans a list of GeneralParams, keeps those
 * whose command1 and command2 match the given room, and runs the action coded in command3: add,
 * extend, end, delete, create or confirm an event. After every action that changes the store, it
 * updates the room's and building's last-modified markers, then calls genereBookingFile and
 * refaitEvenementsFloorsTVTools. genereBookingFile fills the room's connection settings from the
 * config, merges single and recurring events into a TVTBooking, and hands it to gereSaveEvents.
 * gereSaveEvents writes the room's XML file only when forced or when the saved content differs,
 * then notifies the room.
 */
using Microsoft.Exchange.WebServices.Data;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Web;
using QuaviZo.Helper;
using QuaviZo.sources;

namespace QuaviZo.booking
{
    partial class bookingSystem
    {
        /// <summary>
        /// Runs every pending command in gpl that targets room r, using t for the config and bat
        /// for the building. Each matching entry is marked done through var10, so a later call with
        /// the same objects does not repeat it. The room's change counter and last EWS date are
        /// reset at the end, even when a command failed.
        /// </summary>
        public string traiteTVToolsCalendarEvents(TVTBookingElt t, Batiment bat, Room r, List<GeneralParams> gpl)
        {
            string sMailTo = "";
            // Collects a trace of each decision for this call; it is built locally and is not
            // returned.
            string debug = "";

            try
            {
                // A null or empty command list skips straight to resetting the room's state.
                if (gpl != null && gpl.Count > 0)
                {
                    for (int i = 0; i < gpl.Count; i++)
                    {
                        GeneralParams gp = gpl[i];

                        if (gp != null)
                        {

                            // command1 holds the target room id; text that is missing or not
                            // numeric leaves 0, which matches no room whose id is non-zero.
                            int configID = 0;
                            try
                            {
                                configID = Int32.Parse(gp.command1);
                            }
                            catch { }
                            debug = debug + "configID: " + configID + " idBElt:" + r.id + "\r\n";
                            if (configID == r.id)
                            {

                                // Each command has its own try block, so an exception in one entry
                                // is logged and the loop moves on to the next entry.
                                try
                                {
                                    // The room name must match as well as the id, and var10 must
                                    // still be 0, meaning not yet handled.
                                    if (gp.command2 == r.name && gp.var10 == 0)
                                    {

                                        // Marked before the action runs, so an entry that throws
                                        // midway is still treated as handled and is not retried.
                                        gp.var10 = 1;
                                        debug = debug + "traiteTVToolsCalendarEvents gereJobs doit faire:" + gp.command3 + "\r\n";
                                        AjouteDebug("traiteTVToolsCalendarEvents gereJobs doit faire:" + gp.command3);
                                        // command3 is the action code; a value that does not parse
                                        // stays 0 and falls through the switch untouched.
                                        int iddoit = 0;
                                        try
                                        {
                                            iddoit = Int32.Parse(gp.command3);

                                        }
                                        catch { }
                                        debug = debug + "traiteTVToolsCalendarEvents gereJobs doit faire1:" + iddoit + "\r\n";
                                        AjouteDebug("traiteTVToolsCalendarEvents gereJobs doit faire1:" + iddoit);
                                        if (iddoit == 0)
                                        {
                                            if (gp.command3 == "01") iddoit = 1;
                                            if (gp.command3 == "02") iddoit = 2;
                                            if (gp.command3 == "03") iddoit = 3;
                                            if (gp.command3 == "04") iddoit = 4;
                                            if (gp.command3 == "05") iddoit = 5;
                                            if (gp.command3 == "06") iddoit = 6;
                                        }

                                        // Cases 1 to 6 change the event store and refresh the
                                        // files. Case 7 only records a confirmation. Any other
                                        // code does nothing.
                                        switch (iddoit)
                                        {
                                            // Creates an event that starts at the current minute
                                            // and lasts command4 minutes, with the end rounded up
                                            // to the next quarter hour.
                                            case 1: //Last Minute Booking 

                                                debug = debug + "must add event\r\n";
                                                debug = debug + "room:" + r.name + " must add a Last Minute Booking event\r\n";
                                                AjouteDebug("room:" + r.name + " must add a Last Minute Booking event");
                                                string rname = gp.command2;
                                                // A missing or bad duration gives 0, so the event
                                                // ends at the quarter hour on or after now.
                                                int dur = 0;
                                                try
                                                {
                                                    dur = Int32.Parse(gp.command4);
                                                }
                                                catch { }

                                                debug = debug + "try to create event for room=" + rname + " duration=" + dur + " min\r\n";

                                                DateTime n = DateTime.Now;
                                                // Seconds are dropped so the start falls on a whole
                                                // minute.
                                                DateTime sd = new DateTime(n.Year, n.Month, n.Day, n.Hour, n.Minute, 0);
                                                n = sd.AddMinutes(dur);
                                                DateTime ed = n;

                                                // Rounds the end up to the next multiple of 15
                                                // minutes. Example: at 10:07 with a 20-minute
                                                // duration, n is 10:27, which falls in the 16–30
                                                // band, so the end is 10:30. A minute of exactly 0,
                                                // 15, 30 or 45 is kept as it is.
                                                if (n.Minute == 0)
                                                {
                                                    ed = new DateTime(n.Year, n.Month, n.Day, n.Hour, 0, 0);
                                                }
                                                if (n.Minute > 0 && n.Minute <= 15)
                                                {
                                                    ed = new DateTime(n.Year, n.Month, n.Day, n.Hour, 15, 0);
                                                }
                                                if (n.Minute > 15 && n.Minute <= 30)
                                                {
                                                    ed = new DateTime(n.Year, n.Month, n.Day, n.Hour, 30, 0);
                                                }
                                                if (n.Minute > 30 && n.Minute <= 45)
                                                {
                                                    ed = new DateTime(n.Year, n.Month, n.Day, n.Hour, 45, 0);
                                                }
                                                // Past minute 45 the end rolls to the next full
                                                // hour. Example: 10:50 becomes 11:00. At 23:50 the
                                                // AddHours call moves the date to the next day, so
                                                // the end is midnight on that day.
                                                if (n.Minute > 45)
                                                {
                                                    n = n.AddHours(1);
                                                    ed = new DateTime(n.Year, n.Month, n.Day, n.Hour, 0, 0);
                                                }

                                                // command5 carries an optional booker name. It is
                                                // used in the title and as the author, and "TVTools"
                                                // is the author when it is empty.
                                                string subject = "";
                                                if (gp.command5 != "")
                                                {
                                                    subject = "Last Minute Booking by " + gp.command5;
                                                }
                                                else
                                                {
                                                    subject = "Last Minute Booking";
                                                }

                                                TVTRoomTVToolsEventBDD newEvent = new TVTRoomTVToolsEventBDD();
                                                newEvent.batId = bat.id;
                                                // solId takes the config element's id, tying the
                                                // event to the configuration that produced it.
                                                newEvent.solId = t.idBElt;
                                                newEvent.roomId = r.id;
                                                // An empty eventId marks an event created locally
                                                // rather than one read from an external calendar.
                                                newEvent.eventId = "";
                                                newEvent.StartDate = new DateTime(sd.Year, sd.Month, sd.Day, sd.Hour, sd.Minute, 0);
                                                newEvent.EndDate = new DateTime(ed.Year, ed.Month, ed.Day, ed.Hour, ed.Minute, 0);
                                                newEvent.title = subject;
                                                if (gp.command5 != "")
                                                {
                                                    newEvent.author = gp.command5;
                                                    newEvent.lastModifiedBy = gp.command5;
                                                }
                                                else
                                                {
                                                    newEvent.author = "TVTools";
                                                    newEvent.lastModifiedBy = "TVTools";
                                                }

                                                // The insert comes first, then both last-modified
                                                // markers, then the file regeneration, so the
                                                // regenerated files read the new row.
                                                myTVTHelper.TVT.tvtEVW.TVTRoomTVToolsEventAddSQL(newEvent);
                                                myTVTHelper.TVT.tvtEVW.RoomUpdateLastModifiedEventSQL(r.id);
                                                myTVTHelper.TVT.tvtEVW.BatimentUpdateLastModifiedEventSQL(bat.id);

                                                // force is true, so the room file is rewritten
                                                // without comparing it to the saved copy.
                                                genereBookingFile(t, bat, r, true);
                                                refaitEvenementsFloorsTVTools(t, bat, r);

                                                break;
                                            // Extends the event whose id is in command4 by
                                            // command5 minutes, then rounds the new end up to a
                                            // quarter hour.
                                            case 2: //Add time

                                                debug = debug + "room:" + r.name + " must add " + gp.command5 + " minutes for appointment ID=" + gp.command4 + "\r\n";

                                                int dur2 = 0;
                                                try
                                                {
                                                    dur2 = Int32.Parse(gp.command5);
                                                }
                                                catch { }

                                                // command4 is the event's id in the event table; 0
                                                // stops this case, whether the value is missing or
                                                // not numeric.
                                                int xid = 0;
                                                try
                                                {
                                                    xid = Int32.Parse(gp.command4);
                                                }
                                                catch { }

                                                if (xid == 0)
                                                {
                                                    debug = debug + "cannot get appointment\r\n";
                                                    break;
                                                }

                                                AjouteDebug("ajouter des minutes à un event  id=" + xid);

                                                // Looks up the event by its numeric id. The
                                                // arguments after the id match those used by the
                                                // other single-event lookups in this file.
                                                List<TVTRoomTVToolsEventBDD> ll = myTVTHelper.TVT.tvtEVW.getTVTRoomTVToolsEventsSQL(xid, "", 0, new DateTime(1900, 1, 1), 1);
                                                if (ll == null)
                                                {
                                                    debug = debug + "ajouter des minutes no event";
                                                    break;
                                                }
                                                // The first row returned is treated as the event
                                                // with that id.
                                                TVTRoomTVToolsEventBDD ev = ll[0];

                                                // An event that belongs to another room is left
                                                // untouched, so one room cannot change another
                                                // room's booking.
                                                if (ev.roomId != r.id)
                                                {
                                                    debug = debug + "ajouter des minutes  not same room!";
                                                    break;
                                                }

                                                DateTime nn = ev.EndDate;
                                                nn = nn.AddMinutes(dur2);
                                                DateTime nd = nn;

                                                // Uses the same quarter-hour rounding as case 1,
                                                // applied to the old end plus the added minutes.
                                                // Example: an end of 11:00 plus 20 gives 11:20,
                                                // which rounds to 11:30.
                                                if (nn.Minute == 0)
                                                {
                                                    nd = new DateTime(nn.Year, nn.Month, nn.Day, nn.Hour, 0, 0);
                                                }
                                                if (nn.Minute > 0 && nn.Minute <= 15)
                                                {
                                                    nd = new DateTime(nn.Year, nn.Month, nn.Day, nn.Hour, 15, 0);
                                                }
                                                if (nn.Minute > 15 && nn.Minute <= 30)
                                                {
                                                    nd = new DateTime(nn.Year, nn.Month, nn.Day, nn.Hour, 30, 0);
                                                }
                                                if (nn.Minute > 30 && nn.Minute <= 45)
                                                {
                                                    nd = new DateTime(nn.Year, nn.Month, nn.Day, nn.Hour, 45, 0);
                                                }
                                                if (nn.Minute > 45)
                                                {
                                                    nn = nn.AddHours(1);
                                                    nd = new DateTime(nn.Year, nn.Month, nn.Day, nn.Hour, 0, 0);
                                                }

                                                debug = debug + "Set end Time to " + nd.ToString("yyyy-MM-dd HH:mm:ss") + "\r\n";
                                                // Only the end time changes; the start and the other
                                                // fields are written back as they were read.
                                                ev.EndDate = nd;
                                                myTVTHelper.TVT.tvtEVW.TVTRoomTVToolsEventUpdateSQL(ev);
                                                myTVTHelper.TVT.tvtEVW.RoomUpdateLastModifiedEventSQL(r.id);
                                                myTVTHelper.TVT.tvtEVW.BatimentUpdateLastModifiedEventSQL(bat.id);
                                                genereBookingFile(t, bat, r, true);
                                                refaitEvenementsFloorsTVTools(t, bat, r);
                                                break;

                                            // Ends the event with id command4 at the current
                                            // minute, after the same id and room checks as case 2.
                                            case 3: //end now

                                                debug = debug + "room:" + r.name + " must end event ID=" + gp.command4 + "\r\n";
                                                AjouteDebug("room:" + r.name + " must end event ID=" + gp.command4);

                                                int xid2 = 0;
                                                try
                                                {
                                                    xid2 = Int32.Parse(gp.command4);
                                                }
                                                catch { }

                                                if (xid2 == 0)
                                                {
                                                    debug = debug + "cannot get appointment\r\n";
                                                    break;
                                                }

                                                AjouteDebug("terminer un event  id=" + xid2);
                                                List<TVTRoomTVToolsEventBDD> ll2 = myTVTHelper.TVT.tvtEVW.getTVTRoomTVToolsEventsSQL(xid2, "", 0, new DateTime(1900, 1, 1), 1);
                                                if (ll2 == null)
                                                {
                                                    debug = debug + "terminer un event  no event";
                                                    break;
                                                }
                                                TVTRoomTVToolsEventBDD ev2 = ll2[0];

                                                if (ev2.roomId != r.id)
                                                {
                                                    debug = debug + "terminer un event  not same room!";
                                                    break;
                                                }

                                                // Seconds are truncated so the new end falls on a
                                                // whole minute.
                                                DateTime nn2 = DateTime.Now;
                                                nn2 = new DateTime(nn2.Year, nn2.Month, nn2.Day, nn2.Hour, nn2.Minute, 0);
                                                // For an event that has not started yet, the end is
                                                // set one minute after its start, so the end never
                                                // comes before the start. Example: an event starting
                                                // at 14:00, ended at 13:40, ends at 14:01.
                                                if (ev2.StartDate > nn2)
                                                    nn2 = ev2.StartDate.AddMinutes(1);


                                                ev2.EndDate = nn2;
                                                myTVTHelper.TVT.tvtEVW.TVTRoomTVToolsEventUpdateSQL(ev2);
                                                myTVTHelper.TVT.tvtEVW.RoomUpdateLastModifiedEventSQL(r.id);
                                                myTVTHelper.TVT.tvtEVW.BatimentUpdateLastModifiedEventSQL(bat.id);
                                                genereBookingFile(t, bat, r, true);
                                                refaitEvenementsFloorsTVTools(t, bat, r);
                                                break;

                                            // Deletes the event with id command4. When that event
                                            // has an author mail, a cancellation mail job is also
                                            // queued.
                                            case 4: //Delete

                                                debug = debug + "room:" + r.name + " must delete event ID=" + gp.command4 + "\r\n";
                                                AjouteDebug("room:" + r.name + " must delete event ID=" + gp.command4);
                                                int xid3 = 0;
                                                try
                                                {
                                                    xid3 = Int32.Parse(gp.command4);
                                                }
                                                catch { }

                                                if (xid3 == 0)
                                                {
                                                    debug = debug + "cannot get appointment\r\n";
                                                    break;
                                                }

                                                AjouteDebug("deleteBookingEvent id=" + xid3);

                                                List<TVTRoomTVToolsEventBDD> ll3 = myTVTHelper.TVT.tvtEVW.getTVTRoomTVToolsEventsSQL(xid3, "", 0, new DateTime(1900, 1, 1), 1);
                                                if (ll3 == null)
                                                {
                                                    debug = debug + "deleteBookingEvent no event";
                                                    break;
                                                }
                                                TVTRoomTVToolsEventBDD ev3 = ll3[0];

                                                // For a room mismatch nothing is deleted, but unlike
                                                // the other cases there is no break, so the markers
                                                // and files below are still refreshed.
                                                if (ev3.roomId != r.id)
                                                {
                                                    debug = debug + "deleteBookingEvent not same room!";
                                                }
                                                else
                                                {
                                                    // Deleted by numeric id with an empty string key,
                                                    // the same key form used in the lookup.
                                                    myTVTHelper.TVT.tvtEVW.TVTRoomTVToolsEventDeleteSQL(xid3, "", 0);
                                                    myTVTHelper.TVT.tvtEVW.RoomUpdateLastModifiedEventSQL(r.id);
                                                    // This marker uses the building id stored on the
                                                    // event, and the building passed in is updated again
                                                    // after this block.
                                                    myTVTHelper.TVT.tvtEVW.BatimentUpdateLastModifiedEventSQL(ev3.batId);

                                                    // The mail is queued only when the event recorded an
                                                    // author address.
                                                    if (ev3.authorMail != "")
                                                    {
                                                        GeneralParams gp2 = new GeneralParams();

                                                        //Send mail to user
                                                        CultureInfo provider = new CultureInfo("fr-FR");

                                                        // The French HTML body gives the room name, the
                                                        // start and end times formatted as year-month-day
                                                        // hours:minutes, and the title.
                                                        string strDisp = "Bonjour,<br/>";

                                                        strDisp = strDisp + "Votre réservation pour la salle " + r.name + "<br/>";

                                                        strDisp = strDisp + "du " + ev3.StartDate.ToString("yyyy-MM-dd HH:mm") + " au " + ev3.EndDate.ToString("yyyy-MM-dd HH:mm") + ",<br/>";

                                                        strDisp = strDisp + "Titre: " + ev3.title + ",<br/>";

                                                        strDisp = strDisp + "A été automatiquement annulée, suite à l'absence de confirmation de votre part 15mn après le début de la réunion.<br/>";
                                                        strDisp = strDisp + "<br/>";
                                                        strDisp = strDisp + "Mail généré automatiquement par le serveur TVTools";

                                                        // The text after the last hyphen of a new GUID names
                                                        // the job file, which makes collisions between jobs
                                                        // unlikely.
                                                        string randomFileName = Guid.NewGuid().ToString();
                                                        string filestr = randomFileName;
                                                        int idx = filestr.LastIndexOf('-');
                                                        if (idx != -1)
                                                        {
                                                            filestr = filestr.Substring(idx + 1);
                                                        }

                                                        // The mail job is an XML file written into the
                                                        // scheduler scanner's jobs folder under the options
                                                        // directory; creeTousDirectory is called on the path
                                                        // first so the folders exist before the write.
                                                        string mailFile = myTVTHelper.TVToolsOptionsDir + "\\prive\\dotNET\\TVTSchedulerScanner\\jobs\\mail_" + filestr + ".xml";
                                                        myTVTHelper.creeTousDirectory(mailFile);

                                                        // In the job, command3 is the recipient, command1
                                                        // the subject and command2 the HTML body. The
                                                        // subject uses the signage name, or the room name
                                                        // when the signage name is empty.
                                                        gp2.command3 = ev3.authorMail;
                                                        string roomName3 = r.signageName;
                                                        if (roomName3 == "") roomName3 = r.name;
                                                        gp2.command1 = "Annulation Réservation salle " + roomName3;


                                                        gp2.command2 = strDisp;
                                                        gp2.var7 = 1;
                                                        gp2.write(mailFile);
                                                    }
                                                }

                                                // Runs for both the matching and the mismatched
                                                // room, so the room file is regenerated in either
                                                // case.
                                                myTVTHelper.TVT.tvtEVW.RoomUpdateLastModifiedEventSQL(r.id);
                                                myTVTHelper.TVT.tvtEVW.BatimentUpdateLastModifiedEventSQL(bat.id);
                                                genereBookingFile(t, bat, r, true);
                                                refaitEvenementsFloorsTVTools(t, bat, r);

                                                break;


                                            // Creates a complete event from explicit start and end
                                            // text, with title and author packed into command6 and
                                            // the location taken from command2.
                                            case 5: // ajouter un event complet

                                                debug = debug + "must create a full event\r\n";

                                                string location = gp.command2;
                                                debug = debug + "startDate " + gp.command4 + " enddate" + gp.command5 + "\r\n";
                                                AjouteDebug("startDate " + gp.command4 + " enddate" + gp.command5);
                                                CultureInfo provider2 = new CultureInfo("fr-FR");
                                                // ParseExact requires day/month/year followed by
                                                // 24-hour time, with literal slashes. Any other
                                                // shape throws FormatException, which the
                                                // surrounding catch logs, and no event is created.
                                                DateTime startDate = DateTime.ParseExact(gp.command4, "dd'/'MM'/'yyyy HH:mm", provider2);
                                                DateTime endDate = DateTime.ParseExact(gp.command5, "dd'/'MM'/'yyyy HH:mm", provider2);

                                                string title = "";
                                                string author = "";

                                                // A '¤' in command6 splits it: the text before is
                                                // the title and the text after is the author.
                                                // Without one, the whole value is the title.
                                                int idx3 = gp.command6.IndexOf('¤');
                                                if (idx3 != -1) //4.4.99
                                                {
                                                    author = gp.command6.Substring(idx3 + 1);
                                                    title = gp.command6.Substring(0, idx3);
                                                }
                                                else
                                                {
                                                    title = gp.command6;
                                                }


                                                debug = debug + "room:" + r.name + " must create a full event: startDate=" + gp.command4 + " enddate=" + gp.command5 + " name=" + title + "\r\n";
                                                AjouteDebug("room:" + r.name + " must create a full event: startDate=" + gp.command4 + " enddate=" + gp.command5 + " name=" + title);

                                                TVTRoomTVToolsEventBDD newEvent2 = new TVTRoomTVToolsEventBDD();
                                                newEvent2.batId = bat.id;
                                                newEvent2.solId = t.idBElt;
                                                newEvent2.roomId = r.id;
                                                newEvent2.eventId = "";
                                                newEvent2.StartDate = startDate;
                                                newEvent2.EndDate = endDate;
                                                newEvent2.title = title;
                                                newEvent2.location = location;
                                                // An author adds a "reserved by" description and
                                                // sets lastModifiedBy. Without one, both fields keep
                                                // their defaults.
                                                if (author != "")
                                                {
                                                    newEvent2.description = "reserved by " + author;
                                                    newEvent2.lastModifiedBy = author;
                                                }

                                                // When the config has a Windows time zone id, the
                                                // parsed times are read as wall-clock times in that
                                                // zone and moved to the server's local zone.
                                                if (t.btimezoneStd != "")
                                                {
                                                    // FindSystemTimeZoneById throws for an unknown id,
                                                    // and that ends this command through the catch
                                                    // below.
                                                    TimeZoneInfo tzi1 = TimeZoneInfo.FindSystemTimeZoneById(t.btimezoneStd);

                                                    TimeZoneInfo lo = TimeZoneInfo.Local;
                                                    if (tzi1 != null && lo != null)
                                                    {
                                                        // Setting the kind to Unspecified lets
                                                        // ConvertTimeToUtc treat the value as a time in tzi1
                                                        // instead of rejecting or reinterpreting it as a
                                                        // Local time.
                                                        newEvent2.StartDate = DateTime.SpecifyKind(newEvent2.StartDate, DateTimeKind.Unspecified);
                                                        newEvent2.EndDate = DateTime.SpecifyKind(newEvent2.EndDate, DateTimeKind.Unspecified);

                                                        // Converts to UTC and then to server local time.
                                                        // Example: with the building zone one hour ahead of
                                                        // the server, 10:00 entered becomes 09:00 stored.
                                                        DateTime to2 = TimeZoneInfo.ConvertTimeToUtc(newEvent2.StartDate, tzi1);
                                                        newEvent2.StartDate = TimeZoneInfo.ConvertTimeFromUtc(to2, lo);

                                                        to2 = TimeZoneInfo.ConvertTimeToUtc(newEvent2.EndDate, tzi1);
                                                        newEvent2.EndDate = TimeZoneInfo.ConvertTimeFromUtc(to2, lo);
                                                    }
                                                }

                                                myTVTHelper.TVT.tvtEVW.TVTRoomTVToolsEventAddSQL(newEvent2);
                                                myTVTHelper.TVT.tvtEVW.RoomUpdateLastModifiedEventSQL(r.id);
                                                myTVTHelper.TVT.tvtEVW.BatimentUpdateLastModifiedEventSQL(bat.id);
                                                genereBookingFile(t, bat, r, true);
                                                refaitEvenementsFloorsTVTools(t, bat, r);

                                                break;

                                            // Extends the event with id command4 by command5
                                            // minutes, then rounds the end up to a step of
                                            // command6 minutes.
                                            case 6: //Add time to End arrondi

                                                debug = debug + "room:" + r.name + " must add " + gp.command5 + " minutes for appointment ID=" + gp.command4 + " arrondi=" + gp.command6 + "\r\n";

                                                int dur6 = 0;
                                                int ar = 0;

                                                try
                                                {
                                                    dur6 = Int32.Parse(gp.command5);
                                                }
                                                catch { }
                                                // A missing or bad step gives 0, which leaves the
                                                // end exactly at the old end plus the minutes,
                                                // seconds included.
                                                try
                                                {
                                                    ar = Int32.Parse(gp.command6);
                                                }
                                                catch { }

                                                int xid4 = 0;
                                                try
                                                {
                                                    xid4 = Int32.Parse(gp.command4);
                                                }
                                                catch { }

                                                if (xid4 == 0)
                                                {
                                                    debug = debug + "cannot get appointment\r\n";
                                                    break;
                                                }

                                                AjouteDebug("terminer un event  id=" + xid4);
                                                List<TVTRoomTVToolsEventBDD> ll4 = myTVTHelper.TVT.tvtEVW.getTVTRoomTVToolsEventsSQL(xid4, "", 0, new DateTime(1900, 1, 1), 1);
                                                if (ll4 == null)
                                                {
                                                    debug = debug + "terminer un event  no event";
                                                    break;
                                                }
                                                TVTRoomTVToolsEventBDD ev4 = ll4[0];

                                                if (ev4.roomId != r.id)
                                                {
                                                    debug = debug + "terminer un event  not same room!";
                                                    break;
                                                }

                                                DateTime nn4 = ev4.EndDate;
                                                nn4 = nn4.AddMinutes(dur6);
                                                DateTime nd2 = nn4;

                                                if (ar != 0)
                                                {
                                                    // A step of 15 reuses the quarter-hour banding of
                                                    // case 1, including the roll to the next hour past
                                                    // minute 45.
                                                    if (ar == 15)
                                                    {
                                                        if (nn4.Minute == 0)
                                                        {
                                                            nd2 = new DateTime(nn4.Year, nn4.Month, nn4.Day, nn4.Hour, 0, 0);
                                                        }
                                                        if (nn4.Minute > 0 && nn4.Minute <= 15)
                                                        {
                                                            nd2 = new DateTime(nn4.Year, nn4.Month, nn4.Day, nn4.Hour, 15, 0);
                                                        }
                                                        if (nn4.Minute > 15 && nn4.Minute <= 30)
                                                        {
                                                            nd2 = new DateTime(nn4.Year, nn4.Month, nn4.Day, nn4.Hour, 30, 0);
                                                        }
                                                        if (nn4.Minute > 30 && nn4.Minute <= 45)
                                                        {
                                                            nd2 = new DateTime(nn4.Year, nn4.Month, nn4.Day, nn4.Hour, 45, 0);
                                                        }
                                                        if (nn4.Minute > 45)
                                                        {
                                                            nn4 = nn4.AddHours(1);
                                                            nd2 = new DateTime(nn4.Year, nn4.Month, nn4.Day, nn4.Hour, 0, 0);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Rounds the minute up to a multiple of ar using
                                                        // integer division. Example: with ar 10 and minute
                                                        // 43, (43+9)/10 is 5, which gives 50.
                                                        int nm = ((nn4.Minute + ar - 1) / ar) * ar;
                                                        // When rounding reaches 60 or more, the hour
                                                        // advances and 60 is subtracted. Example: with ar 10
                                                        // and minute 55, the result is 60, which becomes
                                                        // minute 0 of the next hour.
                                                        if (nm >= 60)
                                                        {
                                                            nn4 = nn4.AddHours(1);
                                                            nm -= 60;
                                                        }

                                                        // The rebuilt value drops seconds, and it takes the
                                                        // date and hour from nn4 after any hour roll.
                                                        nd2 = new DateTime(nn4.Year, nn4.Month, nn4.Day, nn4.Hour, nm, 0);
                                                    }
                                                }

                                                // This case logs the new end through AjouteDebug
                                                // only when the mode flag on p is set.
                                                if (p.modeDebug) AjouteDebug("Set end Time to " + nd2.ToString("yyyy-MM-dd HH:mm:ss"));
                                                ev4.EndDate = nd2;
                                                myTVTHelper.TVT.tvtEVW.TVTRoomTVToolsEventUpdateSQL(ev4);
                                                myTVTHelper.TVT.tvtEVW.RoomUpdateLastModifiedEventSQL(r.id);
                                                myTVTHelper.TVT.tvtEVW.BatimentUpdateLastModifiedEventSQL(bat.id);
                                                genereBookingFile(t, bat, r, true);
                                                refaitEvenementsFloorsTVTools(t, bat, r);
                                                break;


                                            // Records a user confirmation for this room from
                                            // command4 without touching the event table or
                                            // regenerating files.
                                            case 7: //users confirmation

                                                ajouteConfirmation(r.id, gp.command4, myTVTHelper.TVT.TVToolsDir);

                                                break;

                                        }
                                    }
                                }
                                catch (Exception exc)
                                {
                                    // The message is stored in the class's error field as well as
                                    // logged; the loop then continues with the next parameter.
                                    error = "traiteTVToolsCalendarEvents error1:" + exc.Message;
                                    debug = debug + "traiteTVToolsCalendarEvents error1:" + exc.Message + "\r\n";
                                    AjouteDebug("traiteTVToolsCalendarEvents error1:" + exc.Message);
                                }


                            }
                        }
                    }
                }

            }
            catch (Exception ex2)
            {
                // Catches failures outside the per-command blocks, so the room reset below still
                // runs.
                AjouteDebug("traiteTVToolsCalendarEvents Exception: " + ex2.Message);

            }

            // The room's change counter is cleared and its last EWS date stamped for every call,
            // whatever the commands did.
            r.change = 0;
            r.lastEWSDate = DateTime.Now;
            return sMailTo;
        }

        /// <summary>
        /// Builds the booking data for room r from the event table and passes it to gereSaveEvents;
        /// force skips the comparison with the saved file. Any exception is logged and ends the
        /// method without saving.
        /// </summary>
        internal void genereBookingFile(TVTBookingElt t, Batiment bat, Room r, bool force)
        {
            try
            {
                AjouteDebug("genereBookingFile:" + t.filename + " for batiment:" + bat.name + " for room:" + r.name);
                
                // A room whose calendar name is "doNot" gets no booking file at all, and its
                // settings are not refreshed either.
                if (r.calendarName == "doNot") return; //4.7.4

                // Bit 4 of the config flags becomes the room's bookinPolicy value further down.
                bool bookingPolicy = getBitFromValue(t.flags, 4);

                AjouteDebug("genereBookingFile Exchange for config:" + t.filename + " for batiment:" + bat.name + " for room:" + r.name);

                TVTBooking booking = new TVTBooking();
                booking.startDate = DateTime.Now;
                // The booking window starts at midnight today and spans at least 2 days, even when
                // the config asks for fewer. Example: nbreJours 1 gives midnight today to midnight
                // two days later.
                booking.startDate = new DateTime(booking.startDate.Year, booking.startDate.Month, booking.startDate.Day, 0, 0, 0);
                int tempNbreJ = t.nbreJours;
                if (tempNbreJ < 2) tempNbreJ = 2;
                booking.endDate = booking.startDate.AddDays(tempNbreJ);
                // IPX800 settings are copied, encrypted with encryptStringAndroid, only when the
                // building has a URL; otherwise the booking keeps its defaults.
                if (bat.IPX800URL != "")
                {
                    booking.IPX800URL = encryptStringAndroid(bat.IPX800URL);
                    booking.IPX800User = encryptStringAndroid(bat.IPX800User);
                    booking.IPX800Password = encryptStringAndroid(bat.IPX800Password);
                }

                bool needPerso = false;

                //Gere URL exchange à part 
                if (t.exchange2007URL != null && t.exchange2007URL != "")
                {
                    // A non-empty Exchange 2007 URL wins and switches the room to 2007 mode.
                    // Otherwise the 2010 URL is used and the mode flag is left as it was.
                    r.url = t.exchange2007URL;
                    r.exchange2007Mode = true;
                }
                else
                {
                    r.url = t.exchange2010URL;
                }

                // Rooms without their own user take the config's user.
                if (r.user == "")
                {
                    r.user = t.user;
                }

                // The password pair is inherited only when the room has neither a plain nor an
                // encrypted password, so a room with only one of them keeps it.
                if (r.password == "" && r.cryptedPassword == "")
                {
                    r.password = t.password;
                    r.cryptedPassword = t.cryptedPassword;
                }

                // Day counts are copied from the config on every call. Only nbreJour gets the
                // minimum of 2, which makes it match the booking window.
                r.nbreJour = t.nbreJours;
                r.nbreJour1 = t.nbreJours1;
                r.nbreJour2 = t.nbreJours2;
                if (r.nbreJour < 2) r.nbreJour = 2;

                //4.4.99
                if (r.parfs || r.parfsNot)
                {
                    // If either parfs or parfsNot is set, parfsMonCul is set true; nothing in this
                    // method sets it back to false.
                    needPerso = true;
                }

                if (needPerso)
                {
                    r.parfsMonCul = true;
                }

                r.bookinPolicy = bookingPolicy;
                // The room's event list is rebuilt from scratch, so events that are no longer in
                // the table disappear from the file.
                r.tvtr = new List<TVTRoomEvent>();

                // Cleared before the events are rebuilt.
                r.bp = null;

                AjouteDebug("genereBookingFile for config name" + r.name + " id=" + r.id + " startDate=" + booking.startDate.ToShortDateString() + " " + booking.startDate.ToShortTimeString() + " to " + booking.endDate.ToShortDateString() + " " + booking.endDate.ToShortTimeString());


                // Bits 17 and 21 of Flags1 are passed to getTVTRoomEvent for each event.
                bool gestionCancel = getBitFromValue(t.Flags1, 17);
                bool gestionEmailExt = getBitFromValue(t.Flags1, 21);


                // Both zones stay null when the config has no time zone id, and getTVTRoomEvent
                // receives them as null.
                TimeZoneInfo tzi = null;
                TimeZoneInfo lo = null;
                if (t.btimezoneStd != "") //4.7.28
                {
                    tzi = TimeZoneInfo.FindSystemTimeZoneById(t.btimezoneStd);
                    lo = TimeZoneInfo.Local;
                }

                // The database query covers nbreJour days from midnight today, with at least 1
                // day.
                int numberOfDays = r.nbreJour;
                if (numberOfDays == 0) numberOfDays = 1; //need 1 for test forceNoAutoRelease

                r.tvtr=new List<TVTRoomEvent>();
                // Single events for this room in the window, read with mode 6. Recurring
                // occurrences are merged into the same list below.
                List<TVTRoomTVToolsEventBDD> myEventsTVTool = myTVTHelper.TVT.tvtEVW.getTVTRoomTVToolsEventsSQL(r.id, "", 6, booking.startDate, numberOfDays);

                //recurring
                List<TVTRoomTVToolsEventRecurBDD> myEventsTVToolsRecur = myTVTHelper.TVT.tvtEVW.getTVTRoomTVToolsEventsRecurSQL(r.id, 4, booking.startDate, numberOfDays);
                // Each recurrence row is one occurrence. The base event supplies every field
                // except the occurrence's own times.
                if (myEventsTVToolsRecur != null && myEventsTVToolsRecur.Count > 0)
                {
                    // Creates the list when there are occurrences but no single events, so they
                    // can still be added.
                    if (myEventsTVTool == null) myEventsTVTool = new List<TVTRoomTVToolsEventBDD>(); //4.5.48

                    for (int i = 0; i < myEventsTVToolsRecur.Count; i++)
                    {

                        // The base event is looked up by the occurrence's eventId. An occurrence
                        // whose base event is missing is skipped.
                        List<TVTRoomTVToolsEventBDD> mee = myTVTHelper.TVT.tvtEVW.getTVTRoomTVToolsEventsSQL(myEventsTVToolsRecur[i].eventId, "", 0, DateTime.Now, 1);
                        if (mee != null && mee.Count > 0)
                        {
                            // Works on a copy so the base event's own times are not overwritten.
                            TVTRoomTVToolsEventBDD myNewEvent = mee[0].copie();

                            myNewEvent.StartDate = myEventsTVToolsRecur[i].StartDate;
                            myNewEvent.EndDate = myEventsTVToolsRecur[i].EndDate;
                            // The occurrence counter is stored negated on the copy.
                            int conti2 = -myEventsTVToolsRecur[i].compteur;
                            myNewEvent.compteur = conti2;
                            // recurrenceType 2 and recurringEventId tag the copy as an expanded
                            // occurrence of its series.
                            myNewEvent.recurrenceType = 2;//for simulation
                            myNewEvent.recurringEventId = myEventsTVToolsRecur[i].eventId; //4.5.3
                            myEventsTVTool.Add(myNewEvent);

                        }
                    }
                }

                if (myEventsTVTool != null && myEventsTVTool.Count > 0)
                {
                    // Sorted using the element type's own comparison, so single events and
                    // occurrences are mixed in that order before conversion.
                    myEventsTVTool.Sort();

                    AjouteDebug("genereBookingFile event count=" + myEventsTVTool.Count);

                    for (int i = 0; i < myEventsTVTool.Count; i++)
                    {
                        // Each stored event is converted into a room event, using the cancel and
                        // external-email flags and the two time zones.
                        TVTRoomEvent tvtr = getTVTRoomEvent(r, myEventsTVTool[i], gestionCancel, gestionEmailExt, tzi, lo);
                        r.tvtr.Add(tvtr);
                    }

                }
                else
                {
                    AjouteDebug("genereBookingFile no event");
                }


                // rlu comes from the config; the room list and events follow.
                booking.rlu = t.rlu;


                //main room
                if (bat.Rooms.Count > 1)
                {
                    for (int i = 0; i < bat.Rooms.Count; i++)
                    {
                        // In a building with several rooms, every room's info is included in each
                        // room's file, not just the current room's.
                        TVTRoomInfo tri = bat.Rooms[i].copieRI(0);
                        booking.TVTRoomInfos.Add(tri);
                    }
                }
                else
                {
                    TVTRoomInfo tri = r.copieRI(0);
                    booking.TVTRoomInfos.Add(tri);
                }

                // lastModified only moves forward to the room's value and is never lowered.
                if (r.tvtr.Count > 0)
                {
                    if (booking.lastModified < r.lastModified) //4.5.50
                    {
                        booking.lastModified = r.lastModified;
                    }
                    // The cutoff is midnight today plus nbreJour days. Events starting at or after
                    // it are left out of the file but stay in r.tvtr.
                    DateTime mm = DateTime.Now;
                    mm = new DateTime(mm.Year, mm.Month, mm.Day, 0, 0, 0); ;
                    mm = mm.AddDays(r.nbreJour);

                    for (int j = 0; j < r.tvtr.Count; j++)
                    {
                        if (r.tvtr[j].startTime < mm)
                            booking.TVTRoomEvents.Add(r.tvtr[j]);

                    }

                }

                // Saving and notifying are left to gereSaveEvents, which decides whether anything
                // is written.
                gereSaveEvents(t, r, booking, force);
            }
            catch (Exception e)
            {
                AjouteDebug("chercheEvenements Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Saves booking b as the file for room r and notifies the room when the content changed or
        /// force is set. The config element always ends up holding b.
        /// </summary>
        private void gereSaveEvents(TVTBookingElt Be, Room r, TVTBooking b, bool force)
        {
            // The file is named after the room id, so each room has exactly one booking file.
            string rid = r.id + ".xml";

            try
            {

                // Config-level fields are copied before the comparison, so a change in logo, flags
                // or calendar number also counts as a difference.
                b.logo = Be.logo;
                b.flags = Be.flags;
                b.calendarNum = Be.calendarNum;


                string tvbookfile = myTVTHelper.TVT.TVToolsDir + "\\misc\\booking\\" + rid;
                myTVTHelper.TVT.creeTousDirectory(tvbookfile);

                AjouteDebug("gereSaveEvents filename=" + rid + " for room=" + r.name);

                // Starts true, so a forced save, a missing file or a file that fails to load all
                // lead to a write.
                bool needRefresh = true;

                if (!force)
                {
                    TVTBooking current = new TVTBooking();
                    // A missing file is only logged; needRefresh stays true and the file is
                    // created.
                    if (!System.IO.File.Exists(tvbookfile))
                    {
                        AjouteDebug("gereSaveEvents:No old calendar file (1)" + tvbookfile);
                    }
                    else
                    {
                        current = current.load(tvbookfile);

                        if (current != null)
                        {

                            string strDebug = "";
                            // compare decides whether the stored booking matches the new one, and
                            // strDebug collects the differences for the log.
                            bool bSame = current.compare(b, ref strDebug);
                            if (bSame)
                            {
                                needRefresh = false;
                            }
                            else
                            {
                                AjouteDebug("gereSaveEvents! pas les mêmes! "+ strDebug);
                            }

                        }
                        else
                        {
                            AjouteDebug("gereSaveEvents: No old calendar file " + tvbookfile);
                        }
                    }
                }
                // Assigned whether or not the file is rewritten, so the config always holds the
                // latest booking in memory.
                Be.b = b;

                if (needRefresh)
                {
                    AjouteDebug("gereSaveEvents filename= " + rid + " Not same events for room=" + r.name + ". Events count=" + b.TVTRoomEvents.Count+ " tvt="+ r.tvtr.Count);
                    // metArgument runs on the config before its filename and Param1 are logged.
                    Be.metArgument();

                    AjouteDebug("gereSaveEvents name2=" + Be.filename + " param1=" + Be.Param1);
                    // Time zone fields are filled only on this path, just before writing.
                    b.timeZone2 = Be.btimezone;
                    b.timeZoneID = Be.btimezoneStd; 
                    b.timeZoneIANA = Be.btimezoneIANA; //4.7.61


                    b.write(tvbookfile);
                    // The room is notified only after the file is written, so its notification
                    // follows the new content.
                    avertirRoom(Be, r.id);
                    r.lastSaved = DateTime.Now;
                }

            }
            catch (Exception e)
            {
                // Errors from loading, comparing or writing are logged, and r.lastSaved is left
                // unchanged.
                AjouteDebug("gereSaveEvents Exception: " + e.Message);
            }
        }
    }
}
