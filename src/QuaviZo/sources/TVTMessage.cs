using System;
using System.Collections.Generic;

namespace QuaviZo.sources
{
    /// <summary>
    /// One row of table MMessages (compteur, company_ID, name, Bdds, level, Param1 to Param5,
    /// dirType) with its items: ldi are saved, ldiD are deleted.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTMessage
    {
        public int compteur = 0;
        public int company_ID = 0;
        public string name = "";
        public string Bdds = "";
        public int level = 0;
        public int dirType = 0;
        public string Param1 = "";
        public string Param2 = "";
        public string Param3 = "";
        public string Param4 = "";
        public string Param5 = "";
        public List<TVTMessageItem> ldi = new List<TVTMessageItem>();
        public List<TVTMessageItem> ldiD = new List<TVTMessageItem>();
    }
}
