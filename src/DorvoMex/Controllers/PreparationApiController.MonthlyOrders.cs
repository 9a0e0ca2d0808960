/*
 * Keeps one order per calendar month on a remote licence server and records the current one in
 * currentCommand.txt, under the media directory's "prive" folder, as "year,month,id".
 * verifieCommandeDuMois reads that file and creates an order through creeCommandeDuMois when the
 * file is missing. When the stored year or month differs from today, it renames the file to
 * previousCommand.txt and creates a new order. creeCommandeDuMois then calls moveNewCommand to
 * shift licences starting in the new month from the old order. getCurrentComandId only reads the
 * current file, and getAllLicences fetches an installer's orders and then each order's licences.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data.SqlServerCe;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Text;
using System.Web.Hosting;
using System.Web.Http;
using System.Collections.Specialized;
using Newtonsoft.Json;
using System.Net.Mail;
using System.Net.Mime;
using System.Globalization;
using System.Linq;
using DorvoMex.Models;
using System.Xml.Serialization;
using QuaviZo.sources;

namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : ApiController
    {

        //*****************************************************************************************************
        // Prepare la commande du mois, si pas de commande, on la cree, si on est a la fin du mois, on passe à la suivante
        // Et on déplaçe les licences (celles qui commencent le mois suivant)
        //*****************************************************************************************************

        private commandeDuMois verifieCommandeDuMois(myViewBag v, bool previous)
        {
            // Returns the current month's order, or with previous set the one in
            // previousCommand.txt, rolling over to a new order first when the stored month is
            // stale; null means no usable order was found or created.
            List<string> work;
            int year = 0;
            int month = 0;
            int id = 0;
            string sr = "";

            // The file holds the year, the month number 1 to 12 and the server order id, comma
            // separated, exactly as creeCommandeDuMois writes them.
            String name = v.MediasDir + @"\prive\currentCommand.txt";
            if (!File.Exists(name))
            {
                // oldId 0 is passed because there is no earlier order, so no licences are moved;
                // an empty return means the server call failed.
                sr = creeCommandeDuMois(v, name, 0);
                if (sr == "") return null;

                // A freshly created order has no predecessor file yet, so previous mode returns
                // null even when creation succeeded.
                if (previous) // si on charge les previous license et qu'elles n'existent pas, on sort
                    return null;
            }
            else
            {   // on lit le fichier pour savoir si c'est la bonne date.
                AjouteDebug("verifieCommandeDuMois "+name+" is existing");
                var f = new StreamReader(name);
                sr = f.ReadToEnd();
                f.Close();
                f.Dispose();
                // With fewer than three fields the month check is skipped and sr keeps the raw
                // text, which then reaches the parsing below unchanged.
                work = sr.Split(',').ToList();
                if (work != null && work.Count > 2)
                {
                    year = 0;
                    // Each field parses on its own and a bad value becomes 0, which never equals a
                    // real month or year, so it forces the rollover below.
                    try { year = int.Parse(work[0]); } catch { }
                    month = 0;
                    try { month = int.Parse(work[1]); } catch { }
                    id = 0;
                    try { id = int.Parse(work[2]); } catch { }
                    AjouteDebug("verifieCommandeDuMois year=" + year+" month=" + month+" id="+id);

                    // Compared with local server time: a file for month 3 read on any day of month
                    // 4 triggers the rollover.
                    DateTime dt = DateTime.Now;
                    int m = dt.Month;
                    int y = dt.Year;

                    // On est pas sur le bon mois, on va changer la référence, on fabrique donc la nouvelle qqe soit le mode
                    // ici, on pas changé d'année et de mois, on met à jour l'id et on copie les licences pour utiliser avec la nouvelle ref
                    if (m != month || y != year)
                    {
                        AjouteDebug("verifieCommandeDuMois On change de mois!");

                        // facturation du mois precedent faite, on a plus besoin du fichier previous
                        // Et on met le nouveau dans le fichier previous
                        String nameprevious = v.MediasDir + @"\prive\previousCommand.txt";
                        // File.Move does not overwrite an existing target, so the older previous
                        // file has to be removed first.
                        if (File.Exists(nameprevious))
                        {
                            try
                            {
                                File.Delete(nameprevious);
                            }
                            catch { }
                        }
                        // Until creeCommandeDuMois writes it again, no current file exists; the
                        // old id read above is handed on so its future-dated licences can follow.
                        File.Move(name, nameprevious);

                        sr = creeCommandeDuMois(v, name, id);
                        // The file is checked rather than sr: if creation failed, no current file
                        // remains, so the next call takes the missing-file branch and creates an
                        // order with oldId 0.
                        if (!File.Exists(name)) // si c'est le previous alors on sort, pas de duvet
                            return null;
                    }
                }
            }
            // sr now holds the current file's text, either as read or as returned by
            // creeCommandeDuMois.
            if (sr == "") return null;
            // On prend la previousCommand pour savoir le compte de la facturation, sinon, on prend la current
            if (previous)
            {
                // In previous mode the returned values come from the order of the month that was
                // just closed.
                String fname = v.MediasDir + @"\prive\previousCommand.txt";
                if (!File.Exists(fname)) // si c'est le previous alors on sort, pas de duvet
                {
                    AjouteDebug("verifieCommandeDuMois previousCommand.txt is not existing");
                    return null;
                }
                var f = new StreamReader(fname);
                sr = f.ReadToEnd();
                f.Close();
                f.Dispose();
            }
            if (sr == "") return null;

            commandeDuMois cmd = new commandeDuMois();

            id = 0;
            work = sr.Split(',').ToList();
            if (work != null && work.Count > 2)
            {
                // If a field fails to parse, the later fields keep their defaults but the object
                // is still returned, so a caller can receive a commandId of 0.
                try
                {
                    cmd.year = int.Parse(work[0]);
                    cmd.month = int.Parse(work[1]);
                    cmd.commandId = int.Parse(work[2]);

                    DateTime dtst = new DateTime(cmd.year, cmd.month, 1);
                    CultureInfo culture = new CultureInfo("fr-FR");
                    // "MMMM yyyy" with fr-FR gives the French month name then the year, e.g. month
                    // 3 gives "mars" followed by the four-digit year.
                    cmd.datec = dtst.ToString("MMMM yyyy", culture);
                }
                catch
                {
                }
                AjouteDebug("verifieCommandeDuMois id=" + cmd.commandId+" previous="+ previous.ToString());
            }

            return cmd;
        }

        // retourne 0 si il y a un soucis
        private int getCurrentComandId(myViewBag v, ref string datec)
        {
            // Only reads currentCommand.txt and never creates or rolls over an order, so the id
            // reflects whatever verifieCommandeDuMois last wrote.
            try
            {
                List<string> work;
                int comId = 0;

                string sr = "";
                String name = v.MediasDir + @"\prive\currentCommand.txt";
                if (!File.Exists(name))
                {
                    AjouteDebug("Error: No current command4");
                    return 0;
                }
                var f = new StreamReader(name);
                sr = f.ReadToEnd();
                f.Close();
                f.Dispose();

                comId = 0;
                work = sr.Split(',').ToList(); 
                // Fewer than three fields falls through to return 0 with datec unchanged.
                if (work != null && work.Count > 2)
                {
                    try
                    {
                        // A bad id leaves comId at 0 but datec is still filled below.
                        comId = int.Parse(work[2]);
                    }
                    catch
                    {
                    }

                    AjouteDebug("getCurrentComandId id=" + comId);
                    // Pour afficher en francais
                    int year = 0;
                    try
                    {
                        year = int.Parse(work[0]);
                    }
                    catch
                    {
                    }
                    int month = 0;
                    try
                    {
                        month = int.Parse(work[1]);
                    }
                    catch
                    {
                    }
                    // A year or month that failed to parse stays 0 and the DateTime constructor
                    // throws; the outer catch logs it and 0 is returned with datec untouched.
                    DateTime dtst = new DateTime(year, month, 1);
                    CultureInfo culture = new CultureInfo("fr-FR");
                    // datec is assigned only on this path, so the caller's earlier value survives
                    // every failure.
                    datec = dtst.ToString("MMMM yyyy", culture);
                    return comId;
                }
            }
            catch (Exception er)
            {
                AjouteDebug("getCurrentComandId Exception error:" + er.Message);
            }
            return 0;
        }

        private List<LLicence1> getAllLicences(myViewBag v, int headId)
        {
            // Stays null unless at least one licence is found, so callers see the same null for
            // "no licences" and for an error before the first one.
            List<LLicence1> result = null;

            try
            {
                using (var client = new WebClient())
                {
                    var values = new NameValueCollection();
                    string temp;
                    string sr;

                    temp = headId.ToString();
                    // headId is posted as the installer id and the server answers with the XML
                    // list of that installer's orders.
                    values.Add("idinstallateur", temp);

                    var response = client.UploadValues("http://ns1.licences.example/basetvt/Commandes/LitCommandes", values);
                    sr = System.Text.Encoding.UTF8.GetString(response);
                    // Renaming lets the payload deserialize as RetourLCommandes2; Replace changes
                    // every occurrence of that text, not only the root element.
                    sr = sr.Replace("RetourLCommandes1", "RetourLCommandes2");
                    MemoryStream re = new MemoryStream(StringToUTF8ByteArray(sr));

                    XmlSerializer serializer = new XmlSerializer(typeof(RetourLCommandes2));
                    RetourLCommandes2 r = (RetourLCommandes2)serializer.Deserialize(re);
                    var coms = r.liste_commandes;
                    if (coms != null && coms.Count > 0)
                    {
                        // One extra request per order fetches its licences, so n orders cost n+1
                        // server calls.
                        for (int i = 0; i < coms.Count; i++)
                        {
                            using (var client2 = new WebClient())
                            {
                                values = new NameValueCollection();
                                values.Add("idcommande", coms[i].CommandeId.ToString());

                                response = client2.UploadValues("http://ns1.licences.example/basetvt/Commandes/LitLicences", values);
                                // This response is deserialized straight from the bytes, with no
                                // renaming.
                                re = new MemoryStream(response);
                                serializer = new XmlSerializer(typeof(List<Licence1>));
                                List<Licence1> lics = (List<Licence1>)serializer.Deserialize(re);
                                if (lics != null && lics.Count > 0)
                                {
                                    for (int j = 0; j < lics.Count; j++)
                                    {
                                        if (result == null)
                                            result = new List<LLicence1>();
                                        // String fields are trimmed in place before being copied
                                        // into LLicence1; null fields stay null.
                                        if (lics[j].Code != null) lics[j].Code = lics[j].Code.Trim();
                                        if (lics[j].ScheduleLevel != null) lics[j].ScheduleLevel = lics[j].ScheduleLevel.Trim();
                                        if (lics[j].Nom_Cloud != null) lics[j].Nom_Cloud = lics[j].Nom_Cloud.Trim();
                                        if (lics[j].param1 != null) lics[j].param1 = lics[j].param1.Trim();
                                        if (lics[j].param2 != null) lics[j].param2 = lics[j].param2.Trim();
                                        if (lics[j].param3 != null) lics[j].param3 = lics[j].param3.Trim();
                                        LLicence1 ttt = new LLicence1(lics[j]);
                                        // Each licence is tagged with its order's Ref_Client,
                                        // which for generated orders is the label built in
                                        // creeCommandeDuMois.
                                        ttt.commandName = coms[i].Ref_Client;
                                        result.Add(ttt);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        AjouteDebug("getAllLicences r=null");
                    }
                }
            }
            catch (Exception er)
            {
                // An exception ends the fetching, but licences already added to result are still
                // returned.
                AjouteDebug("getAllLicences Exception error:" + er.Message);
            }

            return result;
        }

        private void moveNewCommand(myViewBag v, DateTime dtf, int oldId, int newId)
        {
            // Moves licences of order oldId to newId when their start date, kept in param2 as
            // dd/MM/yyyy, is on or after dtf, the first day of the new month.
            try
            {
                CultureInfo cultureinfo = new CultureInfo("fr-FR");

                string sr;
                using (var client = new WebClient())
                {
                    var values = new NameValueCollection();
                    values.Add("idcommande", oldId.ToString());
                    var response = client.UploadValues("http://ns1.licences.example/basetvt/Commandes/LitLicences", values);
                    sr = System.Text.Encoding.UTF8.GetString(response);
                    AjouteDebug("moveNewCommand sret=" + sr);

                    // The raw bytes are deserialized again; sr above only serves the log.
                    MemoryStream re = new MemoryStream(response);
                    XmlSerializer serializer = new XmlSerializer(typeof(List<Licence1>));
                    List<Licence1> lics = (List<Licence1>)serializer.Deserialize(re);
                    if (lics != null && lics.Count > 0)
                    {
                        AjouteDebug("moveNewCommand P1");
                        // on en a plusieurs a analyser
                        for (int i = 0; i < lics.Count; i++)
                        {
                            AjouteDebug("moveNewCommand P2");
                            // on passe les licences pour voir si on déplace
                            if (lics[i].param2 != null)  // param2=date de début, si ya un param2, convertissons le
                            {
                                string temp = lics[i].param2.Trim();
                                AjouteDebug("moveNewCommand temp=" + temp);
                                if (temp != "")
                                {
                                    // ParseExact throws on any other format; the outer catch then
                                    // ends the whole loop, so later licences of the same order are
                                    // not examined.
                                    DateTime dt = DateTime.ParseExact(temp, "dd/MM/yyyy", cultureinfo);
                                    // With dtf on the first of month 4, start dates 15/04 or 01/05
                                    // move while 31/03 stays with the old order.
                                    if (dt >= dtf)
                                    {
                                        // là on peut changer de mois
                                        AjouteDebug("moveNewCommand doit déplacer " + lics[i].Code);
                                        // Only CommandeId changes; the licence is sent back whole,
                                        // as XML encoded in UTF-8 then Base64 in the objlicence
                                        // field.
                                        lics[i].CommandeId = newId;
                                        using (var client2 = new WebClient())
                                        {
                                            string srt = lics[i].saveMyXMLToString();
                                            AjouteDebug("moveNewCommand envoie " + srt);

                                            byte[] toEncodeAsBytes = System.Text.Encoding.UTF8.GetBytes(srt);
                                            string result = System.Convert.ToBase64String(toEncodeAsBytes);

                                            values = new NameValueCollection();
                                            values.Add("objlicence", result);

                                            response = client2.UploadValues("http://ns1.licences.example/basetvt/ClientFinals/EnregLicence", values);
                                            sr = System.Text.Encoding.UTF8.GetString(response);

                                            ResultatJJ3 r = new ResultatJJ3();
                                            r = r.loadFromString(sr);
                                            // The outcome is only logged: a refused move leaves
                                            // that licence under the old order and the loop goes
                                            // on.
                                            if (r == null)
                                            {
                                                AjouteDebug("moveNewCommand no answer from licence server");
                                            }
                                            else
                                            {
                                                if (r.statut == "echec")
                                                {
                                                    AjouteDebug("moveNewCommand échec!");
                                                }
                                                else if (r.statut.ToLower() == "ok")
                                                {

                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ec)
            {
                AjouteDebug("moveNewCommand Exception error:" + ec.Message);
            }
        }

        // retourne la string de la commande créée pour le mois courant
        private string creeCommandeDuMois(myViewBag v, string name, int oldId)
        {
            // Posts a new order dated the first of the current month, then writes "year,month,id"
            // to name and returns that same text; on any failure it returns "" and the file is not
            // written.
            try
            {
                DateTime dtf = DateTime.Now;
                int month = dtf.Month;
                int year = dtf.Year;

                dtf = new DateTime(year, month, 1);
                CultureInfo cultureinfo = new CultureInfo("fr-FR");
                // Uses the thread's current culture, not cultureinfo, so the month name in
                // Ref_Client follows the server's settings.
                string mm = dtf.ToString("MMMM");

                // Billing falls one month after the start and payment two months after; AddMonths
                // rolls the year, so an order for month 12 bills on the first of month 1.
                DateTime dtend = dtf.AddMonths(1);
                DateTime dtpay = dtend.AddMonths(1);
                using (var client = new WebClient())
                {
                    Commande1 c = new Commande1();
                    // CommandeId is sent as 0; the id used afterwards is the one the server
                    // returns in r.commande.
                    c.CommandeId = 0;
                    c.Ref_Client = "facture Visioscreen " + mm + " " + dtf.Year;
                    c.DistributeurId = 9;
                    c.InstallateurId = 1083;
                    c.ClientFinalId = 2399; // Obsolete
                    c.ProduitId = 1006;
                    c.Licence = "malicence en texte=inutile";
                    c.Date_Achat_Licences = dtf;
                    c.Nb_Licences = 1;
                    c.Type_Materiel = "Mibelio me demande de mettre qq chose";
                    c.Nb_diffuseurs = 1;
                    c.Commentaires = "Générée par webaccess";
                    c.Fin_Abonnement_Flag = 10;
                    c.Fin_Maintenance_Flag = 15;
                    c.Fin_Garantie_Flag = 20;
                    c.Date_Facturation = dtend;
                    c.Date_Payement = dtpay;
                    c.statut = 42;
                    c.var1 = 0;
                    c.var2 = 0;
                    c.var3 = 0;
                    c.param1 = "gre1";
                    c.param2 = "gre2";
                    c.param3 = "gre3";

                    // Same transport as for licences: XML, UTF-8 bytes, Base64 text in the
                    // objcommande form field.
                    string s = c.saveMyXMLToString();
                    byte[] toEncodeAsBytes = System.Text.Encoding.UTF8.GetBytes(s);
                    string result = System.Convert.ToBase64String(toEncodeAsBytes);

                    var values = new NameValueCollection();
                    values.Add("objcommande", result);

                    {
                        var response = client.UploadValues("http://ns1.licences.example/basetvt/Commandes/EnregCommande", values);
                        string sr = System.Text.Encoding.UTF8.GetString(response);
                        AjouteDebug("creeCommandeDuMois str=" + sr);

                        ResultatJJ3 r = new ResultatJJ3();
                        r = r.loadFromString(sr);
                        // A statut of "ok" in any case counts as success; anything else, or no
                        // parsed answer, ends in the "" return.
                        if (r != null && r.statut.ToLower() == "ok")
                        {
                            AjouteDebug("creeCommandeDuMois ResultatJJ3 ok");
                            if (r.commande != null)
                            {
                                AjouteDebug("creeCommandeDuMois commande ok, id=" + r.commande.CommandeId);

                                // month is not zero-padded, so month 4 is written as 4, matching
                                // what int.Parse reads back in verifieCommandeDuMois.
                                string t = year + "," + month + "," + r.commande.CommandeId;
                                // The file is written before licences are moved, so it points at
                                // the new order even if some moves fail.
                                StreamWriter writer = File.CreateText(name);
                                writer.Write(t);
                                writer.Close();

                                // oldId 0 marks a first creation with no earlier order, so there
                                // is nothing to move.
                                if (oldId != 0)
                                {
                                    moveNewCommand(v, dtf, oldId, r.commande.CommandeId);
                                }
                                // The returned text equals the file content, so
                                // verifieCommandeDuMois can parse sr directly without rereading
                                // the file.
                                return t;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AjouteDebug("creeCommandeDuMois Exception error:" + ex.Message);
            }
            return "";
        }
    }

}
