/*
 * Names a list of Commande1 records as its own type; RetourLCommandes1.liste_commandes uses it.
 */
using System.Collections.Generic;

namespace QuaviZo.sources
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class LCommandes1 : List<Commande1>
    {
    }
}
