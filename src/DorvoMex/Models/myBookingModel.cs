// Plain stand-in for the client of the outside calendars (Exchange, Office 365, Google, ... as a
// booking configuration's mode names them): those servers can't be had here, so verifieEvent
// answers an error and never an "ID:". The in-database calendar (mode 6) does not come here.
using System;
using System.Threading.Tasks;
using QuaviZo.sources;

namespace DorvoMex.Models
{
    public class myBookingModel
    {
        public DateTime created;
        public string bookingFilename;
        public string localDir;
        public string userEmail;

        public myBookingModel(DateTime dt, string bookingFilename, string localDir, int v1, int v2, int v3, string userEmail)
        {
            created = dt;
            this.bookingFilename = bookingFilename;
            this.localDir = localDir;
            this.userEmail = userEmail;
        }

        public myBookingModel(DateTime dt, string bookingFilename, string localDir, int v1, int v2, int v3, string userEmail, int v4, bool b1, bool b2, string s1)
            : this(dt, bookingFilename, localDir, v1, v2, v3, userEmail)
        {
        }

        /// <summary>Creates or changes the event in the outside calendar: "ID:&lt;id&gt;" on success.</summary>
        public Task<string> verifieEvent(TVTRoomEventBDD e)
        {
            return Task.FromResult("Error: the outside calendar of " + bookingFilename + " can't be reached");
        }
    }
}
