using System;

namespace QuaviZo.sources
{
    /// <summary>
    /// A booking request waiting for consent, as getConsentList returns it (bookingDatas2.products).
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class PEvents2
    {
        public string id = "";
        public string title = "";
        public int roomId = 0;
        public string roomName = "";
        public int siteId = 0;
        public string siteName = "";
        public int status = 0;
        public string author = "";
        public int linked = 0;
        public int requestId = 0;
        public DateTime _StartDate = new DateTime(1900, 1, 1);
        public DateTime _EndDate = new DateTime(1900, 1, 1);
    }

    /// <summary>
    /// Item of bookingDatas.products; no member of it is read.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class Product
    {
    }

    /// <summary>
    /// Data of a room in bookingRoom.roomDatas; no member of it is read.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class RoomDatas
    {
    }
}
