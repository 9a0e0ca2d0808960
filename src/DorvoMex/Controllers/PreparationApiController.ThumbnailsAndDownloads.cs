/*
 * Creates a media item whose file is an XML parameter set for a URL, stream, map, SharePoint, FTP
 * or HTTP source, and gives it a thumbnail. createMediaItemAndBuildThumbnailAWE checks the session
 * and access rights, decodes the base64 parameters, and derives a file name, subtype and duration
 * from them. It then reuses an existing database row or creates one, writes the XML under the
 * media videos tree, and places a thumbnail beside it. Map thumbnails come from downloadMap, which
 * has genereImagefromURL run an external offscreen browser and counts each call in an encrypted
 * file; stream thumbnails may come from downloadFile; other items get a default picture.
 * testIfUserIsZenbeTecAdmin is a separate rights check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Http;
using QuaviZo.sources;
using QuaviZo.Helper;
using everyWhereDatabase;
using DorvoMex.Models;

namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : ApiController
    {
        /// <summary>
        /// Returns the TvtAngMediaItem that addMediaItem builds from the stored row, or null as
        /// soon as any check fails. A dirID of 0 falls back to the user's startingLevelVideos. A
        /// nonzero databaseID points at an existing row, whose stored name is used instead of the
        /// one derived from the parameters.
        /// </summary>
        private TvtAngMediaItem createMediaItemAndBuildThumbnailAWE(int dirID, int databaseID = 0, string aweParams = "")
        {
            string fullName = "";
            string thumbFile = "";
            // Without a view bag, or with an empty user email, there is no session to act for, so
            // nothing is created.
            myViewBag v = getViewBag(true);
            AjouteDebug("createMediaItemAndBuildThumbnailAWE Before null");
            if (v == null)
            {
                AjouteDebug("createMediaItemAndBuildThumbnailAWE get null so function not execute -createMediaItemAndBuildThumbnail ");
                return null;
            }
            if (v.userEmail == "")
            {
                AjouteDebug("createMediaItemAndBuildThumbnailAWE email blank so function not execute -createMediaItemAndBuildThumbnail ");
                return null;
            }
            string dirName = getFullMediaItemName1(v, dirID, "");
            // The path loses its trailing backslash before the access check. A null result from
            // verifyIfUserCanAccessMedia counts as a refusal.
            dirName = dirName.TrimEnd('\\');
            if (verifyIfUserCanAccessMedia(v, dirName, 0, true, null, false) == null)
            {
                AjouteDebug("createMediaItemAndBuildThumbnailAWE not authorized for ID=" + dirID + " name=" + dirName);
                return null;
            }
            // When an existing row is targeted, the user must also have access to that row's own
            // path. dirName is only used for this check; root is recomputed from dirID further
            // down.
            if (databaseID != 0)
            {
                dirName = getFullMediaItemName1(v, databaseID, "");
                dirName = dirName.TrimEnd('\\');
                if (verifyIfUserCanAccessMedia(v, dirName, 0, true, null, false) == null)
                {
                    AjouteDebug("createMediaItemAndBuildThumbnailAWE not authorized for databaseID=" + dirID + " name=" + dirName);
                    return null;
                }
            }
            AjouteDebug("createMediaItemAndBuildThumbnailAWE dirID=" + dirID + " databaseID=" + databaseID);
            if (v.tvtUser == null)
                return null;

            // Directory 0 means "use the user's starting folder". If that is also 0, there is no
            // target directory and the call fails.
            if (dirID == 0)
            {
                if (v.tvtUser.startingLevelVideos != 0)
                {
                    dirID = v.tvtUser.startingLevelVideos;
                    AjouteDebug("createMediaItemAndBuildThumbnailAWE  dirID from startingLevel=" + dirID);
                }
                else
                {
                    AjouteDebug("createMediaItemAndBuildThumbnailAWE  dirID=0 --> failed!");
                    return null;
                }
            }
            if (aweParams == "" || aweParams == null)
            {
                AjouteDebug("createMediaItemAndBuildThumbnailAWE  aweParams null or empty!");
                return null;
            }

            // les paramètres arrivent en base64
            byte[] paramBytes = Convert.FromBase64String(aweParams);
            string xmlParams = Encoding.UTF8.GetString(paramBytes);
            TVTAwesomiumParams awe = new TVTAwesomiumParams();
            // loadFromString returns null on failure and leaves the reason in awe.error. From here
            // on, gp1 is the parsed parameter object that drives every choice.
            TVTAwesomiumParams gp1 = awe.loadFromString(xmlParams);
            if (gp1 == null)
            {
                AjouteDebug("createMediaItemAndBuildThumbnailAWE cannot serialize aweParams error=" + awe.error);
                return null;
            }
            AjouteDebug("createMediaItemAndBuildThumbnailAWE aweParams=" + xmlParams);
            AjouteDebug("createMediaItemAndBuildThumbnailAWE serialize error=" + awe.error);
            AjouteDebug("createMediaItemAndBuildThumbnailAWE serialize=" + SerializeObject(gp1));

            List<TvtAngMediaItem> l = new List<TvtAngMediaItem>();
            string root = getFullMediaItemName1(v, dirID, "");
            MediaItems mei = null;
            string fileName = "";
            string subtype = "";
            int duration = 0;
            AjouteDebug("createMediaItemAndBuildThumbnailAWE gp1.com=" + gp1.com + " gp1.var1=" + gp1.var1);
            // com 1 marks a URL item. command3 is the base file name and command4 the duration in
            // seconds, stored in milliseconds. A value of "45" gives 45000. An unparsable or zero
            // value gives the 30000 ms default.
            if (gp1.com == 1)
            {
                fileName = gp1.command3 + ".xml";
                subtype = "url";
                try
                {
                    duration = int.Parse(gp1.command4);
                }
                catch
                {
                }
                if (duration == 0)
                    duration = 30000;
                else
                    duration *= 1000;
            }
            else
            {
                // For other commands, var1 selects the kind. 0 is a stream, 9 and 20 are maps
                // timed by var3 seconds, and 10, 11 and 12 are sync sources with duration 0. Any
                // other value leaves fileName empty, and the method returns null just below.
                switch (gp1.var1)
                {
                    case 0:
                        fileName = gp1.command3 + ".xml";
                        subtype = "stream";
                        try
                        {
                            duration = int.Parse(gp1.command4);
                        }
                        catch
                        {
                        }
                        if (duration == 0)
                            duration = 30000;
                        else
                            duration *= 1000;
                        break;
                    case 9:
                        // The map file name is taken as given. The ".xml" extension is added
                        // later, in the new-item branch.
                        fileName = gp1.command4;
                        subtype = "mapbox";
                        if (gp1.var3 == 0)
                            duration = 30000;
                        else
                            duration = gp1.var3 * 1000;
                        break;
                    case 10:
                        fileName = gp1.command7;
                        subtype = "sharepoint";
                        AjouteDebug("createMediaItemAndBuildThumbnailAWE case 10 file=" + fileName);
                        duration = 0;
                        break;
                    case 11:
                        fileName = gp1.command7;
                        // FTP and HTTP sync items fall back to a fixed file name when command7 is
                        // empty. SharePoint has no fallback, so an empty command7 ends the call.
                        if (fileName == "")
                            fileName = "syncFTPFile.xml";
                        subtype = "ftp";
                        AjouteDebug("createMediaItemAndBuildThumbnailAWE case 11 (FTP) file=" + fileName);
                        duration = 0;
                        break;
                    case 12:
                        fileName = gp1.command7;
                        if (fileName == "")
                            fileName = "syncHTTPFile.xml";
                        subtype = "http2";
                        AjouteDebug("createMediaItemAndBuildThumbnailAWE case 12 (HTTP2) file=" + fileName);
                        duration = 0;
                        break;
                    case 20:
                        fileName = gp1.command4;
                        subtype = "googleMaps";
                        if (gp1.var3 == 0)
                            duration = 30000;
                        else
                            duration = gp1.var3 * 1000;
                        break;
                }
            }
            if (fileName == "")
            {
                AjouteDebug("createMediaItemAndBuildThumbnailAWE no filename!");
                return null;
            }

            // With a database ID, no new row is created. The row's stored name replaces the
            // computed file name, and the XML file is rewritten under that name below.
            if (databaseID != 0)
            {
                AjouteDebug("createMediaItemAndBuildThumbnailAWE databaseID=" + databaseID);
                mei = v.myTVTHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTVTHelper.TVT.myCompanyID, databaseID);
                if (mei == null)
                {
                    AjouteDebug("createMediaItemAndBuildThumbnailAWE cannot get mi from DatabaseID=" + databaseID);
                    return null;
                }
                fileName = mei.name;
            }
            else
            {
                // Path.GetExtension keeps the case of the name and the comparison is ordinal, so
                // "a.XML" becomes "a.XML.xml". A name with no extension, such as "abc", becomes
                // "abc.xml".
                if (Path.GetExtension(fileName) != ".xml") fileName += ".xml";
                // A name counts as usable only if it has no backslash, slash or colon and
                // valideNomDirectory accepts it.
                bool nomValide = fileName.IndexOfAny(new char[] { '\\', '/', ':' }) == -1 && v.myTVTHelper.valideNomDirectory(fileName);
                if (!nomValide)
                {
                    // An unusable name still gets a new row. The row keeps the name as its
                    // realName and title, but the file is stored as "ID", the row counter, and the
                    // original extension. For counter 512 and "a/b.xml", the stored name is
                    // "ID512.xml".
                    AjouteDebug("createMediaItemAndBuildThumbnailAWE E1");
                    mei = v.myTVTHelper.TVT.tvtEVW.createMediaItems(dirID, 1, 0, v.myTVTHelper.TVT.myCompanyID, "Nouveau Media", "", 0, 0, v.tvtUser.email);
                    if (mei == null)
                    {
                        AjouteDebug("createMediaItemAndBuildThumbnailAWE mei is null (1)!");
                        return null;
                    }
                    mei.realName = fileName;
                    mei.title = fileName;
                    int dot = fileName.LastIndexOf('.');
                    if (dot != -1)
                        fileName = "ID" + mei.compteur + "." + fileName.Substring(dot + 1);
                    mei.name = fileName;
                    AjouteDebug("createMediaItemAndBuildThumbnailAWE set Title to " + mei.title + " name=" + mei.name);
                }
                else
                {
                    AjouteDebug("createMediaItemAndBuildThumbnailAWE E2 file=" + fileName);
                    // With a usable name, an item of the same name in this directory is reused. It
                    // is returned without rewriting its XML file; only map items get their
                    // thumbnail rendered again first.
                    mei = v.myTVTHelper.TVT.tvtEVW.findIfMediasIsAllreadyHereSQL(v.myTVTHelper.TVT.myCompanyID, dirID, fileName, 1);
                    if (mei != null)
                    {
                        AjouteDebug("createMediaItemAndBuildThumbnailAWE file here???");
                        if (subtype == "mapbox" || subtype == "googleMaps")
                        {
                            // Width outside 1 to 1280 becomes 1280, and height outside 1 to 1280
                            // becomes 720. With var4 0 and var5 2000, the size is 1280x720.
                            int width = gp1.var4;
                            int height = gp1.var5;
                            if (width <= 0 || width > 1280) width = 1280;
                            if (height <= 0 || height > 1280) height = 720;
                            mei.sizex = width;
                            mei.sizey = height;
                            // var2 holds the zoom times 100. 1250 gives "12.50", and 1205 gives
                            // "12.05" because a single decimal digit is padded. downloadMap parses
                            // "12.05" back to 1205.
                            int zoom = gp1.var2 / 100;
                            int zoomDecimals = gp1.var2 % 100;
                            string sZoomDecimals = zoomDecimals.ToString();
                            if (sZoomDecimals.Length == 1) sZoomDecimals = "0" + sZoomDecimals;
                            // The map definition is "command3,command2,zoom/WxH". downloadMap
                            // reads the first field as longitude and the second as latitude, for
                            // example "5,45,12.50/1280x720".
                            string mapDef = gp1.command3 + "," + gp1.command2 + "," + zoom + "." + sZoomDecimals + "/" + width + "x" + height;
                            fullName = getFullMediaItemName1(v, dirID, fileName);
                            thumbFile = WindowsThumbnailProvider.getVignetteVideoTempName(fullName);
                            // The map is rendered as a PNG beside the JPEG thumbnail name, then
                            // reduced and saved as JPEG over thumbFile. The old thumbnail is
                            // deleted first, and a failed delete is ignored.
                            string tempFile1 = thumbFile.Replace(".jpg", ".png");
                            AjouteDebug("createMediaItemAndBuildThumbnailAWE tempFile1=" + tempFile1);
                            if (downloadMap(v, mapDef, tempFile1))
                            {
                                try
                                {
                                    File.Delete(thumbFile);
                                }
                                catch
                                {
                                }
                                try
                                {
                                    int thumbSize = 256;
                                    // The thumbnail is requested at 256 by 256 from the rendered
                                    // PNG.
                                    Bitmap bmp = WindowsThumbnailProvider.GetThumbnail(tempFile1, thumbSize, thumbSize, ThumbnailOptions.None);
                                    AjouteDebug("createMediaItemAndBuildThumbnailAWE P3a=" + bmp + " width=" + bmp.Width + " height=" + bmp.Height);
                                    try
                                    {
                                        AjouteDebug("createMediaItemAndBuildThumbnailAWE P4a");
                                        bmp.Save(thumbFile, ImageFormat.Jpeg);
                                        AjouteDebug("createMediaItemAndBuildThumbnailAWE P5a");
                                        bmp.Dispose();
                                        AjouteDebug("createMediaItemAndBuildThumbnailAWE P6a");
                                    }
                                    catch (Exception ex)
                                    {
                                        AjouteDebug("createMediaItemAndBuildThumbnailAWE Exception error:" + ex.Message.ToString());
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                        AjouteDebug("createMediaItemAndBuildThumbnailAWE MediaItems allready here!");
                        // addMediaItem appends the item to l, so l[0] is the converted item that
                        // gets returned.
                        addMediaItem(v, mei, l, root, 0, 0, false, 0);
                        return l[0];
                    }
                    AjouteDebug("createMediaItemAndBuildThumbnailAWE create with file=" + fileName);
                    mei = v.myTVTHelper.TVT.tvtEVW.createMediaItems(dirID, 1, 0, v.myTVTHelper.TVT.myCompanyID, "", fileName, 0, 0, v.tvtUser.email);
                    if (mei == null)
                    {
                        AjouteDebug("createMediaItemAndBuildThumbnailAWE mei is null!");
                        return null;
                    }
                }
            }

            // The file goes under MediasDir\videos plus the item's relative path. If
            // getFullMediaItemName1 returns an empty string, a fixed c:\Medias\videos folder is
            // used with the bare file name.
            fullName = getFullMediaItemName1(v, dirID, fileName);
            if (fullName != "")
                fullName = v.MediasDir + "\\videos\\" + fullName;
            else
                fullName = "c:\\Medias\\videos\\" + fileName;
            v.myTVTHelper.creeTousDirectory(fullName);
            AjouteDebug("createMediaItemAndBuildThumbnailAWEpath=" + fullName);
            // An existing file is removed first, and a failed delete is ignored. File.CreateText
            // overwrites any file still present anyway.
            if (File.Exists(fullName))
            {
                try
                {
                    File.Delete(fullName);
                }
                catch
                {
                }
            }
            // on écrit le fichier de paramètres du media
            string xml = gp1.saveMyXMLToString();
            StreamWriter sw = File.CreateText(fullName);
            sw.Write(xml);
            sw.Flush();
            sw.Close();
            sw.Dispose();

            // tvtUser was already checked for null above, so userId ends up as the user's counter.
            int userId = 0;
            if (v.tvtUser != null)
            {
                userId = v.tvtUser.Compteur;
                AjouteDebug("createMediaItemAndBuildThumbnailAWE user not null id=" + userId);
            }
            // These values only reach the database through updateModifsMediaItems below. Every
            // item starts at 1920x1080; map items then get their clamped size instead.
            mei.subtype = subtype;
            mei.duration = duration;
            mei.sizex = 1920;
            mei.sizey = 1080;
            AjouteDebug("createMediaItemAndBuildThumbnailAWE P1");
            AjouteDebug("createMediaItemAndBuildThumbnailAWE command4=" + gp1.command5);

            // useDefaultThumb stays true unless a downloaded or rendered image was written to
            // thumbFile. In that case a default picture chosen by subtype is copied there.
            bool useDefaultThumb = true;
            thumbFile = WindowsThumbnailProvider.getVignetteVideoTempName(fullName);
            creeTousDirectory(thumbFile);
            string defaultSource = v.MediasDir + "\\images\\_default\\defaultThumb.jpg";
            if (subtype == "url") defaultSource = v.MediasDir + "\\images\\_default\\url.jpg";
            if (subtype == "sharepoint") defaultSource = v.MediasDir + "\\images\\_default\\sharepoint.jpg";
            if (subtype == "ftp") defaultSource = v.MediasDir + "\\images\\_default\\ftp-icon.jpg";
            if (subtype == "http2")
            {
                defaultSource = v.MediasDir + "\\images\\_default\\http-icon.jpg";
            }
            if (subtype == "stream")
            {
                defaultSource = v.MediasDir + "\\images\\_default\\stream.jpg";
                // For a stream, a command5 starting with "http" is taken as an image URL and
                // downloaded directly to thumbFile, with no resizing.
                if (gp1.command5.StartsWith("http"))
                {
                    if (downloadFile(v, gp1.command5, thumbFile))
                        useDefaultThumb = false;
                }
            }
            if (subtype == "mapbox" || subtype == "googleMaps")
            {
                int width = gp1.var4;
                int height = gp1.var5;
                if (width <= 0 || width > 1280) width = 1280;
                if (height <= 0 || height > 1280) height = 720;
                mei.sizex = width;
                mei.sizey = height;
                int zoom = gp1.var2 / 100;
                int zoomDecimals = gp1.var2 % 100;
                string sZoomDecimals = zoomDecimals.ToString();
                if (sZoomDecimals.Length == 1) sZoomDecimals = "0" + sZoomDecimals;
                string mapDef = gp1.command3 + "," + gp1.command2 + "," + zoom + "." + sZoomDecimals + "/" + width + "x" + height;
                string pngFile = thumbFile.Replace(".jpg", ".png");
                // If the map cannot be downloaded, or saving the JPEG throws, traffic_02.jpg
                // becomes the default. If GetThumbnail itself throws, the outer catch keeps the
                // generic defaultThumb.jpg.
                if (downloadMap(v, mapDef, pngFile))
                {
                    try
                    {
                        File.Delete(thumbFile);
                    }
                    catch
                    {
                    }
                    try
                    {
                        int thumbSize = 256;
                        Bitmap bmp = WindowsThumbnailProvider.GetThumbnail(pngFile, thumbSize, thumbSize, ThumbnailOptions.None);
                        AjouteDebug("createMediaItemAndBuildThumbnailAWE P3=" + bmp + " width=" + bmp.Width + " height=" + bmp.Height);
                        try
                        {
                            AjouteDebug("createMediaItemAndBuildThumbnailAWE P4");
                            bmp.Save(thumbFile, ImageFormat.Jpeg);
                            AjouteDebug("createMediaItemAndBuildThumbnailAWE P5");
                            bmp.Dispose();
                            AjouteDebug("createMediaItemAndBuildThumbnailAWE P6");
                            useDefaultThumb = false;
                        }
                        catch (Exception ex)
                        {
                            AjouteDebug("createMediaItemAndBuildThumbnailAWE Exception error:" + ex.Message.ToString());
                            defaultSource = v.MediasDir + "\\images\\_default\\traffic_02.jpg";
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    defaultSource = v.MediasDir + "\\images\\_default\\traffic_02.jpg";
                }
            }
            if (useDefaultThumb)
            {
                AjouteDebug("createMediaItemAndBuildThumbnailAWE temp=" + thumbFile + " defaultSource=" + defaultSource);
                // The copy overwrites whatever is at thumbFile, including a partial file from a
                // failed download.
                File.Copy(defaultSource, thumbFile, true);
            }

            // The row is saved first, then the directory's modification date is updated, then
            // finChangementPourMediaItem is called for the item's counter.
            v.myTVTHelper.TVT.tvtEVW.updateModifsMediaItems(mei, userId);
            updateLastModifiedDateForDirectory(v, dirID, DateTime.Now, false);
            AjouteDebug("createMediaItemAndBuildThumbnailAWE mei created id=" + mei.compteur);
            v.myTVTHelper.TVT.tvtEVW.finChangementPourMediaItem(0, 2, v.myTVTHelper.TVT.IDMachine, mei.compteur, 4, v.tvtUser.email);
            // l gets a fresh list so the converted new item is its only entry and l[0] is that
            // item.
            l = new List<TvtAngMediaItem>();
            AjouteDebug("createMediaItemAndBuildThumbnailAWE root=" + root);
            addMediaItem(v, mei, l, root, 0, 0, false, 0);
            AjouteDebug("createMediaItemAndBuildThumbnailAWE subtype=" + subtype + " serialize:" + SerializeObject(l[0]));
            // Sync sources start their cache lookups only after the row is saved and converted, so
            // they receive the final mei.
            if (subtype == "sharepoint")
                chercheMediasPourCacheServeurSharePoint(v, mei);
            if (subtype == "http2")
                chercheMediasPourCacheServeurHTTP(v, mei);
            if (subtype == "ftp")
                chercheMediasPourCacheServeurFTP(v, mei);
            legalDocVerifeSiDoitMettreAJourFichier(v, dirID);
            return l[0];
        }

        /// <summary>
        /// Returns whether tempFile exists after the attempt. Errors are logged, not thrown. An old
        /// file is deleted first, so when that delete succeeds, a failed download cannot be
        /// reported as success because of a leftover file.
        /// </summary>
        private bool downloadFile(myViewBag v, string url, string tempFile)
        {
            creeTousDirectory(tempFile);
            try
            {
                if (File.Exists(tempFile))
                {
                    try
                    {
                        File.Delete(tempFile);
                    }
                    catch
                    {
                    }
                }
                // A malformed url makes the Uri constructor throw. That lands in the catch and
                // gives false, unless a file still sits at tempFile.
                Uri uri = new Uri(url);
                using (WebClient client = new WebClient())
                {
                    string proxyFile = v.TVToolsDir + "\\prive\\proxy.xml";
                    // With proxy.xml present and loadable, its URL and port are used, and
                    // credentials are set only when both user and password are non-empty. If the
                    // file exists but fails to load, the client keeps its default proxy. If the
                    // file is missing, the system proxy is used.
                    if (File.Exists(proxyFile))
                    {
                        AjouteDebug("proxy file exist");
                        proxyBraraLin ptt = new proxyBraraLin();
                        ptt = ptt.load(proxyFile);
                        if (ptt != null)
                        {
                            AjouteDebug("utilise proxy: " + ptt.proxyURL);
                            WebProxy proxy = new WebProxy(ptt.proxyURL, ptt.proxyPort);
                            if (ptt.user != "" && ptt.password != "")
                            {
                                ICredentials credentials = new NetworkCredential(ptt.user, ptt.password);
                                proxy.UseDefaultCredentials = false;
                                proxy.Credentials = credentials;
                            }
                            client.Proxy = proxy;
                        }
                        else
                        {
                            AjouteDebug("ptt is null!");
                        }
                    }
                    else
                    {
                        client.Proxy = WebRequest.GetSystemWebProxy();
                    }
                    client.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
                    client.DownloadFile(url, tempFile);
                }
            }
            catch (Exception ex)
            {
                AjouteDebug("downloadFile error=" + ex.Message.ToString());
            }
            if (!File.Exists(tempFile))
                return false;
            return true;
        }

        /// <summary>
        /// Renders a map image into tempFile and returns whether that file exists afterwards. s1
        /// has the form "longitude,latitude,zoom/WIDTHxHEIGHT". Every failure, including parse
        /// errors caught below, ends with a log entry and a file-existence check.
        /// </summary>
        private bool downloadMap(myViewBag v, string s1, string tempFile)
        {
            AjouteDebug("downloadMap: s1=" + s1 + " tempFile=" + tempFile);
            creeTousDirectory(tempFile);
            try
            {
                // Rendering runs only when this flag file exists. Otherwise the method returns
                // false at once.
                string keyFile = v.TVToolsDir + "\\prive\\dotNET\\TVTSchedulerScanner\\doitMapbox.txt";
                if (!File.Exists(keyFile))
                    return false;
                string token = "";
                keyFile = v.TVToolsDir + "\\prive\\dotNET\\TVTSchedulerScanner\\mapbox.txt";
                mapboxKey mk = new mapboxKey();
                // The key file holds an encrypted settings string. An empty load, or an empty key
                // after decryption, stops the call.
                string crypted = mk.charge(keyFile);
                if (crypted == "")
                {
                    AjouteDebug("downloadMap cannot get token!");
                    return false;
                }
                string decrypted = CryptorEngine.Decrypt(crypted, true);
                mk.chargeFromString(decrypted);
                if (mk._maxboxKey == "")
                {
                    AjouteDebug("downloadMap cannot get token1!");
                    return false;
                }
                token = mk._maxboxKey;
                AjouteDebug("downloadMap token loaded refreshEvery=" + mk.refreshEvery);
                // The limit refuses a call only once the count exceeds the maximum. With a maximum
                // of 100, a call made when the count is 100 still runs.
                if (mk.nbreCalls > mk.maxCallsPerDay)
                {
                    AjouteDebug("downloadMap too much call! (" + mk.nbreCalls + "/" + mk.maxCallsPerDay + ")");
                    return false;
                }

                // format: longitude,latitude,zoom/largeurxhauteur
                int pos = s1.IndexOf(',');
                if (pos != -1)
                {
                    string longitude = s1.Substring(0, pos);
                    s1 = s1.Substring(pos + 1);
                    pos = s1.IndexOf(',');
                    AjouteDebug("longi=" + longitude + " " + s1);
                    if (pos != -1)
                    {
                        string latitude = s1.Substring(0, pos);
                        s1 = s1.Substring(pos + 1);
                        pos = s1.IndexOf('/');
                        AjouteDebug("lat=" + latitude + " s1=" + s1);
                        if (pos != -1)
                        {
                            int zoom = 0;
                            string zooms = s1.Substring(0, pos);
                            // The zoom text is turned back into hundredths. "12.50" gives 1250,
                            // "12" gives 1200, and "12.05" gives 1205. A non-numeric part throws
                            // and is caught below.
                            int dot = zooms.IndexOf('.');
                            if (dot != -1)
                            {
                                string zoomInt = zooms.Substring(0, dot);
                                zooms = zooms.Substring(dot + 1);
                                zoom = int.Parse(zoomInt);
                                zoom = zoom * 100 + int.Parse(zooms);
                            }
                            else
                            {
                                zoom = int.Parse(zooms);
                                zoom *= 100;
                            }
                            AjouteDebug("zooms=" + zooms + " zoom=" + zoom);
                            s1 = s1.Substring(pos + 1);
                            pos = s1.IndexOf('x');
                            if (pos != -1)
                            {
                                string width = s1.Substring(0, pos);
                                string height = s1.Substring(pos + 1);
                                AjouteDebug("width=" + width + " height=" + height);
                                // Builds the same parameter shape as the var1 9 map case. command2
                                // holds latitude, command3 longitude, command8 the key, and var2,
                                // var4 and var5 the zoom and size.
                                TVTAwesomiumParams awe = new TVTAwesomiumParams();
                                awe.com = 0;
                                awe.var1 = 9;
                                awe.command2 = latitude;
                                awe.command3 = longitude;
                                awe.command8 = token;
                                awe.var2 = zoom;
                                awe.var4 = int.Parse(width);
                                awe.var5 = int.Parse(height);
                                awe.var6 = 2;
                                // The config file is named after the last group of a new GUID, so
                                // concurrent calls write to different files.
                                Guid g = Guid.NewGuid();
                                string configFile = g.ToString();
                                pos = configFile.LastIndexOf('-');
                                if (pos != -1)
                                {
                                    configFile = v.TVToolsDir + "\\prive\\dotNET\\DotNetBrowser\\" + configFile.Substring(pos + 1) + ".xml";
                                    AjouteDebug("temp file=" + configFile + " destfile=" + tempFile);
                                    awe.write(configFile);
                                    // Runs the external renderer on the config, then deletes the
                                    // config whether or not an image appeared.
                                    genereImagefromURL(v, configFile, tempFile);
                                    try
                                    {
                                        File.Delete(configFile);
                                    }
                                    catch
                                    {
                                    }
                                    // on compte l'appel du jour
                                    crypted = mk.charge(keyFile);
                                    if (crypted != "")
                                    {
                                        string decrypted2 = CryptorEngine.Decrypt(crypted, true);
                                        mk.chargeFromString(decrypted2);
                                        mk.nbreCalls++;
                                        crypted = CryptorEngine.Encrypt(mk.sauveToString(), true);
                                        mk.sauve(crypted);
                                        AjouteDebug("downloadMap rajoute 1 call (current for the day:" + mk.nbreCalls + ")");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AjouteDebug("mapbox downloading error=" + ex.Message.ToString());
            }
            if (!File.Exists(tempFile))
                return false;
            return true;
        }

        /// <summary>
        /// Starts DotNetBrowserOffscreen.exe in the DotNetBrowser folder with the arguments config
        /// path, 0 and output image path. It reports nothing back; callers check for the image file
        /// themselves.
        /// </summary>
        private void genereImagefromURL(myViewBag v, string media, string image)
        {
            try
            {
                AjouteDebug("genereImageFromUrl configfile=" + media);
                ProcessStartInfo myInfo = new ProcessStartInfo();
                myInfo.Arguments = "\"" + media + "\" 0 \"" + image + "\"";
                myInfo.FileName = "DotNetBrowserOffscreen.exe";
                myInfo.WorkingDirectory = v.TVToolsDir + "\\prive\\dotNET\\DotNetBrowser";
                AjouteDebug("genereImageFromUrl path =" + myInfo.WorkingDirectory + "  myInfo.FileName=" + myInfo.FileName + " argument=" + myInfo.Arguments);
                Process p = null;
                p = Process.Start(myInfo);
                if (p != null)
                {
                    // Polls every 100 ms for up to 600 rounds, about 60 seconds. A process still
                    // running after that is killed before its handle is released.
                    int count = 0;
                    int maxCount = 600;
                    while (count < maxCount)
                    {
                        if (p.HasExited)
                            break;
                        Thread.Sleep(100);
                        count++;
                    }
                    if (count >= maxCount) AjouteDebug("OffScreenViewer.exe: too many delays!");
                }
                if (p != null)
                {
                    if (!p.HasExited)
                    {
                        AjouteDebug("must kill OffScreenViewer.exe!");
                        p.Kill();
                    }
                    p.Close();
                    p.Dispose();
                    p = null;
                }
            }
            catch (Exception ex)
            {
                if (ex.Message != null) AjouteDebug("genereCache error:" + ex.Message);
            }
        }

        /// <summary>
        /// Returns true for users whose right 41 is nonzero and whose email contains a fixed
        /// domain, or for anyone at all when the configured mediasURL contains a fixed host name.
        /// Any exception gives false, for example a null user, a short rights array or a missing
        /// configuration.
        /// </summary>
        private bool testIfUserIsZenbeTecAdmin(myViewBag v)
        {
            try
            {
                AjouteDebug("testIfUserIsZenbeTecAdmin right:" + v.tvtUser.R.rights[41] + " email=" + v.tvtUser.email);
                if (v.tvtUser.R.rights[41] != 0 && v.tvtUser.email.Contains("@zenbetec.fr"))
                {
                    AjouteDebug("testIfUserIsZenbeTecAdmin return true");
                    return true;
                }
                configuration config = System.Web.HttpContext.Current.Application["Configuration"] as configuration;
                string mediasURL = config.mediasURL.ToLower();
                if (mediasURL.Contains("norraro.zenbetec.fr"))
                {
                    AjouteDebug("testIfUserIsZenbeTecAdmin return true même pour un utilisateur normal");
                    return true;
                }
            }
            catch (Exception ex)
            {
                if (ex.Message != null) AjouteDebug("testIfUserIsZenbeTecAdmin error:" + ex.Message);
            }
            return false;
        }
    }
}
