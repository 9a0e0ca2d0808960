/*
 * Turns an uploaded file into a media library item: it creates or reuses the database record,
 * writes the file under the videos tree, builds its thumbnail and, when required, queues a
 * transcode job that may be handed to another cloud. createMediaItemAndBuildThumbnail drives that
 * path and calls regardeSiDoitEncoderSurAutreCloud, which calls envoieCommandeSurAutreCloud. When
 * an existing record is replaced, it calls cherchePlaylistsUtiliseesParMediaEtAvertiDiffuseurs,
 * which passes the affected playlist ids to avertiDiffuseurDeChangementDansPlaylists. The rest
 * resolves a user's "_social" folder and inherited booking configuration, turns attachment
 * references into "displayName;path" pairs, checks that paths stay inside a base directory, and
 * picks free job file names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using QuaviZo.sources;
using DorvoMex.Models;

namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : ApiController
    {
        /// <summary>
        /// Returns the media item as sent to the client, or null on any refusal or exception. The
        /// file comes from ChunkCopy, an already assembled file that is moved, when that is
        /// non-empty; otherwise postedFile is saved. A non-zero databaseID replaces an existing
        /// record's file. Otherwise a new record is created, unless the directory already holds an
        /// item with that name. In that case the existing item is returned and nothing is written
        /// to disk.
        /// </summary>
        private async Task<TvtAngMediaItem> createMediaItemAndBuildThumbnail(myViewBag v, System.Web.HttpPostedFile postedFile, int dirID, string file, string ChunkCopy, int databaseID, string canvaId, bool mustTranscode)
        {
            string res = "";

            AjouteDebug("createMediaItemAndBuildThumbnail dirID=" + dirID + " file=" + file + " databaseID=" + databaseID + "  canvaId=" + canvaId);

            try
            {
                if (v.telrevexUser != null)
                {
                    // A zero directory falls back to the user's starting video level; with
                    // neither, the upload is refused.
                    if (dirID == 0)
                    {
                        if (v.telrevexUser.startingLevelVideos != 0)
                        {
                            dirID = v.telrevexUser.startingLevelVideos;
                            AjouteDebug("createMediaItemAndBuildThumbnail dirID from startingLevel=" + dirID);
                        }
                        else
                        {
                            AjouteDebug("createMediaItemAndBuildThumbnail dirID=0 --> failed!");
                            return null;
                        }
                    }

                    List<TvtAngMediaItem> tl = new List<TvtAngMediaItem>();
                    string root = getFullMediaItemName1(v, dirID, "");
                    AjouteDebug("createMediaItemAndBuildThumbnail root=" + root);
                    // The target directory must pass the access check before any record is
                    // touched; the replaced item is checked again below with its own path.
                    if (verifyIfUserCanAccessMedia(v, root, 0, true, null, false) == null) return null;

                    bool mustUpdate = false;
                    bool psdMode = false;
                    MediaItems mi;
                    if (databaseID != 0)
                    {
                        mi = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTELREVEXHelper.TVT.myCompanyID, databaseID);
                        if (mi == null)
                        {
                            AjouteDebug("createMediaItemAndBuildThumbnail cannot get mi from DatabaseID=" + databaseID);
                            return null;
                        }
                        // putArgument runs right after loading, and faitArgument runs just before
                        // the record is saved further down; keep that pairing when editing fields
                        // in between.
                        mi.putArgument();
                        file = mi.name;
                        string origName = getFullMediaItemName1(v, databaseID, mi.name);
                        origName = origName.TrimEnd('\\');
                        if (verifyIfUserCanAccessMedia(v, origName, 0, true, mi, false) == null) return null;
                    }
                    else
                    {
                        bool beNotCareful = true;
                        // beNotCareful decides the naming scheme. A "complexFile:" prefix is
                        // stripped and the name is kept as given only when validateString1 returns
                        // 0. Without the prefix, valideNomDirectory decides. When false, the
                        // record gets a generated storage name.
                        if (file.StartsWith("complexFile:"))
                        {
                            file = file.Substring(12);
                            beNotCareful = false;
                            if (validateString1(file) == 0)
                            {
                                beNotCareful = true;
                            }
                        }
                        else
                        {
                            beNotCareful = v.myTELREVEXHelper.valideNomDirectory(file);
                        }
                        if (beNotCareful == false)
                        {
                            // Generated-name case: the original name becomes realName and title,
                            // and the file on disk is renamed from the new record's counter. With
                            // counter 42, "My clip.MOV" becomes "ID42.MOV" and "logo_psd.png"
                            // becomes "ID42_psd.png". A name without a dot is kept unchanged.
                            mi = v.myTELREVEXHelper.TVT.tvtEVW.createMediaItems(dirID, 1, 0, v.myTELREVEXHelper.TVT.myCompanyID,
                                "Nouveau Media", "", 0, 0, v.telrevexUser.email);
                            if (mi == null)
                            {
                                AjouteDebug("createMediaItemAndBuildThumbnail mei is null (1)!");
                                return null;
                            }

                            if(file.ToLower().Contains("_psd.png"))
                            {
                                psdMode= true;  
                            }

                            mi.realName = file;
                            mi.title = file;
                            int li = file.LastIndexOf('.');
                            if (li != -1)
                            {
                                if(psdMode)
                                {
                                    file = "ID" + mi.compteur + "_psd.png";
                                }
                                else
                                {
                                    file = "ID" + mi.compteur + "." + file.Substring(li + 1);
                                }
                            }
                            mi.name = file;
                            // The generated name exists only in memory until the update block
                            // below saves it, so mustUpdate must stay set here.
                            mustUpdate = true;
                            AjouteDebug("createMediaItemAndBuildThumbnail cas1 title=" + mi.title + " name=" + mi.name);
                        }
                        else
                        {
                            if (file.ToLower().Contains("_psd.png"))
                            {
                                psdMode = true;
                            }
                            // Name kept as given: an item with the same name in this directory
                            // short-circuits the whole upload and is returned as is.
                            mi = v.myTELREVEXHelper.TVT.tvtEVW.findIfMediasIsAllreadyHereSQL(v.myTELREVEXHelper.TVT.myCompanyID, dirID, file, 1);
                            if (mi != null)
                            {
                                AjouteDebug("createMediaItemAndBuildThumbnail MediaItems allready here!");
                                addMediaItem(v, mi, tl, root, 0, 0, false, 0);
                                AjouteDebug("createMediaItemAndBuildThumbnail serialize:" + SerializeObject(tl[0]));
                                return tl[0];
                            }

                            mi = v.myTELREVEXHelper.TVT.tvtEVW.createMediaItems(dirID, 1, 0, v.myTELREVEXHelper.TVT.myCompanyID,
                                "", file, 0, 0, v.telrevexUser.email);
                            if (mi == null)
                            {
                                AjouteDebug("createMediaItemAndBuildThumbnail mei is null!");
                                return null;
                            }
                            AjouteDebug("createMediaItemAndBuildThumbnail cas2 title=" + mi.title + " name=" + mi.name);
                        }
                    }
                    // An empty canvaId leaves the stored value alone; only a different non-empty
                    // value triggers a save.
                    if(canvaId != "")
                    {
                        if(canvaId != mi.canvaId)
                        {
                            mi.canvaId = canvaId;
                            mustUpdate = true;
                        }
                    }
                    if (mustUpdate)
                    {
                        mi.author = v.telrevexUser.email;
                        mi.faitArgument();
                        AjouteDebug("createMediaItemAndBuildThumbnail mi.title=" + mi.title);
                        v.myTELREVEXHelper.TVT.tvtEVW.updateModifsMediaItemsSQL(mi, v.telrevexUser.Compteur, 1);
                        // The record is read back only to log the stored title; the result is not
                        // used further.
                        MediaItems mi1 = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTELREVEXHelper.TVT.myCompanyID, mi.compteur);
                        if(mi1 != null)
                        {
                            AjouteDebug("createMediaItemAndBuildThumbnail mi1.title=" + mi1.title);
                        }
                    }

                    // Absolute target path: MediasDir\videos\ plus the item's relative path, for
                    // example "D:\M\videos\Clips\ID42.mp4". When no relative path comes back, a
                    // fixed c:\Medias\videos\ folder with the bare name is used.
                    res = getFullMediaItemName1(v, dirID, file);
                    if (res != "")
                    {
                        res = v.MediasDir + "\\videos\\" + res;
                    }
                    else
                    {
                        res = "c:\\Medias\\videos\\" + file;
                    }
                    v.myTELREVEXHelper.creeTousDirectory(res);

                    AjouteDebug("createMediaItemAndBuildThumbnail path=" + res);
                    // Any previous file at the target is removed first because File.Move fails
                    // when the destination exists; a failed delete is ignored and then surfaces as
                    // a move error, which the outer catch turns into null.
                    if (File.Exists(res))
                    {
                        try
                        {
                            File.Delete(res);
                        }
                        catch {};
                    }
                    if (!string.IsNullOrEmpty(ChunkCopy))
                    {
                        // PSD uploads keep the real file as .psd in a temp subfolder and put a
                        // placeholder image at the public path. "...\Clips\ID42_psd.png" stores
                        // the upload as "...\Clips\temp\ID42.psd" and copies psd_en_cours.png from
                        // the application directory to "...\Clips\ID42_psd.png".
                        if (psdMode)
                        {
                            string finalpsd = res.Replace("_psd.png", ".psd");
                            finalpsd = Path.GetDirectoryName(finalpsd) + "\\temp\\" + Path.GetFileName(finalpsd);
                            AjouteDebug("createMediaItemAndBuildThumbnail PSD Move from " + ChunkCopy + " to " + finalpsd);
                            if (File.Exists(finalpsd))
                            {
                                try
                                {
                                    File.Delete(finalpsd);
                                }
                                catch { };
                            }
                            creeTousDirectory(finalpsd);
                            File.Move(ChunkCopy, finalpsd);
                            QuaviZo.sources.configuration myConfiguration = System.Web.HttpContext.Current.Application["Configuration"] as QuaviZo.sources.configuration;
                            string localDir = myConfiguration.applicationDir;
                            string defaultFile = localDir + "\\psd_en_cours.png";
                            try
                            {
                                AjouteDebug("createMediaItemAndBuildThumbnail copy default psd from " + defaultFile + " to " + res);
                                File.Copy(defaultFile, res);
                            }
                            catch { };
                        }
                        else
                        {
                            AjouteDebug("createMediaItemAndBuildThumbnail Move from " + ChunkCopy + " to " + res);

                            File.Move(ChunkCopy, res);
                            AjouteDebug("createMediaItemAndBuildThumbnail file moved");
                        }
                    }
                    else
                    {
                        // Same PSD layout as above, but written from the posted request file
                        // instead of a moved chunk file.
                        if (psdMode)
                        {
                            string finalpsd = res.Replace("_psd.png", ".psd");
                            finalpsd = Path.GetDirectoryName(finalpsd) + "\\temp\\" + Path.GetFileName(finalpsd);
                            AjouteDebug("createMediaItemAndBuildThumbnail PSD SaveAs " + finalpsd);
                            if (File.Exists(finalpsd))
                            {
                                try
                                {
                                    File.Delete(finalpsd);
                                }
                                catch { };
                            }
                            creeTousDirectory(finalpsd);
                            postedFile.SaveAs(finalpsd);
                            QuaviZo.sources.configuration myConfiguration = System.Web.HttpContext.Current.Application["Configuration"] as QuaviZo.sources.configuration;
                            string localDir = myConfiguration.applicationDir;
                            string defaultFile = localDir + "\\psd_en_cours.png";
                            try
                            {
                                AjouteDebug("createMediaItemAndBuildThumbnail copy default psd from " + defaultFile + " to " + res);
                                File.Copy(defaultFile, res);
                            }
                            catch { };
                        }
                        else
                        {
                            postedFile.SaveAs(res);
                        }
                     }
                    int idUser = 0;
                    if (v.telrevexUser != null)
                    {
                        idUser = v.telrevexUser.Compteur;
                        AjouteDebug("createMediaItemAndBuildThumbnail user not null id=" + idUser);
                    }
                    // PSD files always go to the job queue. Other files are transcoded only when
                    // requested, the extension is exactly ".mp4" or ".mov", and
                    // chercherPropertyParent on the item's level returns true. Any other
                    // extension, including upper case ones, clears the request.
                    if(psdMode)
                    {
                        mustTranscode = true;
                    }
                    else
                    {
                        if (mustTranscode)
                        {
                            string ext = Path.GetExtension(res);
                            AjouteDebug("!!!!! must transcode1=" + mustTranscode.ToString());

                            if (ext == ".mp4" || ext == ".mov")
                            {
                                mustTranscode = chercherPropertyParent(v, 2, mi.level);
                                if (mustTranscode)
                                {
                                    // A .mov is renamed to .mp4 on disk and in the stored name
                                    // before queuing, so the thumbnail and job below use the .mp4
                                    // path.
                                    if(ext == ".mov")
                                    {
                                        mi.name = mi.name.Replace(".mov", ".mp4");
                                        String finalName = res.Replace(".mov", ".mp4");
                                        System.IO.File.Move(res, finalName);
                                        v.myTELREVEXHelper.TVT.tvtEVW.updateModifsMediaItemsSQL(mi, v.telrevexUser.Compteur, 1);
                                        res = finalName;
                                        AjouteDebug("!!!!! mov detected res=" + res);
                                    }
                                    else
                                    {
                                        // When testIfUserIsVisioScreenAdmin returns true for an
                                        // .mp4, the file is kept as uploaded: a stale temp
                                        // original is removed and no job is queued.
                                        bool doNotEncode = testIfUserIsVisioScreenAdmin(v);

                                        if (doNotEncode)
                                        {
                                            String finalName = Path.GetDirectoryName(res) + "\\temp\\" + Path.GetFileNameWithoutExtension(res) + "_original.mp4";
                                            AjouteDebug("!!!!! createMediaItemAndBuildThumbnail for visioscreen admin, do not encode " + res);

                                            try
                                            {
                                                File.Delete(finalName);
                                            }
                                            catch { };
                                            AjouteDebug("!!!!! must transcode ici2");
                                            mustTranscode = false;

                                        }

                                    }
                                }
                                else
                                {
                                    AjouteDebug("!!!!! must transcode ici3");
                                }
                            }
                            else
                            {
                                AjouteDebug("!!!!! must transcode ici1");

                                mustTranscode = false;
                            }
                        }
                    }
                    // The thumbnail is built from res before a transcode moves the file away into
                    // temp, so this call must stay ahead of the move below.
                    v.myTELREVEXHelper.updateThumbnail(mi, res, idUser);
                    AjouteDebug("!!!!! must transcode=" + mustTranscode.ToString());

                    if (mustTranscode)
                    {
                        // The source for encoding is parked as temp\<name>_original.mp4 next to
                        // the public path, for example "...\Clips\temp\ID42_original.mp4". For PSD
                        // the file is not moved and this name is only passed on.
                        string finalName = Path.GetDirectoryName(res) + "\\temp\\" + Path.GetFileNameWithoutExtension(res) + "_original.mp4";
                        if (!psdMode)
                        {
                            AjouteDebug("!!!!! createMediaItemAndBuildThumbnail mi.encoded = 2 res=" + res);
                            AjouteDebug("!!!!! createMediaItemAndBuildThumbnail final=" + finalName);
                            try
                            {
                                File.Delete(finalName);
                            }
                            catch { };
                            creeTousDirectory(finalName);
                            File.Move(res, finalName);

                            AjouteDebug("createMediaItemAndBuildThumbnail file moved");
                        }
                        int typeJob = 0;
                        TVTAwesomiumParams gpFOC = null;
                        if (!psdMode)
                        { 
                            // typeJob 2 marks a job that another cloud accepted; it stays 0 when
                            // no remote handoff happens or the handoff fails.
                            gpFOC = await regardeSiDoitEncoderSurAutreCloud(v, mi, res, finalName);
                            if(gpFOC != null)
                            {
                                typeJob = 2;
                            }
                        }
                        
                        // encoded 2 is saved before the job row is created. The job gets res, the
                        // public path, not the parked original.
                        mi.encoded = 2;
                        v.myTELREVEXHelper.TVT.tvtEVW.updateMediaItemsEncodedSQL(mi.compteur, mi.encoded);
                        v.myTELREVEXHelper.TVT.tvtEVW.createNewJob(mi.compteur, res, 4, "", 0, typeJob);
                    }
                    updateLastModifiedDateForDirectory(v, dirID, DateTime.Now, true);
                    AjouteDebug("createMediaItemAndBuildThumbnail mei created id=" + mi.compteur);
                    v.myTELREVEXHelper.TVT.tvtEVW.finChangementPourMediaItem(0, 2, v.myTELREVEXHelper.TVT.IDMachine, mi.compteur, 4, v.telrevexUser.email); 

                    if (mi.excelExport != 0)
                    {
                        AjouteDebug("createMediaItemAndBuildThumbnail mi.excelExport=" + mi.excelExport);
                        gereExcel (v, mi);
                    }

                    // The list is rebuilt after all updates so the returned item reflects the
                    // saved name, thumbnail and encoding state.
                    tl = new List<TvtAngMediaItem>();
                    AjouteDebug("createMediaItemAndBuildThumbnail root=" + root);
                    addMediaItem(v, mi, tl, root, 0, 0, false, 0);
              
                    // Only replacements of an existing record can affect playlists that already
                    // use it, so only they trigger the notice.
                    if (databaseID != 0)
                    {
                        cherchePlaylistsUtiliseesParMediaEtAvertiDiffuseurs(v, databaseID);
                    }

                    return tl[0];
                }
            }
            catch (Exception e)
            {
                AjouteDebug("createMediaItemAndBuildThumbnail Exception error:" + e.Message.ToString());
            }
            // Also reached when telrevexUser is null.
            return null;
        }

        /// <summary>
        /// Posts telrevexParams as JSON to "&lt;url&gt;/genericCommand" with the credential's
        /// bearer token. Returns the parameters sent back, or null when no credential is obtained
        /// or any step throws.
        /// </summary>
        private TVTAwesomiumParams envoieCommandeSurAutreCloud(myViewBag v, string cloud, TVTAwesomiumParams telrevexParams)
        {
            // Filled on the no-credential path but not returned or logged.
            string reason = "";
            try
            {

                AjouteDebug("envoieCommandeSurAutreCloud cloud=:" + cloud + ":");
                coffreCredential cot = connectToOtherCloud(v, cloud, ref reason);
                AjouteDebug("envoieCommandeSurAutreCloud token=" + cot);
                if (cot != null)
                {
                    string token = cot.token;
                    string url1 = cot.url + "/genericCommand";
                    AjouteDebug("envoieCommandeSurAutreCloud url1=" + url1);

                    var httpWebRequest = WebRequest.Create(url1);
                    httpWebRequest.ContentType = "application/json";
                    httpWebRequest.Headers[HttpRequestHeader.AcceptEncoding] = "UTF-8";
                    httpWebRequest.Headers[HttpRequestHeader.ContentEncoding] = "UTF-8";
                    httpWebRequest.Headers["x-li-format"] = "json";
                    httpWebRequest.Headers["Authorization"] = "Bearer " + token;
                    httpWebRequest.Method = "POST";

                    string data = Newtonsoft.Json.JsonConvert.SerializeObject(telrevexParams);
                    using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                    {
                        streamWriter.Write(data.ToString());
                        streamWriter.Flush();
                        streamWriter.Close(); streamWriter.Dispose(); 
                    }
                    var httpResponse = httpWebRequest.GetResponse();
                    Stream receiveStream = httpResponse.GetResponseStream();
                    StreamReader readStream = new StreamReader(receiveStream, Encoding.UTF8);
                    string result = readStream.ReadToEnd();
                    AjouteDebug("envoieCommandeSurAutreCloud res1=" + result);
                    // Leading and trailing double quotes are stripped from the response body
                    // before it is parsed as TVTAwesomiumParams.
                    result = result.Trim('"');
                    AjouteDebug("envoieCommandeSurAutreCloud res=" + result);

                    readStream.Close();

                    telrevexParams = Newtonsoft.Json.JsonConvert.DeserializeObject<TVTAwesomiumParams>(result);

                    return telrevexParams;
                }
                reason = "cannot authorize to webaccess";

            }
            catch (Exception e)
            {
                AjouteDebug("envoieCommandeSurAutreCloud Exception error:" + e.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Hands a parked original to another cloud when the scheduler folder contains
        /// mustTransCodeOnOtherCloud.txt and the file at final exists. Returns the remote reply on
        /// success, otherwise null. A notice mail goes out after each attempt, whether it succeeds
        /// or fails.
        /// </summary>
        private async Task<TVTAwesomiumParams> regardeSiDoitEncoderSurAutreCloud(myViewBag v, MediaItems mi, string localName, string final)
        {

            try
            {
                string error = "";
                if (localDir == "")
                {
                    configuration myConfiguration = System.Web.HttpContext.Current.Application["Configuration"] as configuration;
                    localDir = myConfiguration.applicationDir;
                    BraraLinDir = Path.GetDirectoryName(localDir);
                }

                string filename = v.BraraLinDir + "\\prive\\dotnet\\TELREVEXSchedulerScanner\\mustTransCodeOnOtherCloud.txt";
                AjouteDebug("regardeSiDoitEncoderSurAutreCloud filename =" + filename);
                if (File.Exists(filename))
                {
                    if (File.Exists(final))
                    {
                        StreamReader sw = new StreamReader(filename);
                        string temp = sw.ReadToEnd().TrimEnd();
                        sw.Close();
                        sw.Dispose();
                        AjouteDebug("regardeSiDoitEncoderSurAutreCloud content=" + temp);
                        // The file holds comma-separated values. The first is sent as command3 and
                        // used as the mail subject prefix; the second names the target cloud. With
                        // "siteA,cloudB" the command goes to cloudB. Fewer than two values throw,
                        // and the exception is caught, so the method returns null.
                        List<string> templ = (temp.Split(new char[] { ',' })).ToList() ;
                        TVTAwesomiumParams telrevexParams = new TVTAwesomiumParams();
                        telrevexParams.com = 91;

                        telrevexParams.command4 = getFullMediaItemName1(v, mi.level, "temp\\"+Path.GetFileName(final));
                        telrevexParams.command3 = templ[0];
                        telrevexParams.var1 = 1;
                        telrevexParams.var2 = mi.Compteur;

                        System.IO.FileInfo fi = new System.IO.FileInfo(final);
                        telrevexParams.command5 = fi.Length.ToString();
                        telrevexParams.command7 = templ[1];
                        TVTAwesomiumParams res = envoieCommandeSurAutreCloud(v, templ[1], telrevexParams);
                        if (res != null)
                        {
                            AjouteDebug("regardeSiDoitEncoderSurAutreCloud success pour telrevexParams!!! "+telrevexParams.command1);
                            string subject = templ[0] + ": ask to transcode file";
                      
                            string body = telrevexParams.command4+"<br/>";

                            await mySendMail(v.myTELREVEXHelper.TVToolsOptionsDir, "transcode-alerts@mailer.example", subject, body, "", "");
                            return res;
                        }
                        else
                        {
                            AjouteDebug("regardeSiDoitEncoderSurAutreCloud ERROR");
                            string subject = templ[0] + ": FAILED to ask to transcode file!!";

                            string body = telrevexParams.command4 + "<br/>";

                            await mySendMail(v.myTELREVEXHelper.TVToolsOptionsDir, "transcode-alerts@mailer.example", subject, body, "", "");
                        }
                    }
                    else
                    {
                        AjouteDebug("regardeSiDoitEncoderSurAutreCloud doesn't exist " + localName);
                    }

                }
            }
            catch (Exception e)
            {
                AjouteDebug("regardeSiDoitEncoderSurAutreCloud Exception error:" + e.Message.ToString());
            }
            return null;
        }

        private void envoiEncodeMessageSurAutreCloud(GeneralParams gpFOC)
        {
            try
            {
            }
            catch (Exception e)
            {
                AjouteDebug("envoiEncodeMessageSurAutreCloud Exception error:" + e.Message.ToString());
            }
        }

        /// <summary>
        /// Looks up the playlist databases that reference mediaId and, when there are any, collects
        /// their ids through ajouteAListeMDB and notifies for them. No matches, or a null result,
        /// means nothing is sent.
        /// </summary>
        private void cherchePlaylistsUtiliseesParMediaEtAvertiDiffuseurs(myViewBag v, int mediaId)
        {
            try
            {
                List<TVTMediasDatabase> tl = v.myTELREVEXHelper.TVT.tvtEVW.getTELREVEXMediasDatabasesSQL(mediaId, 0, 1);
                if(tl != null && tl.Count >0)
                {
                    AjouteDebug("cherchePlaylistsUtiliseesParMediaEtAvertiDiffuseurs must update playlists");
                    List<int> playlistIds = new List<int>();   
                    for(int i=0; i < tl.Count; i++)
                    {
                        ajouteAListeMDB(tl[i].dataBaseId, ref playlistIds);
                    }
                    avertiDiffuseurDeChangementDansPlaylists(v, playlistIds);
                }
           }
            catch (Exception e)
            {
                AjouteDebug("cherchePlaylistsUtiliseesParMediaEtAvertiDiffuseurs error:" + e.Message.ToString());
            }
        }

        /// <summary>
        /// For each non-zero id whose XML file exists under MediasDir\misc\Databases\, the file is
        /// loaded and written back, then the counters command is sent with var5 as the count. A
        /// missing file, a failed load or a zero id is skipped.
        /// </summary>
        private void avertiDiffuseurDeChangementDansPlaylists(myViewBag v, List<int> playlistIds)
        {
            try
            {
                if (playlistIds == null || playlistIds.Count == 0) return;

                AjouteDebug("avertiDiffuseurDeChangementDansPlaylists count=" + playlistIds.Count);

                for (int i = 0; i < playlistIds.Count; i++)
                {
                    int playlistId = playlistIds[i];

                    if(playlistId != 0)
                    {
                        string name = getFullMediaItemName1(v, playlistId, "");
                        name = name.TrimEnd('\\');

                        AjouteDebug("avertiDiffuseurDeChangementDansPlaylists name=" + name);
                        string filename = v.MediasDir + "\\misc\\Databases\\" + name;
                        if (File.Exists(filename))
                        {
                            myXML myxml = new myXML();
                            myxml = myxml.loadMyXML(filename);
                            if (myxml != null)
                            {
                                myxml.saveMyXML(filename, false, false);

                                int count = 0;
                                try
                                {
                                    // A missing or non-numeric var5 leaves the count at 0 instead
                                    // of aborting the notice.
                                    count = int.Parse(myxml.var5);
                                }
                                catch { }
                                AjouteDebug("avertiDiffuseurDeChangementDansPlaylists count=" + count);
                                sendCommandEveryWhereMasterDbUpdateCounters(v, playlistId, count, 0);
                            }
                        }
                    }


                }

            }
            catch (Exception e)
            {
                AjouteDebug("avertiDiffuseurDeChangementDansPlaylists error:" + e.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the id of the "_social" folder under the user's starting video level and creates
        /// it when it is missing. It returns 0 when there is no view bag, email, user or starting
        /// level, when creation fails, or on an exception.
        /// </summary>
        [Authorize]
        [HttpPost]
        public int getFacebookDirectoryId()
        {
            int dirId = 0;
            myViewBag v = getViewBag(true);
            if (v == null)
            {
                return 0;
            }
            if (v.userEmail == "")
            {
                return 0;
            }

            try
            {
                if (v.telrevexUser != null)
                {
                    if (v.telrevexUser.startingLevelVideos == 0)
                    {
                        return 0;
                    }
                    dirId = v.telrevexUser.startingLevelVideos;
                    string root = getFullMediaItemName1(v, dirId, "");
                    AjouteDebug("getFacebookDirectoryId root=" + root);

                    MediaItems mi = v.myTELREVEXHelper.TVT.tvtEVW.findIfMediasIsAllreadyHereSQL(v.myTELREVEXHelper.TVT.myCompanyID, dirId, "_social", 1);
                    if (mi != null)
                    {
                        AjouteDebug("getFacebookDirectoryId find id=" + mi.compteur);
                        return mi.compteur;
                    }
                    AjouteDebug("getFacebookDirectoryId cannot find _social dir");
                    int id = v.myTELREVEXHelper.createMediaItemsDirectory(dirId, 1, "_social", true);
                    if(id != 0)
                    {
                        AjouteDebug("getFacebookDirectoryId create id=" + id);
                        return id;
                    }
                    AjouteDebug("getFacebookDirectoryId cannot create id!!!!");
                }
            }
            catch (Exception e)
            {
                AjouteDebug("getFacebookDirectoryId Exception error:" + e.Message.ToString());

            }

            return 0;
        }

        /// <summary>
        /// Requires v.telrevexUser to be set. A user without a booking configuration inherits one
        /// from the admin chain: user.Admin, then that admin's Admin, and so on. The first admin
        /// with a non-zero configuration and the OWN_ROOM right supplies it. For example, user → A
        /// (none) → B (config 7, OWN_ROOM) gives 7.
        /// </summary>
        private void setUserTELREVEXBookingElt(myViewBag v)
        {
            v.setTELREVEXBookingElt = true;
            if (v.telrevexUser.bookingConfigurationNum == 0)
            {
                int adminNum = v.telrevexUser.Admin;
                int max = 0;
                // The walk stops at a zero admin id, a missing admin or after 20 steps, which also
                // ends any loop in the admin links.
                while (adminNum != 0 && max < 20)
                {
                    max++;
                    TVTUser admin = v.myTELREVEXHelper.TVT.tvtEVW.getTVTUserFromIdSQL(adminNum);
                    if (admin != null)
                    {
                        admin.putArgument();
                        admin.R.chargeRights(admin.rightString);
                        if (admin.bookingConfigurationNum != 0 && admin.R.rights[(int)TVTUser.constRightIds.OWN_ROOM] != 0)
                        {
                            v.telrevexUser.bookingConfigurationNum = admin.bookingConfigurationNum;
                            break;
                        }
                        adminNum = admin.Admin;
                    }
                    else
                    {
                        AjouteDebug("setUserTELREVEXBookingElt admin is null!");
                        adminNum = 0;
                    }
                }
            }
            if (v.telrevexUser.bookingConfigurationNum != 0)
            {
                // Only the first booking element returned is kept, and its buildings are loaded
                // for it. With no result, telrevexBookingElt is left as it was.
                List<TVTBookingElt> res = v.myTELREVEXHelper.TVT.tvtEVW.getTELREVEXRoomBookingElts(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser.bookingConfigurationNum);
                if (res == null || res.Count == 0)
                {
                    AjouteDebug("setUserTELREVEXBookingElt res=null! for " + v.telrevexUser.bookingConfigurationNum + " for user " + v.telrevexUser.Name);
                }
                else
                {
                    v.telrevexBookingElt = res[0];
                    v.telrevexBookingElt.metArgument();
                    v.telrevexBookingElt.Batiments = v.myTELREVEXHelper.TVT.tvtEVW.getBatimentSQL(v.telrevexBookingElt.idBElt, 0);
                }
            }

        }
        private string prepareAttachment(myViewBag v, string file, string old = "")
        {
            if (file == "") return "";
            try
            {
                string attPath = "";
                string concatAttPath = "";

                string s = file;
                AjouteDebug("prepareAttachment file=" + file);
                if (s.Contains(";"))  //un attachment de la bibliothèque BraraLin
                {
                    AjouteDebug("prepareAttachment attPath1=" + file);
                    List<string> l = (file.Split(new char[] { ';' })).ToList();
                    // Input with a ';' but not exactly two parts skips both branches and reaches
                    // the final return with empty values, yielding ";" or old + ";;".
                    if (l != null && l.Count == 2)
                    {
                        attPath = l[0];
                        concatAttPath = v.MediasDir + "\\uploads\\" + l[1];
                        if (!estDansRepertoire(v.MediasDir + "\\uploads\\", concatAttPath))
                        {
                            AjouteDebug("prepareAttachment " + concatAttPath + " is outside uploads!!");
                            return "";
                        }
                        if (!File.Exists(concatAttPath))
                        {
                            AjouteDebug("prepareAttachment " + concatAttPath + " doesn't exist!!");
                            return "";
                        }
                        else
                        {
                            AjouteDebug("prepareAttachment return1= " + attPath + ";" + concatAttPath);
                            if (old != "")
                            {
                                return old + ";" + attPath + ";" + concatAttPath;
                            }
                            else
                            {
                                return attPath + ";" + concatAttPath;
                            }
                        }

                    }
                }

                else //un attachment de la médiathèque   M:/Medias/
                {
                    // A media library URL is reduced to a relative Windows path, for example
                    // "TELREVEXCloud:/medias/A/B%20c.jpg" to "A\B c.jpg", with display name "B
                    // c.jpg". Only %20 is decoded.
                    s = s.Replace("TELREVEXCloud:/medias/", "");
                    s = s.Replace("TELREVEXCloud:/Medias/", "");
                    s = s.Replace('/', '\\');
                    s = s.Replace("%20", " ");
                    concatAttPath = v.myTELREVEXHelper.TVT.TVToolsDir + "\\" + s;
                    attPath = System.IO.Path.GetFileName(concatAttPath);
                    AjouteDebug("prepareAttachment attPath=" + concatAttPath);
                    int ida = getIDFromName(v, s);
                    if (ida != 0)
                    {
                        MediaItems mia = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTELREVEXHelper.TVT.myCompanyID, ida);
                        if (mia != null)
                        {
                            // The stored title replaces the display name only when it contains a
                            // dot, so the attachment keeps an extension.
                            if(mia.title != "" && mia.title.Contains('.'))
                            {
                                AjouteDebug("prepareAttachment found title:" + mia.title);
                                attPath = mia.title;
                            }
                        }
                        else
                        {
                            AjouteDebug("prepareAttachment MediaItems null for " + s);
                        }
                    }
                    else
                    {
                        AjouteDebug("prepareAttachment cannot find id for " + s);
                    }
                    // The media library form returns the original reference string as the path,
                    // not the resolved local path.
                    concatAttPath = file;
                }
                AjouteDebug("prepareAttachment return=" + attPath + ";" + concatAttPath);
                if (old != "")
                {
                    return old + ";" + attPath + ";" + concatAttPath;
                }
                else
                {
                    return attPath + ";" + concatAttPath;
                }

            }
            catch (Exception e)
            {
                AjouteDebug("prepareAttachment error =" + e.Message.ToString());
            }
            return "";
        }

        /// <summary>
        /// Same input forms and return format as prepareAttachment. For an uploads file, it also
        /// copies the file into MediasDir\misc\booking\files and caps the copy at 1920x1920 via
        /// limitImageSize. It then returns the copy's name relative to that folder.
        /// </summary>
        private string prepareBraraLinAttachment(myViewBag v, string file, string old = "")
        {
            if (file == "") return "";
            try
            {
                string attPath = "";
                string concatAttPath = "";

                string s = file;
                if (s.Contains(";"))  //un attachment de la bibliothèque BraraLin
                {
                    AjouteDebug("prepareBraraLinAttachment attPath1=" + file);
                    List<string> l = (file.Split(new char[] { ';' })).ToList();
                    if (l != null && l.Count == 2)
                    {

                        attPath = l[0];
                        concatAttPath = v.MediasDir + "\\uploads\\" + l[1];
                        if (!estDansRepertoire(v.MediasDir + "\\uploads\\", concatAttPath))
                        {
                            AjouteDebug("prepareAttachment " + concatAttPath + " is outside uploads!!");
                            return "";
                        }
                        if (!File.Exists(concatAttPath))
                        {
                            AjouteDebug("prepareAttachment " + concatAttPath + " doesn't exist!!");
                            return "";
                        }
                        else
                        {
                            // The copy takes the display name's extension in place of ".tmp". For
                            // example, "photo.jpg;abc.tmp" copies to booking\files\abc.jpg and
                            // returns "photo.jpg;abc.jpg". Every ".tmp" in the name is replaced,
                            // and the copy overwrites an existing file.
                            string concatAttPath2 = v.MediasDir + "\\misc\\booking\\files\\" + l[1];
                            concatAttPath2 = concatAttPath2.Replace(".tmp", Path.GetExtension(l[0]));
                            // The derived name is checked against the booking folder too, since it
                            // is built from the same input as the uploads path.
                            if (!estDansRepertoire(v.MediasDir + "\\misc\\booking\\files\\", concatAttPath2))
                            {
                                AjouteDebug("prepareAttachment " + concatAttPath2 + " is outside booking files!!");
                                return "";
                            }
                            creeTousDirectory(concatAttPath2);
                            File.Copy(concatAttPath, concatAttPath2, true);
                            v.myTELREVEXHelper.limitImageSize(concatAttPath2, 1920, 1920);
                            AjouteDebug("prepareAttachment return1= " + attPath + ";" + concatAttPath);
                            concatAttPath = l[1].Replace(".tmp", Path.GetExtension(l[0]));

                            if (old != "")
                            {
                                return old + ";" + attPath + ";" + concatAttPath;
                            }
                            else
                            {
                                return attPath + ";" + concatAttPath;
                            }
                        }

                    }
                }

                else //un attachment de la médiathèque   M:/Medias/
                {
                    s = s.Replace("TELREVEXCloud:/medias/", "");
                    s = s.Replace("TELREVEXCloud:/Medias/", "");
                    s = s.Replace('/', '\\');
                    s = s.Replace("%20", " ");
                    concatAttPath = v.myTELREVEXHelper.TVT.TVToolsDir + "\\" + s;
                    attPath = System.IO.Path.GetFileName(concatAttPath);
                    AjouteDebug("prepareAttachment attPath=" + concatAttPath);
                    int ida = getIDFromName(v, s);
                    if (ida != 0)
                    {
                        MediaItems mia = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTELREVEXHelper.TVT.myCompanyID, ida);
                        if (mia != null)
                        {
                            if (mia.title != "" && mia.title.Contains('.'))
                            {
                                AjouteDebug("prepareAttachment found title:" + mia.title);
                                attPath = mia.title;
                            }
                        }
                        else
                        {
                            AjouteDebug("prepareAttachment MediaItems null for " + s);
                        }
                    }
                    else
                    {
                        AjouteDebug("prepareAttachment cannot find id for " + s);
                    }
                    concatAttPath = file;
                }
                AjouteDebug("prepareAttachment return=" + attPath + ";" + concatAttPath);
                if (old != "")
                {
                    return old + ";" + attPath + ";" + concatAttPath;
                }
                else
                {
                    return attPath + ";" + concatAttPath;
                }

            }
            catch (Exception e)
            {
                AjouteDebug("prepareAttachment error =" + e.Message.ToString());
            }
            return "";
        }
        private static bool estDansRepertoire(string baseDir, string path)
        {
            string root = Path.GetFullPath(baseDir).TrimEnd('\\') + "\\";
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the first config_&lt;ID&gt;_&lt;n&gt;.xml under the jobsV2 folder that does not
        /// exist yet, counting n from 1. With _1 and _2 present it returns _3. The name is not
        /// reserved, so two callers can get the same one.
        /// </summary>
        [System.Web.Http.NonAction]
        public string getJobFilenameV2(myViewBag v, int ID)
        {
            string concatAttPath1;
            int i = 1;
            string ii = "";
            while(true)
            {
                ii = i.ToString();
                concatAttPath1 = v.BraraLinDir + "\\prive\\dotNET\\TELREVEXBooking\\jobsV2\\config_" + ID + "_" + ii + ".xml";
                if (!File.Exists(concatAttPath1))
                {
                    return concatAttPath1;
                }
                i++;
            }
        }
    }
}
