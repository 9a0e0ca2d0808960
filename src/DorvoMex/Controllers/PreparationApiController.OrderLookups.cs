/*
 * Fetches orders, their licences and single licences from a remote order service and turns them
 * into LCommande and LLicence1 lists. Every call posts form values with WebClient and deserializes
 * the XML reply with XmlSerializer. getLCommandes2 lists the final clients, loads the product list
 * once, and calls getLCommandes1 for each client that has neither an installer nor a distributor.
 * It then only logs licence details. retourneLicencesDeCommande and getLCommandes1 both query
 * per-order licences, and the product list they take is used to name licence types or to build a
 * PDF. Diagnostics go through AjouteDebug.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IdentityModel.Tokens;
using System.IO;
using System.Net.Http;
using System.Web.Http;
using DorvoMex.Models;
using QuaviZo.sources;
using System.Xml.Serialization;
using System.Linq;
using System.Net;
using System.Data.SqlClient;
using System.Text;
using System.Data;
using System.Security.Cryptography;
using System.Drawing.Imaging;
using System.Web.UI;

namespace DorvoMex.Controllers{
    public partial class PreparationApiController : ApiController
    {
        /// <summary>
        /// Encodes the string as UTF-8 bytes for XmlSerializer. getLCommandes1 needs it because it
        /// edits the reply as text before deserializing it.
        /// </summary>
        private static byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        /// <summary>
        /// Posts the order id and reads back a list of Commande1. For each order it makes a second
        /// request for that order's licences. Each licence becomes an LLicence1 with a trimmed
        /// Code, a fallback purchase date and a type name looked up in lp. Returns null when the
        /// order list comes back null or empty, after logging the raw reply.
        /// </summary>
        private List<LCommande> retourneLicencesDeCommande(myViewBag v, List<Produit1> lp, int commandId) {
            using (var client = new WebClient()) {
                var values = new NameValueCollection();
                var idco = commandId.ToString();
                values.Add("idcommande", idco);
                var response = client.UploadValues("http://ns1.orders-backend.example/basetvt/Commandes/LitCommande", values);
                var mstream = new MemoryStream(response);
                var reader = new XmlSerializer(typeof(List<Commande1>));
                var r = (List<Commande1>)reader.Deserialize(mstream);
                if (r != null && r.Count > 0) {
                    List<LCommande> commandes2 = new List<LCommande>();
                    // The order purchase date is formatted as two-digit day, then month, then
                    // four-digit year, separated by slashes, using fr-FR. This string fills
                    // licences that carry no date of their own.
                    var cult = new CultureInfo("fr-FR");
                    for (int i = 0; i < r.Count; i++) {
                        // Reset for every order, so an order without Date_Achat_Licences gives its
                        // licences an empty date rather than the previous order's date.
                        var dt = "";
                        if (r[i].Date_Achat_Licences.HasValue) {
                            dt = r[i].Date_Achat_Licences.Value.ToString("dd/MM/yyyy", cult);
                        }
                        var c = new LCommande(r[i]);
                        using (var client2 = new WebClient()) {
                            values = new NameValueCollection();
                            values.Add("idcommande", r[i].CommandeId.ToString());
                            response = client2.UploadValues("http://ns1.orders-backend.example/basetvt/Commandes/LitLicences", values);
                            string responseString = Encoding.UTF8.GetString(response);

                            mstream = new MemoryStream(response);
                            reader = new XmlSerializer(typeof(List<Licence1>));
                            var r2 = (List<Licence1>)reader.Deserialize(mstream);
                            // When the licence list is null or empty, c.lics is not assigned here
                            // and keeps whatever the LCommande constructor gave it.
                            if (r2 != null && r2.Count > 0) {
                                c.lics = new List<LLicence1>();
                                for (int j = 0; j < r2.Count; j++) {
                                    var d = new LLicence1(r2[j]);
                                    d.Code = d.Code.Trim();
                                    // Only an empty or null licence date is replaced; a licence
                                    // with its own date keeps it.
                                    if (d.Date_Achat=="" || d.Date_Achat == null)
                                    {
                                        d.Date_Achat = dt;
                                    }
                                    
                                    if (lp != null && lp.Count > 0)
                                    {
                                        // Linear search of the product list by ProduitId; the
                                        // first match wins. Without a match, or when lp is null or
                                        // empty, sType is left as set by the LLicence1
                                        // constructor.
                                        for (int k = 0; k < lp.Count; k++) {
                                            if (lp[k].ProduitId == d.Type) {
                                                d.sType = lp[k].Nom.Trim();
                                                break;
                                            }
                                        }
                                    }

                                    c.lics.Add(d);
                                }
                            }
                        }
                        commandes2.Add(c);
                    }
                    return commandes2;
                }
                else
                {
                    AjouteDebug("retourneLicencesDeCommende r=null");

                    string responseString = Encoding.UTF8.GetString(response);
                    AjouteDebug("retourneLicencesDeCommende responseString=" + responseString);
                }
            }
            return null;
        }


        /// <summary>
        /// Walks every final client returned by the service with an empty form. It loads orders
        /// with licences (com = 2, so no PDF) only for clients with neither InstallateurId nor
        /// DistributeurId. The result is used only for debug output: each licence with an empty
        /// ScheduleLevel is reported, and so is each order with no licences.
        /// </summary>
        private void getLCommandes2(myViewBag v)
        {
            using (var client = new WebClient()) {
                var values = new NameValueCollection();
                var response0 = client.UploadValues("http://ns1.orders-backend.example/basetvt/ClientFinals/LitClients", values);
                string responseString = Encoding.UTF8.GetString(response0);
                var mstream = new MemoryStream(response0);
                var reader = new XmlSerializer(typeof(List<ClientFinal1>));
                var r = (List<ClientFinal1>)reader.Deserialize(mstream);
                if (r == null || r.Count == 0) {
                    AjouteDebug("getLCommandes2 nothing");
                }

                List<Produit1> lp = null;
                try
                {
                    // A failure in chercheLicenses is swallowed, leaving lp null. getLCommandes1
                    // still runs with a null product list.
                    lp = chercheLicenses(true, 0).ToList();
                }
                catch { }
                if (lp==null)
                {
                    AjouteDebug("getLCommandes2 lp=null!!");
                }

                DateTime today = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

                AjouteDebug("getLCommandes2 r.Count=" + r.Count);
                for (int i = 0; i < r.Count; i++)
                {
                    // The try sits inside the loop, so an exception for one client is logged and
                    // the loop moves on to the next client.
                    try
                    {
                        AjouteDebug("!!!!! getLCommandes2 id=" + r[i].ClientFinalId +" nom="+r[i].Societe);
                        // Only clients with neither link set are processed; a client with either
                        // one is skipped silently.
                        if (r[i].InstallateurId.HasValue == false && r[i].DistributeurId.HasValue == false)
                        {
                            AjouteDebug("oui");
                            List<LCommande> lc = getLCommandes1(v, lp, 2, r[i].ClientFinalId);
                            if (lc != null && lc.Count > 0)
                            {
                                AjouteDebug("getLCommandes2 LCommands=" + SerializeObject(lc));
                                AjouteDebug("getLCommandes2 A1 commandes.Count=" + lc.Count);
                                int licCount = 0;
                                int licCountN = 0;
                                for (int cI = 0; cI < lc.Count; cI++){
                                    var c = lc[cI];
                                    if (c.lics != null && c.lics.Count > 0)
                                    {
                                        for (int ccc = 0; ccc < c.lics.Count; ccc++)
                                        {
                                            ScheduleLevels lll = null;
                                            // ToLower is called without a null check. A null
                                            // ScheduleLevel throws here, and the per-client catch
                                            // below ends processing of that client.
                                            string lllname = c.lics[ccc].ScheduleLevel.ToLower();
                                            if (lllname == "")
                                            {
                                                AjouteDebug("!!!norvanixExportDatas not normal for command id=" + c.CommandeId
                                                    + " date achat=" + c.Date_Achat_Licences + " commentaire=" + c.Commentaires);
                                                AjouteDebug("!!!norvanixExportDatas no schedule level name");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        AjouteDebug("!!!norvanixExportDatas no licence for command id=" + c.CommandeId
                                            + " date achat=" + c.Date_Achat_Licences + " commentaire=" + c.Commentaires);
                                    }
                                }
                                // Both counters start at zero and nothing in the loop above
                                // changes them, so this line always logs zeros.
                                AjouteDebug("!!!norvanixExportDatas licCount=" + licCount + " licCountN=" + licCountN);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        AjouteDebug("getLCommandes2 Exception error:" + ex.Message.ToString());
                    }
                }
            }
        }


        /// <summary>
        /// Posts the licence id and takes only the first element of the reply. That licence is
        /// returned, with Code trimmed, only when its ClientBraraLinId equals ClientTVToolsId. An
        /// unknown id, an owner mismatch or any exception (network or XML) all return null, and
        /// each case is logged.
        /// </summary>
        private QuaviZo.sources.Licence1 getLLicence1(int licId, int ClientTVToolsId)
        {
             
            AjouteDebug("getLLicence1 id="+ licId);
            try
            {
                using (var client = new WebClient()) {
                    var values = new NameValueCollection();
                    values.Add("idlicence", licId.ToString());
                    var response = client.UploadValues("http://ns1.orders-backend.example/basetvt/ClientFinals/LitLicence", values);
                    string responseString = Encoding.UTF8.GetString(response);

                    var mstream = new MemoryStream(response);
                    var reader = new XmlSerializer(typeof(List<Licence1>));
                    var r2 = (List<Licence1>)reader.Deserialize(mstream);
                    if (r2 != null && r2.Count > 0)
                    {
                        // Ownership check. For example, a request for licence 10 with
                        // ClientTVToolsId 3 returns nothing if the stored licence points to client
                        // 7.
                        if (r2[0].ClientBraraLinId == ClientTVToolsId)
                        {
                            r2[0].Code = r2[0].Code.Trim();
                            return r2[0];
                        }
                        AjouteDebug("getLLicence1 licence found but bad ClientTVToolsId="+r2[0].ClientBraraLinId+ " search="+ ClientTVToolsId);
                    }
                    else
                    {
                        AjouteDebug("getLLicence1 licence not found for "+licId);
                    }
                }
            }
            catch (Exception ex) {
                AjouteDebug("getLLicence1 Exception error: " + ex.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Posts clientId as "idinstallateur" and reads the client's orders. The com code chooses
        /// extra work. Codes 2, 4, 6 and 16 also fetch each order's licences, and codes 4, 6 and 16
        /// also build a PDF. For example, com = 2 gives licences but no PDF, com = 4 gives both,
        /// and com = 1 gives bare orders. Returns null when the order list is null or empty.
        /// </summary>
        private List<LCommande> getLCommandes1(myViewBag v, List<Produit1> lp, int com, int clientId) {
            AjouteDebug("getLCommandes1 com=" +com+" id="+ clientId);
            using (var client = new WebClient()) {
                var values = new NameValueCollection();
                var id = clientId.ToString();
                values.Add("idinstallateur", id);
                var response = client.UploadValues("http://ns1.orders-backend.example/basetvt/Commandes/LitCommandes", values);
                string responseString = Encoding.UTF8.GetString(response);
                // The reply's root element name is rewritten so the XML matches the
                // RetourLCommandes2 type given to XmlSerializer below. This is a plain text
                // replace, so every occurrence of the name anywhere in the reply changes.
                responseString = responseString.Replace("RetourLCommandes1", "RetourLCommandes2");

                // The edited string is turned back into UTF-8 bytes because the serializer reads
                // from a stream.
                var mstream = new MemoryStream(StringToUTF8ByteArray(responseString));
                var reader = new XmlSerializer(typeof(RetourLCommandes2));
                var r = (RetourLCommandes2)reader.Deserialize(mstream);
                var r1 = r.liste_commandes;
                if (r1 != null && r1.Count > 0) {
                    List<LCommande> commandes2 = new List<LCommande>();
                    for (int i = 0; i < r1.Count; i++) {
                        var c = new LCommande(r1[i]);
                        // Unlike retourneLicencesDeCommande, licences loaded here only get their
                        // Code trimmed. They get no fallback purchase date and no type name from
                        // lp.
                        if (com == 2 || com == 4 || com == 6 || com== 16) {
                            using (var client2 = new WebClient()) {
                                values = new NameValueCollection();
                                values.Add("idcommande", r1[i].CommandeId.ToString());
                                response = client2.UploadValues("http://ns1.orders-backend.example/basetvt/Commandes/LitLicences", values);

                                mstream = new MemoryStream(response);
                                reader = new XmlSerializer(typeof(List<Licence1>));
                                var r2 = (List<Licence1>)reader.Deserialize(mstream);
                                if (r2 != null && r2.Count > 0) {
                                    c.lics = new List<LLicence1>();
                                    for (int j = 0; j < r2.Count; j++) {
                                        var d = new LLicence1(r2[j]);
                                        d.Code = d.Code.Trim();
                                        c.lics.Add(d);
                                    }
                                }
                            }
                        }
                        commandes2.Add(c);
                    }
                    // Reverses the order sequence returned by the service before any PDF is built.
                    // The first element afterwards is the one that was last in the reply.
                    commandes2.Reverse();
                    // The PDF covers the whole list and the product list lp. Its result is stored
                    // only on the first order's message field, so callers must read it from index
                    // 0.
                    if (com == 4 || com == 6 || com == 16) {
                        if (commandes2 != null && commandes2.Count > 0) {
                            commandes2[0].message = generePDFCommandes(v, commandes2, lp);
                        }
                    }
                    return commandes2;
                }
                else {
                    AjouteDebug("getLCommandes1 r=null");
                }
            }
            return null;
        }
    }
}
