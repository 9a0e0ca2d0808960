using System;

namespace QuaviZo.sources
{
    /// <summary>
    /// One row of table Serveurs: compteur, Company, key1, key2, URL, LastConnexion, Problem.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class SLicense
    {
        public int compteur = 0;
        public string Company = "";
        public string key1 = "";
        public string key2 = "";
        public string URL = "";
        public string LastConnexion = "";
        public int Problem = 0;
    }
}
