using System;

namespace QuaviZo.sources
{
    /// <summary>
    /// One row of table userProfiles: compteur, profile, profileName.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTUserProfilePersonalise
    {
        public int Compteur = 0;
        public string Profile = "";
        public string ProfileName = "";
    }
}
