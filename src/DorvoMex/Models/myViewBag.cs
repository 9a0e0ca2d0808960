using QuaviZo.Helper;
using QuaviZo.sources;

namespace DorvoMex.Models
{
    /// <summary>
    /// What an action works with, built by PreparationApiController.getViewBag: the settings'
    /// directories, the helper over the database and the signed-in user. The older (TVT, TVTools)
    /// and newer (TELREVEX, BraraLin) name of a pair are one value: a field and a property over it.
    /// </summary>
    public class myViewBag
    {
        public string userEmail = "";
        public string logasEmail = "";
        public helper myTVTHelper;
        public helper myTELREVEXHelper { get { return myTVTHelper; } set { myTVTHelper = value; } }
        public TVTUser tvtUser;
        public TVTUser telrevexUser { get { return tvtUser; } set { tvtUser = value; } }
        public TVTBookingElt tvtBookingElt;
        public TVTBookingElt telrevexBookingElt { get { return tvtBookingElt; } set { tvtBookingElt = value; } }
        public bool setTVTBookingElt;
        public bool setTELREVEXBookingElt { get { return setTVTBookingElt; } set { setTVTBookingElt = value; } }
        public string MediasDir = "";
        public string MediasURL = "";
        public string tvtslideDir = "";
        public string TVToolsDir = "";
        public string BraraLinDir { get { return TVToolsDir; } set { TVToolsDir = value; } }
        /// <summary>The outside-calendar client, made on first need (bookingCreateEvent, getConsentList, deleteBookingEvent).</summary>
        public myBookingModel m;
        public int databaseEmergencyId;
    }
}
