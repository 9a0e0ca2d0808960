/*
 * Holds one font's title, style file names and dropdown flag, and sorts font records by title
 * through the non-generic IComparable interface.
 */
using System;

namespace QuaviZo.sources
{
    public class fonts : IComparable
    {
        public int id = 0;
        public string title = "";
        public string regular = "";
        public string bold = "";
        public string bolditalic;
        public string italic = "";
        public string ralternateFilename = "";
        public string balternateFilename = "";
        public string ialternateFilename = "";
        public bool isShownInDropdown = true;

        int IComparable.CompareTo(object obj)
        {

            fonts p1 = (fonts)obj;

            // The comparison is culture-sensitive, and a null title sorts before any string.
            return string.Compare(title, p1.title);

        }
    }
}
