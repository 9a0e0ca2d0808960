/*
 * Fetches a configured social page's feed and returns where the cached result lives, either by
 * building it on this server or by asking a remote instance of the same API to build and zip it.
 * getFacebookDatas finds the page in MediasDir\misc\FacebookParams.xml. When the element's yammer
 * flag or a marker file selects local work, it calls getFaceBookDataFromProd6 directly; otherwise
 * it logs in remotely, posts the element, downloads the returned zip and unpacks it with
 * extractZip. getFaceBookDataFromProd6 merges the posted element into the stored list, runs
 * getFacebook, then zips the page's rss cache folder with createZip and publishes it in the
 * Mediasbis folder. Both zip helpers drive an external 7za.exe process and wait on it with a
 * bounded poll, while getInstagram turns the media list into a TVTRSS XML recordset backed by a
 * numbered local picture cache.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web;
using System.IO;
using System.Threading;
using DorvoMex.Models;
using System.Xml;
using System.Globalization;
using Newtonsoft.Json;

namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : ApiController
    {
        /// <summary>
        /// Returns either a "TELREVEXCloud:" path to the page's recordset.xml or a string starting
        /// with "error". It never throws: every exception is caught and returned as "error:" plus
        /// its message, so callers must test the prefix. The pageId must equal an element's pageId
        /// exactly, case included, because the lookup uses ==.
        /// </summary>
        [System.Web.Http.Authorize]
        [System.Web.Http.HttpPost]
        public string getFacebookDatas(string pageId, FacebookParamsAng fbparams,  bool doNotSave = false)
        {
            try
            {
                AjouteDebug("getFacebookDatas pageId=" + pageId);
                var v = getViewBag(true);
                // A null view bag ends the call before any configuration file is read.
                if (v == null)
                {
                    //comme il faut un enregistrement obligatoirement, on ne met jamais unknown
                    //c'est forcément un enregistrement déjà fait.
                    return "error:unknown";
                }

                // Starts false; only the element's yammer flag or the marker file below can switch
                // this server to doing the work itself.
                bool onProd6 = false;
                string c2 = v.MediasDir + "\\misc\\FacebookParams.xml";
                // The codes P1 to P4 tell the configuration failures apart: no file, unreadable
                // file, page missing from a non-empty list, and null or empty list.
                if (!File.Exists(c2))
                {
                    AjouteDebug("error: Facebook not configured on this server");
                    return "error:P1";
                }
                QuaviZo.sources.FacebookParams fp = new QuaviZo.sources.FacebookParams();
                fp = fp.load(c2);
                if (fp == null)
                {
                    AjouteDebug("error: Facebook not configured on this server (1)");
                    return "error:P2";
                }
                AjouteDebug("getFacebookDatas P6");
                int cur = -1;
                if (fp.Elts != null && fp.Elts.Count > 0)
                {
                    // The loop keeps scanning after a hit, so with duplicate pageIds the last
                    // match wins; matches at 1 and 4 give cur = 4.
                    for (int i = 0; i < fp.Elts.Count; i++)
                    {
                        if (fp.Elts[i].pageId == pageId) cur = i;
                    }
                    if (cur == -1)
                    {
                        AjouteDebug("error: cannot find " + pageId + " in FacebookParams");
                        return "error:P3";
                    }
                }
                else
                {
                    AjouteDebug("error: Facebook not configured on this server (2)");
                    return "error:P4";
                }

                // If either the element's yammer flag or the marker file under BraraLinDir is
                // present, the in-process branch runs instead of the remote calls.
                if (fp.Elts[cur].yammer) onProd6 = true;
                //sauf sur des machines de test:
                string fileToolsServer = v.BraraLinDir+"\\prive\\dotnet\\TELREVEXSchedulerScanner\\facebookBraraLinServer.txt";
                if (File.Exists(fileToolsServer)) onProd6 = true;
                if (onProd6)
                {
                    AjouteDebug("getFacebookDatas on est sur prod6");
                    AjouteDebug("getFacebookDatas cur=" + cur + " title=" + fp.Elts[cur].pageTitle);
                    // The in-process call receives doNotSave and returns a zip URL or an error
                    // text; only the error prefix is used here, and the result is then read from
                    // the local cache folder that call filled.
                    string res = getFaceBookDataFromProd6(fp.Elts[cur], doNotSave);
                    AjouteDebug("getFacebookDatas res=" + res);
                    if (res.StartsWith("error"))
                    {
                        AjouteDebug("getFacebookDatas error=" + res);
                        return res;
                    }
                    //normalement ici il n'y a pas d'erreur
                    //on récupère le fichier en local...
                    string recordSetFileName = v.MediasDir+ "\\misc\\cache\\rss\\" + fp.Elts[cur].pageId + "\\recordset.xml";
                    // Success is judged by recordset.xml being present in the page's cache folder,
                    // not by the text of res.
                    if (File.Exists(recordSetFileName))
                    {
                        //on envoie un URL web pour mettre en local sur TELREVEX le xml
                        recordSetFileName = "TELREVEXCloud:/Medias/misc/cache/rss/" + fp.Elts[cur].pageId + "/recordset.xml";
                        AjouteDebug("getFacebookDatas ok url=" + recordSetFileName);
                        return recordSetFileName;
                    }
                    else
                    {
                        // The error text carries whatever getFaceBookDataFromProd6 returned,
                        // usually its zip URL.
                        return "error: cannot download " + res;
                    }
                }
                else
                {
                    AjouteDebug("getFacebookDatas P1");
                    // The service account settings come from the application-wide configuration
                    // object stored under "Configuration".
                    QuaviZo.sources.configuration myConfiguration = System.Web.HttpContext.Current.Application["Configuration"] as QuaviZo.sources.configuration;
                    string xmlUrl = "https://cloud.example/webaccessapi/api/PreparationApi/LoginS";
                    // This is the first of two remote steps: LoginS returns a token, and the
                    // second request needs that token as a bearer header.
                    WebRequest request = WebRequest.Create(xmlUrl);
                    request.ContentType = "application/json";
                    request.Headers[HttpRequestHeader.AcceptEncoding] = "UTF-8";
                    request.Headers[HttpRequestHeader.ContentEncoding] = "UTF-8";
                    request.Headers["x-li-format"] = "json";
                    request.Method = "POST";
                    // make the Http web request to location
                    // The service account comes from the settings and goes in the body only.
                    string postParametres = JsonConvert.SerializeObject(new { command1 = myConfiguration.serviceUser, command2 = myConfiguration.servicePassword });

                    // The body must be written and closed before GetResponse is called, because
                    // that call is what sends the POST and reads the answer.
                    using (var stream = new StreamWriter(request.GetRequestStream()))
                    {
                        stream.Write(postParametres.ToString());
                        stream.Flush();
                        stream.Close();
                        stream.Dispose();
                    }
                    AjouteDebug("getFacebookDatas P1b");
                    WebResponse res = request.GetResponse();
                    AjouteDebug("getFacebookDatas P2");
                    Stream s = res.GetResponseStream();
                    StreamReader code = new StreamReader(s, System.Text.Encoding.UTF8);
                    AjouteDebug("getFacebookDatas P3");
                    string reP = code.ReadToEnd();
                    AjouteDebug("getFacebookDatas P4");
                    code.Close();
                    webApiToken ct = new webApiToken();
                    // The login answer is JSON holding the token. A null result means nothing
                    // usable came back and leads to the cannot-connect error.
                    ct = JsonConvert.DeserializeObject<webApiToken>(reP);
                    if (ct != null)
                    {
                        AjouteDebug("getFacebookDatas P5");
                        string sToken = ct.Token;
                        //on a le token, on obtient les données...
                        AjouteDebug("getFacebookDatas cur=" + cur + " title=" + fp.Elts[cur].pageTitle);
                        xmlUrl = "https://cloud.example/webaccessapi/api/PreparationApi/getFaceBookDataFromProd6";
                        request = WebRequest.Create(xmlUrl);
                        request.ContentType = "application/json";
                        request.Headers[HttpRequestHeader.AcceptEncoding] = "UTF-8";
                        request.Headers[HttpRequestHeader.ContentEncoding] = "UTF-8";
                        request.Headers["x-li-format"] = "json";
                        request.Headers["Authorization"] = "Bearer "+sToken;
                        request.Method = "POST";
                        // make the Http web request to location
                        postParametres = Newtonsoft.Json.JsonConvert.SerializeObject(fp.Elts[cur]);//use NewtonSoft Json.NET to serialize into JSON format

                        using (var stream = new StreamWriter(request.GetRequestStream()))
                        {
                            stream.Write(postParametres.ToString());
                            stream.Flush();
                            stream.Close();
                            stream.Dispose();
                        }
                        res = request.GetResponse();
                        s = res.GetResponseStream();
                        code = new StreamReader(s, System.Text.Encoding.UTF8);
                        string reques = code.ReadToEnd();
                        //résultat entre guillemets...On les enlève
                        reques = reques.Trim(new Char[] { '\"' });
                        AjouteDebug("getFacebookDatas res=" + reques);
                        code.Close();
                        // The remote method follows the same convention as this one: an error
                        // text, or otherwise the URL of the zip to fetch.
                        if (reques.StartsWith("error"))
                        {
                            AjouteDebug("getFacebookDatas error=" + reques);
                            return reques;
                        }
                        //normalement ici il n'y a pas d'erreur
                        //on récupère le fichier en local...
                        string destFile = v.MediasDir + "\\misc\\cache\\rss\\" + fp.Elts[cur].pageId + ".zip";
                        AjouteDebug("getFacebookDatas destFile=" + destFile);
                        creeTousDirectory(destFile);
                        // Whether downloadFile worked is judged only by File.Exists on destFile
                        // afterwards.
                        downloadFile(v, reques, destFile);
                        if (File.Exists(destFile))
                        {
                            // On the remote side, createZip archives the <pageId> folder with the
                            // rss directory as working directory. Extracting into rss therefore
                            // gives back rss\<pageId>\recordset.xml, which the returned path
                            // names.
                            extractZip(v, destFile, v.MediasDir + "\\misc\\cache\\rss");
                            string recordSetFileName = "TELREVEXCloud:/Medias/misc/cache/rss/" + fp.Elts[cur].pageId + "/recordset.xml";
                            AjouteDebug("getFacebookDatas ok url=" + recordSetFileName);
                            return recordSetFileName;
                        }
                        else
                        {
                            return "error: cannot download " + reques;
                        }
                    }
                    else
                    {
                        AjouteDebug("getFacebookDatas objr=null");
                        return "error: cannot connect to server";
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the configuration, network or file steps ends up here as an
                // error string.
                AjouteDebug("getFacebookDatas catch error: " + e.Message);
                return "error:" + e.Message;
            }
        }

        /// <summary>
        /// Serves both as a web endpoint called by other instances and as a direct call from
        /// getFacebookDatas. It returns a public zip URL on success and an error string otherwise,
        /// and no exception escapes it. doNotSave keeps the merged FacebookParams.xml from being
        /// written back.
        /// </summary>
        [System.Web.Http.Authorize]
        [System.Web.Http.HttpPost]
        public string getFaceBookDataFromProd6(QuaviZo.sources.FacebookElt fe, bool doNotSave=false)
        {
            try
            {
                AjouteDebug("getFaceBookDataFromProd6 " + (fe != null ? fe.pageId : "null"));
                var v = getViewBag(true);
                if (v == null) return "error: unknown";
                if (fe == null)
                {
                    //comme il faut un enregistrement obligatoirement, on ne met jamais unknown
                    //c'est forcément un enregistrement déjà fait.
                    AjouteDebug("getFaceBookDataFromProd6 fe=null");
                    return "error=fe is null";
                }
                // pageId is joined into directory and file paths below, so a name with separators,
                // invalid characters or ".." is refused before any path is built.
                if (!isSingleFileName(fe.pageId))
                {
                    AjouteDebug("getFaceBookDataFromProd6 invalid pageId");
                    return "error: invalid pageId";
                }
                AjouteDebug("getFaceBookDataFromProd6 P1");
                string c2 = v.MediasDir + "\\misc\\FacebookParams.xml";
                // A missing settings file ends the call here. Unlike in getFacebookDatas, the
                // error text is returned without a code.
                if (!File.Exists(c2)) return "error: Facebook not configured on this server";
                QuaviZo.sources.FacebookParams fp = new QuaviZo.sources.FacebookParams();
                fp = fp.load(c2);
                if (fp == null || fp.Elts == null)
                {
                    return "error: Facebook not configured on this server (1)";
                }
                int cur = -1;
                // An empty list skips the search and takes the posted element as its only entry.
                if (fp.Elts.Count > 0)
                {
                    AjouteDebug("getFaceBookDataFromProd6 P2");
                    //le careful il faut conserver les pictures, etc.
                    for (int i = 0; i < fp.Elts.Count && cur == -1; i++)
                    {
                        if (fp.Elts[i].pageId == fe.pageId)
                        {
                            fp.Elts[i].token = fe.token;
                            fp.Elts[i].tokenDate = fe.tokenDate;
                            fp.Elts[i].maxItems = fe.maxItems;
                            fp.Elts[i].doNotUse = fe.doNotUse;
                            fp.Elts[i].userEMail = fe.userEMail;
                            fp.Elts[i].instagram = fe.instagram;
                            fp.Elts[i].yammer = fe.yammer;
                            fp.Elts[i].yammerClientId = fe.yammerClientId;
                            fp.Elts[i].yammerCommunity = fe.yammerCommunity;
                            cur = i;
                            break;
                        }
                    }
                    if (cur != -1)
                    {
                        // From here on fe refers to the stored element, so getFacebook works on
                        // the same object that fp.write later saves.
                        fe = fp.Elts[cur];
                        AjouteDebug("getFaceBookDataFromProd6 P3");
                    }
                    else
                    {
                        // An unknown page is added as posted, so the next call will find it in the
                        // list.
                        fp.Elts.Add(fe);
                        AjouteDebug("getFaceBookDataFromProd6 P5");
                    }
                }
                else
                {
                    fp.Elts.Add(fe);
                    AjouteDebug("getFaceBookDataFromProd6 P4");
                }
                //fe est maintenant dans fp
                getFacebook(v, fp, fe);
                //sur le serveur, on ne veut pas sauver le fichier...
                if(!doNotSave) fp.write(c2);
                // Past this point the answer depends only on the rss cache folder for this pageId.
                AjouteDebug("getFaceBookDataFromProd6 P4a");
                // If getFacebook left no folder for the page, nothing is zipped and error (1) is
                // returned.
                if (System.IO.Directory.Exists(v.MediasDir + "\\misc\\cache\\rss\\" + fe.pageId))
                {
                    AjouteDebug("getFaceBookDataFromProd6 P5");
                    // Zips the <pageId> folder, taken relative to the rss directory, into
                    // rss\<pageId>.zip. With dirMode set to true, createZip requires that folder
                    // to exist.
                    createZip(v, v.MediasDir + "\\misc\\cache\\rss", fe.pageId, fe.pageId + ".zip", true);
                    string srcFile = v.MediasDir + "\\misc\\cache\\rss\\" + fe.pageId + ".zip";
                    if (File.Exists(srcFile))
                    {
                        //--on déplace ce fichier dans bis
                        string destFileRSS= v.MediasDir + "bis\\" + fe.pageId + ".zip";
                        // Appending "bis" straight to MediasDir names a sibling directory, so
                        // ...\Medias becomes ...\Mediasbis, which matches the public path returned
                        // below.
                        creeTousDirectory(destFileRSS);
                        try
                        {
                            // Delete and copy each swallow their own errors; whether publishing
                            // worked is checked afterwards with File.Exists on the same path.
                            File.Delete( destFileRSS );
                        }
                        catch
                        {
                        }
                        try
                        {
                            AjouteDebug("getFaceBookDataFromProd6 copy " + srcFile + " to " + destFileRSS);
                            System.IO.File.Copy(srcFile, destFileRSS, true);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // If the zip is missing, a Mediasbis copy from an earlier run can still
                        // satisfy the check below.
                        AjouteDebug("getFaceBookDataFromProd6 cannot find "+srcFile);
                    }

                    //on envoie l'URL finale où TELREVEX doit récupérer le fichier..
                    string destFileFinal = v.MediasDir + "bis\\" + fe.pageId + ".zip";
                    if (File.Exists(destFileFinal))
                    {
                        //on envoie un URL web pour mettre en local sur TELREVEX le xml
                        AjouteDebug("getFaceBookDataFromProd6 P6");
                        // The returned URL ends in Mediasbis/<pageId>.zip, mirroring the folder
                        // the zip was copied into.
                        return "https://cloud.example/Mediasbis/" + fe.pageId + ".zip";
                    }
                    else
                    {
                        AjouteDebug("getFaceBookDataFromProd6 cannot find " + destFileFinal);
                        return "error:cannot find files";
                    }
                }
                else
                {
                    // Reached when no cache folder exists for the page after getFacebook has run.
                    return "error:cannot find files (1)";
                }
            }
            catch (Exception e)
            {
                AjouteDebug("getFaceBookDataFromProd6 catch error: " + e.Message);
                return "error:" + e.Message;
            }
        }

        /// <summary>
        /// Accepts only a plain file name: not null or empty, not "." or "..", with no character
        /// from GetInvalidFileNameChars and neither directory separator. For example, "12345"
        /// passes, while "..\x" and "a/b" fail.
        /// </summary>
        private static bool isSingleFileName(string name)
        {
            if (string.IsNullOrEmpty(name) || name == "." || name == "..") return false;
            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) != -1) return false;
            return name.IndexOf(Path.DirectorySeparatorChar) == -1 && name.IndexOf(Path.AltDirectorySeparatorChar) == -1;
        }

        /// <summary>
        /// Unpacks source into dest using a 7za.exe copied from BraraLinDir\prive when it is not
        /// already in dest. Nothing is returned and errors are only logged, so callers check
        /// afterwards for the files they expect.
        /// </summary>
        [System.Web.Http.NonAction]
        public void extractZip(myViewBag v, string source, string dest)
        {
            try
            {
                AjouteDebug("extractZip from" + source + " to " + dest);
                // The source path is wrapped in double quotes on the command line, so a path that
                // already contains one is refused.
                if (source != null && source.IndexOf('"') != -1)
                {
                    AjouteDebug("extractZip invalid source " + source);
                    return;
                }
                if (!System.IO.Directory.Exists(dest))
                {
                    AjouteDebug("extractZip create directory " + dest);
                    // As in the other calls of this class, creeTousDirectory is given a file path;
                    // the placeholder name makes dest the folder of that path.
                    creeTousDirectory(dest+"\\toto");
                }
                string cmd7za = dest + "\\7za.exe";
                if (!System.IO.File.Exists(cmd7za))
                {
                    string cmd7zaSource = v.BraraLinDir + "\\prive\\7za.exe";
                    AjouteDebug("extractZip must copy from " + cmd7zaSource + " to " + cmd7za);
                    // The copy is made once per target folder and later calls reuse it. File.Copy
                    // here does not overwrite.
                    System.IO.File.Copy(cmd7zaSource, cmd7za);
                }
                System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo();
                start.FileName = cmd7za;
                // "x" extracts with the folder paths stored in the archive, and -y answers yes to
                // every prompt, so existing files are overwritten without the process waiting for
                // input.
                start.Arguments = "x \"" +source + "\" -y";
                start.WorkingDirectory = dest;

                System.Diagnostics.Process p = null;
                p = System.Diagnostics.Process.Start(start);
                // The wait is 200 ms first, then up to 300 checks one second apart, about five
                // minutes in all, before a still running process is killed.
                System.Threading.Thread.Sleep(200);
                if (p != null)
                {
                    for (int i = 0; i < 300; i++)
                    {
                        if (p.HasExited)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(1000);
                    }
                }
                if (p != null)
                {
                    // Killing happens only after the poll has run out; the handle is then released
                    // in either case.
                    if (!p.HasExited) p.Kill();
                    else { }
                    p.Close();
                    p.Dispose();
                    p = null;
                }
                AjouteDebug("extractZip quit");
            }
            catch (Exception e)
            {
                if (e.Message != null)
                {
                    AjouteDebug("extractZip error " + e.Message);
                }
            }
        }
        /// <summary>
        /// Builds a zip named dest inside root from root\source, which is a folder when dirMode is
        /// set and a single file otherwise. Both names are relative to root, which is also the
        /// working directory of 7za.exe. Failures are logged and never thrown.
        /// </summary>
        [System.Web.Http.NonAction]
        public void createZip(myViewBag v, string root, string source, string dest, bool dirMode)
        {
            try
            {
                //dirmode on compresse un directory
                //sinon on compresse un fichier
                string fileTest = root + "\\" + source;
                AjouteDebug("createZip root=" + root + " dest=" + dest);
                // source and dest go onto the command line unquoted, so a space, tab or quote
                // would split or break the arguments, and a leading '-' would be read as a switch;
                // such names are refused.
                char[] forbidden = new char[] { ' ', '\t', '"' };
                if ((source ?? "").IndexOfAny(forbidden) != -1 || (dest ?? "").IndexOfAny(forbidden) != -1 || (source ?? "").StartsWith("-") || (dest ?? "").StartsWith("-"))
                {
                    AjouteDebug("createZip invalid name " + source + " " + dest);
                    return;
                }
                if (dirMode)
                {
                    if (!Directory.Exists(fileTest))
                    {
                        AjouteDebug("createZip cannot find directory " + fileTest);
                        return;
                    }
                    AjouteDebug("createZip from " + fileTest + " to " + dest + " root=" + root);
                }
                else
                {
                    if (!File.Exists(fileTest))
                    {
                        AjouteDebug("createZip cannot find source file " + fileTest);
                        return;
                    }
                }
                try
                {
                    // An existing archive is removed first, because 7za's "a" command adds to an
                    // archive that already exists instead of replacing it.
                    string fileTestDelete = root + "\\" + dest;
                    AjouteDebug("createZip test if must delete " + fileTestDelete);
                    if (File.Exists(fileTestDelete))
                    {
                        AjouteDebug("createZip must delete " + fileTestDelete);
                        File.Delete(fileTestDelete);
                    }
                }
                catch
                {

                }
                // As in extractZip, 7za.exe is copied into the working folder once and reused by
                // later calls.
                String cmd7za = root + "\\7za.exe";
                if (!System.IO.File.Exists(cmd7za))
                {
                    string cmd7zaSource = v.BraraLinDir + "\\prive\\7za.exe";
                    AjouteDebug("createZip must copy from " + cmd7zaSource + " to " + cmd7za);
                    System.IO.File.Copy(cmd7zaSource, cmd7za);
                }
                System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo();
                start.FileName = cmd7za;
                if (dirMode)
                {
                    // With dirMode the folder name gets a trailing separator; for source 123 and
                    // dest 123.zip the arguments are "a -tzip 123.zip 123\".
                    start.Arguments = "a -tzip " + dest + " " + source + Path.DirectorySeparatorChar;
                }
                else
                {
                    start.Arguments = "a -tzip " + dest + " " +source;
                }
                AjouteDebug("createZip commandLine " + start.Arguments);
                start.WorkingDirectory = root;

                System.Diagnostics.Process p = null;
                p = System.Diagnostics.Process.Start(start);
                // This is the same wait pattern as extractZip, but with up to 600 one-second
                // checks, roughly ten minutes, before the process is killed.
                System.Threading.Thread.Sleep(200);
                if (p != null)
                {
                    for (int i = 0; i < 600; i++)
                    {
                        if (p.HasExited)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(1000);
                    }
                }
                if (p != null)
                {
                    if (!p.HasExited) p.Kill();
                    else { }
                    p.Close();
                    p.Dispose();
                    p = null;
                }
                AjouteDebug("createZip quit");
            }
            catch (Exception e)
            {
                if (e.Message != null)
                {
                    AjouteDebug("createZip error " + e.Message);
                }
            }
        }
        /// <summary>
        /// Sets the request's proxy from BraraLinDir\prive\proxy.xml when that file exists,
        /// otherwise from the system proxy settings. If the file exists but load returns null, the
        /// request keeps the proxy it already had.
        /// </summary>
        private void putProxySettings(myViewBag v, WebRequest request)
        {
            string fileName1 = v.BraraLinDir + "\\prive\\proxy.xml";

            if (File.Exists(fileName1))
            {
                AjouteDebug("proxy file exist");
                QuaviZo.sources.proxyBraraLin ptt = new QuaviZo.sources.proxyBraraLin();
                ptt = ptt.load(fileName1);
                if (ptt != null)
                {
                    AjouteDebug("utilise proxy: " + ptt.proxyURL);
                    WebProxy proxy = new WebProxy(ptt.proxyURL, ptt.proxyPort);
                    //recuperation login password
                    if (ptt.user != "" && ptt.password != "")
                    {
                        ICredentials cred = new NetworkCredential(ptt.user, ptt.password);
                        proxy.UseDefaultCredentials = false;
                        proxy.Credentials = cred;
                    }
                    request.Proxy = proxy;
                }
                else
                {
                    AjouteDebug("ptt is null!");
                }
            }
            else
            {
                // Without a proxy file the request follows the machine's configured proxy
                // settings.
                request.Proxy = WebRequest.GetSystemWebProxy();
            }
        }

        /// <summary>
        /// Reads the same proxy.xml as putProxySettings but returns the proxy instead of assigning
        /// it. A null result means there was no file or it could not be loaded, and no system-proxy
        /// fallback is applied here.
        /// </summary>
        private WebProxy getProxy(myViewBag v)
        {
            WebProxy proxy = null;
            string fileName1 = v.BraraLinDir + "\\prive\\proxy.xml";

            if (File.Exists(fileName1))
            {
                AjouteDebug("proxy file exist");
                QuaviZo.sources.proxyBraraLin ptt = new QuaviZo.sources.proxyBraraLin();
                ptt = ptt.load(fileName1);
                if (ptt != null)
                {
                    AjouteDebug("utilise proxy: " + ptt.proxyURL);
                    proxy = new WebProxy(ptt.proxyURL, ptt.proxyPort);
                    //recuperation login password
                    if (ptt.user != "" && ptt.password != "")
                    {
                        ICredentials cred = new NetworkCredential(ptt.user, ptt.password);
                        proxy.UseDefaultCredentials = false;
                        proxy.Credentials = cred;
                    }
                }
                else
                {
                    AjouteDebug("ptt is null!");
                }
            }
            else
            {
                AjouteDebug("pas de proxy " + fileName1);
            }
            return proxy;
        }
        /// <summary>
        /// Searches the cached picture list in order for the first entry whose fbId equals the
        /// given media id. It returns null for a null list, an empty list or no match.
        /// </summary>
        private DorvoMex.Models.slFieldP retourneSlFieldFromFbId(seLogerPictures slp, string fbId)
        {
            if(slp!= null && slp.slFieldps != null && slp.slFieldps.Count > 0)
            {
                for(int i=0;i<slp.slFieldps.Count;i++)
                {
                    if (slp.slFieldps[i].fbId == fbId) return slp.slFieldps[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Sends the element, serialized and compressed by the TVT helper, to getAnswerFromProd6
        /// with 121 as its second argument and v1 set to 1. The answer is only logged, and the
        /// method returns "OK" in every path, including after an exception.
        /// </summary>
        private string getFacebookFromProd6(myViewBag v, QuaviZo.sources.FacebookElt fe)
        {
            try
            {
                AjouteDebug("getFacebookFromProd6");
                DorvoMex.LorsadexService.BraraLinResponseByte objr = new DorvoMex.LorsadexService.BraraLinResponseByte();
                initBraraLinResponseByte(ref objr);
                //le service
                objr.v1 = 1;
                string sb1 = v.myTELREVEXHelper.TVT.SerializeObject(fe);
                objr.res = v.myTELREVEXHelper.TVT.zipString(sb1);

                string sb = getAnswerFromProd6(v, 121, objr);
                AjouteDebug("getFacebookFromProd6 après");
                AjouteDebug("getFacebookFromProd6 res="+sb);
            }
            
            catch (Exception ep)
            {
                AjouteDebug("getFacebookFromProd6 Exception error:" + ep.Message.ToString());
            }
            AjouteDebug("getFacebookFromProd6 fin");
            return "OK";
        }
        /// <summary>
        /// Reads the account's media with fe.token and writes rss\&lt;pageId&gt;\recordset.xml,
        /// plus a picturesList.xml that maps media ids to numbered local image files. It returns
        /// "OK" when the recordset is written or unchanged and an error string otherwise, recording
        /// the reason in fe.error when one is known.
        /// </summary>
        private string getInstagram(myViewBag v, QuaviZo.sources.FacebookParams fp, QuaviZo.sources.FacebookElt fe)
        {
            string pageId = fe.pageId;
            try
            {
                // The French culture is used only to format the expiry date in the error message.
                CultureInfo culture = new CultureInfo("fr-FR");

                DateTime maintenant = DateTime.Now;
                DateTime validity = fe.tokenDate;
                // A token counts as valid for 59 days after tokenDate: with tokenDate at day 0, a
                // run on day 58 goes on and one on day 60 stops with "token not valid".
                validity = validity.AddDays(59);
                // Both lastDone stamps are set before any check, so a failed run still updates
                // them.
                fe.lastDone = DateTime.Now;
                fp.lastDone = DateTime.Now;
                if (validity < maintenant)
                {
                    fe.error = "le token n'est plus valide depuis le " + validity.ToString("dd/MM/yyyy HH:mm", culture);
                    return "error: token not valid";
                }
                seLogerPictures slp = null;
                string locus = v.MediasDir + "\\misc\\cache\\rss\\" + pageId;
                // relT is the cloud-side form of locus and is used in the image URLs written into
                // the XML.
                string relT = "TELREVEXCloud:/Medias/misc/cache/rss/" + pageId;
                AjouteDebug("getInstagram pageID=" + pageId + " root=" + locus);
                //on récupère les éléments...
                System.Net.WebRequest request;
                string xmlUrl = "";
                xmlUrl = "https://graph.instagram.com/me/media?fields=id,caption,media_type,media_url,timestamp&access_token=" + fe.token;
                // The URL is logged only up to the access_token parameter, which keeps the token
                // out of the debug log.
                AjouteDebug("instagram1 url=" + xmlUrl.Substring(0, xmlUrl.IndexOf("&access_token=")));
                request = WebRequest.Create(xmlUrl);
                request.Method = "GET";
                request.ContentType = "application/json";

                putProxySettings(v, request);
                string reques = "";
                try
                {
                    WebResponse we = request.GetResponse();
                    reques = new System.IO.StreamReader(we.GetResponseStream()).ReadToEnd();
                }
                catch (WebException web)
                {
                    if (web.Message != null) AjouteDebug("getFacebook catch error2: " + web.Message);
                    // An error body is parsed as a Facebook-style error. Code 190 also sets
                    // doNotUse and returns "token expired", while any other code only records its
                    // message.
                    if (web.Response != null)
                    {
                        AjouteDebug("getFacebook catch error3: " + web.Response);
                        reques = new System.IO.StreamReader(web.Response.GetResponseStream()).ReadToEnd();
                        QuaviZo.sources.FacebookErrorHead cit1 = Newtonsoft.Json.JsonConvert.DeserializeObject<QuaviZo.sources.FacebookErrorHead>(reques);
                        if (cit1 != null)
                        {
                            fe.errorCode = cit1.error.code;
                            fe.error = cit1.error.message;
                            if (cit1.error.code == 190)
                            {
                                fe.doNotUse = true;
                                return "error: token expired";
                            }
                            return "error: " + fe.error;
                        }
                        else
                        {
                            fe.error = "error: cannot read Facebook error";
                        }
                    }
                    // Reached when the exception carries no response, or when the response JSON
                    // gave no object.
                    return "error: unknow error 2";
                }
                AjouteDebug("instagram1 res=" + reques.Length);
                XmlDocument objXml = new XmlDocument();
                XmlNode objEltTVTrss = objXml.CreateElement("TVTRSS");
                XmlNode objEltItems = objXml.CreateElement("Items");

                // A null result or null data skips the item loop, but the empty document is still
                // built and saved below.
                QuaviZo.sources.instagramHead cit = JsonConvert.DeserializeObject<QuaviZo.sources.instagramHead>(reques);
                if (cit != null && cit.data != null)
                { 
                    AjouteDebug("instagram1 cit.data.count=" + cit.data.Count());
                    slp = new seLogerPictures();
                    slp = slp.load(locus + "\\picturesList.xml");
                    // A missing or empty picture list hands the pictures folder to
                    // seLogerFaitMenage and starts a new list.
                    if (slp == null || slp.slFieldps.Count==0)
                    {
                        seLogerFaitMenage(locus + "\\pictures");
                        slp = new seLogerPictures();
                    }
                    // Once max exceeds 100, the cache is reset the same way and numbering
                    // continues from the fresh list's max.
                    if(slp.max>100)
                    {
                        seLogerFaitMenage(locus + "\\pictures");
                        slp = new seLogerPictures();
                    }
                    foreach (QuaviZo.sources.instagramItem c in cit.data)
                    {
                        XmlNode objEltItem = objXml.CreateElement("Item");
                        // The "r" format gives the RFC 1123 form of the timestamp that RSS-style
                        // pubDate fields use.
                        string pubDate = c.timestamp.ToString("r");
                        string title = "";
                        string imageUrl = "";

                        AjouteDebug("");
                        if (c.caption != null)
                        {
                            AjouteDebug("texte: "+c.caption);
                            title = c.caption;
                        }
                        // A media id already in the list reuses its stored url, and nothing is
                        // downloaded for it.
                        DorvoMex.Models.slFieldP slfp = retourneSlFieldFromFbId(slp, c.id);
                        if (slfp != null)
                        {
                            imageUrl = slfp.url;
                        }
                        else
                        {
                            //on cherche l'extension
                            string ext = "";
                            // The extension is taken from the five characters before the first
                            // '?'. For .../abc.jpg?x=1 they are "c.jpg", the '.' gives ".jpg", and
                            // the inner '?' test finds nothing. With no '?', ext stays empty and
                            // the file has no extension.
                            int i = c.media_url.IndexOf('?');
                            if (i != -1)
                            {
                                ext = c.media_url.Substring(i - 5, 5);
                                AjouteDebug("ext1" + ext);
                                i = ext.IndexOf('.');
                                if (i != -1)
                                {
                                    ext = ext.Substring(i);
                                    AjouteDebug("ext2" + ext);
                                    i = ext.IndexOf('?');
                                    if (i != -1)
                                    {
                                        ext = ext.Substring(0, i);
                                        AjouteDebug("ext3" + ext);
                                    }
                                }
                            }
                            // A non-zero number from retourneNumeroImage is reused as the file
                            // number. Zero makes the picture take the next number, max + 1, and be
                            // downloaded.
                            int num = retourneNumeroImage(slp, c.media_url, locus);
                            if (num != 0)
                            {
                                imageUrl = relT + "/pictures/dcfile" + num + ext;
                            }
                            else
                            {
                                // max is increased before the download, so a failed download still
                                // uses up that number while no list entry records it.
                                slp.max++;
                                imageUrl = relT + "/pictures/dcfile" + slp.max + ext;
                                string localPicture = locus + "\\pictures\\dcfile" + slp.max + ext;
                                creeTousDirectory(localPicture);
                                downloadFile(v, c.media_url, localPicture);
                                // Only a picture that reached the disk is added to the list, so it
                                // is downloaded again on a later run if it failed now.
                                if (File.Exists(localPicture))
                                {
                                    DorvoMex.Models.slFieldP slfp2 = new DorvoMex.Models.slFieldP();
                                    slfp2.num = slp.max;
                                    slfp2.original = c.media_url;
                                    slfp2.fbId = c.id;
                                    // The stored size is always 1920 by 1080; it is not read from
                                    // the image.
                                    slfp2.width = 1920;
                                    slfp2.height = 1080;
                                    slfp2.url = imageUrl;
                                    slp.slFieldps.Add(slfp2);
                                }
                            }
                        }

                        // Each Item holds title, Description, Category, Link, Enclosure, pubDate
                        // and Rights in this order. An empty title or image leaves the element
                        // empty rather than leaving it out.
                        XmlNode objEltTitle = objXml.CreateElement("title");
                        if (title != "") objEltTitle.InnerText = title;
                        objEltItem.AppendChild(objEltTitle);

                        XmlNode objEltDescription = objXml.CreateElement("Description");
                        objEltItem.AppendChild(objEltDescription);

                        XmlNode objEltCategory = objXml.CreateElement("Category");
                        objEltItem.AppendChild(objEltCategory);

                        XmlNode objEltLink = objXml.CreateElement("Link");
                        objEltItem.AppendChild(objEltLink);

                        XmlNode objEltEnclosure = objXml.CreateElement("Enclosure");
                        if (imageUrl != "") objEltEnclosure.InnerText = imageUrl;
                        objEltItem.AppendChild(objEltEnclosure);

                        XmlNode objEltpubDate = objXml.CreateElement("pubDate");
                        objEltpubDate.InnerText = pubDate;
                        objEltItem.AppendChild(objEltpubDate);

                        XmlNode objEltRights = objXml.CreateElement("Rights");
                        objEltRights.InnerText = "";
                        objEltItem.AppendChild(objEltRights);
                        objEltItems.AppendChild(objEltItem);
                        AjouteDebug("instagram1 serialize:" + SerializeObject(objEltItems));
                    }
                }
                else
                {
                    AjouteDebug("instagram1 cit null or no datas");
                }
                // With no data the document still holds TVTRSS with an empty Items element, and it
                // is saved like any other result.
                objEltTVTrss.AppendChild(objEltItems);

                objXml.AppendChild(objEltTVTrss);
                string file = locus + "\\recordset.xml";

                // If the existing recordset has identical OuterXml, the method returns early and
                // writes neither the recordset nor picturesList.xml. A file that fails to load is
                // simply overwritten.
                if (File.Exists(file))
                {
                    try
                    {
                        XmlDocument test = new XmlDocument();
                        test.Load(file);
                        if (objXml.OuterXml == test.OuterXml)
                        {
                            AjouteDebug("facebook same file");
                            return "OK";
                        }
                    }
                    catch
                    {
                    }
                }
                creeTousDirectory(file);
                objXml.Save(file);
                // slp stays null when no media data came back, so the picture list is then left as
                // it was.
                if (slp != null) slp.save(locus + "\\picturesList.xml");
                return "OK";
            }
            catch (Exception e)
            {
                // The message is stored in fe.error and returned with the "error2:" prefix.
                if (e.Message != null)
                {
                    fe.error = e.Message;
                    AjouteDebug("getFacebook catch error: " + e.Message);
                    return "error2:" + e.Message;
                }
            }
            // Reached only if the caught exception had a null Message.
            return "error: unknown error";
        }
    }
}
