/*
 * Holds an IPTV setup in memory and moves it to and from XML. The setup is kept as observable
 * collections of channels, radios, channel groups, genres, languages, locations, devices, tariffs,
 * groups and DRM entries, plus one ID counter per kind. load reads a UTF-8 file and passes the
 * text to loadFromString, which deserializes a new IPTVConfig and then links it: genre and DRM
 * display names on each channel, channel objects inside each channel group from their stored IDs,
 * channel groups inside each tariff, and the Kodi language list. save serializes this object with
 * saveToString, creates the parent folders and writes the file, while fabriqueM3u and
 * saveTVTIPTVConfigToString export an M3U playlist for one tariff or a reduced TVTIPTVConfig
 * document. Failures in the load, save and serialize methods are caught and stored in the error
 * field rather than thrown.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.IO;
using System.ComponentModel;

namespace QuaviZo.sources
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class IPTVConfig : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name; with no handler attached it does nothing.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// DRM entries; a channel points to one by storing its compteur in drm, and putDrm and
        /// saveTVTIPTVConfigToString resolve that number by a linear search here.
        /// </summary>
        public ObservableCollection<IPTVDRM> IPTVDRMS = new ObservableCollection<IPTVDRM>();
        /// <summary>
        /// Channels that channel groups reference by compteur in their channelIDs lists;
        /// putChannelsInGroup resolves those IDs against this collection.
        /// </summary>
        public ObservableCollection<IPTVChannel> IPTVChannels = new ObservableCollection<IPTVChannel>();
        /// <summary>
        /// Radios are exported by saveTVTIPTVConfigToString like channels but without any DRM
        /// fields.
        /// </summary>
        public ObservableCollection<IPTVChannel> IPTVRadios = new ObservableCollection<IPTVChannel>();
        /// <summary>
        /// Channel groups that tariffs reference by compteur in channelGroupIDs;
        /// putChannelGroupsInTariff adds the matching group objects to each tariff.
        /// </summary>
        public ObservableCollection<IPTVChannelGroup> IPTVChannelGroups = new ObservableCollection<IPTVChannelGroup>();
        /// <summary>
        /// Genres matched against a channel's category by compteur; the first entry also serves as
        /// the fallback genre in putGenre.
        /// </summary>
        public ObservableCollection<IPTVGenre> IPTVGenres = new ObservableCollection<IPTVGenre>();
        public ObservableCollection<IPTVLangue> IPTVLangues = new ObservableCollection<IPTVLangue>();
        public ObservableCollection<IPTVLocation> IPTVLocations = new ObservableCollection<IPTVLocation>();
        public ObservableCollection<IPTVDevice> IPTVDevices = new ObservableCollection<IPTVDevice>();
        public ObservableCollection<IPTVTariff> IPTVTariffs = new ObservableCollection<IPTVTariff>();
        public ObservableCollection<IPTVGroup> IPTVGroups = new ObservableCollection<IPTVGroup>();
        /// <summary>
        /// Welcome message parts, copied as-is into the TVT export and into copy().
        /// </summary>
        public string debutMessageBienvenue = "";
        public string finMessageBienvenue = "";
        /// <summary>
        /// Per-kind ID counters starting at 1; this class serializes and copies them but does not
        /// advance them.
        /// </summary>
        public int uniqueID = 1;
        public int uniqueIDGroup = 1;
        public int uniqueIDGroup1 = 1;
        public int uniqueIDGenre = 1;
        public int uniqueIDLangue = 1;
        public int uniqueIDLocation = 1;
        public int uniqueIDDevice = 1;
        public int uniqueIDTariff = 1;
        public int uniqueIDDrm = 1;
        /// <summary>
        /// XmlIgnore fields are left out of saveToString; after loadFromString they hold what the
        /// constructor and the linking steps set, so XMLTVChannels is null and IPTVClients is empty
        /// until assigned.
        /// </summary>
        [XmlIgnore] public List<IPTVCountry> IPTVCountrys = new List<IPTVCountry>();
        [XmlIgnore] public ObservableCollection<IPTVClient> IPTVClients = new ObservableCollection<IPTVClient>();
        /// <summary>
        /// Stays null until set from outside; getXMLTVChannel and getXMLId then find nothing and
        /// return null or "".
        /// </summary>
        [XmlIgnore] public List<XMLTVChannel> XMLTVChannels = null;
        /// <summary>
        /// Filled by putKodiLanguages, which appends, so a second call on the same object would add
        /// every language again.
        /// </summary>
        [XmlIgnore] public List<string> kodiLanguages = new List<string>();

        /// <summary>
        /// Holds the message of the last caught failure; no method here clears it on success, so a
        /// stale message can remain after a later call works.
        /// </summary>
        [XmlIgnore] public string error = "";

        /// <summary>
        /// XmlSerializer also runs this constructor when loading, so every deserialized instance
        /// starts with an empty country list.
        /// </summary>
        public IPTVConfig()
        {
            putCountrys();
        }

        /// <summary>
        /// Replaces IPTVCountrys with a new empty list; loadFromString calls it again when the
        /// deserialized list is empty.
        /// </summary>
        public void putCountrys()
        {
            IPTVCountrys = new List<IPTVCountry>();
            IPTVCountrys.Sort();
        }

        /// <summary>
        /// Encodes the string as UTF-8 bytes for the deserializer in loadFromString.
        /// </summary>
        public byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }


        /// <summary>
        /// Decodes the whole array from index 0; a null array throws on its Length.
        /// </summary>
        public string UTF8ByteArrayToString(byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            string constructedString = encoding.GetString(characters, 0, characters.Length); ;
            return (constructedString);
        }
        /// <summary>
        /// Creates the folder if it is missing; any exception is swallowed, so callers are not told
        /// when creation fails.
        /// </summary>
        public void TVTCreateDirectory(string dir)
        {

            try
            {
                // Determine whether the directory exists.
                if (!Directory.Exists(dir))
                {
                    // Directory.CreateDirectory also creates any missing parent folders.
                    DirectoryInfo di = Directory.CreateDirectory(dir);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates every folder on the path of a file name, treating backslash as the only
        /// separator and the last segment as the file, which is never created. The first segment, a
        /// drive such as C: or a \\server prefix, is used as the starting prefix s and is never
        /// created itself.
        /// </summary>
        public void creeTousDirectory(string filename)
        {
            try
            {
                string next = filename;
                int i;
                // For a UNC path the search starts after the two leading backslashes, so s becomes
                // the \\server part instead of an empty string.
                if (next.StartsWith(@"\\", StringComparison.OrdinalIgnoreCase))
                {
                    i = next.IndexOf('\\', 2);
                }
                else
                {
                    i = next.IndexOf('\\');
                }

                // A name with no backslash leaves i at -1, so Substring throws and the catch
                // records the message in error without creating anything.
                string s = next.Substring(0, i);
                next = next.Substring(i + 1);

                // For a UNC path this joins the share before any create. Example:
                // \\srv\share\d\f.xml first creates \\srv\share\d. For C:\a\b\f.xml the first
                // create is C:\a, then C:\a\b.
                if (i != -1 && filename.StartsWith(@"\\", StringComparison.OrdinalIgnoreCase))
                {
                    // The share name is appended to s without a create call, so the first folder
                    // created is the one below the share.
                    i = next.IndexOf('\\');
                    s = s + "\\" + next.Substring(0, i);
                    next = next.Substring(i + 1);
                    i = next.IndexOf('\\');
                }
                else i = next.IndexOf('\\');
                // Each pass appends one more segment to s and creates it; the loop ends once the
                // rest, the file name, holds no backslash.
                while (i != -1)
                {
                    s = s + "\\" + next.Substring(0, i);
                    next = next.Substring(i + 1);
                    TVTCreateDirectory(s);
                    i = next.IndexOf('\\');
                }
            }
            catch (Exception e)
            {
                // Only the message is kept; folders already created before the failure stay in
                // place.
                error = "error in creeTousDirectory1: " + e.Message;
            }
        }

        /// <summary>
        /// Splits a fixed comma-separated list of language names into kodiLanguages in their listed
        /// order; only commas split, so names with spaces or parentheses such as "English (US)"
        /// stay whole.
        /// </summary>
        public void putKodiLanguages()
        {
            string s, reste;
            reste = "Afrikaans,Albanian,Amharic,Arabic,Armenian,Azerbaijani,Basque,Belarusian,Bosnian,Bulgarian,Burmese,Catalan,Chinese (Simple),Chinese (Traditional),Croatian,Czech,Danish,Dutch,English,English (Australia),English (New Zealand),English (US),Esperanto,Estonian,Faroese,Finnish,French,French (Canada),Galician,German,Greek,Hebrew,Hindi (Devanagiri),Hungarian,Icelandic,Indonesian,Italian,Japanese,Korean,Latvian,Lithuanian,Macedonian,Malay,Malayalam,Maltese,Maori,Mongolian (Mongolia),Norwegian,Ossetic,Persian,Persian (Iran),Polish,Portuguese,Portuguese (Brazil),Romanian,Russian,Serbian,Serbian (Cyrillic),Sinhala,Slovak,Slovenian,Spanish,Spanish (Argentina),Spanish (Mexico),Swedish,Tajik,Tamil (India),Telugu,Thai,Turkish,Ukrainian,Uzbek,Vietnamese,Welsh";
            // Each pass takes the text before the next comma; the last name has no comma after it,
            // so it takes the rest and empties reste, which ends the loop.
            while (reste != "")
            {
                int i;
                i = reste.IndexOf(',');
                if (i != -1)
                {
                    s = reste.Substring(0, i);
                    reste = reste.Substring(i + 1);
                }
                else
                {
                    s = reste;
                    reste = "";
                }
                kodiLanguages.Add(s);
            }
        }

        /// <summary>
        /// Sets categoryC to the name of the genre whose compteur equals the channel's category.
        /// With genres numbered 1 and 2 and a category of 3, nothing matches and categoryC becomes
        /// the first genre's name. A null channel or an empty genre list leaves categoryC
        /// untouched.
        /// </summary>
        public void putGenre(IPTVChannel iptv)
        {
            if (iptv != null && IPTVGenres.Count > 0)
            {
                iptv.categoryC = "";
                for (int i = 0; i < IPTVGenres.Count; i++)
                {
                    if (iptv.category == IPTVGenres[i].compteur)
                    {
                        iptv.categoryC = IPTVGenres[i].name;
                        break;
                    }
                }
                // The fallback also applies when the matched genre's name is itself empty.
                if (iptv.categoryC == "")
                {
                    // put first genre
                    iptv.categoryC = IPTVGenres[0].name;
                }
            }
        }

        /// <summary>
        /// Sets drmC to the name of the DRM entry whose compteur equals the channel's drm, by the
        /// same steps as putGenre. A channel whose drm matches no entry still gets the first
        /// entry's name in drmC.
        /// </summary>
        public void putDrm(IPTVChannel iptv)
        {
            if (iptv != null && IPTVDRMS.Count > 0)
            {
                iptv.drmC = "";
                for (int i = 0; i < IPTVDRMS.Count; i++)
                {
                    if (iptv.drm == IPTVDRMS[i].compteur)
                    {
                        iptv.drmC = IPTVDRMS[i].name;
                        break;
                    }
                }
                if (iptv.drmC == "")
                {
                    // put first drm
                    iptv.drmC = IPTVDRMS[0].name;
                }
            }
        }

        /// <summary>
        /// Resolves each ID in channelIDs to the channel with that compteur and appends it to
        /// group.IPTVChannels in channelIDs order. IDs with no match are skipped: with IDs [5, 9]
        /// and only channel 9 present, one channel is added. The group's list is not cleared first,
        /// so a second call adds duplicates.
        /// </summary>
        public void putChannelsInGroup(IPTVChannelGroup group)
        {
            if (group.channelIDs.Count > 0 && IPTVChannels.Count > 0)
            {
                for (int i = 0; i < group.channelIDs.Count; i++)
                {
                    int compteur = group.channelIDs[i];
                    for (int j = 0; j < IPTVChannels.Count; j++)
                    {
                        if (IPTVChannels[j].compteur == compteur)
                        {
                            group.IPTVChannels.Add(IPTVChannels[j]);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the name of the first location whose compteur equals the argument. A missing ID
        /// 7 gives "Location ID: 7 not there...", while a missing 0 gives an empty string.
        /// </summary>
        public string getLocationName(int location)
        {
            if (IPTVLocations != null && IPTVLocations.Count > 0)
            {
                for (int i = 0; i < IPTVLocations.Count; i++)
                {
                    if (IPTVLocations[i].compteur == location)
                    {
                        return IPTVLocations[i].name;
                    }
                }
            }
            if (location != 0)
                return "Location ID: " + location + " not there...";
            else
                return "";
        }

        /// <summary>
        /// Same lookup as getLocationName over tariffs: a missing ID 4 gives "Tariff ID: 4 not
        /// there..." and a missing 0 gives "".
        /// </summary>
        public string getTariffName(int tariff)
        {
            if (IPTVTariffs != null && IPTVTariffs.Count > 0)
            {
                for (int i = 0; i < IPTVTariffs.Count; i++)
                {
                    if (IPTVTariffs[i].compteur == tariff)
                    {
                        return IPTVTariffs[i].name;
                    }
                }
            }
            if (tariff != 0)
                return "Tariff ID: " + tariff + " not there...";
            else
                return "";
        }

        /// <summary>
        /// Resolves the tariff's channelGroupIDs to group objects and appends them to the tariff's
        /// IPTVChannels collection, which holds channel groups; unknown IDs are skipped and
        /// existing entries are kept. Nothing is added when the tariff lists no IDs or the config
        /// has no channels.
        /// </summary>
        public void putChannelGroupsInTariff(IPTVTariff group)
        {
            if (group.channelGroupIDs.Count > 0 && IPTVChannels.Count > 0)
            {
                for (int i = 0; i < group.channelGroupIDs.Count; i++)
                {
                    int compteur = group.channelGroupIDs[i];
                    for (int j = 0; j < IPTVChannelGroups.Count; j++)
                    {
                        if (IPTVChannelGroups[j].compteur == compteur)
                        {
                            group.IPTVChannels.Add(IPTVChannelGroups[j]);
                            break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns the sid of the guide entry that lists this channel name, or "" when none does.
        /// </summary>
        public string getXMLId(string name)
        {
            XMLTVChannel channel = getXMLTVChannel(name);
            if (channel != null)
            {
                return channel.sid;
            }
            return "";
        }

        /// <summary>
        /// Each XMLTVChannel carries a list of channel names; the first entry, in list order,
        /// holding a name equal to the argument under ordinal case-insensitive comparison is
        /// returned. "News One" thus matches "news one". Returns null when the list is null, empty
        /// or has no match.
        /// </summary>
        public XMLTVChannel getXMLTVChannel(string name)
        {
            if (XMLTVChannels != null && XMLTVChannels.Count > 0)
            {
                for (int i = 0; i < XMLTVChannels.Count; i++)
                {
                    if (XMLTVChannels[i].channels.Count > 0)
                    {
                        for (int j = 0; j < XMLTVChannels[i].channels.Count; j++)
                        {
                            if (String.Compare(XMLTVChannels[i].channels[j], name, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                return XMLTVChannels[i];
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Flattens a tariff's channel groups into one list of entries named "n - channel name",
        /// numbering across groups in order. Groups A with channels x and y and B with z give "1 -
        /// x", "2 - y", "3 - z". A channel in two groups appears twice under different numbers. A
        /// null tariff or one without groups gives an empty list.
        /// </summary>
        public List<IPTVChannelList> refaitListeChannels(IPTVTariff curGroupe)
        {
            // remake channel list must be called at the beginning or after the modification of any list
            List<IPTVChannelList> mylist = new List<IPTVChannelList>();
            if (curGroupe != null && curGroupe.IPTVChannels != null && curGroupe.IPTVChannels.Count > 0)
            {
                int count = 1;
                for (int i = 0; i < curGroupe.IPTVChannels.Count; i++)
                {
                    IPTVChannelGroup plist = curGroupe.IPTVChannels[i];
                    if (plist.IPTVChannels != null && plist.IPTVChannels.Count > 0)
                    {
                        for (int j = 0; j < plist.IPTVChannels.Count; j++)
                        {
                            IPTVChannelList iptvList = new IPTVChannelList();
                            iptvList.name = count.ToString() + " - " + plist.IPTVChannels[j].name;
                            iptvList.iptv = plist.IPTVChannels[j];
                            mylist.Add(iptvList);
                            count++;
                        }
                    }
                }
            }
            // List.Sort uses IPTVChannelList's default ordering, so the final order comes from
            // that type's comparison, not from the numbers above.
            mylist.Sort();
            return mylist;

        }
        /// <summary>
        /// Builds M3U text for a tariff: an #EXTM3U header, then for each entry an #EXTINF line and
        /// its URL line, joined with "\n" only. A null tariff, or one that yields no channels,
        /// gives "" with no header.
        /// </summary>
        public string fabriqueM3u(IPTVTariff myTariff)
        {

            // This local hides the error field, so an exception here is not recorded on the object
            // and the caller gets only the text built before it.
            string error = "";

            string str = "";
            try
            {
                if (myTariff == null) return "";
                // put iptv list to temp list
                List<IPTVChannelList> mylist = refaitListeChannels(myTariff);

                if (mylist.Count > 0)
                {
                    str = "#EXTM3U\n";
                    for (int i = 0; i < mylist.Count; i++)
                    {
                        IPTVChannelList iptv = mylist[i];
                        // The title is the channel's own name, not the numbered list name; a
                        // channel with XMLId "n.1" and name News gets #EXTINF:-1
                        // tvg-id="n.1",News, and one with an empty XMLId gets no tvg-id attribute.
                        if (iptv.iptv.XMLId == "")
                            str += "#EXTINF:-1," + iptv.iptv.name + "\n" + iptv.iptv.url + "\n";
                        else
                            str += "#EXTINF:-1 tvg-id=\"" + iptv.iptv.XMLId + "\"," + iptv.iptv.name + "\n" + iptv.iptv.url + "\n";
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex.Message.ToString();
            }
            return str;
        }


        /// <summary>
        /// Builds a reduced TVTIPTVConfig holding the welcome messages, channels and radios with
        /// name, number, URI and logo, and the full DRM list, then serializes it as indented UTF-8
        /// XML. On failure the message goes to error and "" is returned.
        /// </summary>
        public string saveTVTIPTVConfigToString()
        {
            TVTIPTVConfig SRC = new TVTIPTVConfig();
            SRC.debutMessageBienvenue = debutMessageBienvenue;
            SRC.finMessageBienvenue = finMessageBienvenue;
            if (IPTVChannels.Count > 0)
            {
                for (int i = 0; i < IPTVChannels.Count; i++)
                {
                    TVTIPTVChannel cha = new TVTIPTVChannel();
                    cha.name = IPTVChannels[i].name;
                    cha.number = IPTVChannels[i].number;
                    cha.uri = IPTVChannels[i].url;
                    cha.logo = IPTVChannels[i].logo;
                    // A drm of 0 sets no DRM fields; a nonzero drm that matches no entry leaves
                    // them at TVTIPTVChannel's defaults.
                    if (IPTVChannels[i].drm != 0)
                    {
                        if (IPTVDRMS != null && IPTVDRMS.Count > 0)
                        {
                            for (int j = 0; j < IPTVDRMS.Count; j++)
                            {
                                if (IPTVDRMS[j].compteur == IPTVChannels[i].drm)
                                {
                                    cha.drmId = IPTVDRMS[j].compteur;
                                    cha.drmType = IPTVDRMS[j].type;
                                    cha.drmUrl = IPTVDRMS[j].url;
                                    break;
                                }
                            }
                        }
                    }
                    SRC.Channels.Add(cha);
                }
            }
            if (IPTVRadios.Count > 0)
            {
                for (int i = 0; i < IPTVRadios.Count; i++)
                {
                    TVTIPTVChannel cha = new TVTIPTVChannel();
                    cha.name = IPTVRadios[i].name;
                    cha.number = IPTVRadios[i].number;
                    cha.uri = IPTVRadios[i].url;
                    cha.logo = IPTVRadios[i].logo;
                    SRC.Radios.Add(cha);
                }
            }
            if (IPTVDRMS.Count > 0)
            {
                for (int i = 0; i < IPTVDRMS.Count; i++)
                {
                    TVTIPTVDRM drm = new TVTIPTVDRM();
                    drm.compteur = IPTVDRMS[i].compteur;
                    drm.name = IPTVDRMS[i].name;
                    drm.type = IPTVDRMS[i].type;
                    drm.url = IPTVDRMS[i].url;
                    SRC.DRMs.Add(drm);
                }
            }
            try
            {
                string xml = null;

                // The serializer writes into the memory stream through the XmlTextWriter, and the
                // stream's full content is then decoded back into a string.
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(typeof(TVTIPTVConfig));
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, SRC);
                // The cast returns the same MemoryStream the writer was built on; ToArray copies
                // its whole content whatever its position.
                memoryStream = (System.IO.MemoryStream)xmlTextWriter.BaseStream;
                xml = UTF8ByteArrayToString(memoryStream.ToArray());
                return xml;
            }
            catch (Exception e)
            {
                error = "IPTVConfig::saveToString fail to serialize error:" + e.Message;
            }
            return "";
        }

        /// <summary>
        /// Serializes this whole object with the same steps as saveTVTIPTVConfigToString; the
        /// public collections, messages and counters are written, while XmlIgnore fields are not.
        /// </summary>
        public string saveToString()
        {
            try
            {
                string xml = null;

                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(typeof(IPTVConfig));
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, this);
                memoryStream = (System.IO.MemoryStream)xmlTextWriter.BaseStream;
                xml = UTF8ByteArrayToString(memoryStream.ToArray());
                return xml;
            }
            catch (Exception e)
            {
                error = "IPTVConfig::saveToString fail to serialize error:" + e.Message;
            }
            return "";
        }

        /// <summary>
        /// Returns a new linked instance and leaves this one unchanged. Null or empty input gives
        /// null. Failures set error on this object, not on the result. If Deserialize throws, null
        /// is returned; if a later linking step throws, the partly linked cfg is returned.
        /// </summary>
        public IPTVConfig loadFromString(string s)
        {
            if (s == null || s == "") return null;
            IPTVConfig cfg = null;
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(IPTVConfig));
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                cfg = (IPTVConfig)xs.Deserialize(memoryStream);
                // The linking methods are called on cfg so that each lookup uses the deserialized
                // instance's own lists.
                if (cfg.IPTVChannels.Count > 0)
                {
                    for (int i = 0; i < cfg.IPTVChannels.Count; i++)
                    {
                        cfg.putGenre(cfg.IPTVChannels[i]);
                        cfg.putDrm(cfg.IPTVChannels[i]);
                    }
                }
                if (cfg.IPTVChannelGroups.Count > 0)
                {
                    for (int i = 0; i < cfg.IPTVChannelGroups.Count; i++)
                    {
                        cfg.putChannelsInGroup(cfg.IPTVChannelGroups[i]);
                    }
                }
                if (cfg.IPTVTariffs.Count > 0)
                {
                    for (int i = 0; i < cfg.IPTVTariffs.Count; i++)
                    {
                        cfg.putChannelGroupsInTariff(cfg.IPTVTariffs[i]);
                    }
                }
                if (cfg.IPTVCountrys.Count == 0)
                {
                    cfg.putCountrys();
                }
                // The constructor left kodiLanguages empty, so each load yields exactly one copy
                // of the list.
                cfg.putKodiLanguages();
            }
            catch (Exception e)
            {
                error = "IPTVConfi::loadFromString fail to deserialize error:" + e.Message;
            }
            return cfg;
        }


        /// <summary>
        /// Reads the whole file as UTF-8 and returns loadFromString's result; a read failure stores
        /// the file name and message in error and returns null.
        /// </summary>
        public IPTVConfig load(string filename)
        {
            try
            {

                StreamReader streamReader = new StreamReader(filename, System.Text.Encoding.UTF8);
                string text = streamReader.ReadToEnd();
                streamReader.Close();
                streamReader.Dispose();
                return loadFromString(text);
            }
            catch (Exception e)
            {
                error = "IPTVConfig fail to load " + filename + " error:" + e.Message;
            }
            return null;
        }

        /// <summary>
        /// Serializes first, then creates the parent folders, then writes, so the folders are made
        /// only once the XML text is ready.
        /// </summary>
        public void save(string filename)
        {
            try
            {
                // first, serialize this object to a string
                string xml = saveToString();

                // Must receive the full file path, since creeTousDirectory treats the last segment
                // as the file name and creates only the folders before it.
                creeTousDirectory(filename);

                // next, write the serialized string out as a file
                StreamWriter sw = System.IO.File.CreateText(filename);
                sw.Write(xml);
                sw.Close();
                sw.Dispose();

            }
            catch (Exception e)
            {
                error = "IPTVConfig fail to save " + filename + " error:" + e.Message;
            }
        }

        /// <summary>
        /// Compares the two configurations collection by collection using each element's own
        /// compare, in index order. Counts must match, so the same channels in a different order
        /// give false. Messages, counters and XmlIgnore fields are not compared, and ipc must not
        /// be null.
        /// </summary>
        public bool compare(IPTVConfig ipc)
        {
            if (ipc.IPTVChannels.Count != IPTVChannels.Count) return false;
            if (ipc.IPTVChannels.Count > 0)
            {
                for (int i = 0; i < ipc.IPTVChannels.Count; i++)
                {
                    if (!ipc.IPTVChannels[i].compare(IPTVChannels[i])) return false;
                }
            }
            if (ipc.IPTVRadios.Count != IPTVRadios.Count) return false;
            if (ipc.IPTVRadios.Count > 0)
            {
                for (int i = 0; i < ipc.IPTVRadios.Count; i++)
                {
                    if (!ipc.IPTVRadios[i].compare(IPTVRadios[i])) return false;
                }
            }
            if (ipc.IPTVChannelGroups.Count != IPTVChannelGroups.Count) return false;
            if (ipc.IPTVChannelGroups.Count > 0)
            {
                for (int i = 0; i < ipc.IPTVChannelGroups.Count; i++)
                {
                    if (!ipc.IPTVChannelGroups[i].compare(IPTVChannelGroups[i])) return false;
                }
            }
            if (ipc.IPTVGroups.Count != IPTVGroups.Count) return false;
            if (ipc.IPTVGroups.Count > 0)
            {
                for (int i = 0; i < ipc.IPTVGroups.Count; i++)
                {
                    if (!ipc.IPTVGroups[i].compare(IPTVGroups[i])) return false;
                }
            }
            if (ipc.IPTVGenres.Count != IPTVGenres.Count) return false;
            if (ipc.IPTVGenres.Count > 0)
            {
                for (int i = 0; i < ipc.IPTVGenres.Count; i++)
                {
                    if (!ipc.IPTVGenres[i].compare(IPTVGenres[i])) return false;
                }
            }
            if (ipc.IPTVLangues.Count != IPTVLangues.Count) return false;
            if (ipc.IPTVLangues.Count > 0)
            {
                for (int i = 0; i < ipc.IPTVLangues.Count; i++)
                {
                    if (!ipc.IPTVLangues[i].compare(IPTVLangues[i])) return false;
                }
            }
            if (ipc.IPTVLocations.Count != IPTVLocations.Count) return false;
            if (ipc.IPTVLocations.Count > 0)
            {
                for (int i = 0; i < ipc.IPTVLocations.Count; i++)
                {
                    if (!ipc.IPTVLocations[i].compare(IPTVLocations[i])) return false;
                }
            }
            if (ipc.IPTVDevices.Count != IPTVDevices.Count) return false;
            if (ipc.IPTVDevices.Count > 0)
            {
                for (int i = 0; i < ipc.IPTVDevices.Count; i++)
                {
                    if (!ipc.IPTVDevices[i].compare(IPTVDevices[i])) return false;
                }
            }
            if (ipc.IPTVTariffs.Count != IPTVTariffs.Count) return false;
            if (ipc.IPTVTariffs.Count > 0)
            {
                for (int i = 0; i < ipc.IPTVTariffs.Count; i++)
                {
                    if (!ipc.IPTVTariffs[i].compare(IPTVTariffs[i])) return false;
                }
            }
            if (ipc.IPTVDRMS.Count != IPTVDRMS.Count) return false;
            if (ipc.IPTVDRMS.Count > 0)
            {
                for (int i = 0; i < ipc.IPTVDRMS.Count; i++)
                {
                    if (!ipc.IPTVDRMS[i].compare(IPTVDRMS[i])) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns a new configuration holding element copies made by each type's copy method,
        /// except DRM entries, which are rebuilt here. XmlIgnore fields are not carried over: the
        /// copy starts with the constructor's empty lists and a null XMLTVChannels.
        /// </summary>
        public IPTVConfig copy()
        {
            IPTVConfig curConfig1 = new IPTVConfig();
            if (IPTVChannels.Count > 0)
            {
                for (int i = 0; i < IPTVChannels.Count; i++)
                {
                    curConfig1.IPTVChannels.Add(IPTVChannels[i].copy());
                }
            }
            if (IPTVRadios.Count > 0)
            {
                for (int i = 0; i < IPTVRadios.Count; i++)
                {
                    curConfig1.IPTVRadios.Add(IPTVRadios[i].copy());
                }
            }
            if (IPTVChannelGroups.Count > 0)
            {
                for (int i = 0; i < IPTVChannelGroups.Count; i++)
                {
                    curConfig1.IPTVChannelGroups.Add(IPTVChannelGroups[i].copy());
                }
            }
            if (IPTVGroups.Count > 0)
            {
                for (int i = 0; i < IPTVGroups.Count; i++)
                {
                    curConfig1.IPTVGroups.Add(IPTVGroups[i].copy());
                }
            }
            if (IPTVGenres.Count > 0)
            {
                for (int i = 0; i < IPTVGenres.Count; i++)
                {
                    curConfig1.IPTVGenres.Add(IPTVGenres[i].copy());
                }
            }
            if (IPTVLangues.Count > 0)
            {
                for (int i = 0; i < IPTVLangues.Count; i++)
                {
                    curConfig1.IPTVLangues.Add(IPTVLangues[i].copy());
                }
            }
            if (IPTVLocations.Count > 0)
            {
                for (int i = 0; i < IPTVLocations.Count; i++)
                {
                    curConfig1.IPTVLocations.Add(IPTVLocations[i].copy());
                }
            }
            if (IPTVDevices.Count > 0)
            {
                for (int i = 0; i < IPTVDevices.Count; i++)
                {
                    curConfig1.IPTVDevices.Add(IPTVDevices[i].copy());
                }
            }
            if (IPTVTariffs.Count > 0)
            {
                for (int i = 0; i < IPTVTariffs.Count; i++)
                {
                    curConfig1.IPTVTariffs.Add(IPTVTariffs[i].copy());
                }
            }
            if (IPTVDRMS.Count > 0)
            {
                for (int i = 0; i < IPTVDRMS.Count; i++)
                {
                    // A DRM copy carries only compteur, name, type and url; drmC on channels is
                    // not recomputed here.
                    curConfig1.IPTVDRMS.Add(new IPTVDRM { compteur = IPTVDRMS[i].compteur, name = IPTVDRMS[i].name, type = IPTVDRMS[i].type, url = IPTVDRMS[i].url });
                }
            }
            // The counters are copied so that IDs issued from the copy continue from the same
            // values as the source.
            curConfig1.debutMessageBienvenue = debutMessageBienvenue;
            curConfig1.finMessageBienvenue = finMessageBienvenue;
            curConfig1.uniqueID = uniqueID;
            curConfig1.uniqueIDGroup = uniqueIDGroup;
            curConfig1.uniqueIDGroup1 = uniqueIDGroup1;
            curConfig1.uniqueIDGenre = uniqueIDGenre;
            curConfig1.uniqueIDLangue = uniqueIDLangue;
            curConfig1.uniqueIDLocation = uniqueIDLocation;
            curConfig1.uniqueIDDevice = uniqueIDDevice;
            curConfig1.uniqueIDTariff = uniqueIDTariff;
            curConfig1.uniqueIDDrm = uniqueIDDrm;
            return curConfig1;
        }

    }
}
