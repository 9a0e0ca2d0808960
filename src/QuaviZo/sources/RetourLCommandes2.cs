/*
 * Holds the same status, message and record list as RetourLCommandes1, but with a plain
 * List<Commande1> and no XML helpers.
 */
using System.Collections.Generic;

namespace QuaviZo.sources
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class RetourLCommandes2
    {
        public List<Commande1> liste_commandes { get; set; }
        public string statut { get; set; }
        public string message { get; set; }
    }
}
