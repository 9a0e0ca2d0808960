using System;
using System.Collections.Generic;
using System.IO;
using QuaviZo.Helper;
using QuaviZo.sources;

namespace QuaviZo.booking
{
    /// <summary>
    /// The fields of the booking service and the members its parts share: the logs, the bit test
    /// and the in-database (TVTools) side of the rooms' events.
    /// </summary>
    public partial class bookingSystem
    {
        public TELREVEXBookingParam p = null;
        public helper myTVTHelper = null;
        /// <summary>The same helper as myTVTHelper.</summary>
        public helper myTELREVEXHelper { get { return myTVTHelper; } set { myTVTHelper = value; } }
        public string error = "";

        /// <summary>
        /// Log lines go beside the helper's own log (its localDir): TELREVEXBooking.txt, the room
        /// synchronisation to TELREVEXBookingSynchro.txt, the sensor actions of a building to
        /// TELREVEXBookingCleode_&lt;building id&gt;.txt. A failure to log is swallowed.
        /// </summary>
        public void AjouteDebug(string mes)
        {
            ajouteLigne("TELREVEXBooking", mes);
        }

        public void AjouteDebugSynchro(string mes)
        {
            ajouteLigne("TELREVEXBookingSynchro", mes);
        }

        public void AjouteDebugCleode(int idBat, string mes)
        {
            ajouteLigne("TELREVEXBookingCleode_" + idBat, mes);
        }

        private void ajouteLigne(string logname, string mes)
        {
            try
            {
                singletonForTVT.Instance.log.WriteLine(myTVTHelper.localDir + @"\" + logname + ".txt", mes);
            }
            catch { }
        }

        /// <summary>numByte is a bit index: val 6 gives true for 1 and 2, false for 0.</summary>
        public bool getBitFromValue(int val, int numByte)
        {
            return (val & (1 << numByte)) != 0;
        }

        /// <summary>
        /// Encrypts the building's device settings written into a booking file, with the helper's
        /// own cipher.
        /// </summary>
        private string encryptStringAndroid(string source)
        {
            return myTVTHelper.Encrypt(source);
        }

        /// <summary>
        /// Screen view of a stored event of room r. Stored times are server local time; with a
        /// building time zone (tzi, lo = the local zone) they are shown in the building's zone, as
        /// getAppointments2 does for Exchange appointments.
        /// </summary>
        private TVTRoomEvent getTVTRoomEvent(Room r, TVTRoomTVToolsEventBDD ev, bool gestionCancel, bool gestionEmailExt, TimeZoneInfo tzi, TimeZoneInfo lo)
        {
            TVTRoomEvent e = new TVTRoomEvent();
            e.id = r.id;
            e.idEvent = ev.compteur.ToString();
            e.room_name = r.name;
            e.signage_name = r.signageName != "" ? r.signageName : r.name;
            e.name = ev.title;
            e.description = ev.description;
            e.startTime = ev.StartDate;
            e.endTime = ev.EndDate;
            if (tzi != null && lo != null)
            {
                e.startTime = TimeZoneInfo.ConvertTimeFromUtc(TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(e.startTime, DateTimeKind.Unspecified), lo), tzi);
                e.endTime = TimeZoneInfo.ConvertTimeFromUtc(TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(e.endTime, DateTimeKind.Unspecified), lo), tzi);
            }
            e.start_time = e.startTime.ToString("yyyy-MM-dd HH:mm:ss");
            e.end_time = e.endTime.ToString("yyyy-MM-dd HH:mm:ss");
            e.author = ev.author;
            e.authorMail = ev.authorMail;
            e.authorId = ev.authorId;
            e.participants = ev.participants;
            e.location = ev.location;
            e.categories = ev.categories;
            e.confCode = ev.confCode != 0 ? ev.confCode.ToString() : "";
            e.colorID = ev.colorID;
            e.status = ev.status;
            e.synchro = ev.synchro;
            e.linked = ev.linked;
            e.doNotShow = ev.doNotShow;
            e.exception = ev.exception;
            e.recurrence = ev.recurrence;
            e.recurrenceType = ev.recurrenceType;
            e.recurringEventId = ev.recurringEventId != 0 ? ev.recurringEventId.ToString() : "";
            e.attachment1 = ev.attachment1;
            e.attachment2 = ev.attachment2;
            e.attachment3 = ev.attachment3;
            return e;
        }

        /// <summary>
        /// Rebuilds the booking file of every floor room r stands on (Room.floorID or floorIDrf):
        /// misc\booking\floor_&lt;floor id&gt;.xml, with the infos and the events of all the rooms
        /// of that floor, each room's own file being rebuilt first (only written when it changed).
        /// </summary>
        private void refaitEvenementsFloorsTVTools(TVTBookingElt t, Batiment bat, Room r)
        {
            try
            {
                r.metArgument();
                if (bat.Floors == null) return;
                foreach (Floor f in bat.Floors)
                {
                    if (!estSurEtage(r, f.id)) continue;
                    AjouteDebug("refaitEvenementsFloorsTVTools floor=" + f.name + " room=" + r.name);
                    refaitEvenementsFloor(t, bat, f);
                }
            }
            catch (Exception e)
            {
                AjouteDebug("refaitEvenementsFloorsTVTools Exception: " + e.Message);
            }
        }

        /// <summary>Rebuilds floor f's display file from the rooms on it.</summary>
        internal void refaitEvenementsFloor(TVTBookingElt t, Batiment bat, Floor f)
        {
            TVTBooking booking = new TVTBooking();
            booking.logo = t.logo;
            booking.flags = t.flags;
            booking.calendarNum = t.calendarNum;
            foreach (Room ro in bat.Rooms)
            {
                ro.metArgument();
                if (!estSurEtage(ro, f.id)) continue;
                t.b = null;
                genereBookingFile(t, bat, ro, false);
                booking.TVTRoomInfos.Add(ro.copieRI(0));
                if (t.b != null)
                {
                    booking.startDate = t.b.startDate;
                    booking.endDate = t.b.endDate;
                    booking.TVTRoomEvents.AddRange(t.b.TVTRoomEvents);
                }
            }
            string floorFile = myTVTHelper.TVT.TVToolsDir + "\\misc\\booking\\floor_" + f.id + ".xml";
            myTVTHelper.TVT.creeTousDirectory(floorFile);
            booking.write(floorFile);
            f.lastModified = DateTime.Now;
            f.lastSaved = f.lastModified;
        }

        private bool estSurEtage(Room r, int floorId)
        {
            if (r.floorID == floorId) return true;
            return r.floorIDrf != null && r.floorIDrf.Exists(rf => rf.id == floorId);
        }

        /// <summary>Marks room roomId of Be as to be told that its booking file changed.</summary>
        private void avertirRoom(TVTBookingElt Be, int roomId)
        {
            if (Be.avertirID == null) Be.avertirID = new List<int>();
            if (!Be.avertirID.Contains(roomId)) Be.avertirID.Add(roomId);
        }

        /// <summary>
        /// Records a confirmation code entered for room roomId in
        /// dir\misc\booking\confirmations_&lt;roomId&gt;.xml.
        /// </summary>
        private void ajouteConfirmation(int roomId, string code, string dir)
        {
            try
            {
                string fn = dir + "\\misc\\booking\\confirmations_" + roomId + ".xml";
                TVTBookingConfirmations c = null;
                if (File.Exists(fn)) c = new TVTBookingConfirmations().load(fn);
                if (c == null) c = new TVTBookingConfirmations();
                TVTBookingConfirmation e = new TVTBookingConfirmation();
                e.dt = DateTime.Now;
                e.id = code;
                e.confirmed = true;
                c.Elts.Add(e);
                myTVTHelper.TVT.creeTousDirectory(fn);
                c.write(fn);
            }
            catch (Exception ex)
            {
                AjouteDebug("ajouteConfirmation Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Names of two twin events of a synchronised pair: equal, or one is the other behind a
        /// "... : " prefix (the approval request title of a special pair).
        /// </summary>
        private bool compareName(string n1, string n2)
        {
            if (n1 == null || n2 == null) return n1 == n2;
            return n1 == n2 || n1.EndsWith(": " + n2) || n2.EndsWith(": " + n1);
        }

        /// <summary>
        /// False when e1 or e2 is an event that a room command changed (its id is in the actions
        /// log, handleActionsLogElt): the synchronisation leaves it to that change.
        /// </summary>
        private bool handleActionsLogEltInSynchroBoolingElt(TVTRoomEvent e1, TVTRoomEvent e2, TELREVEXActionLog al)
        {
            if (al == null || al.BElts == null) return true;
            foreach (TELREVEXActionLogElt a in al.BElts)
            {
                if (e1 != null && a.eventId == e1.idEvent) return false;
                if (e2 != null && a.eventId == e2.idEvent) return false;
            }
            return true;
        }

        /// <summary>
        /// A room with a presence sensor (flags bit 0) is released when nobody moved in it during
        /// the first bat.cleodeLiberation minutes of the booking that started at startTime.
        /// </summary>
        private bool regardeSiDoitLibererSalle(Room r, Batiment bat, DateTime startTime, ref bool modeAnonymous)
        {
            if (!getBitFromValue(r.flags, 0) || bat.cleodeLiberation <= 0) return false;
            if (DateTime.Now < startTime.AddMinutes(bat.cleodeLiberation)) return false;
            return r.lastMoveDt == null || r.lastMoveDt.Value < startTime;
        }
    }
}
