/*
 * Handles commands sent from another cloud and prepares reglette data for a controller.
 * commandFromOtherCloud dispatches on var1. Value 1 runs map-box registration, which updates a
 * shared XML file under a lock, reports the record guid and mails any collected errors. Value 2
 * runs a file-saving command. AdPublishLogs collects pending publication tasks and the last
 * publication log into command1. For reglettes, createVisioscreenVitrineRegletteClearMdb loads the
 * master and etiquettes databases of one row with no data rows, and
 * createVisioscreenVitrineReglette appends one row to each and rewrites the new row's base64
 * TVTXML through createVisioscreenVitrineRegletteTransforme.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using System.Xml.Serialization;
using DorvoMex.Models;
using QuaviZo.sources;

namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : ApiController
    {
        /// <summary>
        /// Registers a map-box request. On success it returns the params with command1 "OK" and
        /// command2 replaced by the guid of the record to use. It returns null when the
        /// configuration file is missing or cannot be loaded. On a failed registration or an
        /// exception it returns the params with command1 set to the error text. Any collected error
        /// text is mailed once, after the lock is released.
        /// </summary>
        private async Task<TVTAwesomiumParams> cFOCloud_EnregMapBox(myViewBag v, TVTAwesomiumParams telrevexParams)
        {
            // Collects alert text. It stays empty on success, so no mail is sent then.
            string errorMsg = "";

            // The lock serializes the read-modify-write of the shared mapBoxEnregs.xml across
            // concurrent requests. C# does not allow await inside a lock body, which is why the
            // mail is sent after it.
            lock (mapBoxLock)
            {
                try
                {
                    // Preset so that any path that leaves without setting a result still reports a
                    // failure.
                    telrevexParams.command1 = "EnregMapBox unknown error";
                    // The request maps onto telrevexParams as follows: command2/command3 are
                    // latitude/longitude, var2 is the zoom, var3/var4 are the resolution, command4
                    // is the cloud name and command5 is the image guid.
                    string BraraLinDir = v.BraraLinDir;
                    string EnregMapBoxFilename = BraraLinDir + "\\prive\\dotNET\\TELREVEXSchedulerScanner\\mapBoxEnregs.xml";

                    // This null return skips the alert mail, since errorMsg is still empty at this
                    // point.
                    if (!System.IO.File.Exists(EnregMapBoxFilename))
                    {
                        AjouteDebug("cFOCloud_EnregMapBox error1");
                        telrevexParams.command1 = "Serveur Not configurer for MapBoxEnregs";
                        return null;
                    }

                    grMapBoxHead gh = new grMapBoxHead();
                    // load returns an instance rather than filling gh, so its result must be
                    // reassigned. Null means the file could not be read.
                    gh = gh.load(EnregMapBoxFilename);
                    if (gh == null)
                    {
                        AjouteDebug("cFOCloud_EnregMapBox error2");
                        telrevexParams.command1 = "Serveur Not configurer for MapBoxEnregs (1)";
                        return null;
                    }
                    grMapBox mb = new grMapBox();
                    mb.latitude = telrevexParams.command2;
                    mb.longitude = telrevexParams.command3;
                    mb.resx = telrevexParams.var3;
                    mb.resy = telrevexParams.var4;
                    mb.zoom = telrevexParams.var2;

                    grMapBoxClouds grc = new grMapBoxClouds();
                    grc.name = telrevexParams.command4;
                    // The request time is the server's local time.
                    grc.lastAsked = DateTime.Now;
                    grc.imageGuid = telrevexParams.command5;
                    mb.clouds.Add(grc);
                    // With true, chercheMaxBox returns the record to use, or null. The head's
                    // modified flag is read afterwards to decide whether the change is pushed.
                    grMapBox resb = gh.chercheMaxBox(mb, true);
                    if (resb == null)
                    {
                        //we cannot create a new enreg
                        AjouteDebug("cFOCloud_EnregMapBox: cannot create MapBoxEnreg" + SerializeObject(mb));
                        telrevexParams.command1 = "cannot create MapBoxEnreg";

                        // The failure is mailed with the serialized request, but the params are
                        // still returned with the error in command1.
                        errorMsg = errorMsg + "cloud demand:" + SerializeObject(mb) + "<br/>\n";
                        errorMsg += "cannot create MapBoxEnreg<br/>\n";
                    }
                    else
                    {
                        AjouteDebug("cFOCloud_EnregMapBox: guid=" + resb.guid + " " + SerializeObject(mb));
                        telrevexParams.command1 = "OK";
                        // command2 held the latitude on input. From here on it carries the guid
                        // back to the caller.
                        telrevexParams.command2 = resb.guid;
                        // The file is written in both branches. Only a modified head is also sent
                        // with sendJsonToAPIDEVHead, and any reply other than "OK" is added to the
                        // alert text together with the request.
                        if (gh.modified)
                        {
                            AjouteDebug("cFOCloud_EnregMapBox save " + EnregMapBoxFilename);
                            gh.write(EnregMapBoxFilename);
                            string res = sendJsonToAPIDEVHead(resb);
                            AjouteDebug("cFOCloud_EnregMapBox res=" + res);
                            if (res != "OK")
                            {
                                errorMsg = errorMsg + "cloud demand:" + SerializeObject(mb) + "<br/>\n";
                                errorMsg = errorMsg + "for guid=" + resb.guid + " " + resb.latitude + " " + resb.longitude + ": " + res + "<br/>\n";
                            }
                        }
                        else
                        {
                            AjouteDebug("cFOCloud_EnregMapBox: g.modified = false");
                            gh.write(EnregMapBoxFilename);
                        }
                    }

                }
                catch (Exception e)
                {
                    // An exception sets command1 and also adds to errorMsg. It therefore leads to
                    // a mail and to a returned params object rather than null.
                    AjouteDebug("cFOCloud_EnregMapBox Exception error:" + e.Message);
                    telrevexParams.command1 = "EnregMapBox Exception error:" + e.Message;
                    errorMsg = errorMsg + "EnregMapBox Exception error:" + e.Message;
                }
            }

            // Runs outside the lock. The await holds the response until the mail call completes.
            if (errorMsg != "")
                await mySendMail(v.myTELREVEXHelper.TVToolsOptionsDir, "mapbox-alerts@mail.example", "MapBoxGro webapi", errorMsg, "", "");

            return telrevexParams;
        }

        /// <summary>
        /// Builds a readable report in command1. It lists one line per task file whose var1 is 4,
        /// showing the file's last write time and its command1, then adds the content of
        /// adPublish.txt. An exception outside the per-file loop, such as a missing task folder,
        /// replaces the whole report with "Error".
        /// </summary>
        private TVTAwesomiumParams AdPublishLogs(myViewBag v, TVTAwesomiumParams telrevexParams)
        {
            try
            {
                AjouteDebug("AdPublishLogs");
                // Cleared first because the emptiness tests below decide whether the header line
                // or the "none found" notice is needed.
                telrevexParams.command1 = "";
                string folder = v.BraraLinDir + "\\prive\\dotnet\\TELREVEXSchedulerScanner\\mustExecuteTasks";
                string[] filepaths = Directory.GetFiles(folder);
                foreach (string f in filepaths)
                {
                    AjouteDebug("gereJobs must excute  from file" + f);
                    // Each file is tried on its own. An unreadable or malformed file is skipped
                    // without a message and the scan goes on.
                    try
                    {
                        GeneralParams g = new GeneralParams();
                        g = g.load(f);
                        if (g != null)
                        {
                            if (g.var1 == 4)
                            {
                                FileInfo a_fileInfo = new FileInfo(f);
                                // The header is written only once, just before the first matching
                                // task.
                                if (telrevexParams.command1 == "")
                                {
                                    telrevexParams.command1 += "Liste des publications demandées (en cours ou à faire):\r\n";
                                }
                                // LastWriteTime is formatted with the server's current culture and
                                // local time.
                                telrevexParams.command1 += a_fileInfo.LastWriteTime.ToString() + ":" + g.command1 + "\r\n";
                            }
                        }
                    }
                    catch
                    {
                        //nothing to do, this is just an attempt
                    }
                }

                // Still empty means no file matched, so a fixed notice takes the place of the
                // list.
                if (telrevexParams.command1 == "")
                {
                    telrevexParams.command1 += "Aucune demande de publication trouvée sur le serveur\r\n";
                }
                telrevexParams.command1 += "\r\n";
                string pathName = v.BraraLinDir + "\\prive\\dotnet\\TELREVEXSchedulerScanner\\adPublish.txt";
                if (File.Exists(pathName))
                {
                    using (StreamReader streamReader = new StreamReader(pathName, Encoding.UTF8))
                    {
                        String details = streamReader.ReadToEnd();
                        streamReader.Close();
                        streamReader.Dispose();
                        // An existing but empty log gets its own message. This keeps the missing,
                        // empty and filled cases apart in the report.
                        if (details != "")
                        {
                            telrevexParams.command1 += "Dernier Log de publication:\r\n";
                            telrevexParams.command1 += details;
                            telrevexParams.command1 += "\r\n";
                        }
                        else
                        {
                            telrevexParams.command1 += "Le log de publication sur le serveur est vide\r\n";
                        }
                    }
                }
                else
                {
                    telrevexParams.command1 += "Aucun log de publication sur le serveur\r\n";
                }
            }
            catch (Exception e)
            {
                // The report text built so far is discarded.
                telrevexParams.command1 = "Error";
                AjouteDebug("createVisioscreenVitrineRegletteTransforme( Exception error:" + e.Message);
            }
            AjouteDebug("AdPublishLogs telrevexParams.command1=" + telrevexParams.command1);
            return telrevexParams;
        }

        /// <summary>
        /// Dispatches on var1. Value 1 goes to map-box registration and 2 to
        /// cFOCloud_SauveFichierDansMisc, and their results are returned as they are, including
        /// null. Any other value, or an exception thrown by a handler, ends with command1 set to
        /// "error".
        /// </summary>
        async private Task<TVTAwesomiumParams> commandFromOtherCloud(myViewBag v, TVTAwesomiumParams telrevexParams)
        {
            try
            {
                // With no params there is nothing to put an error in, so null is returned instead
                // of reaching the final assignment.
                if (telrevexParams == null)
                    return null;
                switch (telrevexParams.var1)
                {
                    case 1:
                        return await cFOCloud_EnregMapBox(v, telrevexParams);

                    case 2:
                        return await cFOCloud_SauveFichierDansMisc(v, telrevexParams);
                }

            }
            catch (Exception e)
            {
                AjouteDebug("commandFromOtherCloud Exception error:" + e.Message);
            }
            // Reached for unknown var1 values and after a caught exception.
            telrevexParams.command1 = "error";
            return telrevexParams;
        }

        /// <summary>
        /// Rewrites the XMLChanges of a TVTXML for reglette r and returns the same object. A change
        /// whose uniqueID is in refAnimPos gets the current thumbnail's position, URL and id, or is
        /// marked deleted once thumbnails run out. A change with uniqueID addAds gets the head's
        /// background media, or is removed when there is none. Exceptions are logged and the partly
        /// rewritten object is returned.
        /// </summary>
        private TVTXML createVisioscreenVitrineRegletteTransforme(myViewBag v, TVTXML telrevexXML, Reglette r, RegletteHead regletteHead)
        {
            try
            {
                //add thumb
                List<RegletteThumb> thumbs = null;
                // nbThumb is the thumbnail count and numthumb the 1-based index of the thumbnail
                // being applied. Both stay 0 when r has none, which makes every availability test
                // below fail.
                int nbThumb = 0;
                int numthumb = 0;
                // Lookup tables indexed by a thumbnail's thumbId. They supply dx when r.type is
                // "5" (five entries) or "4" (four entries).
                List<int> typeOfPosTh = new List<int> { 0, 610, 1220, 1830, 2438 };
                List<int> typeOfPosTh4 = new List<int> { 0, 812, 1624, 2438 };
                // numanim counts matched changes and is also the start index of the refAnimPos
                // search, so each match narrows which entries can match later.
                int numanim = 0;
                List<int> refAnimPos = new List<int> { 100006, 100094, 100054, 100002, 100003 };
                const int addAds = 100037;


                // A null reglette leaves the XML untouched.
                if (r == null) return telrevexXML;
                if (r.thumb == null || r.thumb.Count() == 0)
                {
                }
                else
                {
                    // Counting starts at 1, so thumbs[numthumb - 1] is the current thumbnail.
                    numthumb = 1;
                    nbThumb = r.thumb.Count();
                    thumbs = r.thumb.ToList();
                }

                //add animation
                if (telrevexXML.XMLChanges != null && telrevexXML.XMLChanges.Count > 0)
                {
                    // Holds the index plus one of an addAds change to drop, so 0 means none. The
                    // removal waits until after the loop so that indices stay valid during
                    // iteration.
                    int mustRemoveAnim = 0;
                    for (int i = 0; i < telrevexXML.XMLChanges.Count; i++)
                    {
                        // nn counts thumbnail-consuming operations within this change. Every third
                        // one advances numthumb, and nn starts again at 0 for each change.
                        int nn = 0;
                        QuaviZo.sources.TVTXMLXMLChange xc = telrevexXML.XMLChanges[i];
                        if (xc.Items != null && xc.Items.Count() > 0)
                        {
                            // Items and ItemsElementName are parallel: element j names what value
                            // j is. They are copied to lists so entries can be removed, and the
                            // arrays are rebuilt from the lists at the end.
                            List<string> itl = xc.Items.ToList();
                            List<ItemsChoiceType> itcl = xc.ItemsElementName.ToList();
                            // A length mismatch is only logged. If the names list is shorter,
                            // itcl[j] below throws and the outer catch ends the whole
                            // transformation.
                            if (itl.Count != itcl.Count)
                            {
                                //probleme
                                AjouteDebug("!!!!! itl=" + SerializeObject(itl));
                                AjouteDebug("???? itcl=" + SerializeObject(itcl));
                            }
                            bool isDeleted = false;
                            bool isRefAnim = false;
                            bool isAddAds = false;
                            int uniqueId = 0;

                            for (int j = 0; j < itl.Count; j++)
                            {
                                ItemsChoiceType ict = itcl[j];
                                if (ict == ItemsChoiceType.uniqueID)
                                {
                                    // int.Parse throws on a non-numeric value, which also ends the
                                    // transformation through the outer catch.
                                    uniqueId = int.Parse(itl[j]);
                                    // Example: after two earlier matches numanim is 2, so only
                                    // refAnimPos[2] to refAnimPos[4] are compared. A later change
                                    // carrying the value of refAnimPos[0] is then not treated as a
                                    // match.
                                    for (int k = numanim; k < refAnimPos.Count; k++)
                                    {
                                        if (uniqueId == refAnimPos[k])
                                        {
                                            isRefAnim = true;
                                            break;
                                        }
                                    }
                                    if (uniqueId == addAds)
                                    {
                                        isAddAds = true;
                                    }
                                }
                            }
                            if (isRefAnim)
                            {
                                // posT, vUrl and vId are taken once from the current thumbnail
                                // before the mapping loop. They stay fixed for this whole change
                                // even if numthumb advances during the loop.
                                numanim++;
                                int posT = 0;
                                string vUrl = "";
                                int vId = 0;
                                // This availability test is used throughout: there is at least one
                                // thumbnail and numthumb is not past the last. Example: with two
                                // thumbnails, numthumb 3 means they are used up.
                                if (nbThumb > 0 && numthumb <= nbThumb)
                                {
                                    vUrl = thumbs[numthumb - 1].name;
                                    vId = thumbs[numthumb - 1].id;
                                    // The position source depends on r.type: a table lookup by
                                    // thumbId for "5" and "4", otherwise the thumbnail's own pos.
                                    // A thumbId outside the table leaves posT at 0.
                                    if (r.type == "5") //video bottom
                                    {
                                        int yy = thumbs[numthumb - 1].thumbId;
                                        if (yy >= 0 && yy < 5)
                                        {
                                            posT = typeOfPosTh[yy];
                                        }
                                    }
                                    else
                                    {
                                        if (r.type == "4") //268x448
                                        {
                                            int yy = thumbs[numthumb - 1].thumbId;
                                            if (yy >= 0 && yy < 4)
                                            {
                                                posT = typeOfPosTh4[yy];
                                            }
                                        }
                                        else
                                        {
                                            posT = thumbs[numthumb - 1].pos;
                                        }
                                    }
                                }
                                //map !
                                for (int j = itl.Count - 1; j >= 0; j--)
                                {
                                    // The walk runs backwards so that RemoveAt only shifts entries
                                    // already visited. Each element kind is tested on the cached
                                    // ict, so a removal at j does not change which branch runs.
                                    ItemsChoiceType ict = itcl[j];
                                    if (ict == ItemsChoiceType.isDeleted)
                                    {
                                        // With a thumbnail available the isDeleted element is
                                        // removed and counted. Without one, its value is set to
                                        // "true".
                                        isDeleted = true;
                                        if (nbThumb > 0 && numthumb <= nbThumb)
                                        {
                                            //enleve!!!!
                                            itl.RemoveAt(j);
                                            itcl.RemoveAt(j);
                                            nn++;
                                            // The third counted operation of this change moves to
                                            // the next thumbnail. Example: a change with dx,
                                            // addMediaObjectbase64 and isDeleted counts three, so
                                            // the next matched change uses thumbnail numthumb + 1.
                                            if (nn >= 3)
                                            {
                                                numthumb++;
                                                nn = 0;
                                            }
                                        }
                                        else
                                        {
                                            itl[j] = "true"; //remplacer par true
                                        }
                                    }
                                    if (ict == ItemsChoiceType.dx)
                                    {
                                        if (nbThumb > 0 && numthumb <= nbThumb)
                                        {
                                            // dx receives the position chosen above, as text.
                                            itl[j] = posT.ToString();
                                            nn++;
                                            if (nn >= 3)
                                            {
                                                numthumb++;
                                                nn = 0;
                                            }
                                        }
                                    }
                                    if (ict == ItemsChoiceType.addMediaObjectbase64)
                                    {
                                        if (nbThumb > 0 && numthumb <= nbThumb)
                                        {
                                            // The value is base64 of UTF-8 XML for
                                            // TELREVEXAdditionalMedias. It is decoded, its dx,
                                            // mediaURL and mediaId are replaced, and it is
                                            // re-encoded the same way. An empty value is left as
                                            // it is but still counts toward nn.
                                            string test1 = itl[j];
                                            if (test1 != "")
                                            {
                                                // Invalid base64 or XML throws here, and the outer
                                                // catch ends the transformation.
                                                byte[] data1 = System.Convert.FromBase64String(test1);
                                                test1 = System.Text.Encoding.UTF8.GetString(data1);

                                                // Create a stream from the XML
                                                MemoryStream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(test1));

                                                // Create an instance of XmlSerializer
                                                XmlSerializer serializer = new XmlSerializer(typeof(TELREVEXAdditionalMedias));

                                                // Deserialize the data into a new object of type 'TELREVEXAdditionalMedias'
                                                TELREVEXAdditionalMedias data = (TELREVEXAdditionalMedias)serializer.Deserialize(stream);
                                                if (data == null)
                                                {
                                                    AjouteDebug("createVisioscreenVitrineRegletteTransforme TELREVEXAdditionalMedias=null!!");
                                                }
                                                else
                                                {
                                                    data.dx = posT.ToString();
                                                    data.mediaURL = vUrl;
                                                    data.mediaId = vId.ToString();
                                                    test1 = SerializeObject(data);
                                                    // The serializer output starts with an XML
                                                    // declaration and a root tag that carries namespace
                                                    // attributes. Everything up to the second '>' is cut
                                                    // and replaced by a bare root tag. For example,
                                                    // "<?xml ...?><TELREVEXAdditionalMedias
                                                    // xmlns:xsi=...>x" becomes
                                                    // "<TELREVEXAdditionalMedias>x".
                                                    int ii = test1.IndexOf('>', 0);
                                                    if (ii != -1)
                                                    {
                                                        if (test1.StartsWith("<?xml"))
                                                        {
                                                            ii = test1.IndexOf('>', ii + 1);
                                                        }
                                                    }
                                                    // Without a declaration only the first tag is cut,
                                                    // so the root element is replaced in either case. If
                                                    // no '>' is found, the text is kept whole.
                                                    if (ii != -1)
                                                    {
                                                        test1 = "<TELREVEXAdditionalMedias>" + test1.Substring(ii + 1);
                                                    }
                                                    byte[] toEncodeDataXml = System.Text.Encoding.UTF8.GetBytes(test1);
                                                    itl[j] = System.Convert.ToBase64String(toEncodeDataXml);
                                                }
                                            }
                                            nn++;
                                            if (nn >= 3)
                                            {
                                                numthumb++;
                                                nn = 0;
                                            }
                                        }
                                    }
                                    // In a matched change, isisDeleted elements are always removed
                                    // and do not count toward nn.
                                    if (ict == ItemsChoiceType.isisDeleted)
                                    {
                                        itl.RemoveAt(j);
                                        itcl.RemoveAt(j);
                                    }
                                }
                                // No isDeleted element was found. With a thumbnail still available
                                // this counts as one operation. Otherwise an isDeleted element
                                // with "true" is appended, which matches what the branch above
                                // does once thumbnails run out.
                                if (!isDeleted)
                                {
                                    if (nbThumb > 0 && numthumb <= nbThumb)
                                    {
                                        nn++;
                                        if (nn >= 3)
                                        {
                                            numthumb++;
                                            nn = 0;
                                        }
                                    }
                                    else
                                    {
                                        itl.Add("true"); //remplacer par true
                                        itcl.Add(ItemsChoiceType.isDeleted);
                                    }
                                }
                            }
                            // Background media from regletteHead replaces this change's media.
                            // Without a background URL the change is scheduled for removal
                            // instead. A null regletteHead throws here and is caught by the outer
                            // handler.
                            if (isAddAds)
                            {
                                string backgroundImageUrl = "";
                                int backgroundImageId = 0;
                                bool replaceImageBackground = false;
                                if (regletteHead.backgroundMediaUrl != null && regletteHead.backgroundMediaUrl != "")
                                {
                                    backgroundImageUrl = regletteHead.backgroundMediaUrl;
                                    backgroundImageId = regletteHead.backgroundMediaId;
                                    replaceImageBackground = true;
                                    //map !
                                    for (int j = itl.Count - 1; j >= 0; j--)
                                    {
                                        ItemsChoiceType ict = itcl[j];
                                        if (ict == ItemsChoiceType.isDeleted)
                                        {
                                            // isDeleted elements are removed here, which does not
                                            // depend on thumbnails or nn.
                                            isDeleted = true;
                                            if (replaceImageBackground)
                                            {
                                                //enleve!!!!
                                                itl.RemoveAt(j);
                                                itcl.RemoveAt(j);
                                            }
                                            else
                                            {
                                                itl[j] = "true"; //remplacer par true
                                            }
                                        }
                                        if (ict == ItemsChoiceType.addMediaObjectbase64)
                                        {
                                            string test1 = itl[j];
                                            if (test1 != "")
                                            {
                                                byte[] data1 = System.Convert.FromBase64String(test1);
                                                test1 = System.Text.Encoding.UTF8.GetString(data1);

                                                // Create a stream from the XML
                                                MemoryStream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(test1));

                                                // Create an instance of XmlSerializer
                                                XmlSerializer serializer = new XmlSerializer(typeof(TELREVEXAdditionalMedias));

                                                // Deserialize the data into a new object of type 'TELREVEXAdditionalMedias'
                                                TELREVEXAdditionalMedias data = (TELREVEXAdditionalMedias)serializer.Deserialize(stream);
                                                if (data == null)
                                                {
                                                    AjouteDebug("createVisioscreenVitrineRegletteTransforme TELREVEXAdditionalMedias=null!!");
                                                }
                                                else
                                                {
                                                    // Only the URL and id are replaced. Unlike the
                                                    // thumbnail branch, dx keeps its received value.
                                                    data.mediaURL = backgroundImageUrl;
                                                    data.mediaId = backgroundImageId.ToString();
                                                    test1 = SerializeObject(data);
                                                    int ii = test1.IndexOf('>', 0);
                                                    if (ii != -1)
                                                    {
                                                        if (test1.StartsWith("<?xml"))
                                                        {
                                                            ii = test1.IndexOf('>', ii + 1);
                                                        }
                                                    }
                                                    if (ii != -1)
                                                    {
                                                        test1 = "<TELREVEXAdditionalMedias>" + test1.Substring(ii + 1);
                                                    }
                                                    byte[] toEncodeDataXml = System.Text.Encoding.UTF8.GetBytes(test1);
                                                    itl[j] = System.Convert.ToBase64String(toEncodeDataXml);
                                                }
                                            }
                                        }
                                        // isisDeleted elements are removed, as in the thumbnail
                                        // branch.
                                        if (ict == ItemsChoiceType.isisDeleted)
                                        {
                                            itl.RemoveAt(j);
                                            itcl.RemoveAt(j);
                                        }
                                    }
                                    if (!isDeleted)
                                    {
                                        if (replaceImageBackground)
                                        {
                                        }
                                        else
                                        {
                                            itl.Add("true"); //remplacer par true
                                            itcl.Add(ItemsChoiceType.isDeleted);
                                        }
                                    }
                                }
                                else
                                {
                                    AjouteDebug($"mustRemoveAnim: {i}");
                                    // Stored as i + 1. A later addAds change without a background
                                    // overwrites it, so only the last such change is removed.
                                    mustRemoveAnim = i + 1;
                                }
                            }
                            // Written back for every change that had items, whether or not it was
                            // modified.
                            telrevexXML.XMLChanges[i].Items = itl.ToArray();
                            telrevexXML.XMLChanges[i].ItemsElementName = itcl.ToArray();
                        }
                    }
                    if (mustRemoveAnim != 0)
                    {
                        // Runs after the loop, so removing the element does not shift entries
                        // still to be visited.
                        telrevexXML.XMLChanges.RemoveAt(mustRemoveAnim - 1);
                    }
                }
            }
            catch (Exception e)
            {
                AjouteDebug("createVisioscreenVitrineRegletteTransforme( Exception error:" + e.Message);
            }
            return telrevexXML;
        }

        /// <summary>
        /// Finds the row folder named from rowN and rowPos under playlistLevel. In that folder's
        /// child level it loads masterdb.xml and "etiquettes 2880x158.xml" from the Databases
        /// folder. The master database keeps its fields with no records, and the etiquettes
        /// database keeps only record 0 of each field. Returns null unless both were loaded.
        /// </summary>
        private ListMDBForReglette createVisioscreenVitrineRegletteClearMdb(myViewBag v, myXML res1, ScheduleLevels slSource, int playlistLevel, int rowN, int rowPos)
        {
            ListMDBForReglette lf = new ListMDBForReglette();
            try
            {

                // Example: rowN 2 and rowPos 1 give "Row3_Right". A rowPos other than 0 or 1
                // leaves "Row3" with no suffix.
                int n = rowN + 1;
                string refName = "Row" + n;
                if (rowPos == 0) refName += "_Left";
                if (rowPos == 1) refName += "_Right";

                List<MediaItems> jt1 = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTELREVEXHelper.TVT.myCompanyID, playlistLevel, null, "", false, "");
                if (jt1 != null && jt1.Count > 0)
                {
                    for (int k = 0; k < jt1.Count; k++)
                    {
                        // Names are compared case-insensitively. Only the first matching folder is
                        // used because of the break after it.
                        if (jt1[k].name.ToLower() == refName.ToLower())
                        {
                            //browse to find the databases
                            int compteur = jt1[k].compteur;
                            //browse
                            List<MediaItems> jt2 = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTELREVEXHelper.TVT.myCompanyID, compteur, null, "", false, "");
                            if (jt2 != null && jt2.Count > 0)
                            {
                                for (int k2 = 0; k2 < jt2.Count; k2++)
                                {
                                    if (jt2[k2].name.ToLower() == "masterdb.xml")
                                    {
                                        // The database path is MediasDir\misc\Databases\ plus the
                                        // item's full name, with trailing backslashes trimmed.
                                        string dbName2 = getFullMediaItemName1(v, jt2[k2].compteur, "");
                                        string dbName1 = v.MediasDir + "\\misc\\Databases\\" + dbName2;
                                        dbName1 = dbName1.TrimEnd(new char[] { '\\' });
                                        myXML et = new myXML();
                                        et = et.loadMyXML(dbName1);
                                        // Fewer than two fields counts as a failed load.
                                        // lf.masterDb then stays null and the method returns null.
                                        if (et == null || et.fields == null || et.fields.Count < 2)
                                        {
                                            AjouteDebug("createVisioscreenVitrineRegletteMdb cannot load " + dbName1);
                                        }
                                        else
                                        {
                                            // All records are cleared so the caller can append
                                            // rows from scratch. The field objects themselves are
                                            // kept.
                                            for (int jj = 0; jj < et.fields.Count; jj++)
                                            {
                                                et.fields[jj].records = new List<myRecord>();
                                            }
                                            lf.masterDbName = dbName1;//created in your path, accessible from scanner
                                            lf.masterDb = et;
                                            // regletteDbId is set by both matches, so the id of
                                            // whichever item comes later in jt2 is kept.
                                            lf.regletteDbId = jt2[k2].compteur;
                                        }
                                    }
                                    if (jt2[k2].name.ToLower() == "etiquettes 2880x158.xml")
                                    {
                                        int compteur1 = jt2[k2].compteur;
                                        string dbName2 = getFullMediaItemName1(v, compteur1, "");
                                        string dbName1 = v.MediasDir + "\\misc\\Databases\\" + dbName2;
                                        dbName1 = dbName1.TrimEnd(new char[] { '\\' });
                                        myXML et = new myXML();
                                        et = et.loadMyXML(dbName1);
                                        if (et == null || et.fields == null || et.fields.Count < 2)
                                        {
                                            AjouteDebug("createVisioscreenVitrineReglette cannot load " + dbName1);
                                        }
                                        else
                                        {
                                            // Record 0 is kept as a header. A field with no
                                            // records makes records[0] throw; the catch below logs
                                            // it and the method returns null.
                                            for (int i = 0; i < et.fields.Count; i++)
                                            {
                                                List<myRecord> firstRecord = new List<myRecord>();
                                                firstRecord.Add(et.fields[i].records[0]); //contains field name!!!
                                                et.fields[i].records = firstRecord;
                                            }
                                            lf.regletteDb = et;
                                            lf.regletteDbName = dbName1;//created in your path, accessible from scanner
                                            lf.regletteDbId = jt2[k2].compteur;
                                        }
                                    }
                                }
                            }
                            // Stops after the first matching row folder, even if a database was
                            // not found in it.
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AjouteDebug("createVisioscreenVitrineRegletteMdb Exception error:" + e.Message);
            }
            // Both databases are required, and a partial result is discarded.
            if (lf.regletteDb == null || lf.masterDb == null) return null;
            return lf;
        }

        /// <summary>
        /// Appends one row to lf.masterDb and one to lf.regletteDb for the element at
        /// posElementMasterDb of res1. It then rewrites the new etiquettes row's base64 TVTXML
        /// through createVisioscreenVitrineRegletteTransforme. Columns are filled by position, so
        /// the order of the assignments must match the field order of both databases. Exceptions
        /// are logged and leave the rows as far as they were built.
        /// </summary>
        private void createVisioscreenVitrineReglette(myViewBag v, myXML res1, ScheduleLevels slSource, int playlistLevel, int rowN, int rowPos, Reglette r, RegletteHead regletteHead, int posElementMasterDb, int numElementReglette, ListMDBForReglette lf, int databaseId)
        {
            try
            {
                int n = rowN + 1;
                string refName = "Row" + n;
                if (rowPos == 0) refName += "_Left";
                if (rowPos == 1) refName += "_Right";

                r.rowPos = rowPos; //keep it here for the post regulettes function
                AjouteDebug("createVisioscreenVitrineReglette name=" + refName + " sLevel=" + slSource.compteur + " playlistLevel=" + playlistLevel + " rowN=" + rowN + " rowPos=" + rowPos);

                //MasterDb
                int j = 0;
                // lf.masterDb is changed in place, so the caller's ListMDBForReglette holds the
                // new row. A null masterDb throws here and ends the method through the catch.
                myXML myx = lf.masterDb;
                myx.var4 = databaseId.ToString();
                myx.var5 = res1.var5;
                //record here
                myRecord rec = new myRecord();
                // posElementMasterDb is 0-based; numElementReglette is the caller's 1-based label
                // count, which is also the new row's index in the label database (row 0 is the
                // name row). Stored ids add one.
                int numEl = posElementMasterDb + 1; //start to one
                // Each field is a column holding one record per row, so adding one record to every
                // field forms a row. A new myRecord is created each time because the lists keep
                // references to it.
                rec.val = numEl.ToString();
                myx.fields[j++].records.Add(rec);

                rec = new myRecord();
                rec.val = "etiquettes 2880x158";
                myx.fields[j++].records.Add(rec);

                rec = new myRecord();
                // Example: numElementReglette 3 gives 4, which is written here and as the first
                // two values of the etiquettes row.
                int nEtiquette = numElementReglette + 1; //start to one
                AjouteDebug("createVisioscreenVitrineReglette idRegelette=" + nEtiquette);
                rec.val = nEtiquette.ToString();
                myx.fields[j++].records.Add(rec);

                rec = new myRecord();
                rec.val = "designs\\EVAL\\Nouveaux_Modeles\\modele_2880_158.emi";
                myx.fields[j++].records.Add(rec);

                rec = new myRecord();
                rec.val = numEl.ToString();
                myx.fields[j++].records.Add(rec);

                rec = new myRecord();
                // Fields 5 to 8 and 11 of res1 are read at posElementMasterDb. An index beyond
                // their record lists throws and stops the row part-way, leaving earlier fields one
                // record longer than later ones.
                rec.val = res1.fields[5].records[posElementMasterDb].val;
                myx.fields[j++].records.Add(rec);

                rec = new myRecord();
                rec.val = res1.fields[6].records[posElementMasterDb].val;
                myx.fields[j++].records.Add(rec);

                rec = new myRecord();
                rec.val = res1.fields[7].records[posElementMasterDb].val;
                myx.fields[j++].records.Add(rec);

                rec = new myRecord();
                rec.val = res1.fields[8].records[posElementMasterDb].val;
                myx.fields[j++].records.Add(rec);

                rec = new myRecord();
                rec.val = "TELREVEXCloud:/Medias/misc/Databases/GD/_DEV/ePLV_2880x158_DoNotDelete/temp/masterDb/id_1.jpg";
                myx.fields[j++].records.Add(rec);

                rec = new myRecord();
                rec.val = "Réglette";
                myx.fields[j++].records.Add(rec);

                rec = new myRecord();
                rec.val = res1.fields[11].records[posElementMasterDb].val;
                myx.fields[j++].records.Add(rec);

                rec = new myRecord();
                rec.val = "";
                myx.fields[j++].records.Add(rec);

                rec = new myRecord();
                rec.val = "";
                myx.fields[j++].records.Add(rec);

                rec = new myRecord();
                rec.val = "";
                myx.fields[j++].records.Add(rec);

                // Master fields beyond the fifteen filled above each get an empty record, so every
                // column keeps the same length. A master database with fewer than fifteen fields
                // throws before this point.
                while (j < myx.fields.Count)
                {
                    rec = new myRecord();
                    myx.fields[j++].records.Add(rec);
                }

                //ReglettesDb
                j = 0;
                // The etiquettes row fills nine fields by position, with no padding for any
                // further fields. A database with fewer than nine fields throws here.
                myx = lf.regletteDb;
                rec = new myRecord();
                rec.val = nEtiquette.ToString();
                myx.fields[j++].records.Add(rec); //0


                rec = new myRecord();
                rec.val = nEtiquette.ToString();
                myx.fields[j++].records.Add(rec); //1

                rec = new myRecord();
                rec.val = "";
                myx.fields[j++].records.Add(rec); //2

                rec = new myRecord();
                rec.val = myx.fields[j].records[0].val; //contains the field name!!!
                myx.fields[j++].records.Add(rec); //3

                rec = new myRecord();
                rec.val = "";
                myx.fields[j++].records.Add(rec); //4

                rec = new myRecord();
                rec.val = "";
                myx.fields[j++].records.Add(rec); //5

                rec = new myRecord();
                rec.val = "";
                myx.fields[j++].records.Add(rec); //6

                rec = new myRecord();
                rec.val = "true";
                myx.fields[j++].records.Add(rec); //7 Actif

                rec = new myRecord();
                rec.val = "Once upon a time";
                myx.fields[j++].records.Add(rec); //8

                // The row at numElementReglette must exist in field 0. When that index is the row
                // just appended, field 3 there holds the record-0 copy made above, which is read
                // as base64 UTF-8 XML of a TVTXML.
                if (myx.fields[0].records != null && myx.fields[0].records.Count > numElementReglette)
                {
                    string test1 = myx.fields[3].records[numElementReglette].val;
                    AjouteDebug("createVisioscreenVitrineReglette bien ici");
                    // Failures in decoding, deserializing or re-encoding are caught here. The
                    // appended rows stay, and field 3 keeps its copied value.
                    try
                    {
                        if (test1 != "")
                        {
                            byte[] data1 = System.Convert.FromBase64String(test1);
                            test1 = System.Text.Encoding.UTF8.GetString(data1);
                            AjouteDebug("createVisioscreenVitrineReglette base641 = " + test1);

                            // Create a stream from the XML
                            MemoryStream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(test1));

                            // Create an instance of XmlSerializer
                            XmlSerializer serializer = new XmlSerializer(typeof(TVTXML));

                            // Deserialize the data into a new object of type 'TVTXML'
                            TVTXML data = (TVTXML)serializer.Deserialize(stream);

                            if (data == null)
                            {
                                AjouteDebug("createVisioscreenVitrineReglette TVTXML=null!!");
                            }
                            else
                            {
                                // The transformed TVTXML is serialized, its header is cut, and it
                                // is re-encoded as base64 to replace the stored value.
                                data = createVisioscreenVitrineRegletteTransforme(v, data, r, regletteHead);
                                test1 = SerializeObject(data);
                                // This strips the declaration and the namespace-bearing root tag,
                                // in the same way as for TELREVEXAdditionalMedias. The result is a
                                // bare "<TVTXML>" root.
                                int ii = test1.IndexOf('>', 0);
                                if (ii != -1)
                                {
                                    if (test1.StartsWith("<?xml"))
                                    {
                                        ii = test1.IndexOf('>', ii + 1);
                                    }
                                }
                                if (ii != -1)
                                {
                                    test1 = "<TVTXML>" + test1.Substring(ii + 1);
                                }
                                AjouteDebug("createVisioscreenVitrineReglette base642 = " + test1);
                                byte[] toEncodeDataXml = System.Text.Encoding.UTF8.GetBytes(test1);
                                myx.fields[3].records[numElementReglette].val = System.Convert.ToBase64String(toEncodeDataXml);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        AjouteDebug("createVisioscreenVitrineReglette TVTXML exception= " + e.Message);
                    }
                }
                else
                {
                    // Field 0 is shorter than expected. Only the count is logged, and field 3
                    // keeps the copied value.
                    AjouteDebug("createVisioscreenVitrineReglette count=" + myx.fields[0].records.Count);
                }
            }
            catch (Exception e)
            {
                AjouteDebug("createVisioscreenVitrineReglette Exception error:" + e.Message);
            }
        }
    }
}
