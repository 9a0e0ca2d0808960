/*
 * Plain data holders: a user session with email, guid and a list of ids, and a head object whose
 * list of such sessions starts empty.
 */
using System.Reflection;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace QuaviZo.sources
{
    [Obfuscation(Exclude = true)]
    public class webAccessUserSession
    {
        public string email { get; set; }
        public string guid { get; set; }
        public List<int> everyWhereId { get; set; }
        public webAccessUserSession()
        { }
    }
    [Obfuscation(Exclude = true)]
    public class webAccessUserHeadSession
    {
        public List<webAccessUserSession> waus { get; set; }
        public webAccessUserHeadSession()
        { waus = new List<webAccessUserSession>(); }
    }
}
