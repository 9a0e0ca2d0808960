/*
 * Carries lists of SEItem and SElement together with a type value and a Schedule; it has no
 * behaviour of its own.
 */
using System.Reflection;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace QuaviZo.sources
{
    [Obfuscation(Exclude = true)]
    public class myCopyClass 
    {
        public List<SEItem> lsei = new List<SEItem>();
        public List<SElement> lse = new List<SElement>();
        public int type ;
        public Schedule s = null;
        public myCopyClass()
        {}
    }
}
