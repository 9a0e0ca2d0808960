using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    /// <summary>The social-feed pages of MediasDir\misc\FacebookParams.xml.</summary>
    public class FacebookParams
    {
        public List<FacebookElt> Elts = new List<FacebookElt>();
        public DateTime lastDone = new DateTime(1900, 1, 1);

        /// <summary>The file's pages, null when it is missing or unreadable.</summary>
        public FacebookParams load(string filename)
        {
            return xmlFile.load<FacebookParams>(filename);
        }

        public bool write(string filename)
        {
            return xmlFile.write(filename, this);
        }
    }

    /// <summary>One page of a feed (Facebook, Instagram or Yammer) and the state of its last refresh.</summary>
    public class FacebookElt
    {
        public string pageId = "";
        public string pageTitle = "";
        public string token = "";
        public DateTime tokenDate = new DateTime(1900, 1, 1);
        public DateTime lastDone = new DateTime(1900, 1, 1);
        public int maxItems;
        public string userEMail = "";
        public bool instagram;
        public bool yammer;
        public string yammerClientId = "";
        public string yammerCommunity = "";
        public bool doNotUse;
        public string error = "";
        public int errorCode;
    }

    /// <summary>JSON error answer of the feed service.</summary>
    public class FacebookErrorHead
    {
        public FacebookError error;
    }

    public class FacebookError
    {
        public int code;
        public string message;
    }

    /// <summary>JSON answer of the Instagram media list.</summary>
    public class instagramHead
    {
        public List<instagramItem> data;
    }

    public class instagramItem
    {
        public string id;
        public string caption;
        public string media_type;
        public string media_url;
        public DateTime timestamp;
    }

    /// <summary>Weather of the towns a weather widget shows.</summary>
    public class TELREVEXMeteoClass
    {
        public List<TELREVEXMeteoTown> towns = new List<TELREVEXMeteoTown>();
    }

    public class TELREVEXMeteoTown
    {
        public string name = "";
        public int temp, FeelsLikeC, tempMinJ, tempMaxJ;
        public string img = "", imgJ = "";
        public string hourly = "", hourlyJ1 = "", hourlyJ2 = "";
    }

    /// <summary>Reads and writes the XML files of these classes.</summary>
    public static class xmlFile
    {
        public static T load<T>(string filename) where T : class
        {
            try
            {
                if (!File.Exists(filename)) return null;
                using (StreamReader sr = new StreamReader(filename, Encoding.UTF8))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(sr);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static bool write(string filename, object o)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(filename, false, Encoding.UTF8))
                {
                    new XmlSerializer(o.GetType()).Serialize(sw, o);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

namespace DorvoMex.Models
{
    /// <summary>Body of getFacebookDatas; it carries nothing the action reads.</summary>
    public class FacebookParamsAng
    {
    }

    /// <summary>The pictures already downloaded for a feed (picturesList.xml).</summary>
    public class seLogerPictures
    {
        public List<slFieldP> slFieldps = new List<slFieldP>();
        public int max;

        public seLogerPictures load(string filename)
        {
            return QuaviZo.sources.xmlFile.load<seLogerPictures>(filename);
        }

        public bool save(string filename)
        {
            return QuaviZo.sources.xmlFile.write(filename, this);
        }
    }

    /// <summary>State of one player, as the device service lists them.</summary>
    public class PlayerPCState
    {
        public int id;
        public int state;
    }

    /// <summary>A map image asked for (latitude, longitude, zoom × 100, resolution) and the clouds that asked.</summary>
    public class grMapBox
    {
        public string guid = "";
        public string latitude = "";
        public string longitude = "";
        public int zoom, resx, resy;
        public List<grMapBoxClouds> clouds = new List<grMapBoxClouds>();
    }

    public class grMapBoxClouds
    {
        public string name = "";
        public string imageGuid = "";
        public DateTime lastAsked;
    }

    /// <summary>The map images known (mapBoxEnregs.xml).</summary>
    public class grMapBoxHead
    {
        public List<grMapBox> boxes = new List<grMapBox>();
        [XmlIgnore]
        public bool modified;

        public grMapBoxHead load(string filename)
        {
            return QuaviZo.sources.xmlFile.load<grMapBoxHead>(filename);
        }

        public bool write(string filename)
        {
            return QuaviZo.sources.xmlFile.write(filename, this);
        }

        /// <summary>
        /// The known box for the same place, zoom and size, its clouds merged with mb's; else,
        /// when create, mb itself under a new guid. modified tells whether anything changed.
        /// </summary>
        public grMapBox chercheMaxBox(grMapBox mb, bool create)
        {
            foreach (grMapBox b in boxes)
            {
                if (b.latitude == mb.latitude && b.longitude == mb.longitude && b.zoom == mb.zoom && b.resx == mb.resx && b.resy == mb.resy)
                {
                    foreach (grMapBoxClouds c in mb.clouds)
                    {
                        grMapBoxClouds known = b.clouds.Find(x => x.name == c.name);
                        if (known == null) b.clouds.Add(c);
                        else
                        {
                            known.imageGuid = c.imageGuid;
                            known.lastAsked = c.lastAsked;
                        }
                    }
                    modified = true;
                    return b;
                }
            }
            if (!create) return null;
            mb.guid = Guid.NewGuid().ToString();
            boxes.Add(mb);
            modified = true;
            return mb;
        }
    }

    public class grMapBoxForJson
    {
        public string desc;
        public string guid;
        public double lat, lon, z;
        public int resx, resy;
    }

    public class grMapBoxForJsonHead
    {
        public List<grMapBoxForJson> towns = new List<grMapBoxForJson>();
    }

    /// <summary>
    /// The map service key and its daily call count, kept encrypted in a file: charge reads the
    /// file's text, chargeFromString the decrypted XML; sauveToString and sauve go back.
    /// </summary>
    public class mapboxKey
    {
        public string _maxboxKey = "";
        public int nbreCalls;
        public int maxCallsPerDay;
        public int refreshEvery;
        private string filename = "";

        public string charge(string file)
        {
            filename = file;
            try
            {
                return File.Exists(file) ? File.ReadAllText(file).Trim() : "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        public void chargeFromString(string xml)
        {
            try
            {
                mapboxKey k = (mapboxKey)new XmlSerializer(typeof(mapboxKey)).Deserialize(new StringReader(xml));
                _maxboxKey = k._maxboxKey;
                nbreCalls = k.nbreCalls;
                maxCallsPerDay = k.maxCallsPerDay;
                refreshEvery = k.refreshEvery;
            }
            catch (Exception)
            {
                _maxboxKey = "";
            }
        }

        public string sauveToString()
        {
            StringWriter sw = new StringWriter();
            new XmlSerializer(typeof(mapboxKey)).Serialize(sw, this);
            return sw.ToString();
        }

        public void sauve(string crypted)
        {
            try
            {
                File.WriteAllText(filename, crypted);
            }
            catch (Exception)
            {
            }
        }
    }
}
