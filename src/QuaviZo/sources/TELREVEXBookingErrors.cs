/*
 * Keeps the rooms' booking errors for the whole process in one static list: ajouteErreur stamps
 * each error with the local time, fills in its booking element, building and room ids and names,
 * and appends it under a lock.
 */
using System;
using System.Collections.Generic;

namespace QuaviZo.sources
{
    /// <summary>
    /// Booking errors of the rooms, kept for the process (Room.AjouteError).
    /// </summary>
    public static class TELREVEXBookingErrors
    {
        public static List<TELREVEXBookingErrorElt> Elts = new List<TELREVEXBookingErrorElt>();

        public static void ajouteErreur(int idBElt, int idBat, int idRoom, string name, string error, int type, string BEltName, string BatName)
        {
            TELREVEXBookingErrorElt e = new TELREVEXBookingErrorElt();
            e.dt = DateTime.Now;
            e.idBElt = idBElt;
            e.idBat = idBat;
            e.idRoom = idRoom;
            e.name = name;
            e.error = error;
            e.type = type;
            e.BEltName = BEltName;
            e.BatName = BatName;
            // The lock on Elts lets several threads call ajouteErreur at once without two appends
            // corrupting the list.
            lock (Elts)
            {
                Elts.Add(e);
            }
        }
    }
}
