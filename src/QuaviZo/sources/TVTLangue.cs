using System;
using System.Collections.Generic;

namespace QuaviZo.sources
{
    /// <summary>
    /// One row of table Languages: compteur, name, extension, Default, filename, order1.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTLangue
    {
        public int compteur = 0;
        public string name = "";
        public string filename = "";
        public string extension = "";
        public int order = 0;
        public int Default = 0;
    }

    /// <summary>
    /// The languages: ldi are saved (added when compteur is 0, else updated), ldiD are deleted.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class HeadTVTLangue
    {
        public List<TVTLangue> ldi = new List<TVTLangue>();
        public List<TVTLangue> ldiD = new List<TVTLangue>();
    }
}
