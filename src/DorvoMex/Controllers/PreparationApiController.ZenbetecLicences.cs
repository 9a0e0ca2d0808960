/*
 * Handles licence requests: it checks the caller and then acts on var2, reporting the outcome in
 * telrevexParams.command1. The checks run in a fixed order: user present, rights slot 41 set,
 * configured media host accepted, caller email on an allowlist. Cases 1, 2, 3 and 5 then resolve a
 * target user, its parent, its schedule level and that level's parent level, failing with a
 * distinct error code at each step. Those cases add or remove licence codes, request a new licence
 * on the month's order, or clear a level's client. The other cases work on orders and their
 * licences through the same licence server. Every server exchange is a form POST through WebClient
 * whose reply is either a status text parsed by loadFromString or an XML list read by
 * XmlSerializer. The same telrevexParams object is both the request and the reply, so fields the
 * code leaves untouched come back as the caller sent them.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Web.Http;
using System.Linq;
using QuaviZo.sources;
using System.Threading.Tasks;
using System.Security.Cryptography;
using DorvoMex.Models;
using System.Web.UI;
using HttpGetAttribute = System.Web.Http.HttpGetAttribute;
using RouteAttribute = System.Web.Http.RouteAttribute;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using System.Text;
using System.Net.Http.Headers;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Identity.Client;
using System.Security.Policy;

namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : ApiController
    {
        /// <summary>
        /// Dispatches on telrevexParams.var2 and reports the outcome in telrevexParams.command1
        /// ("OK", an error code or a message). Returns null only when the caller or its email is
        /// missing, or when rights slot 41 is zero. Any exception is caught at the bottom and turns
        /// into "error".
        /// </summary>
        async Task<TVTAwesomiumParams> handleZenbetecLicence (myViewBag v, TVTAwesomiumParams telrevexParams)
        {
            // The whole body is wrapped so that any exception ends in the generic "error" reply at
            // the bottom of the method instead of escaping it. That covers a failed parse, a
            // failed web call or a null member.
            try
            {
                // A null view bag or caller ends here, before any of their members are read. Every
                // later check dereferences v.telrevexUser or v.myTELREVEXHelper.
                if (v == null || v.telrevexUser == null) return null;
                // Only the empty string is tested here, so a null userEmail passes. The email
                // allowlists further down read v.telrevexUser.email, not this field.
                if (v.userEmail == "") return null;
                // Rights slot 41 gates the whole handler. A zero there returns null rather than an
                // error code, so the caller cannot tell this apart from a missing user.
                if (v.telrevexUser.R.rights[41] == 0) return null;

                // Every date here is parsed and printed with the fr-FR culture. The explicit
                // day-first patterns ("dd/MM/yyyy") below depend on it.
                CultureInfo provider = new CultureInfo("fr-FR");
                // The configuration comes from application-wide state through an as-cast. If it is
                // missing, the cast gives null, the next line throws, and the outer catch replies
                // "error".
                configuration myConfiguration = HttpContext.Current.Application["Configuration"] as configuration;
                // Only the two cloud hosts below may use this handler. The match is a substring
                // test on the lower-cased media URL, so any URL that merely contains one of them
                // also passes.
                string cloud = myConfiguration.mediasURL.ToLower();
                if (cloud.Contains("cloud1.example"))
                {
                    // OK
                }
                else
                if (cloud.Contains("cloud2.example"))
                {
                    // OK
                }
                else
                {
                    // error2a means the configured media URL contained neither accepted host. The
                    // reply goes back at once, and command2 and command3 keep whatever the caller
                    // sent.
                    telrevexParams.command1 = "error2a";
                    // Every early return in this method first passes its reply code to
                    // AjouteDebug, so the debug trail shows which check stopped the request.
                    AjouteDebug(telrevexParams.command1);
                    return telrevexParams;
                }

                // "P4" in the debug trail marks that the host check passed. "P5" below marks that
                // the email check passed as well.
                AjouteDebug("P4");

                // The operations 14, 16, 17, 19 and 20 act on the next or last order, or delete or
                // move order data. They accept a narrower list of addresses than the other
                // operations; the contact address is left out of it.
                if (telrevexParams.var2 == 14 || telrevexParams.var2 == 16 || telrevexParams.var2 == 17 || telrevexParams.var2 == 19 || telrevexParams.var2 == 20)
                {
                    // The caller's email must equal one of three fixed addresses exactly. String
                    // equality here is ordinal and case-sensitive, so an address stored with other
                    // capitals is rejected as error2b.
                    if (v.telrevexUser.email == "user1@mail.example" || v.telrevexUser.email == "user2@mail.example" || v.telrevexUser.email == "admin@mail.example")
                    {
                        // ok
                    }
                    else
                    {
                        // Both allowlists reply with the same error2b, so the caller cannot tell
                        // which list rejected it.
                        telrevexParams.command1 = "error2b";
                        AjouteDebug(telrevexParams.command1);
                        return telrevexParams;
                    }
                }
                else
                {
                    // Every var2 outside the order-changing set is checked against this
                    // four-address list, which adds the contact address to the three above.
                    if (v.telrevexUser.email == "user1@mail.example" || v.telrevexUser.email == "contact@mail.example" || v.telrevexUser.email == "user2@mail.example" || v.telrevexUser.email == "admin@mail.example")
                    {
                        // ok
                    }
                    else
                    {
                        telrevexParams.command1 = "error2b";
                        AjouteDebug(telrevexParams.command1);
                        return telrevexParams;
                    }
                }



                // Reaching "P5" means the caller passed the rights, host and email checks. Nothing
                // has been read from or written to the licence server yet.
                AjouteDebug("P5");

                // The operations 1, 2, 3 and 5 need a target user and its schedule level,
                // validated below. The order-level operations 4, 6, 7 and 14 to 20 skip that and
                // go to the second switch. Any other value of var2 passes this test but matches no
                // case, so it falls through to the final "OK".
                if (telrevexParams.var2 != 4 && telrevexParams.var2 != 6 && telrevexParams.var2 != 7 && telrevexParams.var2 != 14 && telrevexParams.var2 != 16 && telrevexParams.var2 != 17 && telrevexParams.var2 != 18 && telrevexParams.var2 != 19 && telrevexParams.var2 != 20)
                {
                    // For these operations var1 carries the SQL id of the target user, not a
                    // level.
                    int userLevel = telrevexParams.var1;
                    // The debug label says "level", but the value logged is the target user's SQL
                    // id taken from var1.
                    AjouteDebug("handleZenbetecLicence level=" + userLevel);

                    // The target user is loaded first, because every later check in this branch is
                    // made relative to it and to its parent. A null result ends as error1a.
                    TVTUser userToDelete = v.myTELREVEXHelper.TVT.tvtEVW.getTVTUserFromIdSQL(userLevel);
                    if (userToDelete == null)
                    {
                        telrevexParams.command1 = "error1a";
                        AjouteDebug(telrevexParams.command1);
                        return telrevexParams;
                    }

                    // An Admin of zero means the user has no parent account. The parent is needed
                    // for the path and branch checks below.
                    if (userToDelete.Admin == 0)
                    {
                        telrevexParams.command1 = "error1b";
                        AjouteDebug(telrevexParams.command1);
                        return telrevexParams;
                    }

                    // The parent is loaded through the target's Admin value. A null parent ends as
                    // error1c, so the three-id test below always reads a real record.
                    TVTUser masterUser = v.myTELREVEXHelper.TVT.tvtEVW.getTVTUserFromIdSQL(userToDelete.Admin);
                    if (masterUser == null)
                    {
                        telrevexParams.command1 = "error1c";
                        AjouteDebug(telrevexParams.command1);
                        return telrevexParams;
                    }

                    // verify masteruser is in GD master menu
                    if (masterUser.Admin == 1216 || masterUser.Admin == 18 || masterUser.Admin == 5253)
                    {
                        // ok
                        AjouteDebug("handleZenbetecLicence masterUser is a child of GD or Menu Board");
                    }
                    else
                    {
                        // error1d means the parent's own Admin was none of the three fixed ids
                        // tested just above. The target therefore does not sit two steps below any
                        // of them.
                        telrevexParams.command1 = "error1d";
                        AjouteDebug(telrevexParams.command1);
                        return telrevexParams;
                    }

                    // "P2" marks that the target and parent records both loaded and passed the
                    // parent test.
                    AjouteDebug("P2");

                    // putArgument is called before the user's fields are read. The same pattern is
                    // used on every record below before its fields are read or compared.
                    userToDelete.putArgument();
                    // A false result from verifieSiUserEstAccessible for this target ends as
                    // error2, before any schedule level is read.
                    if (verifieSiUserEstAccessible(v, userToDelete) == false)
                    {
                        telrevexParams.command1 = "error2";
                        AjouteDebug(telrevexParams.command1);
                        return telrevexParams;
                    }

                    // "P3" marks that the accessibility check passed. From here on, the schedule
                    // level data of target and parent is compared.
                    AjouteDebug("P3");

                    // startingLevel gives each account's schedule level id. Both ids are turned
                    // into full path names below, and the target's id becomes the key for every
                    // level and licence lookup.
                    int scheduleLevel = userToDelete.startingLevel;
                    int masterScheduleLevel = masterUser.startingLevel;

                    int playlistLevel = userToDelete.startingLevelDatabase;
                    int masterPlaylistLevel = masterUser.startingLevelDatabase;

                    int mediaLevel = userToDelete.startingLevelVideos;
                    int masterMediaLevel = masterUser.startingLevelVideos;

                    int designLevel = userToDelete.startingLevelDesigns;
                    int masterDesignLevel = masterUser.startingLevelDesigns;

                    int groupsLevel = userToDelete.startingLevelGroups;
                    int masterGroupsLevel = masterUser.startingLevelGroups;

                    // Both path names are resolved through the caller's own user, v.telrevexUser,
                    // not through the target or its parent.
                    string scheduleLevelName = v.myTELREVEXHelper.getFullScheduleLevelName (v.telrevexUser, scheduleLevel);
                    string masterScheduleLevelName = v.myTELREVEXHelper.getFullScheduleLevelName(v.telrevexUser, masterScheduleLevel);
                    // Builds the path the user's schedule level should have if it sits directly
                    // under its parent's level. For example, with parent "\A\B" and user "Shop1"
                    // the expected path is "\A\B\Shop1". Any other location is rejected as
                    // error2c.
                    masterScheduleLevelName += @"\" + userToDelete.Name;
                    // Both paths are logged before the comparison, so an error2c can be diagnosed
                    // from the debug trail alone.
                    AjouteDebug("handleZenbetecLicence ScheduleLevel " + scheduleLevelName);
                    AjouteDebug("handleZenbetecLicence ScheduleLevel parent:" + masterScheduleLevelName);

                    if (masterScheduleLevelName != scheduleLevelName)
                    {
                        telrevexParams.command1 = "error2c";
                        AjouteDebug(telrevexParams.command1);
                        return telrevexParams;
                    }

                    // scheduleLevelID holds the same id as scheduleLevel. It keys the level
                    // lookup, the local licence item list and the level field of every item saved
                    // below.
                    int scheduleLevelID = scheduleLevel;
                    AjouteDebug("handleZenbetecLicence scheduleLevelID=" + scheduleLevelID);

                    // The level must resolve to exactly one record. Zero or several matches both
                    // abort.
                    List<ScheduleLevels> mysll = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, scheduleLevelID);
                    // The lookup is scoped to the helper's company id and the caller.
                    if (mysll == null || mysll.Count != 1)
                    {
                        telrevexParams.command1 = "error3";
                        AjouteDebug(telrevexParams.command1);
                        return telrevexParams;
                    }

                    // sl is the target's own level record. Case 5 later edits it and saves it
                    // back.
                    ScheduleLevels sl = mysll[0];
                    sl.putArgument();

                    // The level record's parent level is looked up next. That parent must be one
                    // of the three allowed branch roots tested below.
                    mysll = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, sl.level);
                    // error4 means the parent-level id in sl.level resolved to zero records or to
                    // more than one.
                    if (mysll == null || mysll.Count != 1)
                    {
                        telrevexParams.command1 = "error4";
                        AjouteDebug(telrevexParams.command1);
                        return telrevexParams;
                    }

                    ScheduleLevels slp = mysll[0];
                    if (slp.level == 1803 || slp.level == 220 || slp.level == 10698)
                    {
                        // ok
                    }
                    else
                    {
                        telrevexParams.command1 = "error5";
                        AjouteDebug(telrevexParams.command1);
                        return telrevexParams;
                    }

                    // Loads the full level map. It is used only to build the path name sent to the
                    // licence server in case 1.
                    Dictionary<int, ScheduleLevels> sll = v.myTELREVEXHelper.getScheduleLevels(v.telrevexUser, false);
                    // A null map ends as error6 before any case runs, even for cases that never
                    // read it.
                    if (sll == null)
                    {
                        telrevexParams.command1 = "error6";
                        AjouteDebug(telrevexParams.command1);
                        return telrevexParams;
                    }
                    // From here on, every validation has passed and only the var2 case decides
                    // what happens.
                    AjouteDebug("handleZenbetecLicence OK");

                    List<TvtLicence> resA = new List<TvtLicence>();
                    // These are the local licence items for this level. Cases 1 and 2 use them for
                    // the duplicate check and the delete lookup.
                    List<TVTLicenceItem> res = v.myTELREVEXHelper.TVT.tvtEVW.getTVTLicenceItemListSQL(scheduleLevelID);
                    // Cases 2, 3 and 5 return from inside this switch. Only case 1 breaks out to
                    // the shared "OK" reply at the end of the method.
                    switch (telrevexParams.var2)
                    {
                        // Case 1 checks the code, rejects a duplicate on this level, registers the
                        // code with the licence server, reads the full licence back and stores one
                        // local item.
                        case 1:        // recherche code generic licence
                                       // command1 has the code
                                       // we add in db + online licences
                            string licence = telrevexParams.command1;
                            // Codes are accepted with or without dashes. Only the 12 characters
                            // left after removing the dashes are counted. The message says 14
                            // because it counts the dashed form, for example "ABCD-EFGH-IJKL".
                            licence = licence.Trim();
                            // licenceJJ is the dash-free code that is sent to the server. The
                            // trimmed form in licence is what gets stored locally.
                            string licenceJJ = licence.Replace("-", "");
                            // For example, "ABCDEFGHIJKL" with no dashes passes with 12
                            // characters, while "ABC-DEF" leaves 6 characters and is rejected
                            // before any server call.
                            if (licenceJJ.Length != 12)
                            {
                                telrevexParams.command1 = "licence should have 14 characters";
                                AjouteDebug(telrevexParams.command1);
                                return telrevexParams;
                            }

                            // A null or empty item list skips the duplicate check completely, so
                            // the first code added to a level is never rejected here.
                            if (res != null && res.Count > 0)
                            {
                                // The loop returns at the first duplicate it finds, so later items
                                // are not examined.
                                for (int i = 0; i < res.Count; i++)
                                {
                                    res[i].putArgument();
                                    // The duplicate test compares both the raw and the dash-free
                                    // form, because stored names may use either. It only counts
                                    // matches on this same level.
                                    if ((res[i].name == licence || res[i].name == licenceJJ) && scheduleLevelID == res[i].level)
                                    {
                                        // dans la meme arborescence
                                        telrevexParams.command1 = "licence already present";
                                        AjouteDebug(telrevexParams.command1);
                                        return telrevexParams;
                                    }
                                }
                            }

                            // envoi de la licence au serveur de licences

                            // notre cloud
                            string nomCloud = v.myTELREVEXHelper.TVT.tvt.tvto.bufSX[10];
                            nomCloud = nomCloud.ToLower();
                            nomCloud = nomCloud.Replace("http://", "");
                            nomCloud = nomCloud.Replace("https://", "");
                            // IndexOf returns -1 when no slash is left, and the whole string is
                            // then kept as the host.
                            int l = nomCloud.IndexOf('/');
                            if (l != -1) nomCloud = nomCloud.Substring(0, l);

                            string responseString = "";

                            // Each using block disposes its WebClient when it ends. Every server
                            // exchange in this method opens its own client in the same way.
                            using (var client = new WebClient())
                            {
                                var vals = new System.Collections.Specialized.NameValueCollection();
                                // Three form fields go to the server: the dash-free code, the full
                                // level path and the cloud host computed above.
                                vals.Add("code", licenceJJ);

                                // getFullScheduleLevelName1 builds the path from the full level
                                // map loaded earlier, the level id and the level record's own
                                // name.
                                string nomLevel = v.myTELREVEXHelper.getFullScheduleLevelName1(sll, scheduleLevelID, sl.name);
                                vals.Add("schlvl", nomLevel);
                                vals.Add("nomtvtcloud", nomCloud);


                                // Registers the code with the licence server for this level's full
                                // path. Nothing is written locally unless the server answers "ok".
                                byte[] bret = client.UploadValues("http://licences.example/basetvt/Licences/Enreg1",
                                                                vals);
                                // The reply bytes are decoded as UTF-8 and handed to
                                // resultatJJ2.loadFromString. A null parse result is reported to
                                // the caller as no answer.
                                responseString = System.Text.Encoding.UTF8.GetString(bret);
                                resultatJJ2 r = new resultatJJ2();
                                r = r.loadFromString(responseString);

                                if (r == null)
                                {
                                    telrevexParams.command1 = "no answer from licence server";
                                    AjouteDebug(telrevexParams.command1);
                                    return telrevexParams;
                                }

                                // "echec" is compared case-sensitively, but "ok" is compared after
                                // lower-casing. A status that is neither of them goes to the else
                                // branch, which shows the server's own message.
                                if (r.statut == "echec")
                                {
                                    // The reply text carries an accented "échec!". Callers that
                                    // test for a failure text must match it exactly.
                                    telrevexParams.command1 = "échec!";
                                    AjouteDebug(telrevexParams.command1);
                                    return telrevexParams;
                                }

                                // If statut is null, ToLower throws here, and the outer catch
                                // replies "error" without storing anything.
                                if (r.statut.ToLower() == "ok")
                                {
                                    if (r.clientRetour != null)
                                    {
                                    }

                                    // res1 is filled from the two follow-up reads below and from
                                    // r, and it becomes the only item saved in this case.
                                    TVTLicenceItem res1 = new TVTLicenceItem();


                                    // Fetches the full licence record again to learn its product
                                    // type and its order. A failure inside the inner try only
                                    // leaves type, types or dtStart unset. The licence is still
                                    // stored.
                                    using (var cliente = new WebClient())
                                    {

                                        var vals2 = new System.Collections.Specialized.NameValueCollection();
                                        // The follow-up read also uses the dash-free code, under
                                        // the field name codelicence.
                                        vals2.Add("codelicence", licenceJJ);

                                        byte[] bret2 = cliente.UploadValues("http://licences.example/basetvt/ClientFinals/LitLicence2",
                                                                    vals2);
                                        string sret = System.Text.Encoding.UTF8.GetString(bret2);
                                        AjouteDebug("licence for " + licenceJJ + " res=" + sret);

                                        // Deserialize runs outside the inner try. If the reply is
                                        // not a List<Licence1> XML document, the outer catch
                                        // replies "error" and no local item is saved, even though
                                        // Enreg1 already answered ok.
                                        System.IO.MemoryStream memStream = new System.IO.MemoryStream(bret2);

                                        var serializer = new XmlSerializer(typeof(List<Licence1>));
                                        List<Licence1> rl = (List<Licence1>)serializer.Deserialize(memStream);

                                        if (rl != null && rl.Count > 0)
                                        {
                                            try
                                            {
                                                // Type.Value throws when Type has no value. The
                                                // catch below then skips the product name and the
                                                // start date as well.
                                                res1.type = rl[0].Type.Value;
                                                AjouteDebug("handleZenbetecLicence res1.type=" + res1.type);

                                                // Maps the product id to its product name through
                                                // the product catalogue.
                                                List<Produit1> lp = chercheLicenses(true, 0).ToList();
                                                // The loop stops at the first product whose id
                                                // equals the licence type.
                                                for (int i = 0; i < lp.Count; i++)
                                                {
                                                    if (lp[i].ProduitId == res1.type)
                                                    {
                                                        res1.types = lp[i].Nom;
                                                        AjouteDebug("handleZenbetecLicence res1.types=" + res1.types);
                                                        break;
                                                    }
                                                }

                                                // Used when no catalogue product matches, so the
                                                // stored item always has a type name.
                                                if (res1.types == "")
                                                {
                                                    res1.types = "TVTLA1Vs";
                                                }

                                                // now command date:
                                                List<Commande1> r2;
                                                using (var cliente2 = new WebClient())
                                                {
                                                    AjouteDebug("getLCommandes com=3 id=" + telrevexParams.var1);
                                                    vals2 = new System.Collections.Specialized.NameValueCollection();
                                                    // If CommandeId has no value, the nullable's
                                                    // ToString gives an empty string, and that is what
                                                    // gets sent as idcommande.
                                                    vals2.Add("idcommande", rl[0].CommandeId.ToString());

                                                    // The purchase date of the linked order becomes the
                                                    // start date of the licence. It is set only when
                                                    // exactly one order comes back.
                                                    bret2 = cliente2.UploadValues("http://licences.example/basetvt/Commandes/LitCommande",
                                                                                vals2);
                                                    // memStream and serializer are reused for the second
                                                    // XML reply, which is read as a list of Commande1
                                                    // instead.
                                                    memStream = new System.IO.MemoryStream(bret2);

                                                    serializer = new XmlSerializer(typeof(List<Commande1>));
                                                    r2 = (List<Commande1>)serializer.Deserialize(memStream);
                                                }

                                                // With zero orders or more than one, dtStart keeps
                                                // its default value and the licence is still stored.
                                                if (r2 != null && r2.Count == 1)
                                                {
                                                    AjouteDebug("command trouvée pour licence");
                                                    // Date_Achat_Licences.Value throws when it has no
                                                    // value. The inner catch then keeps type and types
                                                    // as already set.
                                                    res1.dtStart = r2[0].Date_Achat_Licences.Value;
                                                    AjouteDebug("handleZenbetecLicence res1.dtStart=" + res1.dtStart.ToShortDateString());

                                                }
                                            }
                                            catch
                                            {
                                                // keep going
                                            }
                                        }
                                    }

                                    // The code is stored as the user typed it after trimming, so
                                    // it may keep its dashes.
                                    res1.name = licence;
                                    try
                                    {
                                        // The expiry comes from the server in "dd/MM/yyyy
                                        // HH:mm:ss" format. If parsing fails, dtEnd keeps its
                                        // default value and the licence is still saved.
                                        res1.dtEnd = DateTime.ParseExact(r.expiration, @"dd\/MM\/yyyy HH:mm:ss", provider);
                                    }
                                    catch
                                    {
                                    }
                                    // The licence count comes from the first reply, r, not from
                                    // the full licence record read afterwards.
                                    res1.nbreDiffs = r.nb_licences;
                                    res1.level = scheduleLevelID;
                                    // faitArgument runs after the fields are set and before the
                                    // record is saved. Every item or level saved in this method
                                    // follows that order.
                                    res1.faitArgument();

                                    // The container is keyed by the same level id as the item it
                                    // wraps.
                                    TVTLicence licences = new TVTLicence();
                                    licences.level = scheduleLevelID;
                                    licences.ldi = new List<TVTLicenceItem>();
                                    licences.ldi.Add(res1);
                                    // Only the new item is passed in, wrapped in a container for
                                    // this level.
                                    v.myTELREVEXHelper.TVT.tvtEVW.TVTLicenceItemsUpdateAllSQL(licences);
                                }
                                else
                                {
                                    // Any status other than the two tested above returns the
                                    // server's own message text as the reply.
                                    telrevexParams.command1 = r.message;
                                    AjouteDebug(telrevexParams.command1);
                                    return telrevexParams;
                                }
                            }
                            // On success, the break leads to the shared "OK" reply, which also
                            // clears command2 and command3.
                            break;


                        // Case 2 removes one local licence item from the target level, matched by
                        // its code.
                        case 2:         // suppression code licence
                                        // command1 has the code

                            string a = telrevexParams.command1;
                            // The trimming, dash removal and 12-character rule are the same as in
                            // case 1. The "(1)" suffix tells the two replies apart.
                            a = a.Trim();
                            string b = a.Replace("-", "");
                            if (b.Length != 12)
                            {
                                telrevexParams.command1 = "licence should have 14 characters (1)";
                                AjouteDebug(telrevexParams.command1);
                                return telrevexParams;
                            }

                            // -1 marks "not found". Any other value is the index of the first
                            // matching item in res.
                            int cur = -1;
                            if (res != null && res.Count > 0)
                            {
                                AjouteDebug("handleZenbetecLicence res not null");
                                for (int i = 0; i < res.Count; i++)
                                {
                                    res[i].putArgument();
                                    // The log shows the untrimmed command1, even though the
                                    // comparison uses the trimmed and dash-free forms.
                                    AjouteDebug("handleZenbetecLicence compare licence=" + res[i].name + " avec command1=" + telrevexParams.command1);
                                    // The first item matching the raw or dash-free code on this
                                    // level is deleted. Only the local record is removed; the
                                    // licence server is not contacted in this case.
                                    if ((res[i].name == a || res[i].name == b) && scheduleLevelID == res[i].level)
                                    {
                                        cur = i;
                                        break;
                                    }
                                }
                            }

                            if (cur != -1)
                            {
                                AjouteDebug("handleZenbetecLicence delete licence " + cur + " name=" + res[cur].name);

                                // The item is deleted by its compteur value, not by its name.
                                v.myTELREVEXHelper.TVT.tvtEVW.TVTLicenceItemDeleteSQL(res[cur].compteur);

                                telrevexParams.command1 = "OK";
                                return telrevexParams;

                            }
                            // On both the found and the not-found path this case returns directly,
                            // so command2 and command3 are not cleared as they are at the final
                            // "OK".
                            AjouteDebug("handleZenbetecLicence not found for " + telrevexParams.command1);
                            telrevexParams.command1 = "error not found";
                            return telrevexParams;

                        // Case 3 asks the licence server to create a licence on this month's order
                        // for the target level. It then stores the licence locally, sends a notice
                        // email and writes a licence log line.
                        case 3:    // envoi de la demande
                                   // telrevexParams.var1 = 0; telrevexParams.var2 = 3;telrevexParams.command1 = types; telrevexParams.command2=commentaires; telrevexParams.var3= nombre;
                                   // telrevexParams.command3 = date (dd/MM/yyyy)

                            int count = telrevexParams.var3;
                            // types is a product name. It must equal a catalogue Nom exactly for
                            // licId to be found.
                            string types = telrevexParams.command1;
                            string commentaires = telrevexParams.command2;
                            // The current time is the fallback purchase date when command3 does
                            // not parse.
                            DateTime dta = DateTime.Now;

                            try
                            {
                                // An unparsable or missing date is only logged, and the current
                                // date is used instead.
                                dta = DateTime.ParseExact(telrevexParams.command3, @"dd/MM/yyyy", provider);
                            }

                            catch (Exception e)
                            {
                                // For example, a command3 written as year-month-day fails the
                                // day-first pattern. It is logged only, and the request continues
                                // with the current date.
                                AjouteDebug("handleZenbetecLicence Exception error in date parse:" + e.Message);
                            }

                            // The purchase date is moved to the first day of its month. The expiry
                            // below is derived from that day.
                            dta = new DateTime(dta.Year, dta.Month, 1);

                            // If the catalogue comes back empty, the request stops as error3-1
                            // before any order is read.
                            List<Produit1> lics = chercheLicenses(true, 0).ToList();
                            if (lics == null || lics.Count == 0)
                            {
                                telrevexParams.command1 = "error3-1";
                                AjouteDebug(telrevexParams.command1);
                                return telrevexParams;
                            }

                            // The product id found here is sent as the licence Type and is also
                            // stored on the local item.
                            int licId = 0;
                            for (int i = 0; i < lics.Count; i++)
                            {
                                // The product is found by exact name. If no name matches, licId
                                // stays 0, which is treated as an unknown product.
                                if (lics[i].Nom == types)
                                {
                                    licId = lics[i].ProduitId;
                                    break;
                                }
                            }

                            AjouteDebug("licId=" + licId);
                            if (licId == 0)
                            {
                                telrevexParams.command1 = "error3-2";
                                AjouteDebug(telrevexParams.command1);
                                return telrevexParams;
                            }

                            //  test si le jour date est dans le mois courant
                            //  envoi prendre la commande courante ou la suivante
                            commandeDuMois cm = verifieCommandeDuMois(v, false);

                            // A null result from verifieCommandeDuMois(v, false) ends as error3-3
                            // before any server call.
                            if (cm == null)
                            {
                                telrevexParams.command1 = "error3-3";
                                AjouteDebug(telrevexParams.command1);
                                return telrevexParams;
                            }

                            // The order id is used both to read the order back and as the
                            // CommandeId of the new licence.
                            int id = cm.commandId;
                            // An order id of 0 skips the request to the server, and the case ends
                            // in "error".
                            if (id != 0)
                            {
                                using (var cliente = new WebClient())
                                {
                                    // The log line shows var1, while the request itself sends the
                                    // order id taken from cm.
                                    AjouteDebug("getLCommandes com=3 id=" + telrevexParams.var1);
                                    var vals = new System.Collections.Specialized.NameValueCollection();
                                    vals.Add("idcommande", id.ToString());

                                    // LitCommande returns the order as XML, which is read as a
                                    // list of Commande1.
                                    byte[] bret = cliente.UploadValues("http://licences.example/basetvt/Commandes/LitCommande",
                                                                    vals);
                                    System.IO.MemoryStream memStream = new System.IO.MemoryStream(bret);

                                    var serializer = new XmlSerializer(typeof(List<Commande1>));
                                    List<Commande1> r = (List<Commande1>)serializer.Deserialize(memStream);

                                    // Exactly one order must come back. Otherwise the raw reply is
                                    // logged and the case ends as error3-5.
                                    if (r != null && r.Count == 1)
                                    {
                                        // The expiry is the last day of the month one year after
                                        // the purchase month. For example, a purchase on
                                        // 15/03/2024 is moved to 01/03/2024, and the expiry
                                        // becomes 01/03/2025 + 1 month - 1 day = 31/03/2025.
                                        DateTime expire = dta;
                                        int nmonth = expire.Month;
                                        int nyear = expire.Year;
                                        expire = new DateTime(nyear, nmonth, 1);
                                        expire = expire.AddYears(1);
                                        expire = expire.AddMonths(1);
                                        expire = expire.AddDays(-1);




                                        using (var cliente1 = new WebClient())
                                        {
                                            Licence1 c = new Licence1();
                                            // LicenceId 0 and an empty Code ask the server to
                                            // create a new licence. The code actually used is read
                                            // back from r3.licence.Code.
                                            c.LicenceId = 0;
                                            c.Code = "";
                                            // The new licence is attached to the month's order
                                            // found above.
                                            c.CommandeId = id;
                                            // The level path and level id of the target user tie
                                            // the server licence to this schedule level.
                                            c.ScheduleLevel = scheduleLevelName;
                                            c.ScheduleLevelId = scheduleLevel;
                                            // The cloud name sent is a fixed value. It is not
                                            // derived from the media URL checked at the start.
                                            c.Nom_Cloud = "cloud2.example";
                                            c.Type = licId;
                                            // param2 carries the purchase date as day-first text.
                                            // The same text appears in the email and in the log
                                            // line.
                                            c.param2 = dta.ToString("dd/MM/yyyy", provider);
                                            c.Date_Expiration = (DateTime?)expire;
                                            // The count from var3 is sent as it is. No range check
                                            // is made, so zero or a negative value reaches the
                                            // server unchanged.
                                            c.Nb_Licences = count;
                                            // An empty comment leaves param1 unset on the licence
                                            // sent.
                                            if (commentaires != "") c.param1 = commentaires;
                                            // These fixed client, distributor and installer ids
                                            // are attached to every new order line.
                                            c.ClientBraraLinId = 2399;
                                            c.DistributeurId = 9;
                                            c.InstallateurId = 1083;

                                            // The licence XML is sent as base64 of its UTF-8 bytes
                                            // in the "objlicence" field. Cases 6/16, 18 and 20
                                            // send the same format.
                                            string truc_licence = c.saveMyXMLToString();
                                            // tu convertit a partir d'un String (fait un tableau d'octet de la string)
                                            byte[] plainTextBytes_licence = System.Text.Encoding.UTF8.GetBytes(truc_licence);
                                            // ensuite tu passe a base64
                                            string coucou_licence = System.Convert.ToBase64String(plainTextBytes_licence);

                                            vals = new System.Collections.Specialized.NameValueCollection();

                                            vals.Add("objlicence", coucou_licence);

                                            byte[] bret1 = cliente1.UploadValues("http://licences.example/basetvt/ClientFinals/EnregLicence",
                                                                        vals);
                                            // The reply to EnregLicence is a status text, parsed
                                            // below by ResultatJJ3.loadFromString.
                                            string sret = System.Text.Encoding.UTF8.GetString(bret1);

                                            ResultatJJ3 r3 = new ResultatJJ3();
                                            r3 = r3.loadFromString(sret);
                                            if (r3 == null)
                                            {
                                                telrevexParams.command1 = "no answer from licence server";
                                                AjouteDebug(telrevexParams.command1);
                                                return telrevexParams;
                                            }

                                            // As in case 1, "echec" ends the case with the
                                            // accented failure text.
                                            if (r3.statut == "echec")
                                            {
                                                telrevexParams.command1 = "échec!";
                                                AjouteDebug(telrevexParams.command1);
                                                return telrevexParams;
                                            }

                                            // A null statut throws here and ends as "error". A
                                            // status that is neither "echec" nor "ok" falls out of
                                            // these blocks to the final "error" of this case.
                                            if (r3.statut.ToLower() == "ok")
                                            {
                                                TVTLicenceItem res1 = new TVTLicenceItem();

                                                // The stored name is the server's code converted to
                                                // its dashed form.
                                                res1.name = convertToLicenceWithMinus(r3.licence.Code);
                                                // The local start date is the month-start purchase
                                                // date computed here, not a value read from the
                                                // server.
                                                res1.dtStart = dta;
                                                try
                                                {
                                                    // The local expiry comes from the server's licence.
                                                    // If it has no value, dtEnd keeps its default, while
                                                    // the log line below still prints the locally
                                                    // computed expiry.
                                                    if (r3.licence.Date_Expiration.HasValue) res1.dtEnd = r3.licence.Date_Expiration.Value;
                                                }
                                                catch { }

                                                // The count is taken from the server's reply when
                                                // present. Otherwise nbreDiffs keeps its default.
                                                if (r3.licence.Nb_Licences.HasValue) res1.nbreDiffs = r3.licence.Nb_Licences.Value;
                                                res1.type = licId;
                                                res1.types = types;
                                                // licId keeps the server's LicenceId next to the
                                                // local record.
                                                res1.licId = r3.licence.LicenceId;
                                                res1.level = scheduleLevelID;
                                                res1.faitArgument();

                                                TVTLicence licences = new TVTLicence();
                                                licences.level = scheduleLevelID;
                                                licences.ldi = new List<TVTLicenceItem>();
                                                licences.ldi.Add(res1);
                                                // The local record is saved before the email, so a
                                                // failing email leaves the record in place and the
                                                // caller gets "error".
                                                v.myTELREVEXHelper.TVT.tvtEVW.TVTLicenceItemsUpdateAllSQL(licences);

                                                string subject = "Commande de Licence Zenbetec";
                                                string body = "Hello,<br/>";
                                                body += "pour " + scheduleLevelName + "<br/>";
                                                // The order number and the customer reference come
                                                // from the LitCommande reply read earlier.
                                                body += "N° Commande=" + r[0].CommandeId + " Ref_Client:" + r[0].Ref_Client + "<br/>";
                                                body += "Type:" + types + "<br/>";
                                                body += "Nbre:" + res1.nbreDiffs + "<br/>";
                                                body += "Code:" + res1.name + "<br/>";
                                                body += "Date Achat:" + c.param2 + "<br/>";
                                                // The email shows the server's expiry from
                                                // res1.dtEnd. The log line below uses the local
                                                // expire value instead.
                                                body += "Expiration:" + res1.dtEnd.ToString("dd/MM/yyyy", provider) + "<br/>";
                                                body += "Réservation faite par " + v.telrevexUser.email + "<br/>";

                                                // The notice email is sent only after the local
                                                // record is saved, and the licence log entry is
                                                // written after the email.
                                                await mySendMail(v.myTELREVEXHelper.TVToolsOptionsDir, "user2@mail.example", subject, body, "", "");

                                                // The log line holds semicolon-separated fields:
                                                // action, type, count, code, purchase date, expiry,
                                                // level path and comment. A semicolon inside the
                                                // comment adds an extra field.
                                                string reason = "Commande;" + types + ";" + res1.nbreDiffs + ";" + res1.name + ";" + c.param2 + ";" + expire.ToString("dd/MM/yyyy", provider) + ";" + scheduleLevelName + ";" + commentaires;
                                                AjouteDebugLicence(reason);

                                                // command2 and command3 are cleared so the reply
                                                // carries only the "OK" status.
                                                telrevexParams.command2 = "";
                                                telrevexParams.command3 = "";
                                                telrevexParams.command1 = "OK";
                                                return telrevexParams;
                                            }
                                        }

                                    }
                                    else
                                    {
                                        // The log says "r=null", but this branch also runs when
                                        // the order list holds zero orders or more than one.
                                        AjouteDebug("handleZenbetecLicence r=null");
                                        if (bret != null)
                                        {
                                            string responseString1 = System.Text.Encoding.UTF8.GetString(bret);
                                            AjouteDebug("handleZenbetecLicence responseString=" + responseString1);
                                        }
                                        // error3-5 is returned after logging the raw reply bytes
                                        // when they are present.
                                        telrevexParams.command1 = "error3-5";
                                        AjouteDebug(telrevexParams.command1);

                                        return telrevexParams;
                                    }
                                }
                            }

                            // This is reached when the month's order id is 0, or when the
                            // EnregLicence status was neither "echec" nor "ok".
                            telrevexParams.command1 = "error";
                            return telrevexParams;

                        // Case 5 detaches the client from the target level. It removes the client
                        // on the server only when no other level of the company uses the same
                        // jjID.
                        case 5:     // suppression client

                            // A jjID of 0 means there is no client to remove. 2399 is the fixed
                            // client id used for new orders in case 3, and it is never deleted on
                            // the server.
                            if (sl.jjID != 0 && sl.jjID != 2399)
                            {
                                // LitClient reads the client record by its jjID. An empty list
                                // skips the deletion, but the level is still cleared below.
                                using (var cliente = new WebClient())
                                {
                                    var vals = new System.Collections.Specialized.NameValueCollection();
                                    string coucou_client = sl.jjID.ToString();
                                    vals.Add("idclient", coucou_client);
                                    byte[] bret = cliente.UploadValues("http://licences.example/basetvt/ClientFinals/LitClient",
                                                                    vals);
                                    System.IO.MemoryStream memStream = new System.IO.MemoryStream(bret);

                                    var serializer = new XmlSerializer(typeof(List<ClientFinal1>));
                                    List<ClientFinal1> r = (List<ClientFinal1>)serializer.Deserialize(memStream);

                                    if (r != null && r.Count > 0)
                                    {
                                        // very special tests if this client is not elsewhere!

                                        bool found = false;
                                        // All of the company's levels are loaded so the jjID can
                                        // be checked against every level other than this one.
                                        List<ScheduleLevels> sllAll = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsList(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser);
                                        if (sllAll != null && sllAll.Count != 0)
                                        {
                                            for (int k = 0; k < sllAll.Count; k++)
                                            {
                                                sllAll[k].putArgument();
                                                // compteur is the level's own key. Any other level
                                                // with the same jjID sets found, and the loop goes
                                                // on so that each sharing level is logged.
                                                if (sllAll[k].compteur != sl.compteur && sllAll[k].jjID == sl.jjID)
                                                {
                                                    AjouteDebug("handleZenbetecLicence delete user: cannot because used in another level: id=" + sllAll[k].compteur + " name=" + sllAll[k].name);
                                                    found = true;
                                                }
                                            }
                                        }
                                        AjouteDebug("handleZenbetecLicence delete user P1");

                                        if (!found)
                                        {
                                            // The log shows the Societe of the first client record
                                            // returned.
                                            AjouteDebug("handleZenbetecLicence must delete user id=" + sl.jjID + " name=" + r[0].Societe);
                                            // this is the mast one have to delete ist!
                                            using (var cliente1 = new WebClient())
                                            {
                                                vals = new System.Collections.Specialized.NameValueCollection();
                                                // The deletion request sends the client id under the
                                                // field name noCF.
                                                vals.Add("noCF", sl.jjID.ToString());

                                                bret = cliente1.UploadValues("http://licences.example/basetvt/ClientFinals/SuppClient",
                                                                            vals);
                                                string sret = System.Text.Encoding.UTF8.GetString(bret);
                                                // The server's reply is only logged. The level is
                                                // cleared whatever the reply says.
                                                AjouteDebug("handleZenbetecLicence result=" + sret);
                                            }
                                        }
                                    }
                                }
                            }

                            // "P2" of the delete path is logged whether or not a server deletion
                            // was attempted.
                            AjouteDebug("handleZenbetecLicence delete user P2");

                            // These client and contact fields are cleared on this level even if
                            // the server lookup found nothing or the deletion was skipped.
                            sl.jjID = 0;
                            sl.Societe = "";
                            sl.adresse = "";
                            sl.codePostal = "";
                            sl.ville = "";
                            sl.pays = "";
                            sl.clientName = "";
                            sl.clientMail = "";
                            sl.clientTel = "";
                            sl.clientPortable = "";
                            sl.adminName = "";
                            sl.adminMail = "";
                            sl.adminTel = "";
                            sl.adminPortable = "";
                            sl.commentaires = "";
                            sl.DistributeurId = 0;
                            sl.InstallateurId = 0;
                            sl.faitArgument();
                            AjouteDebug("handleZenbetecLicence delete user P3");
                            // The cleared level is saved with the caller's Compteur, after
                            // faitArgument has run.
                            v.myTELREVEXHelper.TVT.tvtEVW.ScheduleLevelsUpdate(sl, v.telrevexUser.Compteur);
                            // Case 5 replies "OK" directly, so command2 and command3 keep the
                            // values the caller sent.
                            telrevexParams.command1 = "OK";
                            AjouteDebug("handleZenbetecLicence delete user P4");

                            return telrevexParams;
                    }
                }
                else
                {
                    // This switch handles the order-level cases. None of them looks up a target
                    // user or a level, and none uses the level checks above.
                    switch (telrevexParams.var2)
                    {
                        // Cases 4 and 14 only report an order id. Neither of them calls the
                        // licence server in the code here.
                        case 4:     // getcommand id du mois en cours
                        case 14:        // getcommand id du mois suivant
                            // In this case, previous = true selects the next month's order, which
                            // matches the case comments.
                            bool previous = false;
                            if (telrevexParams.var2 == 14) previous = true;
                            {
                                // The braces only scope cm. The error reply after them runs when
                                // verifieCommandeDuMois returns null.
                                commandeDuMois cm = verifieCommandeDuMois(v, previous);
                                if (cm != null)
                                {
                                    telrevexParams.command1 = "OK";
                                    // The found order id goes back in var1, replacing the value
                                    // the caller sent.
                                    telrevexParams.var1 = cm.commandId;

                                    return telrevexParams;
                                }
                            }
                            // The reply puts the order id in var1 and returns "OK". On failure,
                            // var1 is left unchanged.
                            telrevexParams.command1 = "Error: No current command1";
                            AjouteDebug(telrevexParams.command1);
                            return telrevexParams;

                        // Cases 6 and 16 rewrite one licence of an order with a new type, count,
                        // expiry and comment. They save it on the server, update the local copy,
                        // send a notice email and write a log line.
                        case 6:     // modifier une licence
                        case 16:    // modifier une licence sur commande suivante

                            //  telrevexParams.var1 = licenceId; telrevexParams.var2 = 6;telrevexParams.command1 = commentaires; telrevexParams.var3=newtype; telrevexParams.var4=NewNbre;

                            bool next = false;

                            int comId = 0;
                            // A non-zero var5 picks the order directly. The difference between 6
                            // and 16 then no longer matters.
                            if (telrevexParams.var5 != 0) comId = telrevexParams.var5;        // prendre le comId donne
                            else
                            {
                                if (telrevexParams.var2 == 16) next = true;

                                // Case 6 asks for the current month's order and case 16 for the
                                // next month's. A null result ends with "Error: No current
                                // command2".
                                commandeDuMois cm = verifieCommandeDuMois(v, next);
                                if (cm == null)
                                {
                                    telrevexParams.command1 = "Error: No current command2";
                                    AjouteDebug(telrevexParams.command1);
                                    return telrevexParams;
                                }
                                comId = cm.commandId;
                            }

                            {
                                // Only the first returned entry, lcl[0], is searched for the
                                // licence.
                                List<LCommande> lcl = retourneLicencesDeCommande(v, null, comId);
                                if (lcl != null && lcl.Count > 0 && lcl[0].lics != null && lcl[0].lics.Count > 0)
                                {
                                    for (int i = 0; i < lcl[0].lics.Count; i++)
                                    {
                                        // The licence is matched by its server LicenceId against
                                        // var1. The loop stops at the first match because it
                                        // returns or falls through after it.
                                        if (lcl[0].lics[i].LicenceId == telrevexParams.var1)
                                        {
                                            // so we update this one

                                            LLicence1 lic = lcl[0].lics[i];

                                            // Unlike case 3, a bad command3 date throws here. The
                                            // outer catch then returns "error".
                                            DateTime dateAchat = DateTime.ParseExact(telrevexParams.command3, @"dd/MM/yyyy", provider);
                                            // The purchase date is moved to the first day of its
                                            // month before the expiry is derived.
                                            int nmonth = dateAchat.Month;
                                            int nyear = dateAchat.Year;
                                            dateAchat = new DateTime(nyear, nmonth, 1);
                                            // The expiry is the last day of the month one year
                                            // after the purchase month, the same rule as in case
                                            // 3.
                                            DateTime expire = dateAchat.AddYears(1);
                                            expire = expire.AddMonths(1);
                                            expire = expire.AddDays(-1);

                                            using (var cliente = new WebClient())
                                            {
                                                Licence1 licence = new Licence1();
                                                licence.LicenceId = lic.LicenceId;
                                                // The code is trimmed before it is sent back. The
                                                // raw code is what the local search below compares.
                                                licence.Code = lic.Code.Trim();
                                                licence.CommandeId = lic.CommandeId;
                                                licence.ScheduleLevel = lic.ScheduleLevel;

                                                // When the server has no level id for this licence,
                                                // the local items are searched by code to recover
                                                // one. That lets the local copy be updated below.
                                                if (lic.ScheduleLevelId == 0)
                                                {
                                                    // The code read from the server is put into its
                                                    // dashed form for the local search.
                                                    string code = lcl[0].lics[i].Code;
                                                    string codem = convertToLicenceWithMinus(code);
                                                    AjouteDebug("pas de ScheduleLevelId1! cherche licence " + codem);
                                                    List<TvtLicence> resA = new List<TvtLicence>();
                                                    // The lookup passes the level id, which is 0 at this
                                                    // point, along with 1 and the dashed code. The first
                                                    // result's level is taken.
                                                    List<TVTLicenceItem> res = v.myTELREVEXHelper.TVT.tvtEVW.getTVTLicenceItemListSQL(lic.ScheduleLevelId, 1, codem);
                                                    if (res != null && res.Count > 0)
                                                    {
                                                        AjouteDebug("pas de ScheduleLevelId1! trouvé licence!! level=" + res[0].level);
                                                        // The recovered level is written into lic, so both
                                                        // the licence sent and the local update below use
                                                        // it.
                                                        lic.ScheduleLevelId = res[0].level;
                                                    }
                                                }

                                                licence.ScheduleLevelId = lic.ScheduleLevelId;
                                                // As in case 3, a fixed cloud name is sent.
                                                licence.Nom_Cloud = "cloud2.example";
                                                // var3 carries the new product id, var4 the new
                                                // count and command1 the comment. command2 holds the
                                                // product name used for the local item and the
                                                // email.
                                                licence.Type = telrevexParams.var3;
                                                licence.Date_Expiration = (DateTime?)expire;
                                                licence.Nb_Licences = telrevexParams.var4;
                                                // The client, distributor and installer ids are
                                                // copied from the existing licence, not taken from
                                                // the fixed values of case 3.
                                                licence.ClientBraraLinId = lic.ClientTVToolsId;
                                                licence.DistributeurId = lic.DistributeurId;
                                                licence.InstallateurId = lic.InstallateurId;
                                                licence.param1 = telrevexParams.command1;
                                                licence.param2 = dateAchat.ToString("dd/MM/yyyy", provider);

                                                string truc_licence = licence.saveMyXMLToString();
                                                // The whole licence XML is logged before it is
                                                // encoded and sent.
                                                AjouteDebug("handleZenbetecLicence case6-16 envoie " + truc_licence);
                                                // tu convertit a partir d'un String (fait un tableau d'octet de la string)
                                                byte[] plainTextBytes_licence = System.Text.Encoding.UTF8.GetBytes(truc_licence);
                                                // ensuite tu passe a base64
                                                string coucou_licence = System.Convert.ToBase64String(plainTextBytes_licence);

                                                var vals = new System.Collections.Specialized.NameValueCollection();

                                                vals.Add("objlicence", coucou_licence);

                                                byte[] bret = cliente.UploadValues("http://licences.example/basetvt/ClientFinals/EnregLicence",
                                                                            vals);
                                                string sret = System.Text.Encoding.UTF8.GetString(bret);


                                                ResultatJJ3 r3 = new ResultatJJ3();
                                                r3 = r3.loadFromString(sret);
                                                if (r3 == null)
                                                {
                                                    telrevexParams.command1 = "no answer from licence server";
                                                    AjouteDebug(telrevexParams.command1);
                                                    return telrevexParams;
                                                }

                                                // The parsed reply is serialized into the log before
                                                // its status is tested.
                                                AjouteDebug("handleZenbetecLicence resultatJJ3=" + SerializeObject(r3));

                                                if (r3.statut == "echec")
                                                {
                                                    telrevexParams.command1 = "échec!";
                                                    AjouteDebug(telrevexParams.command1);
                                                    return telrevexParams;
                                                }

                                                // A null statut throws here. Any status other than
                                                // "echec" or "ok" falls through to the final "error"
                                                // of this case.
                                                if (r3.statut.ToLower() == "ok")
                                                {
                                                    // The local copy is updated only if a level id is
                                                    // known. Otherwise only the server record changes.
                                                    if (lic.ScheduleLevelId != 0)
                                                    {

                                                        List<TvtLicence> resA = new List<TvtLicence>();
                                                        // The local items of the licence's level are
                                                        // reloaded before the matching item is edited.
                                                        List<TVTLicenceItem> res = v.myTELREVEXHelper.TVT.tvtEVW.getTVTLicenceItemListSQL(lic.ScheduleLevelId);
                                                        if (res != null && res.Count > 0)
                                                        {
                                                            string code = lcl[0].lics[i].Code;
                                                            string codem = convertToLicenceWithMinus(code);

                                                            for (int ii = 0; ii < res.Count; ii++)
                                                            {
                                                                // The first local item whose name equals the code,
                                                                // with or without dashes, is updated.
                                                                if (res[ii].name == code || res[ii].name == codem)
                                                                {
                                                                    res[ii].putArgument();

                                                                    // The local item takes the product id, product name,
                                                                    // count, the locally computed expiry and the comment
                                                                    // in Param2.
                                                                    res[ii].type = telrevexParams.var3;
                                                                    res[ii].types = telrevexParams.command2;
                                                                    res[ii].nbreDiffs = telrevexParams.var4;
                                                                    res[ii].dtEnd = expire;
                                                                    res[ii].Param2 = telrevexParams.command1;


                                                                    res[ii].faitArgument();
                                                                    // TVTLicenceItemsUpdateSQL saves this single item,
                                                                    // whereas cases 1 and 3 save a new item through the
                                                                    // level container.
                                                                    v.myTELREVEXHelper.TVT.tvtEVW.TVTLicenceItemsUpdateSQL(res[ii]);
                                                                    break;

                                                                }
                                                            }
                                                        }
                                                    }

                                                    string subject = "Modification de commande de Licence Zenbetec";
                                                    string body = "Hello,<br/>";
                                                    // The email names the level path stored on the
                                                    // server licence.
                                                    body += "pour " + lic.ScheduleLevel + "<br/>";
                                                    body += "Type:" + telrevexParams.command2 + "<br/>";
                                                    body += "Nbre:" + telrevexParams.var4 + "<br/>";
                                                    body += "Code:" + lic.Code + "<br/>";
                                                    body += "Expiration:" + expire.ToString("dd/MM/yyyy", provider) + "<br/>";
                                                    body += "Réservation faite par " + v.telrevexUser.email + "<br/>";

                                                    // The notice for a change goes to two addresses
                                                    // separated by a semicolon in one recipient string.
                                                    await mySendMail(v.myTELREVEXHelper.TVToolsOptionsDir, "user1@mail.example;user2@mail.example", subject, body, "", "");

                                                    // The log line uses the same field order as case 3,
                                                    // starting with "Modification".
                                                    string reason = "Modification;" + telrevexParams.command2 + ";" + telrevexParams.var4 + ";" + lic.Code + ";" + licence.param2 + ";" + expire.ToString("dd/MM/yyyy", provider) + ";" + lic.ScheduleLevel + ";" + licence.param1;
                                                    AjouteDebugLicence(reason);


                                                    // On success, command2 and command3 are cleared,
                                                    // which also drops the product name sent in
                                                    // command2.
                                                    telrevexParams.command2 = "";
                                                    telrevexParams.command3 = "";
                                                    telrevexParams.command1 = "OK";
                                                    return telrevexParams;


                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // not found
                                }
                            }


                            // This is reached when the order holds no licences, when none has the
                            // id in var1, or when the server status was neither "echec" nor "ok".
                            telrevexParams.command1 = "error";
                            return telrevexParams;

                        // Cases 7 and 17 delete one licence from an order on the server and
                        // locally, then send a notice email and write a log line.
                        case 7:     // supprimer une licence
                        case 17:    // supprimer une licence sur commande suivante

                            int comId1 = 0;
                            // If var5 is zero, the current or next order is only checked to exist.
                            // comId1 stays 0 and is passed as 0 to retourneLicencesDeCommande.
                            if (telrevexParams.var5 != 0) comId1 = telrevexParams.var5;        // prendre le comId donne
                            else
                            {
                                bool next1 = false;
                                if (telrevexParams.var2 == 17) next1 = true;

                                // Case 7 checks the current month's order and case 17 the next
                                // month's. A null result ends with "Error: No current command3".
                                commandeDuMois cm = verifieCommandeDuMois(v, next1);
                                if (cm == null)
                                {
                                    telrevexParams.command1 = "Error: No current command3";
                                    AjouteDebug(telrevexParams.command1);
                                    return telrevexParams;
                                }
                            }

                            {
                                List<LCommande> lcl = retourneLicencesDeCommande(v, null, comId1);

                                if (lcl != null && lcl.Count > 0 && lcl[0].lics != null && lcl[0].lics.Count > 0)
                                {

                                    AjouteDebug("suppression licence lcl[0].lics.Count=" + lcl[0].lics.Count + " telrevexParams.var2=" + telrevexParams.var2);

                                    for (int i = 0; i < lcl[0].lics.Count; i++)
                                    {
                                        // The licence to delete is matched by its server LicenceId
                                        // against var1.
                                        if (lcl[0].lics[i].LicenceId == telrevexParams.var1)
                                        {

                                            AjouteDebug("licence à supprimer trouvée");
                                            // so we update this one

                                            using (var cliente = new WebClient())
                                            {
                                                var vals = new System.Collections.Specialized.NameValueCollection();
                                                // The deletion is sent with the licence id taken
                                                // from var1.
                                                string coucou_licence = telrevexParams.var1.ToString();
                                                vals.Add("idlicence", coucou_licence);
                                                // The server deletion is sent before the local item
                                                // is removed. Its reply is only logged, and the
                                                // local item is deleted whatever it says.
                                                byte[] bret = cliente.UploadValues("http://licences.example/basetvt/ClientFinals/SuppLicence",
                                                                        vals);
                                                string sret = System.Text.Encoding.UTF8.GetString(bret);
                                                AjouteDebug("retour:" + sret);


                                                // A licence whose server record has no level id is
                                                // removed on the server only. Unlike case 6, no
                                                // search by code is made here.
                                                if (lcl[0].lics[i].ScheduleLevelId != 0)
                                                {

                                                    List<TvtLicence> resA = new List<TvtLicence>();
                                                    List<TVTLicenceItem> res = v.myTELREVEXHelper.TVT.tvtEVW.getTVTLicenceItemListSQL(lcl[0].lics[i].ScheduleLevelId);
                                                    if (res != null && res.Count > 0)
                                                    {
                                                        string licn = convertToLicenceWithMinus(lcl[0].lics[i].Code);
                                                        for (int ii = 0; ii < res.Count; ii++)
                                                        {
                                                            AjouteDebug("compare " + res[ii].name + " avec " + lcl[0].lics[i].Code + " licn=" + licn);
                                                            // The local item is matched by the server code, in
                                                            // either its raw or its dashed form. Only the first
                                                            // match is deleted.
                                                            if (res[ii].name == lcl[0].lics[i].Code || res[ii].name == licn)
                                                            {
                                                                AjouteDebug("trouvé à supprimer licence");
                                                                v.myTELREVEXHelper.TVT.tvtEVW.TVTLicenceItemDeleteSQL(res[ii].compteur);
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }


                                                string subject = "Suppression de Licence Zenbetec dans commande courante";
                                                string body = "Hello,<br/>";
                                                body += "pour " + lcl[0].lics[i].ScheduleLevel + "<br/>";
                                                // The readable type name is used when present.
                                                // Otherwise the numeric Type is shown.
                                                if (lcl[0].lics[i].sType != "")
                                                {
                                                    body += "Type:" + lcl[0].lics[i].sType + "<br/>";
                                                }
                                                else
                                                {
                                                    body += "Type:" + lcl[0].lics[i].Type + "<br/>";
                                                }

                                                body += "Nbre:" + lcl[0].lics[i].Nb_Licences + "<br/>";
                                                body += "Code:" + lcl[0].lics[i].Code + "<br/>";
                                                if (lcl[0].lics[i].Commentaires != "") body += "Commentaire:" + lcl[0].lics[i].Commentaires + "<br/>";
                                                // The expiry is appended without a format string, so
                                                // its text follows that member's default formatting,
                                                // unlike the day-first dates used elsewhere.
                                                body += "Expiration:" + lcl[0].lics[i].Date_Expiration + "<br/>";

                                                body += "Suppression effectuée par " + v.telrevexUser.email + "<br/>";

                                                await mySendMail(v.myTELREVEXHelper.TVToolsOptionsDir, "user2@mail.example", subject, body, "", "");

                                                // The log line keeps the same eight-field order as
                                                // the add and change lines, starting with
                                                // "Suppression".
                                                string reason = "Suppression;" + lcl[0].lics[i].sType + ";" + lcl[0].lics[i].Nb_Licences + ";" + lcl[0].lics[i].Code + ";" + lcl[0].lics[i].Date_Achat + ";" + lcl[0].lics[i].Date_Expiration + ";" + lcl[0].lics[i].ScheduleLevel + ";" + lcl[0].lics[i].Commentaires;
                                                AjouteDebugLicence(reason);



                                                telrevexParams.command1 = "OK";
                                                // var1 is cleared so the caller does not keep the id
                                                // of the deleted licence.
                                                telrevexParams.var1 = 0;
                                                return telrevexParams;

                                            }
                                        }
                                    }
                                }
                            }

                            // This is reached when the order holds no licences or none has the id
                            // in var1.
                            telrevexParams.command1 = "error";
                            return telrevexParams;

                        // Moves the licence found by its code to the current month's order by
                        // saving it back with a new CommandeId. The server's reply is only logged,
                        // and the case always ends in "OK".
                        case 18:     // move licence from this command to other command different months!
                            AjouteDebug("handleZenbetecLicence case 18");
                            {
                                // The code is trimmed and stripped of dashes, because the server
                                // lookup by code uses the dash-free form.
                                string licence = telrevexParams.command1;
                                licence = licence.Trim();
                                string licenceJJ = licence.Replace("-", "");
                                TVTLicenceItem res1 = new TVTLicenceItem();


                                using (var cliente = new WebClient())
                                {

                                    var vals2 = new System.Collections.Specialized.NameValueCollection();
                                    vals2.Add("codelicence", licenceJJ);

                                    byte[] bret2 = cliente.UploadValues("http://licences.example/basetvt/ClientFinals/LitLicence2",
                                                                vals2);

                                    string sret = System.Text.Encoding.UTF8.GetString(bret2);
                                    AjouteDebug("licence for " + licenceJJ + " res=" + sret);

                                    System.IO.MemoryStream memStream = new System.IO.MemoryStream(bret2);

                                    var serializer = new XmlSerializer(typeof(List<Licence1>));
                                    // An empty or null reply sends nothing further. The case still
                                    // ends in the shared "OK".
                                    List<Licence1> rl = (List<Licence1>)serializer.Deserialize(memStream);

                                    if (rl != null && rl.Count > 0)
                                    {
                                        AjouteDebug("handleZenbetecLicence licence rerceived current=" + rl[0].CommandeId);
                                        // The target order is always the current month's order. A
                                        // null result skips the move and the reply is still "OK".
                                        commandeDuMois cm = verifieCommandeDuMois(v, false);
                                        if (cm != null)
                                        {
                                            // The licence record read from the server is resent
                                            // whole. Only CommandeId changes.
                                            rl[0].CommandeId = (int?)cm.commandId;
                                            AjouteDebug("handleZenbetecLicence set to new=" + rl[0].CommandeId);

                                            using (var cliente1 = new WebClient())
                                            {
                                                // The whole licence read from the server is
                                                // re-serialized, so all its other fields are sent
                                                // back unchanged.
                                                string truc_licence = rl[0].saveMyXMLToString();

                                                byte[] plainTextBytes_licence = System.Text.Encoding.UTF8.GetBytes(truc_licence);
                                                // ensuite tu passe a base64
                                                string coucou_licence = System.Convert.ToBase64String(plainTextBytes_licence);

                                                var vals = new System.Collections.Specialized.NameValueCollection();

                                                vals.Add("objlicence", coucou_licence);
                                                bret2 = cliente1.UploadValues("http://licences.example/basetvt/ClientFinals/EnregLicence",
                                                                            vals);

                                                sret = System.Text.Encoding.UTF8.GetString(bret2);
                                                AjouteDebug("handleZenbetecLicence answer=" + sret);

                                                // The log line and the email name the code as typed,
                                                // together with the new order id.
                                                string reason = "move licence " + licence + " to other command id=" + cm.commandId;
                                                AjouteDebugLicence(reason);

                                                string subject = "Move licence Zenbetec";
                                                string body = "Hello,<br/>";
                                                body += reason + "<br/>";

                                                // The email is sent after the log line and after the
                                                // server reply has been logged.
                                                await mySendMail(v.myTELREVEXHelper.TVToolsOptionsDir, "user2@mail.example", subject, body, "", "");

                                            }
                                        }
                                    }
                                }
                            }

                            break;

                        // An order is deleted only when it holds no licences and the server
                        // returns exactly one order for the id. Otherwise it is skipped silently
                        // and the case still ends in "OK".
                        case 19:     // suppression commande
                            // ref_client is filled only when the order is found, and it is used in
                            // the log line and the email.
                            string ref_client = "";
                            bool doit = false;
                            // var1 carries the id of the order to delete.
                            int commandId = telrevexParams.var1;
                            AjouteDebug("handleZenbetecLicence delete command id=" + commandId);

                            // first test if no licences attached!
                            {
                                byte[] bret;
                                using (var cliente = new WebClient())
                                {
                                    var vals = new System.Collections.Specialized.NameValueCollection();
                                    vals.Add("idcommande", commandId.ToString());
                                    // LitLicences lists the licences on the order. Any licence
                                    // returned blocks the deletion.
                                    bret = cliente.UploadValues("http://licences.example/basetvt/Commandes/LitLicences",
                                                                            vals);
                                    System.IO.MemoryStream memStream = new System.IO.MemoryStream(bret);

                                    var serializer = new XmlSerializer(typeof(List<Licence1>));
                                    List<Licence1> rl = (List<Licence1>)serializer.Deserialize(memStream);

                                    if (rl != null && rl.Count > 0)
                                    {
                                        AjouteDebug("handleZenbetecLicence cannot delete command because " + rl.Count + " existing licences");
                                    }
                                    else
                                    {
                                        doit = true;
                                    }
                                }
                                if (doit)
                                {
                                    // doit is reset so that it stays true only if the second check
                                    // also passes.
                                    doit = false;


                                    List<Commande1> r2;
                                    using (var cliente2 = new WebClient())
                                    {
                                        AjouteDebug("getLCommandes com=3 id=" + telrevexParams.var1);
                                        var vals = new System.Collections.Specialized.NameValueCollection();

                                        vals.Add("idcommande", commandId.ToString());
                                        // The order is read back to confirm it exists and to pick
                                        // up its customer reference.
                                        bret = cliente2.UploadValues("http://licences.example/basetvt/Commandes/LitCommande",
                                                                    vals);
                                        System.IO.MemoryStream memStream = new System.IO.MemoryStream(bret);

                                        var serializer = new XmlSerializer(typeof(List<Commande1>));
                                        r2 = (List<Commande1>)serializer.Deserialize(memStream);
                                    }

                                    if (r2 != null && r2.Count == 1)
                                    {
                                        AjouteDebug("command trouvée pour licence");
                                        doit = true;
                                        // The customer reference from the single order returned is
                                        // kept for the log line and the email.
                                        ref_client = r2[0].Ref_Client;
                                    }
                                    else
                                    {
                                        AjouteDebug("handleZenbetecLicence cannot delete command because not found");

                                    }
                                }
                            }

                            if (doit)
                            {
                                using (var cliente = new WebClient())
                                {
                                    var vals = new System.Collections.Specialized.NameValueCollection();
                                    string coucou_commande = commandId.ToString();
                                    vals.Add("idcommande", coucou_commande);
                                    // SuppCommande deletes the order on the server. Its reply is
                                    // only logged, and the log line and email follow whatever it
                                    // says.
                                    byte[] bret = cliente.UploadValues("http://licences.example/basetvt/Commandes/SuppCommande",
                                                            vals);
                                    string sret = System.Text.Encoding.UTF8.GetString(bret);
                                    AjouteDebug("supprime commande str=" + sret);


                                    string reason = "delete Commande id=" + commandId + " Ref_Client=" + ref_client;
                                    AjouteDebugLicence(reason);



                                    string subject = "Suppression de commande Zenbetec";
                                    string body = "Hello,<br/>";

                                    body += reason + "<br/>";

                                    await mySendMail(v.myTELREVEXHelper.TVToolsOptionsDir, "user2@mail.example", subject, body, "", "");


                                }
                            }
                            break;

                        // Same flow as case 18, except the licence is read by its id in var1
                        // instead of by its code. The code in command1 is not used.
                        case 20:     // move licence from last command to command current
                            // Case 20 moves one licence to the current month's order. The licence
                            // is found by its id in var1.
                            AjouteDebug("handleZenbetecLicence case 20");
                            {
                                string licence = telrevexParams.command1;
                                licence = licence.Trim();
                                string licenceJJ = licence.Replace("-", "");
                                TVTLicenceItem res1 = new TVTLicenceItem();


                                using (var cliente = new WebClient())
                                {

                                    var vals2 = new System.Collections.Specialized.NameValueCollection();
                                    // The lookup sends idlicence to LitLicence, not the code to
                                    // LitLicence2 as in case 18.
                                    vals2.Add("idlicence", telrevexParams.var1.ToString());

                                    byte[] bret2 = cliente.UploadValues("http://licences.example/basetvt/ClientFinals/LitLicence",
                                                                vals2);

                                    string sret = System.Text.Encoding.UTF8.GetString(bret2);
                                    AjouteDebug("licence for " + telrevexParams.var1 + " res=" + sret);

                                    System.IO.MemoryStream memStream = new System.IO.MemoryStream(bret2);

                                    var serializer = new XmlSerializer(typeof(List<Licence1>));
                                    List<Licence1> rl = (List<Licence1>)serializer.Deserialize(memStream);

                                    if (rl != null && rl.Count > 0)
                                    {
                                        AjouteDebug("handleZenbetecLicence licence rerceived current=" + rl[0].CommandeId);

                                        // The target order is the current month's order. If none
                                        // is found, nothing is sent and the case still ends in
                                        // "OK".
                                        commandeDuMois cm = verifieCommandeDuMois(v, false);
                                        if (cm != null)
                                        {
                                            rl[0].CommandeId = (int?)(cm.commandId);
                                            AjouteDebug("handleZenbetecLicence set to new=" + rl[0].CommandeId);

                                            using (var cliente1 = new WebClient())
                                            {
                                                string truc_licence = rl[0].saveMyXMLToString();

                                                byte[] plainTextBytes_licence = System.Text.Encoding.UTF8.GetBytes(truc_licence);
                                                // ensuite tu passe a base64
                                                string coucou_licence = System.Convert.ToBase64String(plainTextBytes_licence);

                                                var vals = new System.Collections.Specialized.NameValueCollection();

                                                vals.Add("objlicence", coucou_licence);
                                                bret2 = cliente1.UploadValues("http://licences.example/basetvt/ClientFinals/EnregLicence",
                                                                            vals);

                                                sret = System.Text.Encoding.UTF8.GetString(bret2);
                                                AjouteDebug("handleZenbetecLicence answer=" + sret);

                                                // The log line and email name the code held in the
                                                // server record, not anything from command1.
                                                string reason = "move licence " + rl[0].Code + " from last command to current command";
                                                AjouteDebugLicence(reason);

                                                string subject = "Move licence Zenbetec";
                                                string body = "Hello,<br/>";

                                                body += reason + "<br/>";

                                                await mySendMail(v.myTELREVEXHelper.TVToolsOptionsDir, "user2@mail.example", subject, body, "", "");

                                            }
                                        }
                                    }
                                }
                            }

                            break;
                    }
                }



                // This is the shared success reply for the cases that break out of the switch, and
                // for var2 values that match no case.
                telrevexParams.command2 = "";
                telrevexParams.command3 = "";
                telrevexParams.command1 = "OK";
                return telrevexParams;
            }
            catch (Exception e)
            {
                // Only the message is logged. The caller receives the generic "error" below.
                AjouteDebug("handleZenbetecLicence Exception error:" + e.Message);
            }
            // This is reached only after an exception, because every path inside the try returns
            // on its own.
            telrevexParams.command1 = "error";
            return telrevexParams;
        }
    }
}
