/*
 * Two row types that sort by text through the non-generic IComparable: TvtAngUserTable by title
 * and userSearchResult by name, both using culture-sensitive String.Compare.
 */
using System;
using System.Web;
using QuaviZo.sources;

namespace DorvoMex.Models
{
    public class TvtAngUserTable : IComparable  
    {
        public string name { get; set; }
        public string title { get; set; }
        public int type { get; set; }
        public TvtAngUserTable()
        {
            name = "";
            title = "";
            type = 0;
        }
        /// <summary>
        /// The cast throws InvalidCastException if obj is another type. A null obj casts to null
        /// and then fails on a.title. Null titles sort before any text.
        /// </summary>
        int IComparable.CompareTo(Object obj)
        {
            TvtAngUserTable a = (TvtAngUserTable)obj;
            return String.Compare(this.title, a.title);
        }
    }




    public class userSearchResult : IComparable
    {
        public int id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string rights { get; set; }
        public string level { get; set; }
        public userSearchResult()
        {
            id = 0;
            email = "";
            name = "";
            level = "";
            rights = "";
        }

        /// <summary>
        /// Follows the same rules as the title comparison; under the current culture, for example,
        /// "alpha" sorts before "Beta", which an ordinal comparison would reverse.
        /// </summary>
        int IComparable.CompareTo(Object obj)
        {
            userSearchResult a = (userSearchResult)obj;

            return String.Compare(this.name, a.name);
        }

    }
}
