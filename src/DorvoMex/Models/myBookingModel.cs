// Client of the outside calendars, for the booking configuration named bookingFilename (the
// company's bookingElt whose filename, without its extension, it is). Exchange and Office 365
// go through the booking service's own Exchange code (bookingSystem: creeEvent, deleteEventASync,
// getEventASync), over the Exchange Web Services stand-in here, with the booking service's
// default settings; its errors come back as the error. A configuration
// of Google, Requea or GRR (googleKey, requeaURL, grrURL) has no client in this code: an error
// says so. The in-database calendar (mode 6) does not come here.
using System;
using System.IO;
using System.Threading.Tasks;
using QuaviZo.booking;
using QuaviZo.Helper;
using QuaviZo.sources;

namespace DorvoMex.Models
{
    public class myBookingModel
    {
        public string bookingFilename;
        private bookingSystem bs = new bookingSystem { p = new TELREVEXBookingParam() };
        private TVTBookingElt be = null;

        public myBookingModel(DateTime dt, string bookingFilename, string localDir, int v1, int v2, int v3, string userEmail)
        {
            this.bookingFilename = bookingFilename;
            string errors = "";
            bool success = false;
            bs.myTVTHelper = new helper(localDir, "", "TELREVEXBooking", ref errors, ref success);
            if (!success) return;
            be = bs.myTVTHelper.TVT.tvtEVW.getTELREVEXRoomBookingElts(bs.myTVTHelper.TVT.myCompanyID, 0).Find(b => Path.GetFileNameWithoutExtension(b.filename) == bookingFilename);
            if (be == null) return;
            be.metArgument();
            be.Batiments = bs.myTVTHelper.TVT.tvtEVW.getBatimentSQL(be.idBElt, 0);
        }

        public myBookingModel(DateTime dt, string bookingFilename, string localDir, int v1, int v2, int v3, string userEmail, int v4, bool b1, bool b2, string s1)
            : this(dt, bookingFilename, localDir, v1, v2, v3, userEmail)
        {
        }

        /// <summary>Creates or changes the event in the outside calendar: "ID:&lt;id&gt;" on success, else the error.</summary>
        public async Task<string> verifieEvent(TVTRoomEventBDD e)
        {
            Batiment bat;
            Room room;
            string error = findRoom(e.roomId, out bat, out room);
            if (error != "") return error;
            bs.error = "";
            string id = await bs.creeEvent(be, bat, room, e);
            return id != "" ? "ID:" + id : "Error: " + (bs.error != "" ? bs.error : e.reason);
        }

        /// <summary>Deletes the event from the outside calendar: "OK", else the error.</summary>
        public async Task<string> deleteEvent(int roomId, string eventId)
        {
            Batiment bat;
            Room room;
            string error = findRoom(roomId, out bat, out room);
            if (error != "") return error;
            return await bs.deleteEventASync(be, bat, room, eventId) != "" ? "OK" : "Error: cannot delete event " + eventId;
        }

        /// <summary>The event read back from the outside calendar (author and status from its Param1), or null.</summary>
        public async Task<TVTRoomEventBDD> getEvent(int roomId, string eventId)
        {
            Batiment bat;
            Room room;
            if (findRoom(roomId, out bat, out room) != "") return null;
            return await bs.getEventASync(be, room, eventId);
        }

        /// <summary>The site and room roomId of the configuration: "" when found, else the error.</summary>
        private string findRoom(int roomId, out Batiment bat, out Room room)
        {
            bat = null;
            room = null;
            if (be == null) return "Error: no booking configuration " + bookingFilename;
            if (be.googleKey != "" || be.requeaURL != "" || be.grrURL != "") return "Error: no client for the outside calendar of " + bookingFilename + " (mode " + be.mode + ")";
            bat = be.Batiments.Find(b => b.Rooms != null && b.Rooms.Exists(r => r.id == roomId));
            if (bat == null) return "Error: no room " + roomId + " in " + bookingFilename;
            room = bat.Rooms.Find(r => r.id == roomId);
            room.metArgument();
            return "";
        }
    }
}
