/*
 * Holds the IPTV configuration model: channels, DRM entries, channel and session groups, tariffs,
 * genres, languages, guests, locations, countries and devices. In most classes the lower-case
 * public fields are what XmlSerializer reads and writes, while the capitalised properties marked
 * XmlIgnore wrap those fields for data binding and raise PropertyChanged. Many classes pair copy()
 * with compare(), and compare() checks the same fields that copy() carries, except in IPTVTariff
 * and IPTVLocation. Links between objects are stored as integer ID lists next to ignored object
 * collections. Some string fields hold an encoded list such as "1,a;2,b", handled by getArgument,
 * modifieArgument and addArgument.
 */
namespace QuaviZo.sources
{
	using System;
	using System.Xml.Serialization;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Collections.ObjectModel;
	using System.Reflection;
	using System.Linq.Expressions;
	using System.Text;
	using System.Web;

    /// <summary>
    /// Root document of the configuration: two welcome message strings and four lists. The lists
    /// start empty rather than null, so a config built in code or deserialized without those
    /// elements can be iterated at once.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
	public class TVTIPTVConfig
	{
		public String debutMessageBienvenue = "";
		public String finMessageBienvenue = "";
		public List<TVTIPTVChannel> Channels = new List<TVTIPTVChannel>();
		public List<TVTIPTVChannel> Radios = new List<TVTIPTVChannel>();
		public List<TVTIPTVLanguage> Languages = new List<TVTIPTVLanguage>();
		public List<TVTIPTVDRM> DRMs = new List<TVTIPTVDRM>();
		public TVTIPTVConfig()
		{
		}
		/// <summary>
		/// Null input makes GetBytes throw; loadFromString catches that and returns null.
		/// </summary>
		public byte[] StringToUTF8ByteArray(String pXmlString)
		{
			UTF8Encoding encoding = new UTF8Encoding();
			Byte[] byteArray = encoding.GetBytes(pXmlString);
			return byteArray;
		}

		/// <summary>
		/// Builds a new config from XML text and leaves this instance unchanged. Any exception,
		/// such as null input, malformed XML or an unexpected root element, is caught and the
		/// result is null, so callers must test for null.
		/// </summary>
		public TVTIPTVConfig loadFromString(String s)
		{
			TVTIPTVConfig iptvC = null;
			try
			{
				System.Xml.Serialization.XmlSerializer itemSerializer = new System.Xml.Serialization.XmlSerializer(typeof(TVTIPTVConfig));
				// The string is re-encoded as UTF-8 bytes before the serializer reads it.
				System.IO.MemoryStream myStream = new System.IO.MemoryStream(StringToUTF8ByteArray(s));
				iptvC = (TVTIPTVConfig)itemSerializer.Deserialize(myStream);
			}
			catch (System.Exception ex)
			{
				string mess = "TVTIPTVConfig: fail to load From string error:" + ex.Message;
			}
			return iptvC;
		}
	}

	/// <summary>
	/// One TV or radio channel. The serialized public fields and the bound XmlIgnore properties
	/// share storage, so each value is written to XML once, under its field name.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class IPTVChannel : INotifyPropertyChanged, IComparable
	{
		/// <summary>
		/// Unlike most setters here, Compteur raises no change notification, so a bound view will
		/// not refresh when it changes.
		/// </summary>
		[XmlIgnore]
		public int Compteur
		{
			get { return compteur; }
			set { compteur = value; }
		}
		[XmlIgnore]
		public bool ProtectedChannel
		{
			get { return protectedChannel; }
			set
			{
				protectedChannel = value;
				OnPropertyChanged("ProtectedChannel");
			}
		}
		[XmlIgnore]
		public int Number
		{
			get { return number; }
			set
			{
				number = value;
				OnPropertyChanged("Number");
			}
		}
		[XmlIgnore]
		public int Category
		{
			get { return category; }
			set
			{
				category = value;
				OnPropertyChanged("Category");
			}
		}

		[XmlIgnore]
		public int Drm
		{
			get { return drm; }
			set
			{
				drm = value;
				OnPropertyChanged("Drm");
			}
		}

		[XmlIgnore]
		public String Name
		{
			get { return name; }
			set
			{
				name = value;
				OnPropertyChanged("Name");
			}
		}
		[XmlIgnore]
		public String Url
		{
			get { return url; }
			set
			{
				url = value;
				OnPropertyChanged("Url");
			}
		}

        /// <summary>
        /// Raises Description0 as well, because Description0 is derived from this value and a view
        /// bound to it would otherwise show the old slot.
        /// </summary>
        [XmlIgnore]
		public String Description
		{
			get { return description; }
			set
			{
				description = value;
				OnPropertyChanged("Description");
				OnPropertyChanged("Description0");
			}
		}

		/// <summary>
		/// Raises Title0 as well, for the same reason as Description.
		/// </summary>
		[XmlIgnore]
		public String Title
		{
			get { return  title; }
			set
			{
				title = value;
				OnPropertyChanged("Title");
				OnPropertyChanged("Title0");
			}
		}

		/// <summary>
		/// Returns slot 1 of the encoded description. For example, description "1,News;2,Infos"
		/// gives "News". The setter discards its value, so change Description instead.
		/// </summary>
		[XmlIgnore]
		public String Description0
		{
			get { return getArgument(description, 1); }
			set
			{
			}
		}

		[XmlIgnore]
		public String Title0
		{
			get { return getArgument(title, 1); }
			set
			{
			}
		}

		/// <summary>
		/// Returns the categoryC field, which is not serialized and not carried by copy(). The
		/// setter discards its value.
		/// </summary>
		[XmlIgnore]
		public String CategoryC
		{
			get { return categoryC; }
			set
			{
			}
		}

		[XmlIgnore]
		public String DrmC
		{
			get { return drmC; }
			set
			{
			}
		}

		[XmlIgnore]
		public bool Selected
		{
			get { return selected; }
			set
			{
				selected = value;
				OnPropertyChanged("Selected");
			}
		}
		/// <summary>
		/// Raises a "thumbnail" change as well as "Logo", so anything bound under that name
		/// refreshes when the logo changes.
		/// </summary>
		[XmlIgnore]
		public String Logo
		{
			get { return logo; }
			set
			{
				logo = value;
				OnPropertyChanged("Logo");
				OnPropertyChanged("thumbnail");
			}
		}
		/// <summary>
		/// These public fields are the persisted form of a channel. copy() and compare() use
		/// exactly this set, from compteur through XMLId.
		/// </summary>
		public int compteur = 0;
		public int number = 0;
		public String name = "";
		public String logo = "";
		public int category = 0;
		public int drm = 0;
		public String title = "";
		public String description = "";
		public int audioChannel = 0;
		public String url = "";
		public bool protectedChannel = false;
		public String XMLId = "";

		/// <summary>
		/// categoryC, drmC and selected are left out of the XML, copy() and compare(), so changing
		/// them never makes two channels unequal.
		/// </summary>
		[XmlIgnore]
		public String categoryC = "";

		[XmlIgnore]
		public String drmC = "";

		[XmlIgnore]
		public bool selected = false;
        public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public IPTVChannel()
		{
		}
		/// <summary>
		/// Copies the serialized fields, but not the display-only categoryC and drmC,
		/// selected, or the event subscribers.
		/// </summary>
		public IPTVChannel copy()
		{
			IPTVChannel c = new IPTVChannel();
			c.compteur = this.compteur;
			c.number = this.number;
			c.name = this.name;
			c.logo = this.logo;
			c.category = this.category;
			c.drm = this.drm;
			c.title = this.title;
			c.description = this.description;
			c.audioChannel = this.audioChannel;
			c.url = this.url;
			c.protectedChannel = this.protectedChannel;
			c.XMLId = this.XMLId;
            return c;
		}

		/// <summary>
		/// Sorts channels by ascending number. obj must be an IPTVChannel, because the cast throws
		/// for anything else. Equal numbers give 0, and List.Sort is unstable, so such channels may
		/// come out in any order.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			IPTVChannel iptv = (IPTVChannel) obj;
			if (iptv.number > number)
				return -1;
			else
				if (iptv.number < number)
				return 1;
			return 0;
		}

		/// <summary>
		/// Field equality over the same set of fields that copy() carries, so the display
		/// fields do not affect the result. ip must not be null.
		/// </summary>
		public bool compare(IPTVChannel ip)
		{
			if (ip.compteur != this.compteur) return false;
			if (ip.number != this.number) return false;
			if (ip.name != this.name) return false;
			if (ip.logo != this.logo) return false;
			if (ip.category != this.category) return false;
			if (ip.drm != this.drm) return false;
            if (ip.title != this.title) return false;
			if (ip.description != this.description) return false;
			if (ip.audioChannel != this.audioChannel) return false;
			if (ip.url != this.url) return false;
			if (ip.protectedChannel != this.protectedChannel) return false;
			if (ip.XMLId != this.XMLId) return false;
            return true;
		}

		/// <summary>
		/// Reads the value stored under key num in text of the form "k,value;k,value". Scanning
		/// stops early once a key above num appears, so keys must be in ascending order, as
		/// modifieArgument writes them. Trace for "1,Hello;3,World" with num 3: key "1" is skipped,
		/// the ';' at index 7 moves start, key "3" is found at index 8, and no later ';' exists, so
		/// "World" is returned. With num 2, key 3 exceeds 2 and the result is "".
		/// </summary>
		public string getArgument(String source, int num)
		{
			int start = -1;
			int start2 = -1;
			int numL = -1;
			if (source == null || source == "") return "";
			while (true)
			{
				start2 = source.IndexOf(',', start + 1);
				if (start2 == -1)
					return "";
				// Each key is the text between the previous ';', or the start of the string, and
				// the next ','.
				String sN = source.Substring(start + 1, start2 - (start + 1));
				// A key that is not an integer makes Int32.Parse throw FormatException, and the
				// exception is not caught here.
				numL = Int32.Parse(sN);
				if (numL > num)
					return "";
				if (numL == num)
				{
					// A value runs to the next ';' or to the end of the string, so it may contain
					// ',' but not ';'.
					start = source.IndexOf(';', start2 + 1);
					if (start == -1)
					{
						return source.Substring(start2 + 1);
					}
					else
						return source.Substring(start2 + 1, start - (start2 + 1));
				}
				// Skips past the current entry's value. When no ';' remains, the wanted key is
				// absent and "" is returned.
				start = source.IndexOf(';', start2 + 1);
				if (start == -1)
				{
					return "";
				}
			}
		}

		/// <summary>
		/// Rebuilds the encoded string with slot num set to val. Slots 1 to numMax are read into a
		/// list, one slot is replaced, and the non-empty slots are written back in ascending key
		/// order. Keys above numMax are lost. Example with numMax 10: "1,Hello;3,World" with num 2
		/// and val "Hi" gives "1,Hello;2,Hi;3,World".
		/// </summary>
		public string modifieArgument(String source, int numMax, int num, String val)
		{
			int i;
			string result = "";
			List<String> ls = new List<String>();
			for (i = 0; i < numMax; i++)
			{
				ls.Add(getArgument(source, i + 1));
			}
			// An out-of-range num changes no slot, but the result is still rebuilt and so
			// normalised.
			if (num > 0 && num <= numMax)
			{
				num--;
				// A null or empty val clears the slot, which removes that key from the result.
				if (val == null) val = "";
				ls[num] = val;
			}
			for (i = 0; i < numMax; i++)
			{
				if (ls[i] != "")
				{
					result = addArgument(result, i + 1, ls[i]);
				}
			}
			return result;
		}

		/// <summary>
		/// Appends "num,arg", with a ';' first unless source is empty. A null or empty arg returns
		/// source unchanged, so empty values are never written. Key order is up to the caller.
		/// </summary>
		public string addArgument(String source, int num, String arg)
		{
			if (source == null) source = "";
			if (arg == null || arg == "") return source;
			if (source == "") return source + num.ToString() + "," + arg;
			return source + ";" + num.ToString() + "," + arg;
		}
	}

	/// <summary>
	/// DRM entry. Its setters do not raise PropertyChanged, so bound views will not see later
	/// changes.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class IPTVDRM : INotifyPropertyChanged, IComparable
	{
		[XmlIgnore]
		public String Name
		{
			get { return name; }
			set
			{
				name = value;
			}
		}

		/// <summary>
		/// Exposes compteur as text for editing. Text that does not parse, including null, is
		/// ignored and the previous number is kept.
		/// </summary>
		[XmlIgnore]
		public String Compteur
		{
			get { return compteur.ToString(); }
			set
			{
				try
				{
					compteur = Int32.Parse(value);
				}
				catch { }
			}
		}
		[XmlIgnore]
		public String Type
		{
			get { return type; }
			set
			{
				type = value;
			}
		}
		[XmlIgnore]
		public String Url
		{
			get { return url; }
			set
			{
				url = value;
			}
		}
		public int compteur = 0;
		public String name = "";
		public String type = "";
		public String url = "";
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public IPTVDRM()
		{
		}
		/// <summary>
		/// Orders by name with culture-sensitive String.Compare, in which null sorts before any
		/// string. obj must be an IPTVDRM.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			IPTVDRM iptv = (IPTVDRM)obj;
			return String.Compare(this.name, iptv.name);
		}

		public bool compare(IPTVDRM ip)
		{
			if (ip.name != this.name) return false;
			if (ip.compteur != this.compteur) return false;
			if (ip.type != this.type) return false;
			if (ip.url != this.url) return false;
			return true;
		}
	}

	/// <summary>
	/// Named group of channels. Only channelIDs is persisted. IPTVChannels holds resolved channel
	/// objects at runtime and is excluded from XML, copy() and compare().
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class IPTVChannelGroup : INotifyPropertyChanged
	{
		[XmlIgnore]
		public int Compteur
		{
			get { return compteur; }
			set { compteur = value; }
		}
		[XmlIgnore]
		public int Number
		{
			get { return number; }
			set
			{
				number = value;
				OnPropertyChanged("Number");
			}
		}

		[XmlIgnore]
		public String Name
		{
			get { return name; }
			set
			{
				name = value;
				OnPropertyChanged("Name");
			}
		}

		[XmlIgnore]
		public bool Selected
		{
			get { return selected; }
			set
			{
				selected = value;
				OnPropertyChanged("Selected");
			}
		}
		public int compteur = 0;
		public int number = 0;
		public String name = "";
		public ObservableCollection<int> channelIDs = new ObservableCollection<int>();

		[XmlIgnore]
		public ObservableCollection<IPTVChannel> IPTVChannels = new ObservableCollection<IPTVChannel>();
		[XmlIgnore]
		public bool selected = false;
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public IPTVChannelGroup()
		{
		}
		/// <summary>
		/// The copy gets its own channelIDs collection, so later edits to either list do not affect
		/// the other. IPTVChannels and selected are not carried.
		/// </summary>
		public IPTVChannelGroup copy()
		{
			IPTVChannelGroup c = new IPTVChannelGroup();
			c.compteur = this.compteur;
			c.number = this.number;
			c.name = this.name;
			if (channelIDs.Count > 0)
			{
				for (int i = 0; i < channelIDs.Count; i++)
				{
					c.channelIDs.Add(channelIDs[i]);
				}
			}
			return c;
		}

		/// <summary>
		/// IDs are compared position by position, so the same IDs in another order count as
		/// different. ip must not be null.
		/// </summary>
		public bool compare(IPTVChannelGroup ip)
		{
			if (ip.compteur != this.compteur) return false;
			if (ip.number != this.number) return false;
			if (ip.name != this.name) return false;
			if (ip.channelIDs.Count != channelIDs.Count) return false;
			for (int i = 0; i < channelIDs.Count; i++)
			{
				if (ip.channelIDs[i] != channelIDs[i]) return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Named group of session IDs with an integer typeEnvoi. Only sessionIDs, typeEnvoi and the
	/// plain fields are persisted.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class IPTVGroup : INotifyPropertyChanged
	{
		[XmlIgnore]
		public int Compteur
		{
			get { return compteur; }
			set { compteur = value; }
		}
		[XmlIgnore]
		public int Number
		{
			get { return number; }
			set
			{
				number = value;
				OnPropertyChanged("Number");
			}
		}

		[XmlIgnore]
		public String Name
		{
			get { return name; }
			set
			{
				name = value;
				OnPropertyChanged("Name");
			}
		}

		[XmlIgnore]
		public bool Selected
		{
			get { return selected; }
			set
			{
				selected = value;
				OnPropertyChanged("Selected");
			}
		}
		public int compteur = 0;
		public int number = 0;
		public String name = "";
		public int typeEnvoi = 0;
		public ObservableCollection<int> sessionIDs = new ObservableCollection<int>();
		[XmlIgnore]
		public bool selected = false;
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public IPTVGroup()
		{
		}
		/// <summary>
		/// The copy gets a separate sessionIDs collection holding the same values.
		/// </summary>
		public IPTVGroup copy()
		{
			IPTVGroup c = new IPTVGroup();
			c.compteur = this.compteur;
			c.number = this.number;
			c.name = this.name;
			c.typeEnvoi = this.typeEnvoi;
			if (sessionIDs.Count > 0)
			{
				for (int i = 0; i < sessionIDs.Count; i++)
				{
					c.sessionIDs.Add(sessionIDs[i]);
				}
			}
			return c;
		}

		/// <summary>
		/// Order-sensitive comparison, including typeEnvoi. ip must not be null.
		/// </summary>
		public bool compare(IPTVGroup ip)
		{
			if (ip.compteur != this.compteur) return false;
			if (ip.number != this.number) return false;
			if (ip.name != this.name) return false;
			if (ip.typeEnvoi != this.typeEnvoi) return false;
			if (ip.sessionIDs.Count != sessionIDs.Count) return false;
			for (int i = 0; i < sessionIDs.Count; i++)
			{
				if (ip.sessionIDs[i] != sessionIDs[i]) return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Tariff with an amount stored as text and the list of channel group IDs it includes. The
	/// group objects in IPTVChannels are not serialized. Only channelGroupIDs reaches the XML.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class IPTVTariff : INotifyPropertyChanged
	{
		[XmlIgnore]
		public int Compteur
		{
			get { return compteur; }
			set { compteur = value; }
		}
		[XmlIgnore]
		public int Number
		{
			get { return number; }
			set
			{
				number = value;
				OnPropertyChanged("Number");
			}
		}

		[XmlIgnore]
		public String Name
		{
			get { return name; }
			set
			{
				name = value;
				OnPropertyChanged("Name");
			}
		}

		[XmlIgnore]
		public String Amount
		{
			get { return amount; }
			set
			{
				amount = value;
				OnPropertyChanged("Amount");
			}
		}

		[XmlIgnore]
		public String Description
		{
			get { return description; }
			set
			{
				description = value;
				OnPropertyChanged("Description");
			}
		}
		public int compteur = 0;
		public int number = 0;
		public String name = "";
		public String description = "";
		public String amount = "";
		public ObservableCollection<int> channelGroupIDs = new ObservableCollection<int>();

		[XmlIgnore]
		public ObservableCollection<IPTVChannelGroup> IPTVChannels = new ObservableCollection<IPTVChannelGroup>();
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public IPTVTariff()
		{
		}
		/// <summary>
		/// Carries compteur, number, name and a separate copy of channelGroupIDs. Amount and
		/// description keep their default "" in the copy.
		/// </summary>
		public IPTVTariff copy()
		{
			IPTVTariff c = new IPTVTariff();
			c.compteur = this.compteur;
			c.number = this.number;
			c.name = this.name;
			if (channelGroupIDs.Count > 0)
			{
				for (int i = 0; i < channelGroupIDs.Count; i++)
				{
					c.channelGroupIDs.Add(channelGroupIDs[i]);
				}
			}
			return c;
		}

		/// <summary>
		/// Compares the same fields that copy() carries. Amount and description are not checked.
		/// </summary>
		public bool compare(IPTVTariff ip)
		{
			if (ip.compteur != this.compteur) return false;
			if (ip.number != this.number) return false;
			if (ip.name != this.name) return false;
			if (ip.channelGroupIDs.Count != channelGroupIDs.Count) return false;
			for (int i = 0; i < channelGroupIDs.Count; i++)
			{
				if (ip.channelGroupIDs[i] != channelGroupIDs[i]) return false;
			}
			return true;
		}

		/// <summary>
		/// Rebuilds channelGroupIDs from the compteur of each group in IPTVChannels, keeping their
		/// order. Call it before serializing or comparing so the persisted IDs match the in-memory
		/// list. The collection object is replaced, so handlers attached to the old one no longer
		/// see changes.
		/// </summary>
		public void putIDsInChannelGroupIDs()
		{
			channelGroupIDs = new ObservableCollection<int>();
			if (IPTVChannels.Count > 0)
			{
				for (int i = 0; i < IPTVChannels.Count; i++)
				{
					channelGroupIDs.Add(IPTVChannels[i].compteur);
				}
			}
		}

	}

	/// <summary>
	/// Genre with a name and up to ten translated names encoded in traducs as "k,value;k,value".
	/// Name1 to Name4 expose slots 1 to 4.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class IPTVGenre : INotifyPropertyChanged
	{
		[XmlIgnore]
		public int Compteur
		{
			get { return compteur; }
			set { compteur = value; }
		}

		[XmlIgnore]
		public String Name
		{
			get { return name; }
			set
			{
				name = value;
			}
		}

		/// <summary>
		/// Gets or sets translation slot 1. The setter rewrites traducs through modifieArgument
		/// with numMax 10, so slots 5 to 10 survive, keys above 10 are dropped, and a null or ""
		/// value removes the slot. Example: traducs "2,Sport" and Name1 set to "Sports" gives
		/// "1,Sports;2,Sport".
		/// </summary>
		[XmlIgnore]
		public String Name1
		{
			get {
				if (traducs != "")
				{
					return getArgument(traducs, 1);
				}
				return "";
			}
			set
			{
				String val = value;
				traducs = modifieArgument(traducs, 10, 1, val);
				OnPropertyChanged("Name1");
			}
		}

		/// <summary>
		/// Slot 2 of traducs, read and written the same way as Name1.
		/// </summary>
		[XmlIgnore]
		public String Name2
		{
			get
			{
				if (traducs != "")
				{
					return getArgument(traducs, 2);
				}
				return "";
			}
			set
			{
				String val = value;
				traducs = modifieArgument(traducs, 10, 2, val);
				OnPropertyChanged("Name2");
			}
		}

		/// <summary>
		/// Slot 3 of traducs, handled as Name1.
		/// </summary>
		[XmlIgnore]
		public String Name3
		{
			get
			{
				if (traducs != "")
				{
					return getArgument(traducs, 3);
				}
				return "";
			}
			set
			{
				String val = value;
				traducs = modifieArgument(traducs, 10, 3, val);
				OnPropertyChanged("Name3");
			}
		}

		/// <summary>
		/// Slot 4 of traducs, handled as Name1.
		/// </summary>
		[XmlIgnore]
		public String Name4
		{
			get
			{
				if (traducs != "")
				{
					return getArgument(traducs, 4);
				}
				return "";
			}
			set
			{
				String val = value;
				traducs = modifieArgument(traducs, 10, 4, val);
				OnPropertyChanged("Name4");
			}
		}
		public int compteur = 0;
		public String name = "";
		public String traducs = "";

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public IPTVGenre()
		{
		}

		/// <summary>
		/// Same encoded-list reader as in IPTVChannel. Keys must ascend and be integers, and values
		/// must not contain ';'.
		/// </summary>
		public string getArgument(String source, int num)
		{
			int start = -1;
			int start2 = -1;
			int numL = -1;
			if (source == null || source == "") return "";
			while (true)
			{
				start2 = source.IndexOf(',', start + 1);
				if (start2 == -1)
					return "";
				String sN = source.Substring(start + 1, start2 - (start + 1));
				numL = Int32.Parse(sN);
				if (numL > num)
					return "";
				if (numL == num)
				{
					start = source.IndexOf(';', start2 + 1);
					if (start == -1)
					{
						return source.Substring(start2 + 1);
					}
					else
						return source.Substring(start2 + 1, start - (start2 + 1));
				}
				start = source.IndexOf(';', start2 + 1);
				if (start == -1)
				{
					return "";
				}
			}
		}

		/// <summary>
		/// Same rebuild as in IPTVChannel: slots 1 to numMax are kept, one slot is replaced, and
		/// empty slots are dropped.
		/// </summary>
		public string modifieArgument(String source, int numMax, int num, String val)
		{
			int i;
			string result = "";
			List<String> ls = new List<String>();
			for (i = 0; i < numMax; i++)
			{
				ls.Add(getArgument(source, i + 1));
			}
			if (num > 0 && num <= numMax)
			{
				num--;
				if (val == null) val = "";
				ls[num] = val;
			}
			for (i = 0; i < numMax; i++)
			{
				if (ls[i] != "")
				{
					result = addArgument(result, i + 1, ls[i]);
				}
			}
			return result;
		}

		public string addArgument(String source, int num, String arg)
		{
			if (source == null) source = "";
			if (arg == null || arg == "") return source;
			if (source == "") return source + num.ToString() + "," + arg;
			return source + ";" + num.ToString() + "," + arg;
		}

		/// <summary>
		/// Copies the whole traducs string, so all translation slots are carried.
		/// </summary>
		public IPTVGenre copy()
		{
			IPTVGenre g = new IPTVGenre();
			g.compteur = this.compteur;
			g.name = this.name;
			g.traducs = this.traducs;
			return g;
		}

		public bool compare(IPTVGenre ip)
		{
			if (ip.compteur != this.compteur) return false;
			if (ip.name != this.name) return false;
			if (ip.traducs != this.traducs) return false;
			return true;
		}
	}

	[System.Reflection.Obfuscation(Exclude = true)]
	public class IPTVLangue : INotifyPropertyChanged
	{
		[XmlIgnore]
		public String Name
		{
			get { return name; }
			set
			{
				name = value;
			}
		}

		public String name = "";
		public String logo = "";
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public IPTVLangue()
		{
		}

		public IPTVLangue copy()
		{
			IPTVLangue l = new IPTVLangue();
			l.name = this.name;
			l.logo = this.logo;
			return l;
		}

		public bool compare(IPTVLangue ip)
		{
			if (ip.name != this.name) return false;
			if (ip.logo != this.logo) return false;
			return true;
		}
	}

	/// <summary>
	/// Guest record with arrival and departure dates held as strings. civilitePMS has no initial
	/// value, so it is null until set.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class IPTVClient2 : INotifyPropertyChanged, IComparable
	{
		public String civilitePMS;

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Sorts by lastName with culture-sensitive String.Compare. obj must be an IPTVClient2.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			IPTVClient2 iptv = (IPTVClient2)obj;
			return String.Compare(this.lastName, iptv.lastName);
		}

		public IPTVClient2 copy()
		{
			IPTVClient2 c = new IPTVClient2();
			c.civilite = this.civilite;
			c.civilitePMS = this.civilitePMS;
			c.firstName = this.firstName;
			c.lastName = this.lastName;
			c.langue = this.langue;
			c.arrivalDate = this.arrivalDate;
			c.departureDate = this.departureDate;
			return c;
		}

		/// <summary>
		/// Compares every data field, civilitePMS included, as plain string and integer equality. c
		/// must not be null.
		/// </summary>
		public bool compare(IPTVClient2 c)
		{
			if (c.civilite != this.civilite) return false;
			if (c.civilitePMS != this.civilitePMS) return false;
			if (c.firstName != this.firstName) return false;
			if (c.lastName != this.lastName) return false;
			if (c.langue != this.langue) return false;
			if (c.arrivalDate != this.arrivalDate) return false;
			if (c.departureDate != this.departureDate) return false;
			return true;
		}

		public int civilite = 0;
		public String firstName = "";
		public String lastName = "";
		public String langue = "";
		public String arrivalDate = "";
		public String departureDate = "";



		public IPTVClient2()
		{
		}
	}

	/// <summary>
	/// Guest record with real DateTime dates plus location and sourceFile. It does not notify
	/// changes and has no compare().
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class IPTVClient3 : IComparable
	{
		public String civilitePMS;
		public DateTime arrivalDate;
		public DateTime departureDate;

		/// <summary>
		/// Sorts guests by arrival date, earliest first. obj must be an IPTVClient3.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			IPTVClient3 iptv = (IPTVClient3)obj;
			return this.arrivalDate.CompareTo(iptv.arrivalDate);
		}

		public IPTVClient3 copy()
		{
			IPTVClient3 c = new IPTVClient3();
			c.civilite = this.civilite;
			c.civilitePMS = this.civilitePMS;
			c.firstName = this.firstName;
			c.lastName = this.lastName;
			c.langue = this.langue;
			c.arrivalDate = this.arrivalDate;
			c.departureDate = this.departureDate;
			c.location = this.location;
			c.sourceFile = this.sourceFile;
			return c;
		}

		public int civilite = 0;
		public String firstName = "";
		public String lastName = "";
		public String langue = "";
		public String location = "";
		public String sourceFile = "";



		public IPTVClient3()
		{
		}
	}

	/// <summary>
	/// Location with the guest assigned to it and the IDs of its devices. listDevices and Devices
	/// are not serialized. Only idDevices persists the device link.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class IPTVLocation : INotifyPropertyChanged
	{
		public int compteur = 0;
		public String name = "";
		public String namePMS = "";
		public String description = "";
		public List<int> idDevices = new List<int>();
		/// <summary>
		/// Starts non-null because compare() calls client.compare without a null check.
		/// </summary>
		public IPTVClient2 client = new IPTVClient2();

		[XmlIgnore]
		public String listDevices = "";

		[XmlIgnore]
		public List<everyWhereDatas> Devices = new List<everyWhereDatas>();
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public IPTVLocation()
		{
		}
		/// <summary>
		/// Deep copy: the client is copied through IPTVClient2.copy and idDevices gets a new list.
		/// compteur is not carried, so the copy has 0.
		/// </summary>
		public IPTVLocation copy()
		{
			IPTVLocation l = new IPTVLocation();
			l.name = this.name ;
			l.description = this.description ;
			l.namePMS = this.namePMS;
			l.client = this.client.copy();
			l.idDevices = new List<int>();
			if (idDevices.Count > 0)
			{
				for (int i = 0; i < idDevices.Count; i++)
				{
					l.idDevices.Add(idDevices[i]);
				}
			}
			return l;
		}

		/// <summary>
		/// Checks the names, description, device IDs in order, and the guest. compteur is not
		/// compared, matching what copy() carries.
		/// </summary>
		public bool compare(IPTVLocation ip)
		{
			if (ip.name != this.name) return false;
			if (ip.description != this.description) return false;
			if (ip.name != this.name) return false;
			if (ip.description != this.description) return false;
			if (ip.namePMS != this.namePMS) return false;
			if (ip.idDevices.Count != this.idDevices.Count) return false;
			if (ip.idDevices.Count > 0)
			{
				for (int i = 0; i < ip.idDevices.Count; i++)
				{
	   				if (ip.idDevices[i] != this.idDevices[i]) return false;
				}
			}
			if (!client.compare(ip.client)) return false;
			return true;
		}
	}

	/// <summary>
	/// Country with an ID. Sorting orders by name with culture-sensitive String.Compare.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class IPTVCountry : INotifyPropertyChanged, IComparable
	{
		[XmlIgnore]
		public String Name
		{
			get { return name; }
			set
			{
				name = value;
			}
		}
		[XmlIgnore]
		public int Compteur
		{
			get { return compteur; }
			set { compteur = value; }
		}

		public int compteur = 0;
		public String name = "";

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public IPTVCountry()
		{
		}
		int IComparable.CompareTo(object obj)
		{
			IPTVCountry iptv = (IPTVCountry)obj;
			return String.Compare(this.name, iptv.name);
		}
	}

	/// <summary>
	/// Device with a name and a description. copy() and compare() cover only these two fields, so
	/// compteur is not carried.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class IPTVDevice : INotifyPropertyChanged
	{
		public int compteur = 0;
		public String name = "";
		public String description = "";
		[XmlIgnore]
		public String Name
		{
			get { return name; }
			set
			{
				name = value;
			}
		}

		[XmlIgnore]
		public String Description
		{
			get { return description; }
			set
			{
				description = value;
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public IPTVDevice()
		{
		}
		public IPTVDevice copy()
		{
			IPTVDevice d = new IPTVDevice();
			d.name = this.name;
			d.description = this.description;
			return d;
		}

		public bool compare(IPTVDevice ip)
		{
			if (ip.name != this.name) return false;
			if (ip.description != this.description) return false;
			return true;
		}
	}

    /// <summary>
    /// Binding wrapper around a customer record, which is not serialized.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class IPTVClient : INotifyPropertyChanged
    {
        [XmlIgnore]
        public String Name
        {
            // Built as last name, a space, then first name, read from client each time.
            get { return  client.LastName + " " + client.FirstName ; }
            // The assigned value is discarded. Setting Name only raises a change notification, so
            // a view re-reads the derived text.
            set
            {
                OnPropertyChanged("Name");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        [XmlIgnore]
        public TVToolsResponseCustomerEVW client = new TVToolsResponseCustomerEVW();

        public IPTVClient()
        {
        }
    }

    /// <summary>
    /// Named entry that wraps one channel. Sorting orders entries by that channel's number.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
	public class IPTVChannelList : INotifyPropertyChanged, IComparable
	{
        [XmlIgnore]
        public int Compteur
        {
            get { return compteur; }
            set { compteur = value; }
        }

        public int compteur = 0;
		public String name = "";

        public IPTVChannel iptv;

        [XmlIgnore]
        public String Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public IPTVChannelList()
		{
		}

		/// <summary>
		/// Orders ascending by iptv.number. Both entries need a non-null iptv, and obj must be an
		/// IPTVChannelList.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			IPTVChannelList ipTV = (IPTVChannelList)obj;
			if (ipTV.iptv.number > iptv.number)
				return -1;
			else
				if (ipTV.iptv.number < iptv.number)
				return 1;
			return 0;
		}
	}
}
