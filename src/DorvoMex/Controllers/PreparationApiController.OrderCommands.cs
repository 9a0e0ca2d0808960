/*
 * Runs one authorized POST endpoint that executes many licence and order commands, chosen by the
 * integer com field of the request. A request must first pass session, right and host/user gates.
 * The product catalogue is then loaded once and shared by the branches that turn product names or
 * ids into type codes. Read branches fetch orders and licences from the remote licence base as XML
 * and map them into LCommande/LLicence1 lists, some adding a generated PDF message. Write branches
 * build Licence1 or Commande1 objects, send them base64-encoded to the remote base and mirror the
 * result in the local licence-item tables. Write branches, failed checks and any thrown exception
 * all end in a null return.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Web;
using System.Web.Http;
using System.Xml.Serialization;
using System.Data.SqlClient;
using DorvoMex.Models;
using System.Dynamic;
using QuaviZo.sources;
using Newtonsoft.Json;
using System.Data;
using System.Globalization;
using System.Security;
using System.Security.Permissions;

namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : ApiController
    {
        /// <summary>
        /// Dispatches on telrevexParams.com. The fields var1..var5 and command1..command4 change
        /// meaning from branch to branch: var1 is an order id, a licence id, a user id, a count or
        /// a mode depending on com, and the command strings carry names, client references and
        /// dd/MM/yyyy dates. Branches 6, 16 and 29 write values back into telrevexParams, but the
        /// method never returns that object, so those writes only reach a caller holding the same
        /// instance.
        /// </summary>
        [Authorize]
        [HttpPost]
        public IEnumerable<LCommande> getLCommandes(TVTAwesomiumParams telrevexParams)
        {
            // The whole body sits in one try. Any failure therefore ends in the logged catch at
            // the bottom and a null result, not an HTTP error. This covers WebClient network
            // errors, XML that won't deserialize and null dereferences.
            try
            {
                AjouteDebug("getLCommandes");
                // A missing request body arrives as a null parameter and is answered with null.
                if (telrevexParams == null)
                {
                    return null; 
                }
                // getViewBag(true) supplies the context every later branch reads: the signed-in
                // user and its rights table, the log-as email and the helper giving access to the
                // local licence tables.
                myViewBag myViewBag = this.getViewBag(true);
                if (myViewBag == null)
                {
                    return null;
                }
                // An empty userEmail is treated as no signed-in user.
                if (myViewBag.userEmail == "")
                {
                    return null;
                }
                // Right index 41 must be non-zero for any command, whatever the com value.
                if (myViewBag.telrevexUser.R.rights[41] == 0)
                {
                    return null;
                }
                // Commands are split into ranges with different gates. com below 20, including
                // negative values, needs one of two media hosts and one of a fixed set of user
                // emails. com from 20 to 39 needs a specific host/user pairing. com of 40 and
                // above is refused here. For example com=6 goes through the first gate, com=26
                // through the second, and com=45 returns null.
                if (telrevexParams.com < 20)
                {
                    // Reads the application-wide configuration object from HttpApplicationState.
                    // Its mediasURL is lower-cased so the host test ignores case.
                    QuaviZo.sources.configuration config = System.Web.HttpContext.Current.Application["Configuration"] as QuaviZo.sources.configuration;
                    String appUrl = config.mediasURL.ToLower();
                    // An empty then-branch means the check passed; only the else returns null. The
                    // host test comes first, then the user test.
                    if (appUrl.Contains("n6.hosting.example") || appUrl.Contains("screens.partner.example"))
                    {
                    }
                    else
                    {
                        return null;
                    }
                    // User emails are compared exactly, without lower-casing, so a stored address
                    // must match in case as well.
                    if (myViewBag.telrevexUser.email == "admin1@cloud.example" || myViewBag.telrevexUser.email == "contact@partner.example" || myViewBag.telrevexUser.email == "support1@hosting.example" || myViewBag.telrevexUser.email == "admin@hosting.example")
                    {
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (telrevexParams.com < 40)
                {
                    QuaviZo.sources.configuration config = System.Web.HttpContext.Current.Application["Configuration"] as QuaviZo.sources.configuration;
                    String appUrl = config.mediasURL.ToLower();
                    // Two pairings are accepted: the first host with its single user, or the
                    // second host with its single user plus a further check on the log-as
                    // identity.
                    if (appUrl.Contains("n6.hosting.example") && myViewBag.telrevexUser.email=="admin1@cloud.example")
                    {
                    }
                    else if (appUrl.Contains("prod8.cloud.example")&&myViewBag.telrevexUser.email=="AD@cloud.example")
                    {
                        // The first log-as address is compared as stored and the others after
                        // ToLower. Only the listed identities may use the second pairing; any
                        // other log-as value returns null.
                        if(myViewBag.logasEmail=="admin1@cloud.example" || myViewBag.logasEmail.ToLower()=="user2@cloud.example" || myViewBag.logasEmail.ToLower()=="support1@hosting.example" || myViewBag.logasEmail.ToLower()=="admin@hosting.example")
                        {

                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // com of 40 or more has no gate and is always refused.
                    return null;
                }
                // Reached only when every gate has passed.
                AjouteDebug("getLCommandes OK, com=" + telrevexParams.com);
                // The product catalogue is loaded once for the branches that need type names or
                // ids. A failure leaves listProd null instead of aborting, so read branches still
                // run. Branches 26, 28 and 30 check for a null or empty list and log instead of
                // resolving a type.
                List<Produit1> listProd = null;
                try
                {
                    listProd = chercheLicenses(true, 0).ToList();
                }
                catch
                {

                }
                // Listing modes 0, 1, 2 and 4 delegate to getLCommandes1, passing com through as
                // its mode along with a fixed installer id.
                if (telrevexParams.com == 0 || telrevexParams.com == 1 || telrevexParams.com == 2 || telrevexParams.com == 4)
                {
                    return getLCommandes1(myViewBag, listProd, telrevexParams.com, 1083);
                }
                else if (telrevexParams.com == 6) //commande du mois en cours
                {
                    string datec = "";
                    bool fin = false;


                    // verifieCommandeDuMois with false looks up the current month's order. When
                    // none exists this branch returns null, unlike branch 16, which still produces
                    // a document.
                    commandeDuMois cmd = verifieCommandeDuMois(myViewBag, false);
                    if (cmd == null)
                    {
                        return null;
                    }

                    fin = true;
                    // The found order id is written into telrevexParams.var1 and then used for the
                    // licence lookup, the same field branch 3 takes from the client.
                    telrevexParams.var1 = cmd.commandId;
                    datec = cmd.datec;




                    // retourneLicencesDeCommande returns the order's licences as LCommande
                    // entries; a null result stops the branch.
                    List<LCommande> commandes = retourneLicencesDeCommande(myViewBag, listProd, telrevexParams.var1);
                    if (commandes == null)
                    {
                        return null;
                    }
                    // The generated document text is attached to the first entry only. An empty
                    // but non-null list makes this index throw, and the outer catch then returns
                    // null.
                    commandes[0].message = generePDFCommandes1(myViewBag, commandes, listProd, datec, false);
                    return commandes;

                }
                else if (telrevexParams.com == 16) //commande du mois en cours nullonfab
                {
                    // A variant of branch 6 that passes true to both the month lookup and the PDF
                    // generator. It never returns null for a missing order; it falls through to a
                    // placeholder entry instead.
                    List<LCommande> commandes = null;
                    string datec = "";
                    AjouteDebug("16-1");
                    commandeDuMois cmd = verifieCommandeDuMois(myViewBag, true);
                    if (cmd != null)
                    {
                        AjouteDebug("16-2");
                        telrevexParams.var1 = cmd.commandId;
                        datec = cmd.datec;
                        commandes = retourneLicencesDeCommande(myViewBag, listProd, telrevexParams.var1);
                        if (commandes != null)
                        {
                            AjouteDebug("16-3");
                            commandes[0].message = generePDFCommandes1(myViewBag, commandes, listProd, datec, true);
                            return commandes;
                        }
                    }
                    // Reached when no order exists or its licences can't be read. A single blank
                    // LCommande gives generePDFCommandes1 an entry to receive the message. If an
                    // order was found but its licences weren't, datec still holds that order's
                    // date here.
                    if (commandes == null)
                    {
                        AjouteDebug("16-4");
                        commandes = new List<LCommande>();
                        LCommande lcomm = new LCommande();
                        commandes.Add(lcomm);

                    }
                    AjouteDebug("16-5");
                    // In this path the generator always receives the placeholder list, so the
                    // branch returns a one-element list unless something throws.
                    commandes[0].message = generePDFCommandes1(myViewBag, commandes, listProd, datec, true);
                    return commandes;

                }
                else if (telrevexParams.com == 3)
                {
                    // Looks up the licences of the order whose id the client sends in var1 and
                    // returns the result unchanged, including null.
                    List<LCommande> ret = retourneLicencesDeCommande(myViewBag, listProd, telrevexParams.var1);
                    return ret;
                }
                else if (telrevexParams.com == 5)
                {
                    // Branch 5 reads every order of one fixed installer id from the remote licence
                    // base and flattens all their licences into a single LCommande.
                    using (var webClient = new System.Net.WebClient())
                    {
                        var values = new System.Collections.Specialized.NameValueCollection();
                        string id = "1083";

                        values.Add("idinstallateur", id);
                        // UploadValues sends the collection as a form-urlencoded POST and returns
                        // the raw response bytes.
                        var response = webClient.UploadValues(@"http://ns1.hosting.example/licensebase/Commandes/LitCommandes", values);

                        var responseString = Encoding.UTF8.GetString(response);
                        // Renames the root element from RetourLCommandes1 to RetourLCommandes2 so
                        // that the document deserializes with the RetourLCommandes2 serializer
                        // created below.
                        responseString = responseString.Replace("RetourLCommandes1", "RetourLCommandes2");

                        // The edited text is turned back into UTF-8 bytes because the serializer
                        // reads from a stream.
                        MemoryStream ms = new MemoryStream(StringToUTF8ByteArray(responseString));
                        XmlSerializer serializer = new XmlSerializer(typeof(QuaviZo.sources.RetourLCommandes2));
                        QuaviZo.sources.RetourLCommandes2 retour = (QuaviZo.sources.RetourLCommandes2)serializer.Deserialize(ms);
                        List<QuaviZo.sources.Commande1> commandes = retour.liste_commandes;
                        // With no orders, the branch logs and falls through to the final null
                        // return.
                        if (commandes != null && commandes.Count > 0)
                        {
                            List<LCommande> retour2 = new List<LCommande>();
                            // The result entry is built from the first order only, and the loop
                            // appends licences from all orders to it. Example: three orders
                            // holding 2, 0 and 4 licences give a one-element list whose entry has
                            // 6 licences and was constructed from the first order.
                            LCommande c = new LCommande(commandes[0]);
                            c.lics = new List<LLicence1>();
                            for (int i = 0; i < commandes.Count; i++)
                            {
                                // One extra request per order fetches its licences by order id.
                                // This reply is deserialized straight from the bytes, with no root
                                // rename.
                                using (var webClient2 = new System.Net.WebClient())
                                {
                                    values = new System.Collections.Specialized.NameValueCollection();
                                    values.Add("idcommande", "" + commandes[i].CommandeId);
                                    response = webClient2.UploadValues(@"http://ns1.hosting.example/licensebase/Commandes/LitLicences", values);
                                    ms = new MemoryStream(response);
                                    serializer = new XmlSerializer(typeof(List<QuaviZo.sources.Licence1>));
                                    List<QuaviZo.sources.Licence1> data = (List<QuaviZo.sources.Licence1>)serializer.Deserialize(ms);
                                    if (data != null && data.Count > 0)
                                    {
                                        for (int j = 0; j < data.Count; j++)
                                        {
                                            LLicence1 lic = new LLicence1(data[j]);
                                            // An empty ScheduleLevel falls back to the order's
                                            // Commentaires text. A null ScheduleLevel is kept,
                                            // since only "" is tested.
                                            if (lic.ScheduleLevel == "")
                                                lic.ScheduleLevel = commandes[i].Commentaires;
                                            // The order's Ref_Client is trimmed. A null value
                                            // would throw, and the outer catch would then return
                                            // null for the whole request.
                                            lic.Ref_Client = commandes[i].Ref_Client.Trim();
                                            // Resolves the type code. A null Type gets a fixed
                                            // default code. Otherwise getTypeSFromType maps the
                                            // number through the product list, and if that yields
                                            // "" the number itself is used as text, so an unmapped
                                            // type 57 becomes "57".
                                            if (data[j].Type == null)
                                            {
                                                lic.sType = "TVTLA1Vs";
                                            }
                                            else
                                            {
                                                lic.sType = getTypeSFromType(listProd, data[j].Type.Value);
                                                if (lic.sType == "")
                                                    lic.sType = "" + data[j].Type;
                                            }

                                            // Every licence read through this branch gets status
                                            // "P".
                                            lic.sStatus = "P";

                                            // A missing purchase date is filled from the order's
                                            // Date_Achat_Licences. No culture is passed, so the
                                            // "/" in the pattern becomes the current culture's
                                            // date separator, unlike the fr-FR formatting used by
                                            // the write branches.
                                            if (lic.Date_Achat == "" || lic.Date_Achat == null)
                                            {
                                                if (commandes[i].Date_Achat_Licences != null)
                                                    lic.Date_Achat = commandes[i].Date_Achat_Licences.Value.ToString("dd/MM/yyyy");
                                            }
                                            // Commentaires always comes from the order and
                                            // overwrites whatever the licence carried.
                                            lic.Commentaires = commandes[i].Commentaires;
                                            c.lics.Add(lic);
                                        }
                                    }
                                }
                            }
                            // When orders exist, the result always has exactly one element.
                            retour2.Add(c);
                            return retour2;
                        }

                        AjouteDebug("getLCommandes r=null");
                    }
                }
                else if (telrevexParams.com == 21)
                {
                    // Like modes 0–4, but the mode argument comes from var1 and the second fixed
                    // installer id is used.
                    return getLCommandes1(myViewBag, listProd, telrevexParams.var1, 1051);
                }
                else if (telrevexParams.com == 23)//chercher commande admin
                {
                    // The same order lookup as branch 3, reached through the second gate.
                    List<LCommande> ret = retourneLicencesDeCommande(myViewBag, listProd, telrevexParams.var1);
                    return ret;
                }
                else if (telrevexParams.com == 24)
                {

                }
                else if (telrevexParams.com == 25)
                {
                    // Same flow as branch 5 for the second fixed installer id. The mapping rules
                    // below repeat branch 5's line for line, so results stay consistent only while
                    // both blocks are changed together.
                    using (var webClient = new System.Net.WebClient())
                    {
                        var values = new System.Collections.Specialized.NameValueCollection();
                        string id = "1051";
                        values.Add("idinstallateur", id);
                        var response = webClient.UploadValues(@"http://ns1.hosting.example/licensebase/Commandes/LitCommandes", values);

                        var responseString = Encoding.UTF8.GetString(response);
                        // The same root-element rename as in branch 5, needed for the
                        // RetourLCommandes2 serializer.
                        responseString = responseString.Replace("RetourLCommandes1", "RetourLCommandes2");

                        MemoryStream ms = new MemoryStream(StringToUTF8ByteArray(responseString));
                        XmlSerializer serializer = new XmlSerializer(typeof(QuaviZo.sources.RetourLCommandes2));
                        QuaviZo.sources.RetourLCommandes2 retour = (QuaviZo.sources.RetourLCommandes2)serializer.Deserialize(ms);
                        List<QuaviZo.sources.Commande1> commandes = retour.liste_commandes;
                        if (commandes != null && commandes.Count > 0)
                        {
                            List<LCommande> retour2 = new List<LCommande>();
                            // All orders' licences are again merged into one entry built from the
                            // first order.
                            LCommande c = new LCommande(commandes[0]);
                            c.lics = new List<LLicence1>();
                            for (int i = 0; i < commandes.Count; i++)
                            {
                                using (var webClient2 = new System.Net.WebClient())
                                {
                                    values = new System.Collections.Specialized.NameValueCollection();
                                    values.Add("idcommande", "" + commandes[i].CommandeId);
                                    response = webClient2.UploadValues(@"http://ns1.hosting.example/licensebase/Commandes/LitLicences", values);
                                    ms = new MemoryStream(response);
                                    serializer = new XmlSerializer(typeof(List<QuaviZo.sources.Licence1>));
                                    List<QuaviZo.sources.Licence1> data = (List<QuaviZo.sources.Licence1>)serializer.Deserialize(ms);
                                    if (data != null && data.Count > 0)
                                    {
                                        for (int j = 0; j < data.Count; j++)
                                        {
                                            LLicence1 lic = new LLicence1(data[j]);
                                            // The same fallbacks as branch 5: an empty level takes
                                            // the order comment, and Ref_Client is trimmed.
                                            if (lic.ScheduleLevel == "")
                                                lic.ScheduleLevel = commandes[i].Commentaires;
                                            lic.Ref_Client = commandes[i].Ref_Client.Trim();
                                            if (data[j].Type == null)
                                            {
                                                lic.sType = "TVTLA1Vs";
                                            }
                                            else
                                            {
                                                // The product list maps the numeric type to its
                                                // code; an unmapped number is kept as text.
                                                lic.sType = getTypeSFromType(listProd, data[j].Type.Value);
                                                if (lic.sType == "")
                                                    lic.sType = "" + data[j].Type;
                                            }

                                            lic.sStatus = "P";

                                            // A missing purchase date comes from the order,
                                            // formatted with the current culture's separator.
                                            if (lic.Date_Achat == "" || lic.Date_Achat == null)
                                            {
                                                if (commandes[i].Date_Achat_Licences != null)
                                                    lic.Date_Achat = commandes[i].Date_Achat_Licences.Value.ToString("dd/MM/yyyy");
                                            }
                                            lic.Commentaires = commandes[i].Commentaires;
                                            c.lics.Add(lic);
                                        }
                                    }
                                }
                            }
                            retour2.Add(c);
                            return retour2;
                        }
                    }
                }
                else if (telrevexParams.com == 26) //créer une licence pour un AD
                {

                    // Branch 26 creates licences under an existing order. command2 is the product
                    // name, command1 a client reference stored in param1, command3/command4 the
                    // start and expiry dates, var1 the order id and var4 the number of licences to
                    // create.
                    string licenceName = telrevexParams.command2;
                    AjouteDebug("getLCommandes create a licence for AD: type=" + licenceName + " ref_client=" + telrevexParams.command1 + " nbre=" + telrevexParams.var1);
                    int typeLic = 0;
                    // var1 is the order id here. Zero or a negative value skips everything with a
                    // log line.
                    if (telrevexParams.var1 > 0)
                    {
                        if (listProd == null || listProd.Count == 0)
                        {
                            AjouteDebug("getLCommandes cannot get licences from JJServer");
                        }
                        else
                        {

                            // Products are matched by exact, case-sensitive Nom, and the first
                            // match wins. typeLic stays 0 when the catalogue is missing or the
                            // name isn't found, and a product whose id is 0 would look the same as
                            // not found.
                            for (int i = 0; i < listProd.Count; i++)
                            {
                                if (listProd[i].Nom == licenceName)
                                {
                                    typeLic = listProd[i].ProduitId;
                                    break;
                                }
                            }
                        }
                        if (typeLic != 0)
                        {
                            AjouteDebug("getLCommandes PP1");
                            List<QuaviZo.sources.Commande1> commande = null;
                            byte[] response = null;
                            using (var webClient = new System.Net.WebClient())
                            {
                                AjouteDebug("getLCommandes com=3 id=" + telrevexParams.var1);
                                var values = new System.Collections.Specialized.NameValueCollection();
                                values.Add("idcommande", "" + telrevexParams.var1);
                                // The order must exist remotely. LitCommande returns a list, and
                                // the branch continues only when it holds exactly one element.
                                response = webClient.UploadValues(@"http://ns1.hosting.example/licensebase/Commandes/LitCommande", values);
                                MemoryStream ms = new MemoryStream(response);
                                XmlSerializer serializer = new XmlSerializer(typeof(List<QuaviZo.sources.Commande1>));
                                commande = (List<QuaviZo.sources.Commande1>)serializer.Deserialize(ms);
                            }
                            if (commande != null && commande.Count == 1)
                            {
                                AjouteDebug("getLCommandes PP2");
                                // Dates are parsed with fr-FR and the exact pattern dd/MM/yyyy. A
                                // missing or malformed value is logged and the current time is
                                // kept, so a bad date becomes the time of the request.
                                CultureInfo culture = new CultureInfo("fr-FR");
                                DateTime creationDate = DateTime.Now;
                                try
                                {
                                    creationDate = DateTime.ParseExact(telrevexParams.command3, "dd/MM/yyyy", culture);
                                }
                                catch (Exception ex)
                                {
                                    AjouteDebug("getLCommandes Exception error in date parse:" + ex.Message.ToString());
                                }
                                DateTime expDate = DateTime.Now;
                                try
                                {
                                    expDate = DateTime.ParseExact(telrevexParams.command4, "dd/MM/yyyy", culture);
                                }
                                catch (Exception ex)
                                {
                                    AjouteDebug("getLCommandes Exception error in date parse:" + ex.Message.ToString());
                                }
                                // var4 sets how many licences are created, one request each. Zero
                                // or a negative value creates none, and the branch still returns
                                // null.
                                int max = telrevexParams.var4;
                                for (int i = 0; i < max; i++)
                                {
                                    using (var webClient = new System.Net.WebClient())
                                    {
                                        QuaviZo.sources.Licence1 licence = new QuaviZo.sources.Licence1();
                                        // Each licence gets LicenceId 0, an empty Code, no
                                        // schedule level and Nb_Licences 1. The start date is
                                        // stored as fr-FR text in param2, the expiry as a
                                        // DateTime, and the client reference in param1.
                                        licence.LicenceId = 0;
                                        licence.Code = "";
                                        licence.CommandeId = telrevexParams.var1;
                                        licence.ScheduleLevel = "";
                                        licence.ScheduleLevelId = 0;
                                        licence.Nom_Cloud = "prod8.cloud.example";
                                        licence.Type = typeLic;
                                        licence.param2 = creationDate.ToString("dd/MM/yyyy", culture);
                                        licence.Date_Expiration = expDate;
                                        licence.Nb_Licences = 1;
                                        licence.ClientBraraLinId = 4558;
                                        licence.DistributeurId = 9;
                                        licence.InstallateurId = 1051;
                                        licence.param1 = telrevexParams.command1;
                                        // The licence goes out as its own XML serialization,
                                        // encoded to UTF-8 bytes and then base64 text, in the
                                        // objlicence form field. Every write to EnregLicence and
                                        // EnregCommande in this method uses the same encoding.
                                        string myLic = licence.saveMyXMLToString();
                                        byte[] myLic2 = System.Text.Encoding.UTF8.GetBytes(myLic);
                                        string objlicence = System.Convert.ToBase64String(myLic2);
                                        var values = new System.Collections.Specialized.NameValueCollection();
                                        values.Add("objlicence", objlicence);
                                        response = webClient.UploadValues(@"http://ns1.hosting.example/licensebase/ClientFinals/EnregLicence", values);
                                        string str_data = Encoding.UTF8.GetString(response);
                                        QuaviZo.sources.ResultatJJ3 retour = new QuaviZo.sources.ResultatJJ3();
                                        // loadFromString parses the reply. The status is only
                                        // logged, and a reported failure doesn't stop the loop:
                                        // with var4=3 and a refused second licence, the third is
                                        // still requested.
                                        retour = retour.loadFromString(str_data);
                                        if (retour == null)
                                        {
                                            AjouteDebug("no answer from licence server");
                                        }
                                        else
                                        {
                                            // statut is compared to "echec" case-sensitively but
                                            // to "ok" after lower-casing; any other value is
                                            // ignored.
                                            if (retour.statut == "echec")
                                            {
                                                AjouteDebug("échec!");
                                            }
                                            else if (retour.statut.ToLower() == "ok")
                                            {
                                                AjouteDebug("getLCommandes OK for creation license resultatJJ3=" + SerializeObject(retour.licence));
                                            }
                                        }
                                    }
                                }

                            }
                        }
                        else
                        {
                            AjouteDebug("getLCommandes cannot find licence " + telrevexParams.command2);
                        }
                    }
                    else
                    {
                        AjouteDebug("getLCommandes cannot create " + telrevexParams.var1 + " licences...");
                    }
                }
                else if (telrevexParams.com == 27) //delete licence
                {
                    // Branch 27 deletes one licence by its id in var1, first remotely and then in
                    // the local licence-item table.
                    AjouteDebug("getLCommandes case 27: delete licence " + telrevexParams.var1);
                    using (var webClient = new System.Net.WebClient())
                    {
                        var values = new System.Collections.Specialized.NameValueCollection();
                        values.Add("idlicence", "" + telrevexParams.var1);
                        // The licence is read first so its owner, code and level are known before
                        // it is deleted.
                        var response = webClient.UploadValues(@"http://ns1.hosting.example/licensebase/ClientFinals/LitLicence", values);
                        var responseString = Encoding.UTF8.GetString(response);
                        MemoryStream ms = new MemoryStream(response);
                        XmlSerializer serializer = new XmlSerializer(typeof(List<QuaviZo.sources.Licence1>));
                        // LitLicence answers with a list; only its first element is used.
                        List<QuaviZo.sources.Licence1> data = (List<QuaviZo.sources.Licence1>)serializer.Deserialize(ms);
                        if (data != null && data.Count > 0)
                        {
                            AjouteDebug("getLCommandes licence found ClientBraraLinId=" + data[0].ClientBraraLinId);
                            // Only licences whose ClientBraraLinId equals the fixed client id that
                            // branches 26 and 30 assign on creation may be deleted. Any other
                            // licence is logged and left alone.
                            if (data[0].ClientBraraLinId == 4558)
                            {

                                AjouteDebug("licence à supprimer trouvée");
                                using (var webClient2 = new System.Net.WebClient())
                                {
                                    values = new System.Collections.Specialized.NameValueCollection();
                                    values.Add("idlicence", "" + telrevexParams.var1);
                                    // The remote delete reply is logged but not examined. The
                                    // local clean-up below runs whatever it says, using data[0] as
                                    // read before the delete.
                                    response = webClient2.UploadValues(@"http://ns1.hosting.example/licensebase/ClientFinals/SuppLicence", values);
                                    responseString = Encoding.UTF8.GetString(response);
                                    AjouteDebug("retour:" + responseString);
                                    // Local clean-up needs a non-null, non-zero ScheduleLevelId,
                                    // because local items are listed per level.
                                    if (data[0].ScheduleLevelId != null)
                                    {
                                        int id = data[0].ScheduleLevelId.Value;
                                        AjouteDebug("ScheduleLevelId=" + id);
                                        if (id != 0)
                                        {
                                            List<TvtLicence> listLic = new List<TvtLicence>();

                                            List<TVTLicenceItem> telrevexL = myViewBag.myTELREVEXHelper.TVT.tvtEVW.getTVTLicenceItemListSQL(id);
                                            if (telrevexL != null && telrevexL.Count > 0)
                                            {
                                                AjouteDebug("TELREVEXLicenceItem not null code=" + data[0].Code);
                                                // A local item name may hold the code as stored
                                                // remotely or in the form produced by
                                                // convertToLicenceWithMinus, so both are compared.
                                                // Only the first matching item is deleted, by its
                                                // compteur key.
                                                string newC=convertToLicenceWithMinus(data[0].Code);
                                                for (int i = 0; i < telrevexL.Count; i++)
                                                {
                                                    AjouteDebug("compare " + telrevexL[i].name + " avec " + data[0].Code +" licn="+newC);
                                                    if (telrevexL[i].name == data[0].Code || telrevexL[i].name==newC)
                                                    {
                                                        AjouteDebug("trouvé à supprimer licence");
                                                        myViewBag.myTELREVEXHelper.TVT.tvtEVW.TVTLicenceItemDeleteSQL(telrevexL[i].compteur);
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                            else
                            {
                                AjouteDebug("getLCommandes cannot find licence");
                            }
                        }
                    }
                }
                else if (telrevexParams.com == 28) //change licence commande
                {
                    // Branch 28 edits an existing licence and moves it to another level. var1 is
                    // the licence id, var5 the target schedule level id, command2 an optional new
                    // product name, command1 the new param1 value and command3/command4 new dates.
                    int typeLicId = 0;
                    string typeLicName = "";
                    // An empty command2 keeps the current type. A name not found in the catalogue
                    // also keeps it, since typeLicId stays 0.
                    if (telrevexParams.command2 != "")
                    {
                        if (listProd == null || listProd.Count == 0)
                        {
                            AjouteDebug("getLCommandes29 cannot get licences from JJServer");
                        }
                        else
                        {

                            for (int i = 0; i < listProd.Count; i++)
                            {
                                if (listProd[i].Nom == telrevexParams.command2)
                                {
                                    typeLicId = listProd[i].ProduitId;
                                    typeLicName = telrevexParams.command2;
                                    break;
                                }
                            }
                        }
                    }


                    int idLic = telrevexParams.var1;
                    // A zero licence id returns null before anything is read or changed.
                    if (idLic == 0)
                        return null;

                    int scheduleLevelId = telrevexParams.var5;

                    // The full level name is resolved for the signed-in user and stored on the
                    // licence as ScheduleLevel next to the id.
                    string scheduleLevelName = myViewBag.myTELREVEXHelper.getFullScheduleLevelName(myViewBag.telrevexUser, scheduleLevelId);
                    AjouteDebug("getLCommandes28 scheduleLevelId=" + scheduleLevelId + " scheduleLevelName=" + scheduleLevelName);
                    // getLLicence1 with the fixed client id acts as a pre-check. When it finds
                    // nothing, the branch returns null before any change; its result isn't used
                    // further, and the licence is read again below.
                    QuaviZo.sources.Licence1 lic1 = getLLicence1(telrevexParams.var1, 4558);
                    if (lic1 == null)
                    {
                        AjouteDebug("getLCommandes28 lic=" + idLic + " not found");
                        return null;
                    }
                    AjouteDebug("getLCommandes28 P1");

                    int newIdCommande = telrevexParams.var5;
                    CultureInfo culture = new CultureInfo("fr-FR");
                    DateTime creationDate = DateTime.Now;
                    // The same fr-FR dd/MM/yyyy parsing as branch 26; a bad value falls back to
                    // the current time.
                    try
                    {
                        creationDate = DateTime.ParseExact(telrevexParams.command3, "dd/MM/yyyy", culture);
                    }
                    catch (Exception ex)
                    {
                        AjouteDebug("getLCommandes28 Exception error in date parse:" + ex.Message.ToString());
                    }
                    DateTime expDate = DateTime.Now;
                    try
                    {
                        expDate = DateTime.ParseExact(telrevexParams.command4, "dd/MM/yyyy", culture);
                    }
                    catch (Exception ex)
                    {
                        AjouteDebug("getLCommandes28 Exception error in date parse:" + ex.Message.ToString());
                    }
                    using (var webClient = new System.Net.WebClient())
                    {
                        var values = new System.Collections.Specialized.NameValueCollection();
                        values.Add("idlicence", "" + idLic);
                        // Reads the licence's current state; the raw reply is logged before
                        // deserialization.
                        var response = webClient.UploadValues(@"http://ns1.hosting.example/licensebase/ClientFinals/LitLicence", values);
                        var responseString = Encoding.UTF8.GetString(response);
                        AjouteDebug("licence for " + idLic + " res=" + responseString);
                        MemoryStream ms = new MemoryStream(response);
                        XmlSerializer serializer = new XmlSerializer(typeof(List<QuaviZo.sources.Licence1>));
                        List<QuaviZo.sources.Licence1> data = (List<QuaviZo.sources.Licence1>)serializer.Deserialize(ms);
                        if (data != null && data.Count > 0)
                        {
                            // The remote code is trimmed before it is used to find local items.
                            string licCode = data[0].Code.Trim();
                            AjouteDebug("getLCommandes28 licence rerceived current=" + data[0].CommandeId + " code=" + licCode);

                            // Every local item registered under the code, in either the plain or
                            // the convertToLicenceWithMinus form, is deleted before the updated
                            // item is written. Old entries for this licence therefore don't
                            // survive under either name.
                            List<QuaviZo.sources.TVTLicenceItem> listti = myViewBag.myTELREVEXHelper.TVT.tvtEVW.getTVTLicenceItemListSQL(0, 1, licCode);
                            if (listti != null && listti.Count > 0)
                            {
                                for (int i = 0; i < listti.Count; i++)
                                {
                                    AjouteDebug("getLCommandes28 delete BraraLin licence licence " + listti[i].compteur);
                                    myViewBag.myTELREVEXHelper.TVT.tvtEVW.TVTLicenceItemDeleteSQL(listti[i].compteur);
                                }
                            }
                            string licCode2 = convertToLicenceWithMinus(licCode);
                            listti = myViewBag.myTELREVEXHelper.TVT.tvtEVW.getTVTLicenceItemListSQL(0, 1, licCode2);
                            if (listti != null && listti.Count > 0)
                            {
                                for (int i = 0; i < listti.Count; i++)
                                {
                                    AjouteDebug("getLCommandes28 delete BraraLin licence licence " + listti[i].compteur);
                                    myViewBag.myTELREVEXHelper.TVT.tvtEVW.TVTLicenceItemDeleteSQL(listti[i].compteur);
                                }
                            }

                            // Only the fields set below change on the licence read back.
                            // Everything else, including Code, LicenceId and Nb_Licences, is sent
                            // back as it came.
                            if (typeLicId != 0)
                                data[0].Type = typeLicId;
                            data[0].ScheduleLevel = scheduleLevelName;
                            data[0].ScheduleLevelId = scheduleLevelId;
                            data[0].param2 = creationDate.ToString("dd/MM/yyyy", culture);
                            data[0].Date_Expiration = expDate;
                            data[0].param1 = telrevexParams.command1;
                            // Missing distributor and installer ids are filled with the same fixed
                            // values that branches 26 and 30 give new licences.
                            if (data[0].DistributeurId == null)
                            {
                                data[0].DistributeurId = 9;
                            }
                            if (data[0].InstallateurId == null)
                            {
                                data[0].InstallateurId = 1051;
                            }

                            using (var webClient2 = new WebClient())
                            {
                                // Same XML → UTF-8 → base64 encoding in the objlicence field as
                                // every licence write here.
                                string myLic = data[0].saveMyXMLToString();
                                byte[] myLic2 = System.Text.Encoding.UTF8.GetBytes(myLic);
                                string objlicence = System.Convert.ToBase64String(myLic2);
                                values = new System.Collections.Specialized.NameValueCollection();
                                values.Add("objlicence", objlicence);
                                response = webClient2.UploadValues(@"http://ns1.hosting.example/licensebase/ClientFinals/EnregLicence", values);
                                responseString = Encoding.UTF8.GetString(response);
                                // The reply is only logged; the local item below is written
                                // regardless of it.
                                AjouteDebug("getLCommandes answer=" + responseString);
                                // The local item mirrors the remote licence: the dashed code as
                                // name, the new dates, the count from Nb_Licences, the numeric
                                // type and its code via getTypeSFromType, the remote LicenceId and
                                // the level. A null Nb_Licences or Type leaves the item's
                                // defaults.
                                QuaviZo.sources.TVTLicenceItem item = new QuaviZo.sources.TVTLicenceItem();
                                item.name = convertToLicenceWithMinus(data[0].Code);
                                item.dtStart = creationDate;
                                item.dtEnd = expDate;
                                if (data[0].Nb_Licences != null)
                                {
                                    item.nbreDiffs = data[0].Nb_Licences.Value;
                                }
                                if (data[0].Type != null)
                                {
                                    item.type = data[0].Type.Value;
                                    item.types = getTypeSFromType(listProd, item.type);
                                }
                                item.licId = data[0].LicenceId;
                                item.level = scheduleLevelId;
                                // faitArgument runs after every item field is filled and before
                                // the save, as in branch 29.
                                item.faitArgument();
                                // The item is wrapped in a TVTLicence with the same level and a
                                // one-item ldi list, which is what TVTLicenceItemsUpdateAllSQL
                                // receives.
                                QuaviZo.sources.TVTLicence telrevexLic = new QuaviZo.sources.TVTLicence();
                                telrevexLic.level = scheduleLevelId;
                                telrevexLic.ldi = new List<QuaviZo.sources.TVTLicenceItem>();
                                telrevexLic.ldi.Add(item);
                                myViewBag.myTELREVEXHelper.TVT.tvtEVW.TVTLicenceItemsUpdateAllSQL(telrevexLic);

                            }
                        }
                    }
                }
                else if (telrevexParams.com == 29) //ajouter l'abonnement MPTV pour l'AD
                {
                    // Branch 29 gives a user one free licence from the orders created by branch
                    // 30; var1 is the user id.
                    AjouteDebug("getLCommandes29 user=" + telrevexParams.var1);
                    QuaviZo.sources.TVTUser user = myViewBag.myTELREVEXHelper.TVT.tvtEVW.getTVTUserFromIdSQL(telrevexParams.var1);
                    if (user == null)
                    {
                        AjouteDebug("getLCommandes no User");
                        return null;
                    }
                    // The user must have a non-zero Admin link. That link is followed twice, user
                    // to admin user to top user, and any missing step returns null.
                    if (user.Admin == 0)
                    {
                        AjouteDebug("getLCommandes no admin");
                        return null;
                    }
                    // putArgument runs on the user before the access check reads it.
                    user.putArgument();
                    // verifieSiUserEstAccessible limits the branch to users the signed-in user may
                    // reach.
                    if (!verifieSiUserEstAccessible(myViewBag, user))
                    {
                        AjouteDebug("getLCommandes user no accessible");
                        return null;
                    }
                    QuaviZo.sources.TVTUser adminUser = myViewBag.myTELREVEXHelper.TVT.tvtEVW.getTVTUserFromIdSQL(user.Admin);
                    if (adminUser == null)
                    {
                        AjouteDebug("getLCommandes cannot admin user");
                        return null;
                    }
                    QuaviZo.sources.TVTUser headMasterUser = myViewBag.myTELREVEXHelper.TVT.tvtEVW.getTVTUserFromIdSQL(adminUser.Admin);
                    if (headMasterUser == null)
                    {
                        AjouteDebug("getLCommandes cannot headMasterUser");
                        return null;
                    }
                    // The top user's Name must equal "Distributeurs", ignoring case; any other
                    // chain is refused.
                    if(headMasterUser.Name.ToLower() != "Distributeurs".ToLower())
                    {
                        AjouteDebug("getLCommandes headMasterUser hasn't the good name "+headMasterUser.Name);
                        return null;
                    }
                    // The licence is attached to the user's startingLevel, whose full name is
                    // resolved for the signed-in user.
                    int scheduleLevelId = user.startingLevel;
                    string scheduleLevelName = myViewBag.myTELREVEXHelper.getFullScheduleLevelName(myViewBag.telrevexUser, scheduleLevelId);
                    AjouteDebug("getLCommandes scheduleLevelId=" + scheduleLevelId + " scheduleLevelName=" + scheduleLevelName);

                    int lastLicId = 0;
                    // Orders are listed in mode 2 for the second fixed installer id. Only those
                    // whose Commentaires start with the marker text branch 30 writes are searched.
                    List<LCommande> li = getLCommandes1(myViewBag, listProd, 2, 1051);
                    if(li!=null && li.Count>0)
                    {
                        for(int i=0;i<li.Count;i++)
                        {
                            AjouteDebug("getLCommandes commandes[i].Commentaires="+li[i].Commentaires);
                            if (li[i].Commentaires!=null && li[i].Commentaires.StartsWith("Générée par webaccess"))
                            {
                                AjouteDebug("getLCommandes trouvé1");
                                if(li[i].lics!=null && li[i].lics.Count>0)
                                {
                                    AjouteDebug("getLCommandes trouvé2");
                                    // Licences are scanned from last to first, taking the last one
                                    // with ScheduleLevelId 0 in each order. The outer loop keeps
                                    // running, so a match in a later order replaces an earlier
                                    // one. Example: order A with levels [5,0,0] and order B with
                                    // [0,7] yield A's third licence, then B's first, so B's first
                                    // is used.
                                    for(int j=li[i].lics.Count-1;j>=0;j--)
                                    {
                                        if(li[i].lics[j].ScheduleLevelId==0)
                                        {
                                            AjouteDebug("getLCommandes trouvé3");
                                            lastLicId = li[i].lics[j].LicenceId;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    AjouteDebug("getLCommandes lastLicenceId=" + lastLicId);
                    // With no free licence, the branch ends without a change and returns null.
                    if (lastLicId != 0)
                    {
                        using (var webClient = new System.Net.WebClient())
                        {
                            var values = new System.Collections.Specialized.NameValueCollection();
                            values.Add("idlicence", "" + lastLicId);
                            var response = webClient.UploadValues(@"http://ns1.hosting.example/licensebase/ClientFinals/LitLicence", values);
                            var responseString = Encoding.UTF8.GetString(response);
                            AjouteDebug("licence for " + lastLicId + " res=" + responseString);
                            MemoryStream ms = new MemoryStream(response);
                            XmlSerializer serializer = new XmlSerializer(typeof(List<QuaviZo.sources.Licence1>));
                            List<QuaviZo.sources.Licence1> data = (List<QuaviZo.sources.Licence1>)serializer.Deserialize(ms);
                            if (data != null && data.Count > 0)
                            {
                                AjouteDebug("getLCommandes licence rerceived current=" + data[0].CommandeId);
                                // The licence is assigned to the level, starts at the time of the
                                // request and expires two years later by AddYears(2).
                                data[0].ScheduleLevel = scheduleLevelName;
                                data[0].ScheduleLevelId = scheduleLevelId;
                                DateTime date = DateTime.Now;
                                CultureInfo culture = new CultureInfo("fr-FR");
                                data[0].param2 = date.ToString("dd/MM/yyyy", culture);
                                DateTime date2 = date.AddYears(2);
                                data[0].Date_Expiration = date2;

                                using (var webClient2 = new WebClient())
                                {
                                    string myLic = data[0].saveMyXMLToString();
                                    byte[] myLic2 = System.Text.Encoding.UTF8.GetBytes(myLic);
                                    string objlicence = System.Convert.ToBase64String(myLic2);
                                    values = new System.Collections.Specialized.NameValueCollection();
                                    values.Add("objlicence", objlicence);
                                    // Same base64 XML write as branch 28. The reply is only
                                    // logged, and the local item is stored after it in every case.
                                    response = webClient2.UploadValues(@"http://ns1.hosting.example/licensebase/ClientFinals/EnregLicence", values);
                                    responseString = Encoding.UTF8.GetString(response);
                                    AjouteDebug("getLCommandes answer=" + responseString);
                                    QuaviZo.sources.TVTLicenceItem item = new QuaviZo.sources.TVTLicenceItem();
                                    item.name = convertToLicenceWithMinus(data[0].Code);
                                    // The dashed licence name is written into
                                    // telrevexParams.command2, which the method doesn't return.
                                    telrevexParams.command2 = item.name;
                                    item.dtStart = date;
                                    item.dtEnd = date2;
                                    if (data[0].Nb_Licences != null)
                                    {
                                        item.nbreDiffs = data[0].Nb_Licences.Value;
                                    }
                                    if (data[0].Type != null)
                                    {
                                        item.type = data[0].Type.Value;
                                        item.types = getTypeSFromType(listProd, item.type);
                                    }
                                    item.licId = data[0].LicenceId;
                                    item.level = scheduleLevelId;
                                    item.faitArgument();
                                    QuaviZo.sources.TVTLicence telrevexLic = new QuaviZo.sources.TVTLicence();
                                    telrevexLic.level = scheduleLevelId;
                                    telrevexLic.ldi = new List<QuaviZo.sources.TVTLicenceItem>();
                                    telrevexLic.ldi.Add(item);
                                    // Stores the one-item TVTLicence for the user's level, the
                                    // same way branch 28 does.
                                    myViewBag.myTELREVEXHelper.TVT.tvtEVW.TVTLicenceItemsUpdateAllSQL(telrevexLic);

                                }

                            }
                        }
                    }
                }
                else if (telrevexParams.com == 30) //créer une commande pour un AD
                {

                    // Branch 30 creates a new order for an end client, then var1 licences under
                    // it. command2 holds the numeric product id, command1 the client reference and
                    // command3 the purchase date.
                    string licenceName = telrevexParams.command2;
                    int idLicence = 0;
                    try
                    {
                        // A non-numeric command2 leaves idLicence at 0. The search below then
                        // finds no product unless one has id 0, and the branch logs that the
                        // licence can't be found.
                        idLicence = int.Parse(telrevexParams.command2);
                    }
                    catch
                    {

                    }
                    AjouteDebug("getLCommandes create a command for AD: type=" + licenceName + " ref_client=" + telrevexParams.command1 + " nbre=" + telrevexParams.var1);
                    int typeLic = 0;
                    // var1 is the licence count here and must be positive.
                    if (telrevexParams.var1 > 0)
                    {
                        if (listProd == null || listProd.Count == 0)
                        {
                            AjouteDebug("getLCommandes cannot get licences from JJServer");
                        }
                        else
                        {

                            for (int i = 0; i < listProd.Count; i++)
                            {
                                if (listProd[i].ProduitId == idLicence)
                                {
                                    typeLic = listProd[i].ProduitId;
                                    break;
                                }
                            }
                        }
                        if (typeLic != 0)
                        {
                            AjouteDebug("getLCommandes P1");
                            DateTime date = DateTime.Now;
                            CultureInfo culture = new CultureInfo("fr-FR");
                            try
                            {
                                date = DateTime.ParseExact(telrevexParams.command3, "dd/MM/yyyy", culture);
                            }
                            catch (Exception ex)
                            {
                                AjouteDebug("getLCommandes Exception error in date parse:" + ex.Message.ToString());
                            }
                            // The billing date is one month after the purchase date and the
                            // payment date two months after. AddMonths clamps the day, so a day 31
                            // that lands in a 30-day month becomes day 30.
                            DateTime date_dernier_prelev = date.AddMonths(1);
                            DateTime date_deb_garanti = date_dernier_prelev.AddMonths(1);
                            int commandeId = 0;
                            using (var webClient = new WebClient())
                            {
                                QuaviZo.sources.Commande1 comm = new QuaviZo.sources.Commande1();
                                comm.CommandeId = 0;
                                comm.Ref_Client = telrevexParams.command1;
                                comm.DistributeurId = 9;
                                comm.InstallateurId = 1051;
                                comm.ClientFinalId = 4558;
                                // The order fields are fixed apart from Ref_Client and the dates.
                                // Commentaires carries the marker text branch 29 searches for, so
                                // the two must change together.
                                comm.ProduitId = 1006;
                                comm.Licence = "malicence en texte=inutile";
                                comm.Date_Achat_Licences = date;
                                comm.Nb_Licences = 1;
                                comm.Type_Materiel = "JJ me demande de mettre qq chose";
                                comm.Nb_diffuseurs = 1;
                                comm.Commentaires = "Générée par webaccess";
                                comm.Fin_Abonnement_Flag = 10;
                                comm.Fin_Maintenance_Flag = 15;
                                comm.Fin_Garantie_Flag = 20;
                                comm.Date_Facturation = date_dernier_prelev;
                                comm.Date_Payement = date_deb_garanti;
                                comm.statut = 42;
                                comm.var1 = 0;
                                comm.var2 = 0;
                                comm.var3 = 0;
                                comm.param1 = "gre1";
                                comm.param2 = "gre2";
                                comm.param3 = "gre3";

                                // The order is sent as base64-encoded UTF-8 XML in the objcommande
                                // field.
                                string myLic = comm.saveMyXMLToString();
                                byte[] myLic2 = System.Text.Encoding.UTF8.GetBytes(myLic);
                                string objcommande = System.Convert.ToBase64String(myLic2);
                                
                                var values = new System.Collections.Specialized.NameValueCollection();
                                values.Add("objcommande", objcommande);
                                byte[] response = webClient.UploadValues(@"http://ns1.hosting.example/licensebase/Commandes/EnregCommande", values);
                                string responseString = Encoding.UTF8.GetString(response);
                                AjouteDebug("ADCreateCommand str=" + responseString);
                                QuaviZo.sources.ResultatJJ3 retour = new QuaviZo.sources.ResultatJJ3();
                                retour = retour.loadFromString(responseString);

                                // The new order id is taken from the reply only when statut is
                                // "ok" in any case. Otherwise commandeId stays 0 and no licences
                                // are created.
                                if (retour != null && retour.statut.ToLower() == "ok")
                                    {
                                    commandeId = retour.commande.CommandeId;
                                    AjouteDebug("ADCreateCommand commandId=" + commandeId);
                                }

                            }
                            if (commandeId != 0)
                            {
                                AjouteDebug("getLCommandes P2");
                                // Licence expiry is the last day of the purchase month one year
                                // later: take the first day of the month, add one year, add one
                                // month, then subtract one day. Example: a purchase on day 14 of
                                // month 3 in year Y gives day 1 of month 3 of Y, then of Y+1, then
                                // day 1 of month 4 of Y+1, then day 31 of month 3 of Y+1.
                                DateTime d_tmp = date;
                                int m = d_tmp.Month;
                                int y = d_tmp.Year;
                                d_tmp = new DateTime(y, m, 1);
                                d_tmp = d_tmp.AddYears(1);
                                d_tmp = d_tmp.AddMonths(1);
                                d_tmp = d_tmp.AddDays(-1);
                                // Creates var1 licences with one request each, all sharing the
                                // same dates. param1 isn't set here, unlike in branch 26.
                                int max = telrevexParams.var1;
                                for (int i = 0; i < max; i++)
                                {
                                    using (var webClient = new System.Net.WebClient())
                                    {
                                        QuaviZo.sources.Licence1 licence = new QuaviZo.sources.Licence1();
                                        licence.LicenceId = 0;
                                        licence.Code = "";
                                        licence.CommandeId = commandeId;
                                        licence.ScheduleLevel = "";
                                        licence.ScheduleLevelId = 0;
                                        licence.Nom_Cloud = "prod8.cloud.example";
                                        licence.Type = typeLic;
                                        licence.param2 = date.ToString("dd/MM/yyyy", culture);
                                        licence.Date_Expiration = d_tmp;
                                        licence.Nb_Licences = 1;
                                        licence.ClientBraraLinId = 4558;
                                        licence.DistributeurId = 9;
                                        licence.InstallateurId = 1051;
                                        string myLic = licence.saveMyXMLToString();
                                        byte[] myLic2 = System.Text.Encoding.UTF8.GetBytes(myLic);
                                        string objlicence = System.Convert.ToBase64String(myLic2);
                                        var values = new System.Collections.Specialized.NameValueCollection();
                                        values.Add("objlicence", objlicence);
                                        // Each reply is parsed and logged; a refused licence
                                        // doesn't stop the loop.
                                        var response = webClient.UploadValues(@"http://ns1.hosting.example/licensebase/ClientFinals/EnregLicence", values);
                                        string str_data = Encoding.UTF8.GetString(response);
                                        QuaviZo.sources.ResultatJJ3 retour = new QuaviZo.sources.ResultatJJ3();
                                        retour = retour.loadFromString(str_data);
                                        if (retour == null)
                                        {
                                            AjouteDebug("no answer from licence server");
                                        }
                                        else
                                        {
                                            if (retour.statut == "echec")
                                            {
                                                AjouteDebug("échec!");
                                            }
                                            else if (retour.statut.ToLower() == "ok")
                                            {
                                                AjouteDebug("getLCommandes OK for creation license resultatJJ3=" + SerializeObject(retour.licence));
                                            }
                                        }
                                    }
                                }

                            }
                        }
                        else
                        {
                            AjouteDebug("getLCommandes cannot find licence " + telrevexParams.command2);
                        }
                    }
                    else
                    {
                        AjouteDebug("getLCommandes cannot create " + telrevexParams.var1 + " licences...");
                    }
                }
                else if (telrevexParams.com == 31) //delete command
                {
                    // Branch 31 deletes the order whose id is in var1 on the remote base. The
                    // reply is only logged, and no local licence item is touched here.
                    string licenceName = telrevexParams.command2;
                    AjouteDebug("getLCommandes delete command id=" + telrevexParams.var1);
                    using (var webClient = new System.Net.WebClient())
                    {
                        var values = new System.Collections.Specialized.NameValueCollection();
                        values.Add("idcommande", "" + telrevexParams.var1);
                        var response = webClient.UploadValues(@"http://ns1.hosting.example/licensebase/Commandes/SuppCommande", values);
                        var responseString = Encoding.UTF8.GetString(response);
                        AjouteDebug("supprime commande str=" + responseString);
                    }
                }
                else if (telrevexParams.com == 32) //delete licence50
                {
                    // Branch 32 detaches a licence from its schedule level. command1 is its code
                    // and var1 the compteur of the local item to remove.
                    string licenceName = telrevexParams.command1;
                    licenceName = licenceName.Trim();
                    // Surrounding spaces and all dashes are removed before the remote lookup by
                    // code, so a dashed or undashed form of the same code finds the same licence.
                    string licenceName2 = licenceName.Replace("-", "");
                    QuaviZo.sources.TVTLicenceItem tc = new QuaviZo.sources.TVTLicenceItem();
                    AjouteDebug("getLCommandes32 " + licenceName2);
                    using (var webClient = new System.Net.WebClient())
                    {
                        var values = new System.Collections.Specialized.NameValueCollection();
                        values.Add("codelicence", licenceName2);
                        var response = webClient.UploadValues(@"http://ns1.hosting.example/licensebase/ClientFinals/LitLicence2", values);
                        var responseString = Encoding.UTF8.GetString(response);
                        AjouteDebug("getLCommandes32 for " + licenceName2 + " res=" + responseString);
                        MemoryStream ms = new MemoryStream(response);
                        XmlSerializer serializer = new XmlSerializer(typeof(List<QuaviZo.sources.Licence1>));
                        List<QuaviZo.sources.Licence1> data = (List<QuaviZo.sources.Licence1>)serializer.Deserialize(ms);

                        if (data != null && data.Count > 0)
                        {
                            AjouteDebug("getLCommandes32 licence found");
                            // Clearing ScheduleLevel and setting ScheduleLevelId to 0 makes the
                            // licence match branch 29's search for unassigned licences once it is
                            // saved.
                            QuaviZo.sources.Licence1 lic = data[0];
                            lic.ScheduleLevel = "";
                            lic.ScheduleLevelId = 0;
                            using (var webClient2 = new WebClient())
                            {
                                string myLic = lic.saveMyXMLToString();
                                byte[] myLic2 = System.Text.Encoding.UTF8.GetBytes(myLic);
                                string objlicence = System.Convert.ToBase64String(myLic2);
                                values = new System.Collections.Specialized.NameValueCollection();
                                values.Add("objlicence", objlicence);
                                response = webClient2.UploadValues(@"http://ns1.hosting.example/licensebase/ClientFinals/EnregLicence", values);
                                responseString = Encoding.UTF8.GetString(response);
                                AjouteDebug("getLCommandes32 sret final=" + responseString);
                                // The local item is deleted by the compteur sent in var1, not by
                                // code, and only when the remote licence was found.
                                myViewBag.myTELREVEXHelper.TVT.tvtEVW.TVTLicenceItemDeleteSQL(telrevexParams.var1);
                            }
                        }
                    }
                }
                else if (telrevexParams.com == 33) //edit commande27
                {
                    // Branch 33 edits an order: var1 is its id, command1 the new client reference
                    // and command2 the new purchase date. Both strings must be non-empty.
                    if (telrevexParams.command1 != "" && telrevexParams.command2 != "")
                    {
                        AjouteDebug("getLCommandes33");
                        List<QuaviZo.sources.Commande1> commande = null;
                        byte[] response = null;
                        using (var webClient = new System.Net.WebClient())
                        {
                            AjouteDebug("getLCommandes com=3 id=" + telrevexParams.var1);
                            var values = new System.Collections.Specialized.NameValueCollection();
                            values.Add("idcommande", "" + telrevexParams.var1);
                            response = webClient.UploadValues(@"http://ns1.hosting.example/licensebase/Commandes/LitCommande", values);
                            MemoryStream ms = new MemoryStream(response);
                            XmlSerializer serializer = new XmlSerializer(typeof(List<QuaviZo.sources.Commande1>));
                            commande = (List<QuaviZo.sources.Commande1>)serializer.Deserialize(ms);

                        }
                        // Continues only when exactly one order comes back.
                        if (commande != null && commande.Count == 1)
                        {
                            QuaviZo.sources.Commande1 com = commande[0];
                            com.Ref_Client = telrevexParams.command1;
                            CultureInfo culture = new CultureInfo("fr-FR");
                            DateTime creationDate = DateTime.Now;
                            try
                            {
                                // The purchase date is replaced only if command2 parses as fr-FR
                                // dd/MM/yyyy. Otherwise the order is saved with only the new
                                // reference.
                                creationDate = DateTime.ParseExact(telrevexParams.command2, "dd/MM/yyyy", culture);
                                com.Date_Achat_Licences = creationDate;
                            }
                            catch (Exception ex)
                            {
                                AjouteDebug("getLCommandes Exception error in date parse:" + ex.Message.ToString());
                            }

                            using (var webClient = new System.Net.WebClient())
                            {
                                string myLic = com.saveMyXMLToString();
                                AjouteDebug("getLCommandes33 commande=" + myLic);
                                byte[] myLic2 = System.Text.Encoding.UTF8.GetBytes(myLic);
                                string objcommande = System.Convert.ToBase64String(myLic2);
                                var values = new System.Collections.Specialized.NameValueCollection();
                                values.Add("objcommande", objcommande);
                                // The reply isn't read; the method returns null either way.
                                response = webClient.UploadValues(@"http://ns1.hosting.example/licensebase/Commandes/EnregCommande", values);


                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged; the request still ends with the null below.
                AjouteDebug("getLCommandes Exception error:" + ex.Message.ToString());
            }
            // Shared exit for branches that don't return their own value: every write command, com
            // values that match no branch, and branches 5 and 25 when no orders come back.
            return null;
        }
    }
}
