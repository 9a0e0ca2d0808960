using System;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    /// <summary>
    /// One calendar event of a room as the screens show it (TVTBooking.TVTRoomEvents). The
    /// booking code fills it from an Exchange appointment (bookingSystem.getAppointments2) or from
    /// a stored event (bookingSystem.getTVTRoomEvent). start_time and end_time hold the same
    /// times as startTime and endTime, written "yyyy-MM-dd HH:mm:ss".
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTRoomEvent
    {
        public int id = 0;               // id of the room
        public string idEvent = "";      // id of the event in its calendar
        public string name = "";
        public string description = "";
        public DateTime startTime = new DateTime(1900, 1, 1);
        public DateTime endTime = new DateTime(1900, 1, 1);
        public string start_time = "";
        public string end_time = "";
        public string room_name = "";
        public string signage_name = "";
        public string author = "";
        public string authorMail = "";
        public int authorId = 0;
        public string realAuthor = "";
        public string participants = "";
        public string location = "";
        public string categories = "";
        public string confCode = "";
        public string colorID = "";
        public int status = 0;
        public int synchro = 0;
        public int linked = 0;
        public int doNotShow = 0;
        public string exception = "";
        public string extented = "";     // Param1 of the event, as stored in its extended property
        public string recurrence = "";
        public int recurrenceType = 0;   // 1 series master, 2 occurrence, 3 exception
        public string recurringEventId = "";
        public string attachment1 = "";
        public string attachment2 = "";
        public string attachment3 = "";
        public string attName1 = "";
        public string attName2 = "";
        public string attName3 = "";
        /// <summary>
        /// Work mark of the room synchronisation (1 or 2: side the copy comes from, 0: matched).
        /// </summary>
        [XmlIgnore]
        public int flag = 0;

        public TVTRoomEvent copie()
        {
            return (TVTRoomEvent)MemberwiseClone();
        }

        /// <summary>
        /// True when every saved field is equal (flag is not saved and not compared). On the first
        /// difference the field name is appended to cause.
        /// </summary>
        public bool compare(TVTRoomEvent e, ref string cause)
        {
            string c = "";
            if (id != e.id) c = "id";
            else if (idEvent != e.idEvent) c = "idEvent";
            else if (name != e.name) c = "name";
            else if (description != e.description) c = "description";
            else if (startTime != e.startTime) c = "startTime";
            else if (endTime != e.endTime) c = "endTime";
            else if (start_time != e.start_time) c = "start_time";
            else if (end_time != e.end_time) c = "end_time";
            else if (room_name != e.room_name) c = "room_name";
            else if (signage_name != e.signage_name) c = "signage_name";
            else if (author != e.author) c = "author";
            else if (authorMail != e.authorMail) c = "authorMail";
            else if (authorId != e.authorId) c = "authorId";
            else if (realAuthor != e.realAuthor) c = "realAuthor";
            else if (participants != e.participants) c = "participants";
            else if (location != e.location) c = "location";
            else if (categories != e.categories) c = "categories";
            else if (confCode != e.confCode) c = "confCode";
            else if (colorID != e.colorID) c = "colorID";
            else if (status != e.status) c = "status";
            else if (synchro != e.synchro) c = "synchro";
            else if (linked != e.linked) c = "linked";
            else if (doNotShow != e.doNotShow) c = "doNotShow";
            else if (exception != e.exception) c = "exception";
            else if (extented != e.extented) c = "extented";
            else if (recurrence != e.recurrence) c = "recurrence";
            else if (recurrenceType != e.recurrenceType) c = "recurrenceType";
            else if (recurringEventId != e.recurringEventId) c = "recurringEventId";
            else if (attachment1 != e.attachment1 || attachment2 != e.attachment2 || attachment3 != e.attachment3) c = "attachment";
            else if (attName1 != e.attName1 || attName2 != e.attName2 || attName3 != e.attName3) c = "attName";
            if (c == "") return true;
            cause += "TVTRoomEvent " + c + " differs ";
            return false;
        }
    }
}
