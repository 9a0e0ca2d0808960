using System;

namespace QuaviZo.sources
{
    /// <summary>
    /// One entry of a pick list (table RensListeTable): CompteurLR, numeroListe (the list's
    /// RensListeDef), ordre, Nom.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class RensListe
    {
        public int _compteur = 0;
        public int _numeroListe = 0;
        public int _ordre = 0;
        public string _Nom = "";
    }
}
