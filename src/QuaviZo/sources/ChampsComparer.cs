using System;
using System.Collections.Generic;

namespace QuaviZo.sources
{
    /// <summary>
    /// Orders the items of a record by the display order of their field (Champs._ordreChamp),
    /// then by field number. An item without its field sorts first.
    /// </summary>
    public class ChampsComparer : IComparer<IDRensItem>
    {
        public int Compare(IDRensItem x, IDRensItem y)
        {
            int ox = (x._champs != null) ? x._champs._ordreChamp : int.MinValue;
            int oy = (y._champs != null) ? y._champs._ordreChamp : int.MinValue;
            int c = ox.CompareTo(oy);
            if (c != 0) return c;
            return x._numeroChamp.CompareTo(y._numeroChamp);
        }
    }
}
