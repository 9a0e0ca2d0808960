/*
 * Loads a tagged text file into a Design holding a list of PageTELREVEX pages. Each tag is written
 * as '$', four characters and ',', and its value runs to the end of the line. chargeEmission reads
 * the whole file into one string and walks it with a single cursor, pos, which every helper takes
 * by ref and moves forward. It fills the header fields until it meets the first PAGE tag. It then
 * calls chargePage once per declared page, and chargePage calls chargeObjet once per object
 * declared in that page. XMLTVChannel is a separate holder that the parser here does not touch.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace QuaviZo.sources
{
    /// <summary>
    /// Plain holder pairing one sid with a list of channel strings.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class XMLTVChannel
    {
        /// <summary>
        /// Both fields start non-null (empty string and empty list), so readers need no null check
        /// unless a caller assigns null.
        /// </summary>
        public string sid = "";
        public List<string> channels = new List<string>();
    }

    /// <summary>
    /// One page record, filled by chargePage from the tags inside a PAGE block; any field whose tag
    /// is absent keeps its initial value (0 or null).
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class PageTELREVEX
    {
        public string dateDebutS;
        public string dateFinS;
        public int visible = 0;
        public int myTemps = 0;
        public int myTempsf = 0;
        public string effetAppName = null;
        public string effetAppParam = null;
        public int effetAppSpeed = 0;
        public int tempsDepasse = 0;
        public int pointStat = 0;
        public int condJ = 0;
        public int dateDebut = 0;
        public int dateFin = 0;
        public int heurejDebut = 0;
        public int heurejFin = 0;
        public int nbreObjet = 0;
        public int nbreObjet1 = 0;
        private const int MAX_OBJET = 50;
        /// <summary>
        /// Fixed at MAX_OBJET (50) entries when the page is created.
        /// </summary>
        public int[] typeObjet = new int[MAX_OBJET];
        public int dureePage = 0;
        public int nouveauModeJP;
        public int etatJP;
        public int paramJP;
        public int RColor = 0;
        public int GColor = 0;
        public int BColor = 0;
        public int modeDemarrage = 0;
        public int tempsDemarrage = 0;
        public int echelle = 0;
        public int rendu = 0;
        /// <summary>
        /// Slots 0 to 9 are filled in order by the tags VAR2 through VA11; a slot whose tag is
        /// absent stays null.
        /// </summary>
        public string[] JouePage = new string[10];
        public int[] curJP = new int[10];
        public string nomPage = null;
        public int keyFramerTime;
    }

    /// <summary>
    /// Header of the whole file, filled by chargeEmission from the tags between EMIS and the first
    /// PAGE; any field whose tag is absent keeps 0 or null.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class Design
    {
        public string Version = null;
        public int nbrePage = 0;
        public int dateDebut = 0;
        public int dateFin = 0;
        public int heurejDebut = 0;
        public int heurejFin = 0;
        public int Duree = 0;
        public string Alias = null;
        public int condJ = 0;
        public int condJP = 0;
        public int SENATFL = 0;
        public int SENATRecup = 0;
        public int SENATConv = 0;
        public int SENATTitre = 0;
        public int SENATType = 0;
        public string SENATLigne1 = null;
        public string SENATLigne2 = null;
        public int SENATOrdre = 0;
        public string dateDebutS = null;
        public string dateFinS = null;
        public int frontDeskAccess = 0;
        public string frontDeskTitle = null;
        public int resx = 0;
        public int resy = 0;
        public int numBDD = 0;
        public string myName = null;

        /// <summary>
        /// Pages in file order, one per PAGE block that chargePage reads successfully, so it can
        /// hold fewer entries than nbrePage.
        /// </summary>
        public List<PageTELREVEX> lp = new List<PageTELREVEX>();
    }

    /// <summary>
    /// Helpers share the file text res and the cursor pos by ref. Each reader leaves pos just after
    /// what it consumed, so the next call continues from there.
    /// </summary>
    public static class TVToolsCode
    {
        /// <summary>
        /// Packs the first four characters big-endian into one number, so a tag compares as one
        /// value. For example "PAGE" gives 0x50&lt;&lt;24 | 0x41&lt;&lt;16 | 0x47&lt;&lt;8 | 0x45 =
        /// 0x50414745. ID must hold at least four characters.
        /// </summary>
        static long getID(string ID)
        {
            long ret;
            // calcul la valeur associé à la chaine "ID"

            ret = ((((long)ID[0]) << 24) | (((long)ID[1]) << 16) | (((long)ID[2]) << 8) | ((long)ID[3]));
            return ret;
        }

        /// <summary>
        /// Looks ahead at the four characters after the next '$' without moving the caller's
        /// cursor, because only the local copy pos advances. It returns "" when no '$' lies before
        /// len.
        /// </summary>
        static string testeCommande(ref string res, ref int pos1, int len)
        {
            string p = "";
            int pos = pos1;

            while (pos < len && res[pos] != '$') pos++;
            if (pos < len && res[pos] == '$') { pos++; p = res.Substring(pos, 4); };
            return (p);
        }

        /// <summary>
        /// Scans forward to the next '$' and returns its four tag characters packed the same way as
        /// getID. On success pos ends just after the ','. It returns 0 when no '$' is found (pos is
        /// then at len) or when the fifth character is not ','.
        /// </summary>
        static long prendCommande(ref string res, ref int pos, int len)
        {
            long ret = 0;

            // Chercher commande $XXXX,
            while (pos < len && res[pos] != '$') pos++;
            if (pos < len && res[pos] == '$')
            {
                pos++; // '$'
                // If no ',' follows exactly four characters, pos stays just past the '$', so the
                // next search starts beyond this one.
                if (res[pos + 4] == ',')
                {
                    // on a trouvé la commande, on la prend  pos->$ ,len=4

                    ret = (((long)res[pos]) << 24) | (((long)res[pos + 1]) << 16) | (((long)res[pos + 2]) << 8) | ((long)res[pos + 3]);
                    pos += 5; // on saute la commande $XXXX,
                }
            }

            return (ret);
        }

        /// <summary>
        /// Reads the rest of the current line as an int and moves pos past its '\n'. An empty line
        /// gives 0.
        /// </summary>
        static int prendVal(ref string res, ref int pos, int len)
        {
            int ret = 0, p = pos;

            try
            {
                while (pos < len && res[pos] != '\n') pos++;
                int taille = pos - p;
                if (taille > 0)
                {
                    // Drops a trailing '\r' so CRLF files parse the same as LF files; for "12\r\n"
                    // the length drops from 3 to 2.
                    if (res[pos - 1] == '\r') taille--;
                }
                // Steps over the '\n'; when no newline remains, pos ends at len + 1.
                pos++;
                if (taille > 0)
                {
                    string resl = res.Substring(p, taille);

                    // A parse failure is swallowed and returns 0, but pos has already moved past
                    // the line, so parsing carries on with the next tag.
                    ret = int.Parse(resl);
                }
            }
            catch
            {
            }
            return (ret);
        }

        /// <summary>
        /// Same line reading as prendVal but returns the raw text, with a trailing '\r' removed, or
        /// "" for an empty line.
        /// </summary>
        static string prendTexte(ref string res, ref int pos, int len)
        {
            string ret = "";
            int p = pos;

            while (pos < len && res[pos] != '\n') pos++;
            int taille = pos - p;
            if (taille > 0)
            {
                if (res[pos - 1] == '\r') taille--;
            }
            pos++;
            if (taille > 0)
            {
                ret = res.Substring(p, taille);
            }

            return (ret);
        }

        /// <summary>
        /// Discards the rest of the current line, including its '\n', so an unrecognised tag's
        /// value is not mistaken for a tag.
        /// </summary>
        static void sauteCommande(ref string res, ref int pos, int len)
        {
            while (pos < len && res[pos] != '\n') pos++;
            pos++;
        }
        static int prendTemps1(string chaine)
        {
            int mint;

            mint = 0;
            return mint;
        }

        /// <summary>
        /// Consumes one object block. After an OBJT tag the value line gives the block's size, and
        /// pos is finally set to the block's end, so the next object or page starts there whatever
        /// the block holds. If the first tag is not OBJT, pos has still moved past that tag.
        /// </summary>
        public static void chargeObjet(ref string res, ref int pos, int lenT)
        {
            long commande;
            // On charge les infos sur l'objet
            commande = TVToolsCode.prendCommande(ref res, ref pos, lenT);
            if (commande == TVToolsCode.getID("OBJT"))
            {
                // Début d'un objet
                int len = TVToolsCode.prendVal(ref res, ref pos, lenT);
                // The size is counted from just after the size line, so adding pos gives an
                // absolute end. For example, a size of 300 read when pos is 120 gives an end of
                // 420.
                len += pos;     // fin de l'objet
                commande = TVToolsCode.prendCommande(ref res, ref pos, lenT);
                if (commande == TVToolsCode.getID("ONUM"))
                {
                    commande = TVToolsCode.prendCommande(ref res, ref pos, lenT);
                    if (commande == TVToolsCode.getID("TYPE"))
                    {
                    }
                }
                pos = len;      // objet suivant
            }
        }

        /// <summary>
        /// Reads one PAGE block into a new PageTELREVEX and appends it to d.lp, then skips the
        /// objects that follow the block. If the first tag is not PAGE, d is left unchanged.
        /// </summary>
        public static void chargePage(ref Design d, int i, ref string res, ref int pos, int lenT)
        {
            int nbreObjet = 0;
            string t1;
            string jourSemaine;
            string t2;
            long commande;
            int len;

            // chargement d'une page
            jourSemaine = "";
            // Les pages
            commande = TVToolsCode.prendCommande(ref res, ref pos, lenT);
            if (commande == TVToolsCode.getID("PAGE"))
            {
                PageTELREVEX tp = new PageTELREVEX();
                int exitWhile0;

                nbreObjet = 0;
                // As in chargeObjet, len becomes the absolute end index of this PAGE block.
                len = TVToolsCode.prendVal(ref res, ref pos, lenT);
                len += pos;
                while (pos < len)
                {
                    // The flag makes the chain of ifs act like else-if, so at most one branch
                    // handles a tag. The check at the bottom skips the value of any tag that no
                    // branch took.
                    exitWhile0 = 0;
                    jourSemaine = TVToolsCode.testeCommande(ref res, ref pos, len);
                    // The tag search is bounded by len. When no tag is left inside the block it
                    // returns 0 and leaves pos at len, which ends the loop.
                    commande = TVToolsCode.prendCommande(ref res, ref pos, len);
                    // On charge les infos propre aux pages
                    if ((commande == TVToolsCode.getID("NOBJ")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        // This count stays in a local variable and drives the object loop after
                        // the block.
                        nbreObjet = TVToolsCode.prendVal(ref res, ref pos, len); // nbre objet pour cette page		
                    }
                    if ((commande == TVToolsCode.getID("NOBJ")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        tp.nbreObjet = TVToolsCode.prendVal(ref res, ref pos, lenT);
                    }
                    // Les variables
                    if ((commande == TVToolsCode.getID("PTEM")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        // Values from here on are read with the whole-file bound lenT, so a value
                        // line may run past the block end. The assignment pos = len after the loop
                        // puts the cursor back on the boundary.
                        tp.myTemps = TVToolsCode.prendVal(ref res, ref pos, lenT);
                    }
                    if ((commande == TVToolsCode.getID("PTE2")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        tp.myTempsf = TVToolsCode.prendVal(ref res, ref pos, lenT);
                    }
                    if ((commande == TVToolsCode.getID("PEAN")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        tp.effetAppName = TVToolsCode.prendTexte(ref res, ref pos, lenT);
                    }
                    if ((commande == TVToolsCode.getID("PEAP")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        tp.effetAppParam = TVToolsCode.prendTexte(ref res, ref pos, lenT);
                    }
                    if ((commande == TVToolsCode.getID("PEAV")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        tp.effetAppSpeed = TVToolsCode.prendVal(ref res, ref pos, lenT);
                    }
                    if ((commande == TVToolsCode.getID("PVIS")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        tp.visible = TVToolsCode.prendVal(ref res, ref pos, lenT);
                    }
                    if ((commande == TVToolsCode.getID("PTDE")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        tp.tempsDepasse = TVToolsCode.prendVal(ref res, ref pos, lenT);
                    }
                    if ((commande == TVToolsCode.getID("PTPS")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        tp.pointStat = TVToolsCode.prendVal(ref res, ref pos, lenT);
                    }
                    if ((commande == TVToolsCode.getID("PDDE")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        t1 = TVToolsCode.prendTexte(ref res, ref pos, lenT);
                        // Takes the number between the last '*' and the next ';' as condJ. For
                        // example, "abc*12;xy" gives p = 3 and p2 = 6, so Substring(4, 2) = "12"
                        // and condJ = 12. A '*' at index 0 is not accepted (p > 0), and text
                        // between them that is not a number makes int.Parse throw, which ends the
                        // whole load in chargeEmission's catch.
                        int p = t1.LastIndexOf('*');
                        if (p > 0)
                        {
                            int p2 = t1.IndexOf(';', p);
                            if ((p2 > 0) && ((p2 - (p + 1)) > 0)) // tiens compte du condJ
                            {
                                tp.condJ = int.Parse(t1.Substring(p + 1, (p2 - (p + 1))));

                                // correctif  pour ne pas perdre les autres conditions
                                // 6    4   5
                                // D201;05
                                //      ***
                                // [6]:4
                                //   \ /
                                //    X
                                //   / \
                                // [5]:6
                                // on doit "couper" pour garder 2 conditions au lieu de 3.
                                t2 = t1.Substring(0, p) + t1.Substring(p2);
                            }
                        }

                    }
                    if ((commande == TVToolsCode.getID("PDFI")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        t1 = TVToolsCode.prendTexte(ref res, ref pos, lenT);
                    }
                    if ((commande == TVToolsCode.getID("PDDJ")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        t1 = TVToolsCode.prendTexte(ref res, ref pos, lenT);
                        tp.heurejDebut = prendTemps1(t1); // heure du Jour correspondant
                    }
                    if ((commande == TVToolsCode.getID("PDFJ")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        t1 = TVToolsCode.prendTexte(ref res, ref pos, lenT);
                        tp.heurejFin = prendTemps1(t1);  // fi du jour correspondant
                    }
                    if ((commande == TVToolsCode.getID("PRCL")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        tp.RColor = TVToolsCode.prendVal(ref res, ref pos, lenT);
                    }
                    if ((commande == TVToolsCode.getID("PGCL")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        tp.GColor = TVToolsCode.prendVal(ref res, ref pos, lenT);
                    }
                    if ((commande == TVToolsCode.getID("PBCL")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        tp.BColor = TVToolsCode.prendVal(ref res, ref pos, lenT);
                    }
                    if ((commande == TVToolsCode.getID("VAR1")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        tp.dureePage = TVToolsCode.prendVal(ref res, ref pos, lenT);
                    }
                    if ((commande == TVToolsCode.getID("VAR2")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        // VAR2 to VA11 map to JouePage[0] to JouePage[9] in order.
                        tp.JouePage[0] = TVToolsCode.prendTexte(ref res, ref pos, lenT);
                    }
                    if ((commande == TVToolsCode.getID("VAR3")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        tp.JouePage[1] = TVToolsCode.prendTexte(ref res, ref pos, lenT);
                    }
                    if ((commande == TVToolsCode.getID("VAR4")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        tp.JouePage[2] = TVToolsCode.prendTexte(ref res, ref pos, lenT);
                    }
                    if ((commande == TVToolsCode.getID("VAR5")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        tp.JouePage[3] = TVToolsCode.prendTexte(ref res, ref pos, lenT);
                    }
                    if ((commande == TVToolsCode.getID("VAR6")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        tp.JouePage[4] = TVToolsCode.prendTexte(ref res, ref pos, lenT);
                    }
                    if ((commande == TVToolsCode.getID("VAR7")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        tp.JouePage[5] = TVToolsCode.prendTexte(ref res, ref pos, lenT);
                    }
                    if ((commande == TVToolsCode.getID("VAR8")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        tp.JouePage[6] = TVToolsCode.prendTexte(ref res, ref pos, lenT);
                    }
                    if ((commande == TVToolsCode.getID("VAR9")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        tp.JouePage[7] = TVToolsCode.prendTexte(ref res, ref pos, lenT);
                    }
                    if ((commande == TVToolsCode.getID("VA10")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        tp.JouePage[8] = TVToolsCode.prendTexte(ref res, ref pos, lenT);
                    }
                    if ((commande == TVToolsCode.getID("VA11")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        tp.JouePage[9] = TVToolsCode.prendTexte(ref res, ref pos, lenT);
                    }
                    if ((commande == TVToolsCode.getID("VA12")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        tp.echelle = TVToolsCode.prendVal(ref res, ref pos, lenT);
                    }
                    if ((commande == TVToolsCode.getID("VA14")) && (exitWhile0 == 0))
                    {
                        exitWhile0 = 1;
                        tp.nomPage = TVToolsCode.prendTexte(ref res, ref pos, lenT);
                    }
                    if (exitWhile0 == 0)
                    {
                        // Skip unknown tags to the end of their line so the next iteration starts
                        // at a fresh tag.
                        TVToolsCode.sauteCommande(ref res, ref pos, len);
                    }
                }
                // The page is added even if none of its tags were recognised.
                d.lp.Add(tp);
                // Aligns the cursor with the declared block end, whether the tags inside stopped
                // short of it or ran past it.
                pos = len;
                if (nbreObjet != 0)
                {
                    // Objects sit after the page block and are read with the whole-file bound;
                    // each chargeObjet call jumps to the end of its own object.
                    for (int k = 0; k < nbreObjet; k++)
                    {
                        TVToolsCode.chargeObjet(ref res, ref pos, lenT);
                    }
                }
            }
        }

        /// <summary>
        /// Always returns a Design, with myName set to the path. On any exception the fields loaded
        /// so far are kept and error receives the message. On success error is not written, so
        /// callers must clear it beforehand to tell the two cases apart.
        /// </summary>
        public static Design chargeEmission(string name, ref string error)
        {
            string t1, t2;
            int len;
            string jourSemaine;
            long commande;
            Design d = new Design();

            d.myName = name;
            try
            {
                // The whole file is read into one string; opening or reading failures are caught
                // below like parse errors.
                StreamReader s = new StreamReader(name);
                string res = s.ReadToEnd();
                s.Close();
                s.Dispose();
                int lenT = res.Length;

                int pos = 0;

                // The file must start with an EMIS tag; otherwise only myName is set and no error
                // is reported.
                commande = TVToolsCode.prendCommande(ref res, ref pos, lenT);
                if (commande == TVToolsCode.getID("EMIS"))
                {
                    // The EMIS length covers the header tags, and in some files the pages too; the
                    // header loop stops at the first PAGE tag either way.
                    len = TVToolsCode.prendVal(ref res, ref pos, lenT);      // Nbre d'octets de l'émission
                    // Absolute end of the header region, computed the same way as the block ends
                    // in chargePage.
                    len += pos;
                    while (pos < len)
                    {
                        // Same single-branch scheme as in chargePage; unrecognised header tags are
                        // skipped to the end of their line.
                        int exitWhile0 = 0;
                        jourSemaine = TVToolsCode.testeCommande(ref res, ref pos, len);
                        commande = TVToolsCode.prendCommande(ref res, ref pos, len);
                        // On charge les infos propre à l'émission entière
                        if ((commande == TVToolsCode.getID("VERS")) && (exitWhile0 == 0))
                        {
                            exitWhile0 = 1;
                            d.Version = TVToolsCode.prendTexte(ref res, ref pos, len);
                        }
                        if ((commande == TVToolsCode.getID("ALIA")) && (exitWhile0 == 0))
                        {
                            exitWhile0 = 1;
                            d.Alias = TVToolsCode.prendTexte(ref res, ref pos, len);
                        }
                        if ((commande == TVToolsCode.getID("DURE")) && (exitWhile0 == 0))
                        {
                            exitWhile0 = 1;
                            d.Duree = TVToolsCode.prendVal(ref res, ref pos, len);
                        }
                        if ((commande == TVToolsCode.getID("NPAG")) && (exitWhile0 == 0))
                        {
                            exitWhile0 = 1;
                            d.nbrePage = TVToolsCode.prendVal(ref res, ref pos, len);   // nbre page dans l'émission
                        }
                        if ((commande == TVToolsCode.getID("PDDE")) && (exitWhile0 == 0))
                        {
                            exitWhile0 = 1;
                            t1 = TVToolsCode.prendTexte(ref res, ref pos, len);
                            int p = t1.LastIndexOf('*');
                            if (p > 0)
                            {
                                int p2 = t1.IndexOf(';', p);
                                if ((p2 > 0) && ((p2 - (p + 1)) > 0)) // tiens compte du condJ
                                {
                                    // Same '*' and ';' extraction as in chargePage, here stored as
                                    // the whole design's condJ.
                                    d.condJ = int.Parse(t1.Substring(p + 1, (p2 - (p + 1))));

                                    t2 = t1.Substring(0, p) + t1.Substring(p2);
                                }
                            }

                        }
                        if ((commande == TVToolsCode.getID("PDJJ")) && (exitWhile0 == 0))
                        {
                            exitWhile0 = 1;
                            d.condJP = TVToolsCode.prendVal(ref res, ref pos, len);
                        }
                        if ((commande == TVToolsCode.getID("PDFI")) && (exitWhile0 == 0))
                        {
                            exitWhile0 = 1;
                            t1 = TVToolsCode.prendTexte(ref res, ref pos, len);
                        }
                        if ((commande == TVToolsCode.getID("PDDJ")) && (exitWhile0 == 0))
                        {
                            exitWhile0 = 1;
                            t1 = TVToolsCode.prendTexte(ref res, ref pos, len);
                            d.heurejDebut = prendTemps1(t1); // heure du Jour correspondant
                        }
                        if ((commande == TVToolsCode.getID("PDFJ")) && (exitWhile0 == 0))
                        {
                            exitWhile0 = 1;
                            t1 = TVToolsCode.prendTexte(ref res, ref pos, len);
                            d.heurejFin = prendTemps1(t1);  // fi du jour correspondant
                        }
                        if ((commande == TVToolsCode.getID("SEN1")) && (exitWhile0 == 0))
                        {
                            exitWhile0 = 1;
                            d.SENATFL = TVToolsCode.prendVal(ref res, ref pos, len);
                        }
                        if ((commande == TVToolsCode.getID("SEN2")) && (exitWhile0 == 0))
                        {
                            exitWhile0 = 1;
                            d.SENATRecup = TVToolsCode.prendVal(ref res, ref pos, len);
                        }
                        if ((commande == TVToolsCode.getID("SEN3")) && (exitWhile0 == 0))
                        {
                            exitWhile0 = 1;
                            d.SENATConv = TVToolsCode.prendVal(ref res, ref pos, len);
                        }
                        if ((commande == TVToolsCode.getID("SEN4")) && (exitWhile0 == 0))
                        {
                            exitWhile0 = 1;
                            d.SENATTitre = TVToolsCode.prendVal(ref res, ref pos, len);
                        }
                        if ((commande == TVToolsCode.getID("SEN5")) && (exitWhile0 == 0))
                        {
                            exitWhile0 = 1;
                            d.SENATType = TVToolsCode.prendVal(ref res, ref pos, len);
                        }
                        if ((commande == TVToolsCode.getID("SEN6")) && (exitWhile0 == 0))
                        {
                            exitWhile0 = 1;
                            d.SENATLigne1 = TVToolsCode.prendTexte(ref res, ref pos, len);
                        }
                        if ((commande == TVToolsCode.getID("SEN7")) && (exitWhile0 == 0))
                        {
                            exitWhile0 = 1;
                            d.SENATLigne2 = TVToolsCode.prendTexte(ref res, ref pos, len);
                        }
                        if ((commande == TVToolsCode.getID("SEN8")) && (exitWhile0 == 0))
                        {
                            exitWhile0 = 1;
                            d.SENATOrdre = TVToolsCode.prendVal(ref res, ref pos, len);
                        }
                        if ((commande == TVToolsCode.getID("RESX")) && (exitWhile0 == 0))
                        {
                            exitWhile0 = 1;
                            d.resx = TVToolsCode.prendVal(ref res, ref pos, len);
                        }
                        if ((commande == TVToolsCode.getID("RESY")) && (exitWhile0 == 0))
                        {
                            exitWhile0 = 1;
                            d.resy = TVToolsCode.prendVal(ref res, ref pos, len);
                        }
                        if ((commande == TVToolsCode.getID("VA19")) && (exitWhile0 == 0))
                        {
                            exitWhile0 = 1;
                            d.numBDD = TVToolsCode.prendVal(ref res, ref pos, len);
                        }
                        if ((commande == TVToolsCode.getID("VA18")) && (exitWhile0 == 0))
                        {
                            exitWhile0 = 1;
                            d.frontDeskTitle = TVToolsCode.prendTexte(ref res, ref pos, len);
                        }
                        if ((commande == TVToolsCode.getID("VA17")) && (exitWhile0 == 0))
                        {
                            exitWhile0 = 1;
                            d.frontDeskAccess = TVToolsCode.prendVal(ref res, ref pos, len);
                        }

                        // Arrivé au début des pages, on sort
                        if ((commande == TVToolsCode.getID("PAGE")) && (exitWhile0 == 0))
                        {
                            // prendCommande left pos six characters past the '$' ('$', four tag
                            // characters, ','), so stepping back six puts the cursor on that '$'
                            // for chargePage to read the tag again.
                            pos -= 6; // pour retrouver la taille
                            break;
                        }
                        if (exitWhile0 == 0)
                        {
                            TVToolsCode.sauteCommande(ref res, ref pos, len);
                        }
                    }

                    // Pages start at the PAGE tag found above, or else at the end of the declared
                    // header, so any overrun above is overridden here.
                    if (pos > len) pos = len;
                    // chargement des 'PAGE'
                    for (int k = 0; k < d.nbrePage; k++)
                    {
                        chargePage(ref d, k, ref res, ref pos, lenT);
                    }

                }
            }
            catch (Exception e)
            {
                // Exceptions from the helpers land here too, for example an index past the end of
                // res or a bad int.Parse in a PDDE value.
                error = e.Message;
            }
            return d;
        }
    }

}
