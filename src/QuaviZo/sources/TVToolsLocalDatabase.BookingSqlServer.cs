/*
 * Reads and writes the SQL Server booking tables through the shared readSQL and writeSQL helpers.
 * Each call gives a label and the SQL text, then for reads a lambda that builds one object from
 * the current row, and then the parameters as name/value pairs. The configuration, site and room
 * readers map columns by position under SELECT *, so they depend on the tables' column order; the
 * request and computer readers go by column name through intSQL, stringSQL and dateSQL.
 * getBatimentSQL fills each site's rooms with getRoomSQL. updateOrCreateTVTRoomEventsSQL looks a
 * request up by eventId through getTELREVEXRoomEventsSQL before it chooses between UPDATE and
 * insert.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace QuaviZo.sources
{
    /// <summary>
    /// SQL Server forms of the booking methods: configurations (bookingElt), sites (Site), rooms
    /// (Room), booking requests (RoomEvents), event recurrences (RoomTVToolsEventsRecur), and the
    /// player computers (Computers).
    /// </summary>
    public partial class TVToolsLocalDatabase
    {
        /// <summary>
        /// Twin of getTVTRoomBookingEltsCE: the booking configurations of the company by filename,
        /// without their sites.
        /// </summary>
        public List<TVTBookingElt> getTVTRoomBookingEltsSQL(int company_ID)
        {
            // Columns are read by position, from 0 idBElt to 22 Param5, so a column added or moved
            // in bookingElt shifts every later field. A NULL column leaves the field at the value
            // a new TVTBookingElt has.
            return readSQL("getTVTRoomBookingEltsSQL", "SELECT * FROM bookingElt WHERE (bookingElt.company_ID=@company_ID) ORDER BY bookingElt.filename;", Rd =>
            {
                TVTBookingElt d = new TVTBookingElt();
                if (!Rd.IsDBNull(0)) d.idBElt = Rd.GetInt32(0);
                if (!Rd.IsDBNull(1)) d.company_ID = Rd.GetInt32(1);
                if (!Rd.IsDBNull(2)) d.filename = Rd.GetString(2);
                if (!Rd.IsDBNull(3)) d.mode = Rd.GetInt32(3);
                if (!Rd.IsDBNull(4)) d.mode1 = Rd.GetInt32(4);
                if (!Rd.IsDBNull(5)) d.Description = Rd.GetString(5);
                if (!Rd.IsDBNull(6)) d.nbreJours = Rd.GetInt32(6);
                if (!Rd.IsDBNull(7)) d.nbreJours1 = Rd.GetInt32(7);
                if (!Rd.IsDBNull(8)) d.url = Rd.GetString(8);
                if (!Rd.IsDBNull(9)) d.user = Rd.GetString(9);
                if (!Rd.IsDBNull(10)) d.password = Rd.GetString(10);
                if (!Rd.IsDBNull(11)) d.logoID = Rd.GetInt32(11);
                if (!Rd.IsDBNull(12)) d.logo = Rd.GetString(12);
                if (!Rd.IsDBNull(13)) d.calendarNum = Rd.GetInt32(13);
                if (!Rd.IsDBNull(14)) d.TVTKeyID = Rd.GetString(14);
                if (!Rd.IsDBNull(15)) d.TVTKeyRoomListG = Rd.GetString(15);
                if (!Rd.IsDBNull(16)) d.Flags1 = Rd.GetInt32(16);
                if (!Rd.IsDBNull(17)) d.Flags2 = Rd.GetInt32(17);
                if (!Rd.IsDBNull(18)) d.Param1 = Rd.GetString(18);
                if (!Rd.IsDBNull(19)) d.Param2 = Rd.GetString(19);
                if (!Rd.IsDBNull(20)) d.Param3 = Rd.GetString(20);
                if (!Rd.IsDBNull(21)) d.Param4 = Rd.GetString(21);
                if (!Rd.IsDBNull(22)) d.Param5 = Rd.GetString(22);
                // One object is returned per row, and readSQL gathers them into the list in
                // filename order.
                return d;
            }, "@company_ID", company_ID);
        }

        /// <summary>
        /// Twin of getBatimentCE: the sites of the booking configuration by name, each with its
        /// rooms. mode is not used by the query.
        /// </summary>
        public List<Batiment> getBatimentSQL(int bookingElt, int mode)
        {
            // Site columns are mapped by position, from 0 id to 10 Param5; NULL columns keep the
            // Batiment defaults.
            List<Batiment> users = readSQL("getBatimentSQL", "SELECT * FROM Site WHERE (Site.bookingElt=@bookingElt) ORDER BY Site.name;", dr =>
            {
                Batiment user = new Batiment();
                if (!dr.IsDBNull(0)) user.id = dr.GetInt32(0);
                if (!dr.IsDBNull(1)) user.bookingElt = dr.GetInt32(1);
                if (!dr.IsDBNull(2)) user.name = dr.GetString(2);
                if (!dr.IsDBNull(3)) user.description = dr.GetString(3);
                if (!dr.IsDBNull(4)) user.Flags1 = dr.GetInt32(4);
                if (!dr.IsDBNull(5)) user.Flags2 = dr.GetInt32(5);
                if (!dr.IsDBNull(6)) user.Param1 = dr.GetString(6);
                if (!dr.IsDBNull(7)) user.Param2 = dr.GetString(7);
                if (!dr.IsDBNull(8)) user.Param3 = dr.GetString(8);
                if (!dr.IsDBNull(9)) user.Param4 = dr.GetString(9);
                if (!dr.IsDBNull(10)) user.Param5 = dr.GetString(10);
                return user;
            }, "@bookingElt", bookingElt);
            // One room query runs per site once the site list is read, so a configuration with 3
            // sites costs 4 queries in all. Each site's Rooms is replaced, not merged.
            for (int r = 0; r < users.Count; r++) users[r].Rooms = getRoomSQL(users[r].id);
            return users;
        }

        /// <summary>
        /// Twin of getRoomCE: the rooms of the site by name.
        /// </summary>
        public List<Room> getRoomSQL(int site)
        {
            // Room columns are mapped by position, from 0 id to 20 Param5, with the same
            // dependence on column order as the site and configuration readers.
            return readSQL("getRoomSQL", "SELECT * FROM Room WHERE (Room.site=@site) ORDER BY Room.name;", dr =>
            {
                Room Room = new Room();
                if (!dr.IsDBNull(0)) Room.id = dr.GetInt32(0);
                if (!dr.IsDBNull(1)) Room.site = dr.GetInt32(1);
                if (!dr.IsDBNull(2)) Room.name = dr.GetString(2);
                if (!dr.IsDBNull(3)) Room.description = dr.GetString(3);
                if (!dr.IsDBNull(4)) Room.calendarName = dr.GetString(4);
                if (!dr.IsDBNull(5)) Room.calendarId = dr.GetString(5);
                if (!dr.IsDBNull(6)) Room.user = dr.GetString(6);
                if (!dr.IsDBNull(7)) Room.password = dr.GetString(7);
                if (!dr.IsDBNull(8)) Room.type = dr.GetInt32(8);
                if (!dr.IsDBNull(9)) Room.capacity = dr.GetInt32(9);
                if (!dr.IsDBNull(10)) Room.Flags1 = dr.GetInt32(10);
                if (!dr.IsDBNull(11)) Room.Flags2 = dr.GetInt32(11);
                if (!dr.IsDBNull(12)) Room.logoID = dr.GetInt32(12);
                if (!dr.IsDBNull(13)) Room.logo = dr.GetString(13);
                if (!dr.IsDBNull(14)) Room.mid = dr.GetInt32(14);
                if (!dr.IsDBNull(15)) Room.order = dr.GetInt32(15);
                if (!dr.IsDBNull(16)) Room.Param1 = dr.GetString(16);
                if (!dr.IsDBNull(17)) Room.Param2 = dr.GetString(17);
                if (!dr.IsDBNull(18)) Room.Param3 = dr.GetString(18);
                if (!dr.IsDBNull(19)) Room.Param4 = dr.GetString(19);
                if (!dr.IsDBNull(20)) Room.Param5 = dr.GetString(20);
                return Room;
            }, "@site", site);
        }

        /// <summary>
        /// Marks the room as having a booking changed now.
        /// </summary>
        public void RoomUpdateLastModifiedEventSQL(int id)
        {
            // DateTime.Now is read from this process's clock in local time, not from the database
            // server. The row is matched by compteur, so an unknown id updates nothing.
            writeSQL("RoomUpdateLastModifiedEventSQL", "UPDATE Room SET Room.[lastModifiedEvent]=@dt WHERE (Room.compteur=@id);", false, "@dt", DateTime.Now, "@id", id);
        }

        /// <summary>
        /// Marks the site as having a booking changed now.
        /// </summary>
        public void BatimentUpdateLastModifiedEventSQL(int id)
        {
            // Same clock and the same compteur match as RoomUpdateLastModifiedEventSQL, applied to
            // the Site table.
            writeSQL("BatimentUpdateLastModifiedEventSQL", "UPDATE Site SET Site.[lastModifiedEvent]=@dt WHERE (Site.compteur=@id);", false, "@dt", DateTime.Now, "@id", id);
        }

        /// <summary>
        /// Stores whether the room is occupied (1) or not (0).
        /// </summary>
        public void RoomUpdateOccupiedSQL(int id, bool occupied)
        {
            writeSQL("RoomUpdateOccupiedSQL", "UPDATE Room SET Room.[occupied]=@occupied WHERE (Room.compteur=@id);", false, "@occupied", occupied ? 1 : 0, "@id", id);
        }

        //************************************** booking requests (RoomEvents) *******************************************

        // Same modes as getTVTRoomTVToolsEventsSQL: 0 compteur, 1 roomId, 2 eventId, 3 bookingId.
        private static string roomEventsWhere(int mode)
        {
            // Any mode outside 1 to 3, such as 0 or -1, falls through to the compteur match below.
            // Mode 2 is the only form that uses @eventId instead of @id.
            switch (mode)
            {
                case 1: return " WHERE (RoomEvents.roomId=@id)";
                case 2: return " WHERE (RoomEvents.eventId=@eventId)";
                case 3: return " WHERE (RoomEvents.bookingId=@id)";
            }
            return " WHERE (RoomEvents.compteur=@id)";
        }

        /// <summary>
        /// The requests chosen by mode (0 compteur, 1 roomId, 2 eventId, 3 bookingId), by start
        /// date.
        /// </summary>
        public List<TVTRoomEventBDD> getTELREVEXRoomEventsSQL(int id, string eventId, int mode)
        {
            // Both @id and @eventId are passed on every call, although the WHERE text names only
            // one of them. Callers of mode 2 can pass 0 for id, and the other modes ignore the
            // eventId given.
            return readSQL("getTELREVEXRoomEventsSQL", "SELECT * FROM RoomEvents" + roomEventsWhere(mode) + " ORDER BY RoomEvents.StartDate;", r =>
            {
                TVTRoomEventBDD e = new TVTRoomEventBDD();
                // These readers look columns up by name, so the order of columns in RoomEvents
                // does not matter here, unlike in the positional readers above.
                e.compteur = intSQL(r, "compteur");
                e.roomId = intSQL(r, "roomId");
                e.eventId = stringSQL(r, "eventId");
                e.status = intSQL(r, "status");
                e.author = stringSQL(r, "author");
                e.authorId = intSQL(r, "authorId");
                e.StartDate = dateSQL(r, "StartDate");
                e.EndDate = dateSQL(r, "EndDate");
                e.CreatedDate = dateSQL(r, "CreatedDate");
                e.lastModifiedDate = dateSQL(r, "lastModifiedDate");
                e.lastModifiedBy = stringSQL(r, "lastModifiedBy");
                e.lastModifiedId = intSQL(r, "lastModifiedId");
                e.Param1 = stringSQL(r, "Param1");
                e.Param2 = stringSQL(r, "Param2");
                e.Param3 = stringSQL(r, "Param3");
                e.Param4 = stringSQL(r, "Param4");
                e.Param5 = stringSQL(r, "Param5");
                e.bookingId = intSQL(r, "bookingId");
                e.siteId = intSQL(r, "siteId");
                e.siteName = stringSQL(r, "siteName");
                e.roomName = stringSQL(r, "roomName");
                return e;
            }, "@id", id, "@eventId", eventId);
        }

        /// <summary>
        /// Updates the request of the same eventId (its compteur is written into ev), or inserts
        /// ev as a new one with TVTRoomEventAddSQL. Param1 is rebuilt first (faitArgument): the
        /// readers take status, author and consent from it (putArgument).
        /// </summary>
        public void updateOrCreateTVTRoomEventsSQL(TVTRoomEventBDD ev)
        {
            // Because Param1 is rebuilt before the lookup, both the insert path and the UPDATE
            // below store the fresh Param1.
            ev.faitArgument();
            // Mode 2 matches on eventId only, and the 0 id is unused. If several rows share the
            // eventId, only the first by StartDate, l[0], is updated; the others stay as they are.
            List<TVTRoomEventBDD> l = getTELREVEXRoomEventsSQL(0, ev.eventId, 2);
            if (l.Count == 0)
            {
                // No match means a new request, so the insert is left to TVTRoomEventAddSQL and
                // nothing below runs.
                TVTRoomEventAddSQL(ev);
                return;
            }
            // The stored compteur is copied into ev, so the caller's object names the row just
            // updated; the same value is the key of the WHERE.
            ev.compteur = l[0].compteur;
            // Every column except compteur and eventId is overwritten from ev, CreatedDate
            // included. ev must therefore carry every value that is to be kept, not only the
            // changed ones.
            writeSQL("updateOrCreateTVTRoomEventsSQL", "UPDATE RoomEvents SET [bookingId]=@bookingId,[siteId]=@siteId,[roomId]=@roomId,[status]=@status,[author]=@author,[authorId]=@authorId,[StartDate]=@StartDate,[EndDate]=@EndDate,[CreatedDate]=@CreatedDate,[lastModifiedDate]=@lastModifiedDate,[lastModifiedBy]=@lastModifiedBy,[lastModifiedId]=@lastModifiedId,[siteName]=@siteName,[roomName]=@roomName,[Param1]=@Param1,[Param2]=@Param2,[Param3]=@Param3,[Param4]=@Param4,[Param5]=@Param5 WHERE (RoomEvents.compteur=@compteur);", false,
                "@bookingId", ev.bookingId, "@siteId", ev.siteId, "@roomId", ev.roomId, "@status", ev.status, "@author", ev.author, "@authorId", ev.authorId,
                "@StartDate", ev.StartDate, "@EndDate", ev.EndDate, "@CreatedDate", ev.CreatedDate, "@lastModifiedDate", ev.lastModifiedDate, "@lastModifiedBy", ev.lastModifiedBy,
                "@lastModifiedId", ev.lastModifiedId, "@siteName", ev.siteName, "@roomName", ev.roomName, "@Param1", ev.Param1, "@Param2", ev.Param2, "@Param3", ev.Param3,
                "@Param4", ev.Param4, "@Param5", ev.Param5, "@compteur", ev.compteur);
        }

        /// <summary>
        /// Deletes requests by bookingId (mode 1), by eventId (mode 2) or by compteur (other
        /// modes), as TVTRoomTVToolsEventDeleteSQL does for the events.
        /// </summary>
        public void TVTRoomEventDeleteSQL(int id, string eventId, int mode)
        {
            // The numbering differs from roomEventsWhere: here mode 1 is bookingId, there it is
            // roomId. Mode 0, and every mode other than 1 or 2, deletes one row by compteur.
            string where = " WHERE (RoomEvents.compteur=@id);";
            if (mode == 1) where = " WHERE (RoomEvents.bookingId=@id);";
            if (mode == 2) where = " WHERE (RoomEvents.eventId=@eventId);";
            // @eventId is passed even when the WHERE uses @id, as in the readers.
            writeSQL("TVTRoomEventDeleteSQL", "DELETE FROM RoomEvents" + where, false, "@id", id, "@eventId", eventId);
        }

        /// <summary>
        /// Deletes the recurrences of the event id (mode 1), or the recurrence whose compteur is
        /// id (other modes).
        /// </summary>
        public void TVTRoomTVToolsEventRecurDeleteSQL(int id, int mode)
        {
            // In mode 1 the int id is compared with the eventId column of the recurrence table.
            string where = mode == 1 ? " WHERE (RoomTVToolsEventsRecur.eventId=@id);" : " WHERE (RoomTVToolsEventsRecur.compteur=@id);";
            writeSQL("TVTRoomTVToolsEventRecurDeleteSQL", "DELETE FROM RoomTVToolsEventsRecur" + where, false, "@id", id);
        }

        //************************************** computers *******************************************

        /// <summary>
        /// The player computers by name: all of them, or the one whose compteur is id when id is
        /// not 0, or those named name when name is not empty. mode is not used by the query.
        /// </summary>
        public List<TVTComputer> getTELREVEXComputersSQL(int id, string name, int mode)
        {
            // The 1=1 opens the filter so that each optional condition can be appended with AND,
            // and the closing parenthesis comes after them. For id 5 and an empty name the text
            // becomes SELECT * FROM Computers WHERE (1=1 AND Computers.compteur=@id) ORDER BY
            // Computers.PCName; with id 0 and an empty name every computer is returned.
            string request = "SELECT * FROM Computers WHERE (1=1";
            if (id != 0) request += " AND Computers.compteur=@id";
            if (!string.IsNullOrEmpty(name)) request += " AND Computers.PCName=@name";
            // Both @id and @name are given even when their condition was not appended; the unused
            // one is simply never referenced by the text.
            return readSQL("getTELREVEXComputersSQL", request + ") ORDER BY Computers.PCName;", r =>
            {
                TVTComputer c = new TVTComputer();
                // All fields, dates included, come through the name-based helpers, so the column
                // order in Computers does not matter.
                c.compteur = intSQL(r, "compteur");
                c.company_ID = intSQL(r, "company_ID");
                c.PCName = stringSQL(r, "PCName");
                c.type = intSQL(r, "type");
                c.machineCode = stringSQL(r, "machineCode");
                c.MAC = stringSQL(r, "MAC");
                c.Level = intSQL(r, "Level");
                c.Param1 = stringSQL(r, "Param1");
                c.Param2 = stringSQL(r, "Param2");
                c.Param3 = stringSQL(r, "Param3");
                c.Param4 = stringSQL(r, "Param4");
                c.Param5 = stringSQL(r, "Param5");
                c.lastModified = dateSQL(r, "lastModified");
                c.compteurEVW = intSQL(r, "compteurEVW");
                c.dateCommande = dateSQL(r, "dateCommande");
                c.dateFinGarantie = dateSQL(r, "dateFinGarantie");
                c.numeroSerie = stringSQL(r, "numeroSerie");
                c.numeroCommande = stringSQL(r, "numeroCommande");
                c.site = stringSQL(r, "site");
                c.state = intSQL(r, "state");
                return c;
            }, "@id", id, "@name", name);
        }
    }
}
