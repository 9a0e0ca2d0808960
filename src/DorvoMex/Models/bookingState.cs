/*
 * A bookingState holds a list of per-room bookingRoomState entries plus its own id, timestamp
 * string and sensors flag.
 */
using System.Collections.Generic;
using System.Web;

namespace DorvoMex.Models
{
    public class bookingRoomState
    {
        public int id { get; set; }
        public bool occupied { get; set; }
        public string lastModified { get; set; }
        public string name { get; set; }
        public int  ledState { get; set; }
        public int  motionState { get; set; }
        public string infos { get; set; }

        /// <summary>
        /// Only ledState, motionState and infos are set here. id and occupied stay 0 and false, and
        /// name and lastModified stay null.
        /// </summary>
        public bookingRoomState()
        {
            ledState = 0;
            motionState = 0;
            infos = "";
        }

    }

    public class bookingState
    {
        public List<bookingRoomState> states { get; set; }
        public int id { get; set; }
        public string lastModified { get; set; }
        public bool sensors { get; set; }

        /// <summary>
        /// Only the list is created; lastModified stays null and sensors stays false.
        /// </summary>
        public bookingState()
        {
            states = new List<bookingRoomState>();
        }
    }
}
