using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Web.Http;
using DorvoMex.Models;
using QuaviZo.booking;
using QuaviZo.sources;

namespace DorvoMex.Controllers
{
    /// <summary>
    /// The in-database calendar of bookingCreateEvent and getConsentList: recurrences, conflicts,
    /// display files, the consent requests and their mails.
    /// </summary>
    public partial class PreparationApiController : ApiController
    {
        /// <summary>
        /// Returns the first building whose Rooms list holds roomId, so if an id appears in two
        /// buildings the earlier one wins. It returns null when there is no booking element, no
        /// building list, or no match.
        /// </summary>
        private Batiment getBatimentFromRoom(myViewBag v, int roomId)
        {
            if (v.tvtBookingElt == null || v.tvtBookingElt.Batiments == null) return null;
            foreach (Batiment b in v.tvtBookingElt.Batiments)
            {
                if (b.Rooms != null && b.Rooms.Exists(r => r.id == roomId)) return b;
            }
            return null;
        }

        /// <summary>The consent request (RoomEvents row) of an in-database event.</summary>
        private TVTRoomEventBDD createTVTRoomEventBDDFromTVToolsEvent(myViewBag v, Batiment bat, Room r, TVTRoomTVToolsEventBDD rev)
        {
            // The caller must pass a v with a booking element, and a non-null bat and r, because
            // all three are dereferenced without a check. The result takes every field of rev
            // except the room and site, which come from bat and r.
            TVTRoomEventBDD a = new TVTRoomEventBDD();
            a.bookingId = v.tvtBookingElt.idBElt;
            a.siteId = bat.id;
            a.siteName = bat.name;
            a.roomId = r.id;
            a.roomName = r.name;
            // The database counter becomes the string event id, for example 42 becomes "42", the
            // form deleteBookingEvent parses back with int.TryParse.
            a.eventId = rev.compteur.ToString();
            a.StartDate = rev.StartDate;
            a.EndDate = rev.EndDate;
            a.title = rev.title;
            // Param2 receives the title, not rev.Param2, so the exception-day list of the
            // in-database row is not carried into the request.
            a.Param2 = rev.title;
            a.description = rev.description;
            a.attachment1 = rev.attachment1;
            a.attachment2 = rev.attachment2;
            a.attachment3 = rev.attachment3;
            a.colorID = rev.colorID;
            a.recurrence = rev.recurrence;
            a.exception = rev.exception;
            a.recurrenceType = rev.recurrenceType;
            a.myRecurBooking = rev.myRecurBooking;
            a.doNotShow = rev.doNotShow;
            a.status = rev.status;
            a.author = rev.author;
            // The source field is authorMail and the target is authorEmail, which
            // prepareMailForConsent reads.
            a.authorEmail = rev.authorMail;
            a.authorId = rev.authorId;
            a.lastModifiedBy = rev.lastModifiedBy;
            a.lastModifiedId = rev.lastModifiedId;
            a.consentName = rev.consentName;
            a.consentId = rev.consentId;
            a.consentDate = rev.consentDate;
            return a;
        }

        /// <summary>
        /// The occurrences of rev's recurrence (rev.myRecurBooking: type 0 daily, 1 weekly, 2
        /// monthly, 3 yearly; end mode 0 end date, 1 number of occurrences, 2 none, then one year
        /// ahead), without the event's own day and the days listed in rev.Param2 (dd/MM/yyyy;...).
        /// With save, they are written to RoomTVToolsEventsRecur for rev.
        /// </summary>
        private List<TVTRoomTVToolsEventRecurBDD> createRfc5545Events(myViewBag v, TVTRoomTVToolsEventBDD rev, bool save)
        {
            List<TVTRoomTVToolsEventRecurBDD> res = new List<TVTRoomTVToolsEventRecurBDD>();
            recurBooking rb = rev.myRecurBooking;
            // With no recurrence, the result is an empty list and nothing is written, even with
            // save.
            if (rb == null) return res;
            // All recurrence dates are read and the skip keys are written in fr-FR form, day
            // first, so "05/03" is 5 March.
            CultureInfo fr = new CultureInfo("fr-FR");
            // The scan starts on the event's own day unless rb.startDate parses. In that case the
            // parsed day is the first day even if it differs from rev.StartDate.
            DateTime first = rev.StartDate.Date;
            DateTime d0;
            if (rb.startDate != "" && DateTime.TryParse(rb.startDate, fr, DateTimeStyles.None, out d0)) first = d0.Date;
            // By default the window is first plus one year, inclusive. A first day of 5 March
            // scans up to 5 March a year later.
            DateTime last = first.AddYears(1);
            int count = int.MaxValue;
            DateTime d1;
            // If endDate is empty, does not parse, or is not after first, then last equals first
            // and only that one day is scanned. When that day is the event's own day, the list
            // comes back empty.
            if (rb.endMode == 0) last = rb.endDate != "" && DateTime.TryParse(rb.endDate, fr, DateTimeStyles.None, out d1) && d1.Date > first ? d1.Date : first;
            // endAfter counts occurrences from first, including the event's own day and the
            // skipped days, because n is incremented before the skip test. For example, endAfter 3
            // with first as the event's own day yields at most 2 rows.
            if (rb.endMode == 1) count = Math.Max(1, rb.endAfter);
            // A null Param2 gives the single key "", which matches no formatted date, so nothing
            // is skipped.
            List<string> skipped = new List<string>((rev.Param2 ?? "").Split(';'));
            // Each occurrence keeps the event's length. For example, 09:30 to 11:00 gives 1 h 30
            // min on every occurrence day.
            TimeSpan length = rev.EndDate - rev.StartDate;
            int n = 0;
            // The scan goes one day at a time, so a long end date costs one estOccurrence call per
            // day up to last.
            for (DateTime d = first; d <= last && n < count; d = d.AddDays(1))
            {
                if (!estOccurrence(rb, first, d)) continue;
                n++;
                // The event's own day is counted but never emitted, because the event row already
                // stands for it.
                if (d == rev.StartDate.Date || skipped.Contains(d.ToString("dd/MM/yyyy", fr))) continue;
                TVTRoomTVToolsEventRecurBDD o = new TVTRoomTVToolsEventRecurBDD();
                o.solId = rev.solId;
                o.batId = rev.batId;
                o.roomId = rev.roomId;
                o.eventId = rev.compteur;
                // Only the date changes. The time of day of rev.StartDate is kept, so an event
                // starting 09:30 gives d at 09:30.
                o.StartDate = d + rev.StartDate.TimeOfDay;
                o.EndDate = o.StartDate + length;
                res.Add(o);
            }
            // All rows are inserted on one connection with one command each and no transaction. If
            // an insert fails, the rows before it stay in the table, and the full list is still
            // returned.
            if (save)
            {
                try
                {
                    using (SqlConnection c = new SqlConnection(v.myTVTHelper.TVT.tvtEVW.myConnectionString))
                    {
                        c.Open();
                        foreach (TVTRoomTVToolsEventRecurBDD o in res)
                        {
                            SqlCommand cmd = new SqlCommand("INSERT INTO RoomTVToolsEventsRecur([solId],[batId],[roomId],[eventId],[StartDate],[EndDate]) VALUES (@solId,@batId,@roomId,@eventId,@StartDate,@EndDate);", c);
                            cmd.Parameters.AddWithValue("@solId", o.solId);
                            cmd.Parameters.AddWithValue("@batId", o.batId);
                            cmd.Parameters.AddWithValue("@roomId", o.roomId);
                            cmd.Parameters.AddWithValue("@eventId", o.eventId);
                            // The dates are given an explicit SQL datetime type rather than the
                            // type AddWithValue would infer.
                            cmd.Parameters.Add("@StartDate", System.Data.SqlDbType.DateTime).Value = o.StartDate;
                            cmd.Parameters.Add("@EndDate", System.Data.SqlDbType.DateTime).Value = o.EndDate;
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception e)
                {
                    // Save errors only reach the debug log. The caller cannot tell a written list
                    // from an unwritten one.
                    AjouteDebug("createRfc5545Events save error: " + e.Message);
                }
            }
            return res;
        }

        /// <summary>Whether day d is one of the recurrence started on day first (0 in an interval counts as 1).</summary>
        private static bool estOccurrence(recurBooking rb, DateTime first, DateTime d)
        {
            // This is the calendar-month distance, ignoring the day. January to March of the
            // following year gives 14.
            int months = (d.Year - first.Year) * 12 + d.Month - first.Month;
            // This is the week of the month the day falls in: days 1-7 give 1, 8-14 give 2, and
            // 29-31 give 5.
            int nth = (d.Day - 1) / 7 + 1;
            // The day is the last of its weekday in the month when the same weekday a week later
            // is in another month.
            bool lastOfMonth = d.AddDays(7).Month != d.Month;
            switch (rb.recurrenceType)
            {
                case 0:
                    // Daily means every N days counted from first. With N = 3, the occurrences are
                    // first, first + 3, first + 6, and so on.
                    return (d - first).Days % Math.Max(1, rb.dailyEveryMode) == 0;
                case 1:
                    // Weeks are counted from the Sunday on or before first (Sunday is 0). If first
                    // is a Wednesday (3), the following Sunday gives (4 + 3) / 7 = 1, the next
                    // week.
                    int weeks = ((d - first).Days + (int)first.DayOfWeek) / 7;
                    if (weeks % Math.Max(1, rb.weeklyEvery) != 0) return false;
                    // weeklyDays is a bit mask with bit 0 for Sunday through bit 6 for Saturday. A
                    // value of 34 (2 + 32) means Monday and Friday, and 0 means first's own
                    // weekday only.
                    return rb.weeklyDays == 0 ? d.DayOfWeek == first.DayOfWeek : (rb.weeklyDays & (1 << (int)d.DayOfWeek)) != 0;
                case 2:
                    if (months % Math.Max(1, rb.monthlyEveryMonth) != 0) return false;
                    // monthlyDay 0 or less is treated as 1. A day such as 31 does not occur in
                    // shorter months, so those months have no occurrence.
                    if (rb.monthlyMode == 0) return d.Day == Math.Max(1, rb.monthlyDay);
                    // monthlyTheDay is taken modulo 7 with 0 for Sunday. monthlyThe 5 or more also
                    // matches the last such weekday, so "fifth Friday" falls on the fourth one in
                    // a month that has only four.
                    return (int)d.DayOfWeek == rb.monthlyTheDay % 7 && (nth == Math.Max(1, rb.monthlyThe) || (rb.monthlyThe >= 5 && lastOfMonth));
                case 3:
                    // The year step counts from first's year, and yearlyMonth 0 or less is read as
                    // January.
                    if ((d.Year - first.Year) % Math.Max(1, rb.yearlyEvery) != 0 || d.Month != Math.Max(1, rb.yearlyMonth)) return false;
                    if (rb.yearlyMode == 0) return d.Day == Math.Max(1, rb.yearlyDay);
                    // The yearly weekday mode takes its ordinal from monthlyThe, not from a yearly
                    // field, with the same last-of-month rule as the monthly mode.
                    return (int)d.DayOfWeek == rb.yearlyWeekDay % 7 && (nth == Math.Max(1, rb.monthlyThe) || (rb.monthlyThe >= 5 && lastOfMonth));
            }
            // An unknown recurrenceType has no occurrences, so createRfc5545Events scans the whole
            // window and returns an empty list.
            return false;
        }

        /// <summary>
        /// False when the slot start-end, or one of the occurrences, overlaps another event of the
        /// room (its own rows, event excludeId, don't count).
        /// </summary>
        private bool verifieSiPeutCreerEventDansSolutionTVTools(myViewBag v, int roomId, DateTime start, DateTime end, int excludeId, List<TVTRoomTVToolsEventRecurBDD> recurEvents)
        {
            TVToolsLocalDatabase db = v.myTVTHelper.TVT.tvtEVW;
            List<TVTRoomTVToolsEventRecurBDD> slots = new List<TVTRoomTVToolsEventRecurBDD>();
            // The slot itself is tested first, then each occurrence. The first overlap found
            // returns false.
            slots.Add(new TVTRoomTVToolsEventRecurBDD { StartDate = start, EndDate = end });
            if (recurEvents != null) slots.AddRange(recurEvents);
            foreach (TVTRoomTVToolsEventRecurBDD s in slots)
            {
                DateTime day = s.StartDate.Date;
                // This is the number of calendar days the slot touches, inclusive. For example,
                // 23:00 to 01:00 the next day gives 2.
                int days = (s.EndDate.Date - day).Days + 1;
                foreach (TVTRoomTVToolsEventBDD e in db.getTVTRoomTVToolsEventsSQL(roomId, "", 6, day, days))
                {
                    // The overlap test is strict, so a booking ending at 10:00 and one starting at
                    // 10:00 do not conflict.
                    if (e.compteur != excludeId && e.StartDate < s.EndDate && e.EndDate > s.StartDate)
                    {
                        AjouteDebug("verifieSiPeutCreerEventDansSolutionTVTools conflict with event " + e.compteur);
                        return false;
                    }
                }
                // This query starts one day before the slot's first day and is one day longer than
                // the event query.
                foreach (TVTRoomTVToolsEventRecurBDD e in db.getTVTRoomTVToolsEventsRecurSQL(roomId, 4, day.AddDays(-1), days + 1))
                {
                    // Occurrence rows of the excluded event are skipped by eventId, so an edited
                    // recurring event does not clash with its own old rows.
                    if (e.eventId != excludeId && e.StartDate < s.EndDate && e.EndDate > s.StartDate)
                    {
                        AjouteDebug("verifieSiPeutCreerEventDansSolutionTVTools conflict with occurrence of event " + e.eventId);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Mail about a booking that needs or got consent: a request waiting for consent goes to
        /// the booking configuration's report address, a decision (0 accepted, 2 refused,
        /// 3 changed) to the booking's author. Sent as a mail job (mySendMail).
        /// </summary>
        private Task prepareMailForConsent(myViewBag v, Room r, TVTRoomEventBDD ev, int status, bool modifEvent)
        {
            // The room is named by its signage name when set. With no Room it falls back to the
            // name stored on the request.
            string roomName = r == null ? ev.roomName : (r.signageName != "" ? r.signageName : r.name);
            // No culture is given, so "/" and ":" become the current culture's separators.
            string when = ev.StartDate.ToString("dd/MM/yyyy HH:mm") + " - " + ev.EndDate.ToString("dd/MM/yyyy HH:mm");
            string to;
            string subject;
            string body = "Bonjour,<br/>";
            if (status == STATUS_CREATE_EVENT_WAITING)
            {
                // With no booking element, the address is empty and the mail is skipped below.
                to = v.tvtBookingElt == null ? "" : v.tvtBookingElt.mailForReport;
                subject = (modifEvent ? "Modification" : "Demande") + " de réservation salle " + roomName;
                body += "La réservation de " + ev.author + " (" + ev.authorEmail + ") pour la salle " + roomName + "<br/>du " + when + ",<br/>Titre: " + ev.title + ",<br/>attend votre accord.<br/>";
            }
            else
            {
                // A request as read (reject paths) still holds its author's address packed in Param1.
                to = ev.authorEmail != "" ? ev.authorEmail : basicParametersClass.getArgument(ev.Param1, 14);
                // Any status other than 0 and 2 is reported as "modifiée".
                string decision = status == 0 ? "acceptée" : status == 2 ? "refusée" : "modifiée";
                subject = "Réservation salle " + roomName + " " + decision;
                body += "Votre réservation pour la salle " + roomName + "<br/>du " + when + ",<br/>Titre: " + ev.title + ",<br/>a été " + decision + ".<br/>";
            }
            // A missing address is logged and returns a completed task, not an error.
            if (string.IsNullOrEmpty(to))
            {
                AjouteDebug("prepareMailForConsent no address for status " + status);
                return Task.FromResult(0);
            }
            return mySendMail(v.myTVTHelper.TVToolsOptionsDir, to, subject, body, "", "");
        }

        /// <summary>
        /// A mail as a job file for the scheduler scanner, which sends it:
        /// prive\dotNET\TVTSchedulerScanner\jobs\mail_&lt;id&gt;.xml (command3 to, command1
        /// subject, command2 body, command4/command5 attachment file and name).
        /// </summary>
        private Task mySendMail(string optionsDir, string to, string subject, string body, string attachment, string attachmentName)
        {
            string id = Guid.NewGuid().ToString();
            // Guid.ToString() always has dashes, so the file name is the last group of 12 hex
            // characters, for example mail_<12 hex>.xml.
            string mailFile = optionsDir + "\\prive\\dotNET\\TVTSchedulerScanner\\jobs\\mail_" + id.Substring(id.LastIndexOf('-') + 1) + ".xml";
            // The job folders are created before the file is written.
            creeTousDirectory(mailFile);
            GeneralParams gp = new GeneralParams();
            gp.command3 = to;
            gp.command1 = subject;
            gp.command2 = body;
            gp.command4 = attachment;
            gp.command5 = attachmentName;
            // var7 is set to 1 on every mail job, as the confirmation and cancellation mails in
            // bookingSystem do.
            gp.var7 = 1;
            gp.write(mailFile);
            // The task is already complete when it returns. Sending happens later, outside this
            // call.
            return Task.FromResult(0);
        }

        /// <summary>
        /// Removes a booking: in the in-database calendar the event and its occurrences, in an
        /// outside calendar the event (myBookingModel); then the room's and site's marks and, in
        /// the database, the room's display file, as the booking service does.
        /// </summary>
        private async Task<TVTAwesomiumParams> deleteBookingEvent(myViewBag v, int roomId, string eventId, string reason, bool b1, bool b2)
        {
            TVTAwesomiumParams p = new TVTAwesomiumParams();
            int id;
            // In the in-database mode, eventId must be the numeric counter that
            // createTVTRoomEventBDDFromTVToolsEvent writes as text.
            bool inDatabase = v.tvtBookingElt != null && v.tvtBookingElt.mode == MODE_TVTOOLS_BDD;
            if (inDatabase && int.TryParse(eventId, out id))
            {
                // The occurrence rows are removed before the event row. Neither call's result is
                // checked, so command1 is "OK" once the id parses.
                v.myTVTHelper.TVT.tvtEVW.TVTRoomTVToolsEventRecurDeleteSQL(id, 1);
                v.myTVTHelper.TVT.tvtEVW.TVTRoomTVToolsEventDeleteSQL(id, "", 0);
                p.command1 = "OK";
            }
            else if (inDatabase || v.tvtBookingElt == null)
            {
                p.command1 = "Error: no event " + eventId;
            }
            else
            {
                // The model is created on first use and kept on v, so later calls with the same
                // bag reuse it.
                if (v.m == null) v.m = new myBookingModel(DateTime.Now, Path.GetFileNameWithoutExtension(v.tvtBookingElt.filename), localDir, 0, 0, 0, v.userEmail);
                p.command1 = await v.m.deleteEvent(roomId, eventId);
            }
            // Only the exact text "OK" from either path triggers the last-modified marks and the
            // file rebuild.
            if (p.command1 == "OK")
            {
                v.myTVTHelper.TVT.tvtEVW.RoomUpdateLastModifiedEventSQL(roomId);
                Batiment bat = getBatimentFromRoom(v, roomId);
                if (bat != null)
                {
                    v.myTVTHelper.TVT.tvtEVW.BatimentUpdateLastModifiedEventSQL(bat.id);
                    // bat was found through Rooms.Exists with this id, so Find returns the room
                    // here. Only the in-database mode rebuilds the display file.
                    if (inDatabase) genereBookingFile(v, v.tvtBookingElt, bat, bat.Rooms.Find(r => r.id == roomId), true);
                }
            }
            AjouteDebug("deleteBookingEvent room=" + roomId + " event=" + eventId + ": " + p.command1);
            return p;
        }

        /// <summary>
        /// An event of the signed-in user's outside calendar read back (myBookingModel) as a
        /// booking, its dates as bookingCreateEvent reads them; null when it is not found.
        /// </summary>
        private async Task<booking> bookingGetEvent(int mode, int roomId, string eventId, int v1)
        {
            myViewBag v = getViewBag(true);
            // Returns null when there is no session bag or no signed-in user, and again when no
            // booking element is set for that user.
            if (v == null || v.tvtUser == null) return null;
            setUserTELREVEXBookingElt(v);
            if (v.tvtBookingElt == null) return null;
            // A new model is built on each call and is not stored on v, unlike in
            // deleteBookingEvent.
            myBookingModel m = new myBookingModel(DateTime.Now, Path.GetFileNameWithoutExtension(v.tvtBookingElt.filename), localDir, 0, 0, 0, v.userEmail);
            TVTRoomEventBDD e = await m.getEvent(roomId, eventId);
            AjouteDebug("bookingGetEvent room=" + roomId + " event=" + eventId + (e == null ? ": not found" : ": " + e.title));
            if (e == null) return null;
            return new booking
            {
                roomId = roomId, eventId = eventId, title = e.title, description = e.description,
                startDate = e.StartDate.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture),
                endDate = e.EndDate.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture),
                attachment1 = e.attachment1, attachment2 = e.attachment2, attachment3 = e.attachment3,
                author = e.author, authorId = e.authorId, authorEmail = e.authorEmail, status = e.status
            };
        }

        /// <summary>Rebuilds a room's display file, as the booking service does.</summary>
        private void genereBookingFile(myViewBag v, TVTBookingElt t, Batiment bat, Room r, bool force)
        {
            bookingService(v).genereBookingFile(t, bat, r, force);
        }

        /// <summary>
        /// Rebuilds floor f's display file misc\booking\floor_&lt;id&gt;.xml from the rooms on it,
        /// as the booking service does for the floors of a room.
        /// </summary>
        private void refaitEvenementsFloor(myViewBag v, TVTBookingElt t, Batiment bat, Floor f)
        {
            bookingService(v).refaitEvenementsFloor(t, bat, f);
        }

        private bookingSystem bookingService(myViewBag v)
        {
            // A new booking service is built on each call, carrying only the helper of v.
            bookingSystem bs = new bookingSystem();
            bs.myTVTHelper = v.myTVTHelper;
            return bs;
        }
    }
}
