using System;

namespace QuaviZo.sources
{
    /// <summary>
    /// Floor of a building (Batiment.Floors). lastModified is when its events were last rebuilt,
    /// compared with the rooms' lastModifiedEvent to know whether they must be rebuilt again.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class Floor
    {
        public int id = 0;
        public string name = "";
        public DateTime lastModified = new DateTime(1900, 1, 1);
        public DateTime lastSaved = new DateTime(1900, 1, 1);
    }

    /// <summary>
    /// The floors of a booking file (TVTBooking.floors) are the building's floors.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTFloor : Floor
    {
    }

    /// <summary>
    /// One floor of a room and the room's order on it, unpacked from Room.Param1 key 10 ("id-order").
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class RoomFloor
    {
        public int id = 0;
        public int order = 0;
    }
}
