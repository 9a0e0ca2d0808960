using System;
using System.Collections.Generic;

namespace QuaviZo.sources
{
    /// <summary>
    /// The licences of one level: ldi are saved (added when compteur is 0, else updated), ldiD
    /// are deleted.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTLicence
    {
        public int level = 0;
        public List<TVTLicenceItem> ldi = new List<TVTLicenceItem>();
        public List<TVTLicenceItem> ldiD = new List<TVTLicenceItem>();
    }
}
