using System;

namespace QuaviZo.sources
{
    /// <summary>
    /// One file of the list export of a media level: its path below the level and its start and
    /// end dates (1 January 2000 when unset). Sorted by path.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class getAllMediasFromLevelItem : IComparable
    {
        public string name = "";
        public DateTime sd = new DateTime(2000, 1, 1);
        public DateTime ed = new DateTime(2000, 1, 1);

        int IComparable.CompareTo(object obj)
        {
            return String.Compare(name, ((getAllMediasFromLevelItem)obj).name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
