/*
 * Two services of the controller live here: provisioning a checkout setup for one store, and
 * switching a relay on or off through a cloud HTTP API. createNORVANIXCheckout goes from a
 * schedule level name to a store media folder. It walks or creates a fixed chain of subfolders
 * below that store, makes sure a CheckoutsV3 schedule level exists, then writes that level's
 * reference into the store's checkout.xml. switchDevice picks the relay credentials from the
 * schedule level and the device id from the computer, then calls controlRelay and getStatus in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.Hosting;
using System.Data.SqlClient;
using Newtonsoft.Json;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.IO;
using System.Threading;
using QuaviZo.sources;
using System.Xml.Serialization;
using DorvoMex.Models;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;

namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : ApiController
    {

        /// <summary>
        /// Reports its outcome only through telrevexParams: command1 becomes "OK" or "error", and
        /// on success var2 holds the store media id. An input var2 other than 0 selects the store
        /// directly and skips name matching. mySlHead supplies the store name and mySlspe is the
        /// parent schedule level for CheckoutsV3. Each lookup below either finds an item or creates
        /// it before moving on, so running this again for the same store reuses what is already
        /// there.
        /// </summary>
        private QuaviZo.sources.TVTAwesomiumParams createNORVANIXCheckout(myViewBag v, QuaviZo.sources.TVTAwesomiumParams telrevexParams, ScheduleLevels mySlHead, ScheduleLevels mySlspe)
        {
            // Any exception thrown by the lookups, copies or XML save is caught below and turns
            // into "error". Folders or levels created before the failure stay in place.
            try
            {
                AjouteDebug("createNORVANIXCheckout name=" + mySlHead.name);

                int headMediaId = 12570;
                int specificScheduleLevelId = mySlspe.compteur;
                string checkoutV3Name = "CheckoutsV3";

                //here we extract the store name, so the database make sence for that store
                string storeName = "";
                //first check if slHead begin with NORVANIX_ ith the case ignored
                if (mySlHead.name.ToLower().StartsWith("norvanix_"))
                {
                    // The prefix test is case-insensitive, but the cut is taken from the original
                    // name, so the case is kept until the lower-casing further down.
                    storeName = mySlHead.name.Substring(9);
                }
                if (mySlHead.name.ToLower().StartsWith("ikeadm_"))
                {
                    storeName = mySlHead.name.Substring(7);
                }


                //then we try to find a " - " separator
                int i2 = mySlHead.name.IndexOf(" - ");
                // A " - " separator overrides any prefix result. For "NORVANIX_X - Lyon_Centre"
                // the prefix step gives "X - Lyon_Centre", and this step replaces it with
                // "Lyon_Centre".
                if (i2 != -1)
                {
                    storeName = mySlHead.name.Substring(i2 + 3);
                }

                // A name with neither a known prefix nor the separator leaves storeName empty, and
                // the method stops here.
                if (storeName == "")
                {
                    AjouteDebug("createNORVANIXCheckout cannot find name");
                    telrevexParams.command1 = "error";
                    return telrevexParams;
                }

                // Lower-casing and mapping '_' to ' ' puts the level name in the same form as the
                // store folder names below. For example "Paris_Nord" becomes "paris nord".
                storeName = storeName.ToLower();
                storeName = storeName.Replace('_', ' ');
                AjouteDebug("createNORVANIXCheckout magasin name=" + storeName);

                //get informations about MediaItem NORVANIX
                var MachOrigineMedia = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser.startingLevelDatabase);
                // This only checks that the user's starting database item exists; the item itself
                // is not used afterwards.
                if (MachOrigineMedia == null)
                {
                    AjouteDebug("createNORVANIXCheckout cannot find head Database id=" + v.telrevexUser.startingLevelDatabase);
                    telrevexParams.command1 = "error";
                    return telrevexParams;
                }

                //get list of store
                var milMgs = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser.startingLevelDatabase, null, "", false, "");

                // milMgs holds the children of the user's starting database level, which are the
                // candidate store folders.
                if (milMgs == null || milMgs.Count == 0)
                {
                    AjouteDebug("createNORVANIXCheckout cannot find mil");
                    telrevexParams.command1 = "error";
                    return telrevexParams;
                }

                //then we look in list of store, if we find one containing the same string as the level name

                MediaItems mediaItemStore = null;
                if (telrevexParams.var2 != 0)
                {//store selected manually                    
                    mediaItemStore = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTELREVEXHelper.TVT.myCompanyID, telrevexParams.var2);
                }
                else
                {
                    for (int i = 0; i < milMgs.Count; i++)
                    {
                        string store2 = milMgs[i].name.ToLower();
                        store2 = store2.Replace('_', ' ');

                        // A substring match that stops at the first hit. A folder
                        // "Magasin_Paris_Nord" normalizes to "magasin paris nord", which contains
                        // "paris nord". If several stores contain the name, list order decides
                        // which one is picked.
                        if (store2.ToLower().Contains(storeName))
                        {
                            AjouteDebug("createNORVANIXCheckout found store:" + milMgs[i].name + " id=" + milMgs[i].Compteur);
                            mediaItemStore = milMgs[i];
                            break;
                        }
                    }
                }
                // This also catches a manual var2 whose id no longer resolves to a media item.
                if (mediaItemStore == null)
                {
                    AjouteDebug("createNORVANIXCheckout cannot find storeMi");
                    telrevexParams.command1 = "error";
                    return telrevexParams;
                }


                var mil1 = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTELREVEXHelper.TVT.myCompanyID, mediaItemStore.compteur, null, "", false, "");
                // A store folder with no children at all fails here, even though the subfolders
                // below could have been created.
                if (mil1 == null || mil1.Count == 0)
                {
                    AjouteDebug("createNORVANIXCheckout cannot find mil2");
                    telrevexParams.command1 = "error";
                    return telrevexParams;
                }

                MediaItems specificMi = null;

                for (int j = 0; j < mil1.Count; j++)
                {
                    // Each child-name test lower-cases the stored name against a lower-case
                    // literal, so these lookups ignore case.
                    if (mil1[j].name.ToLower() == "projet_specifique")
                    {
                        specificMi = mil1[j];
                        break;
                    }
                }


                //cerate level predefinis if needed
                if (specificMi == null)
                {
                    // A returned id of 0 means creation failed. Otherwise the new folder is read
                    // back by id so that its compteur can be used as the next parent.
                    int id2 = v.myTELREVEXHelper.createMediaItemsDirectory(mediaItemStore.compteur, 5, "Projet_Specifique", false);
                    if (id2 == 0)
                    {
                        AjouteDebug("createNORVANIXCheckout cannot create Projet_Specifique");
                        telrevexParams.command1 = "error";
                        return telrevexParams;
                    }
                    specificMi = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTELREVEXHelper.TVT.myCompanyID, id2);
                }

                if (specificMi == null)
                {
                    AjouteDebug("createNORVANIXCheckout cannot find specificMi");
                    telrevexParams.command1 = "error";
                    return telrevexParams;
                }

                var mil3 = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTELREVEXHelper.TVT.myCompanyID, specificMi.compteur, null, "", false, "");
                MediaItems signboardMi = null;

                // mil3 may be null or empty for a freshly created Projet_Specifique, which then
                // falls through to creating Signboard_Caisses.
                if (mil3 != null && mil3.Count > 0)
                {
                    for (int j = 0; j < mil3.Count; j++)
                    {
                        if (mil3[j].name.ToLower() == "signboard_caisses")
                        {
                            signboardMi = mil3[j];
                            break;
                        }
                    }
                }

                if (signboardMi == null)
                {
                    int id2 = v.myTELREVEXHelper.createMediaItemsDirectory(specificMi.compteur, 5, "Signboard_Caisses", false);
                    if (id2 == 0)
                    {
                        AjouteDebug("createNORVANIXCheckout cannot create Signboard_Caisses");
                        telrevexParams.command1 = "error";
                        return telrevexParams;
                    }
                    signboardMi = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTELREVEXHelper.TVT.myCompanyID, id2);
                }
                if (signboardMi == null)
                {
                    AjouteDebug("createNORVANIXCheckout cannot find signboardMi");
                    telrevexParams.command1 = "error";
                    return telrevexParams;
                }

                var mil5 = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTELREVEXHelper.TVT.myCompanyID, signboardMi.compteur, null, "", false, "");
                MediaItems caissesMi = null;

                if (mil5 != null && mil5.Count > 0)
                {
                    for (int j = 0; j < mil5.Count; j++)
                    {
                        if (mil5[j].name.ToLower() == "caisses-v3")
                        {
                            caissesMi = mil5[j];
                            break;
                        }
                    }
                }
                if (caissesMi == null)
                {
                    // Instead of creating an empty folder, Caisses-V3 is filled by copying an
                    // existing directory with a fixed id. The children are then listed again to
                    // find the copy by name, because the copy's id is not taken from the call.
                    pasteDirectoryTVT(signboardMi.compteur, 425076, 5, "Caisses-V3", false, false, false);

                    mil5 = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTELREVEXHelper.TVT.myCompanyID, signboardMi.compteur, null, "", false, "");
                    if (mil5 != null && mil5.Count > 0)
                    {
                        for (int j = 0; j < mil5.Count; j++)
                        {
                            if (mil5[j].name.ToLower() == "caisses-v3")
                            {
                                caissesMi = mil5[j];
                                break;
                            }
                        }


                    }
                }

                if (caissesMi == null)
                {
                    AjouteDebug("createNORVANIXCheckout cannot find caissesMi");
                    telrevexParams.command1 = "error";
                    return telrevexParams;
                }


                // databaseMi stays null if the Caisses-V3 folder has no checkout.xml. The schedule
                // level is still ensured, but the XML update further down is skipped.
                var mil2 = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTELREVEXHelper.TVT.myCompanyID, caissesMi.compteur, null, "", false, "");
                MediaItems databaseMi = null;
                if (mil2 != null && mil2.Count > 0)
                {
                    for (int j = 0; j < mil2.Count; j++)
                    {
                        if (mil2[j].name.ToLower() == "checkout.xml")
                        {
                            databaseMi = mil2[j];
                            break;
                        }
                    }
                }

                ScheduleLevels slchekoutV3 = null;

                // CheckoutsV3 is searched among the schedule levels the query returns for
                // mySlspe's id, matched case-insensitively.
                var list1 = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, specificScheduleLevelId, 1, "");

                if (list1 != null && list1.Count > 0)
                {
                    for (int j = 0; j < list1.Count; j++)
                    {
                        if (list1[j].name.ToLower() == "checkoutsv3")
                        {
                            AjouteDebug("createNORVANIXCheckout trouvé checkoutsV3 level");
                            slchekoutV3 = list1[j];
                            break;
                        }
                    }
                }

                if (slchekoutV3 == null)
                {//create a level
                    AjouteDebug("createNORVANIXCheckout CheckoutsV3 not found, creating level");
                    System.Collections.Generic.List<QuaviZo.sources.ScheduleLevels> mySlsAll = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsList(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser);

                    if (mySlsAll != null && mySlsAll.Count > 0)
                    {
                        // The missing level is made by copying the level with id headMediaId under
                        // mySlspe under the name CheckoutsV3. The copy is read back by its new id
                        // and its first row is taken.
                        int id = pasteScheduleLevel1(v, mySlsAll, headMediaId, specificScheduleLevelId, checkoutV3Name, true);

                        var list2 = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, id, 0, "");

                        if (list2 == null || list2.Count == 0)
                        {
                            // Only a log entry is written here. slchekoutV3 stays null, so the XML
                            // update is skipped while the method still ends with "OK".
                            AjouteDebug("createNORVANIXCheckout cannot find scheduleLevel " + id);
                        }
                        else
                        {
                            slchekoutV3 = list2[0];
                            // putArgument runs before the last-modified time is stamped and the
                            // new level is published, so what gets published reflects the loaded
                            // arguments.
                            slchekoutV3.putArgument();

                            DateTime localDate5 = DateTime.Now;
                            v.myTELREVEXHelper.TVT.tvtEVW.updateScheduleLastModifiedSQL(id, localDate5);

                            publishSchedule(v, 0, id, 0, slchekoutV3, 0, 1, "", "", "", ""); ;
                        }

                    }
                }

                //Modify Checkout.xml
                if (slchekoutV3 != null && databaseMi != null)
                {
                    int fileId = databaseMi.compteur;

                    string fileName = getFullMediaItemName1(v, fileId, "");
                    // Trailing backslashes are trimmed so the path does not end in a separator.
                    // The local copy is expected under MediasDir\misc\Databases\ followed by the
                    // media item's full name.
                    fileName = fileName.TrimEnd('\\');
                    string databaseNameLocal = v.MediasDir + @"\misc\Databases\" + fileName;
                    AjouteDebug("createNORVANIXCheckout databaseNameLocal=" + databaseNameLocal);

                    if (File.Exists(databaseNameLocal))
                    {
                        AjouteDebug("createNORVANIXCheckout database exist");
                        QuaviZo.sources.myXML bannerDocument = new QuaviZo.sources.myXML();
                        bannerDocument = bannerDocument.loadMyXML(databaseNameLocal);

                        // The file is rewritten only when it exists and parses with at least two
                        // fields. In every other case it is left untouched without an error.
                        if (bannerDocument != null && bannerDocument.fields != null && bannerDocument.fields.Count >= 2)
                        {
                            string fullLevelName = v.myTELREVEXHelper.getFullScheduleLevelName(v.telrevexUser, slchekoutV3.compteur);
                            bannerDocument.specialType = 11;
                            // Links the database to the schedule level through specialType 11 and
                            // a comma-joined parameter. With a level compteur of 842 the parameter
                            // reads "5,842," followed by the level's full name.
                            bannerDocument.specialTypeParameter = "5," + slchekoutV3.compteur + "," + fullLevelName;
                            AjouteDebug("createNORVANIXCheckout res.specialTypeParameter=" + bannerDocument.specialTypeParameter);

                            bannerDocument.saveMyXML(databaseNameLocal, false, false);

                        }
                    }
                }

                // The resolved store id goes back in var2, so a later call with the same params
                // selects this store directly.
                telrevexParams.var2 = mediaItemStore.compteur;
                telrevexParams.command1 = "OK";
            }
            catch (Exception ex)
            {
                AjouteDebug("createNORVANIXCheckout Exception error:" + ex.Message);
                telrevexParams.command1 = "error";
            }
            return telrevexParams;
        }

        /// <summary>
        /// Returns "OK:" plus the device status text, or "Error". "Error" covers an unsupported
        /// Kasa value, empty credentials and any exception. Only sl.Kasa equal to 2 is handled.
        /// </summary>
        private async Task<string> switchDevice(TVToolsResponseComputersEVW computer, ScheduleLevels sl, int mode)
        {
            try
            {
                AjouteDebug("switchDevice name=" + computer.PCName + " kasa=" + sl.Kasa);
                var Kasa_type = sl.Kasa;

                switch (Kasa_type)
                {
                    case 2:

                        // Both the device id from the computer and the token from the schedule
                        // level must be non-empty; otherwise the switch breaks out and "Error" is
                        // returned.
                        if (computer.Kasa1 != "" && sl.KasaToken != "")
                        {
                            AjouteDebug("switchDevice deviceId=" + computer.Kasa1);
                            string token = sl.KasaToken;
                            string id = computer.Kasa1;

                            var client = new HttpClient();
                            client.BaseAddress = new Uri("https://shelly-65-eu.shelly.cloud");
                            // The infinite timeout means each request waits as long as the remote
                            // side takes rather than failing at HttpClient's default limit.
                            client.Timeout = TimeSpan.FromMilliseconds(Timeout.Infinite);

                            string controlOn = "on";
                            // mode 1 turns the relay off, and every other mode value turns it on.
                            if (mode == 1) controlOn = "off";

                            AjouteDebug("switchDevice P1");
                            // Awaiting the control call first makes the status read below happen
                            // after the switch request completes. A non-success HTTP response
                            // throws inside controlRelay and ends up as "Error".
                            await controlRelay(id, token, client, controlOn);

                            AjouteDebug("switchDevice P2");
                            string status = await getStatus(id, token, @"/device/status", client);

                            AjouteDebug("switchDevice answer " + status);

                            return "OK:" + status;
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                AjouteDebug("switchDevice Exception error:" + ex.Message);
            }
            return "Error";
        }

        /// <summary>
        /// Posts a form-encoded relay command and returns the response's isok flag. It returns
        /// false when the flag is absent. Exceptions from the HTTP status check or JSON parsing
        /// propagate to the caller.
        /// </summary>
        private static async Task<bool> controlRelay(string id, string auth_key, HttpClient client, string turn)
        {
            string Final_id = id;
            string Final_Channel = "0";

            // An id of the form "device:channel" selects a channel. For example "abc123:1" sends
            // id "abc123" and channel 1, while a plain "abc123" sends channel 0. Only the first
            // two colon-separated parts are used.
            if (id.Contains(":"))
            {
                string[] Array_id = id.Split(':');
                Final_id = Array_id[0];
                Final_Channel = Array_id[1];
            }

            string url = @"https://shelly-65-eu.shelly.cloud/device/relay/control";

            var formData = new Dictionary<string, string>
            {
                { "channel", Final_Channel },
                { "turn", turn },
                { "auth_key", auth_key },
                { "id", Final_id }
            };
            var content = new FormUrlEncodedContent(formData);
            // The absolute url overrides the client's BaseAddress, so only the client's timeout
            // and other settings apply to this request.
            var response = await client.PostAsync(url, content);
            response.EnsureSuccessStatusCode();

            string responseContent = await response.Content.ReadAsStringAsync();

            Console.WriteLine($"Reponse: {responseContent}");

            dynamic json = JObject.Parse(responseContent);
            // Through dynamic, a missing "isok" property reads as null, so a well-formed response
            // without the flag returns false.
            if (json != null && json.isok != null)
            {
                bool isok = json.isok;
                Console.WriteLine("Isok: " + isok.ToString());
                return isok;
            }

            return false;
        }

    }
}
