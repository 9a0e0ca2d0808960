/*
 * Compares two room records field by field and reports where they disagree. The booleans are
 * checked in groups: the five equipment flags share the name "equipment", and parfs with parfsNot
 * share "parfs".
 */
using System;

namespace QuaviZo.sources
{
    /// <summary>
    /// Client view of a Room in a booking file (TVTBooking.TVTRoomInfos), built by Room.copieRI.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTRoomInfo
    {
        public int id = 0;
        public int idBElt = 0;
        public string name = "";
        public string signage_name = "";
        public string calendarId = "";
        public int capacity = 0;
        public string nearRooms = "";
        public string description = "";
        public int flags = 0;
        public string logo = "";
        public int logoID = 0;
        public string floorPlanMask = "";
        public string bookinPolicyGroupList = "";
        public string roomEmail = "";
        public string IPX800 = "";
        public bool Computer = false;
        public bool IWhiteboard = false;
        public bool Screen = false;
        public bool projector = false;
        public bool visio = false;
        public bool codeConfirmation = false;
        public bool occupancy = false;
        public bool parfs = false;
        public bool parfsNot = false;

        /// <summary>
        /// True when every field is equal. On the first difference the field name is appended to
        /// cause.
        /// </summary>
        public bool compare(TVTRoomInfo r, ref string cause)
        {
            // c stays empty only if every check passes. The else-if chain stops at the first
            // difference, so only one name is reported: a record differing in name and capacity
            // yields "name".
            string c = "";
            // String fields are compared by value with ==, so "Room" and "room" differ, and so do
            // a null field and "".
            if (id != r.id) c = "id";
            else if (idBElt != r.idBElt) c = "idBElt";
            else if (name != r.name) c = "name";
            else if (signage_name != r.signage_name) c = "signage_name";
            else if (calendarId != r.calendarId) c = "calendarId";
            else if (capacity != r.capacity) c = "capacity";
            else if (nearRooms != r.nearRooms) c = "nearRooms";
            else if (description != r.description) c = "description";
            else if (flags != r.flags) c = "flags";
            else if (logo != r.logo) c = "logo";
            else if (logoID != r.logoID) c = "logoID";
            else if (floorPlanMask != r.floorPlanMask) c = "floorPlanMask";
            else if (bookinPolicyGroupList != r.bookinPolicyGroupList) c = "bookinPolicyGroupList";
            else if (roomEmail != r.roomEmail) c = "roomEmail";
            else if (IPX800 != r.IPX800) c = "IPX800";
            else if (Computer != r.Computer || IWhiteboard != r.IWhiteboard || Screen != r.Screen || projector != r.projector || visio != r.visio) c = "equipment";
            else if (codeConfirmation != r.codeConfirmation) c = "codeConfirmation";
            else if (occupancy != r.occupancy) c = "occupancy";
            else if (parfs != r.parfs || parfsNot != r.parfsNot) c = "parfs";
            if (c == "") return true;
            // cause is appended to, not replaced, so one string can gather the results of several
            // compare calls. Starting from "", a capacity difference gives "TVTRoomInfo capacity
            // differs ", whose trailing space separates it from the next entry.
            cause += "TVTRoomInfo " + c + " differs ";
            return false;
        }
    }
}
