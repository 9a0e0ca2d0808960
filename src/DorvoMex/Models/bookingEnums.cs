namespace DorvoMex.Models
{
    // The values the booking actions (bookingCreateEvent, getConsentList) compare and store.

    /// <summary>Kinds of log written by bookingCreateEvent (as getUserLogsDetails names them).</summary>
    public enum logType { LOG_EVENT_CREATED = 30, LOG_EVENT_MODIFIED = 31 }

    /// <summary>Kinds of log written by getConsentList.</summary>
    public enum LOGS_ACTIONS { SET_EVENT_STATUS = 33, DELETE_EVENT_STATUS = 34, CLEAR_EVENT_STATUS = 35 }

    /// <summary>Bit of TVTUser.webAccessRights: the user may use the web access.</summary>
    public enum weaUserRights { WEB_ACCESS_CONNECTED_USER = 0 }

    /// <summary>Booking role, (webAccessval1 &amp; 0xF0) / 16: 1 and 2 book and consent alone, 3 books under consent, 4 only reads.</summary>
    public enum bookingRights { master = 1, admin = 2 }
    public enum tvtBookingUserType { USER_WEB_WITHOUT_BOOKING = 4 }

    /// <summary>Index of the administrator right in TVTUser.R.rights (userRights.RIGHT_ADMINISTRATOR).</summary>
    public enum enumRights { Admin = 41 }

    /// <summary>TVTBookingElt.mode of the in-database calendar.</summary>
    public enum bookingSource2 { roomeventTVTick = 6 }

    /// <summary>recurrenceType of an in-database event: 1 its own RFC 5545 recurrence (2 marks the booking service's copies of occurrences).</summary>
    public enum TVT_TVTOOLS_EVENT_TYPE { EVENT_TYPE_RFC5545 = 1 }
}
