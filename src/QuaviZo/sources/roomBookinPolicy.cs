using System;
using System.Collections.Generic;

namespace QuaviZo.sources
{
    /// <summary>
    /// Booking policy of a room mailbox, read by bookingSystem.ShowCalendarConfig. groups holds
    /// the SMTP addresses of the BookInPolicy entries.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class roomBookinPolicy
    {
        public List<string> groups = new List<string>();
        public bool AllBookInPolicy = false;
        public int AutomateProcessing = 0;
        public int BookingWindowInDays = 0;
        public bool ForwardRequestsToDelegates = false;
        public int MaximumDurationInMinutes = 0;
    }

    /// <summary>
    /// A booking a room must make or extend on its next calendar pass (Room.addEv, Room.addEv1):
    /// duree minutes, ID of the appointment to extend.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class addEventClass
    {
        public string ID = "";
        public int duree = 0;
    }
}
