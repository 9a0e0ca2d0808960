/*
 * Holds the data classes for dashboards, their items, multi-wall entries, managed computers and
 * report rows, and most of them sort through IComparable by name, PC name or date. Several classes
 * pack many small values into one string column as numbered "key,value" entries joined by '¤'.
 * They unpack those entries into fields or properties marked XmlIgnore, so only the packed column
 * goes through XML serialization. metArgument or putArgument must run after the packed strings are
 * loaded to fill the derived members, and faitArgument (plus faitArgument1 for S5) must run before
 * saving to write them back. The two reportCpHead classes collect report rows, one merging rows by
 * level and the other dropping repeats by compteur.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml.Serialization;
using System.Web.Http;
 
using System.IO;
using System.Net.Http;
using Newtonsoft.Json;
 


using System.Data.SqlClient;
using System.Reflection;
using System.ComponentModel;
using System.IO.Compression;

namespace QuaviZo.sources
{
	/// <summary>
	/// Plain data for a multi-wall entry; it derives from basicParametersClass but adds no packing
	/// of its own, and its public fields are serialized as they stand.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class TVTDashboardItemMultiWall : basicParametersClass,IComparable{
		/// <summary>
		/// Multi-wall items sort by name; obj must be a TVTDashboardItemMultiWall.
		/// </summary>
		int IComparable.CompareTo(object obj) {
			// A null obj makes p null, and the next line then throws; an object of another type
			// throws on this cast. String.Compare sorts a null name before any string.
			TVTDashboardItemMultiWall p = (TVTDashboardItemMultiWall)obj;
			return String.Compare(this.name, p.name); 
		}

		public String name="";
		public int dx=0;
		public int dy = 0;
		public int tx = 0;
		public int ty = 0;
		public string dir = "";
		public string template = "";		
	}
	/// <summary>
	/// A dashboard holding its items in ldi and ldiD; the two flags below are view state kept out
	/// of XML serialization, and sorting is by name.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class TVTDashboard:IComparable {
		[System.Xml.Serialization.XmlIgnore]
		public bool IsExpanded = false;
		[System.Xml.Serialization.XmlIgnore]
		public bool IsSelected = false;
		/// <summary>
		/// Returns a new dashboard carrying only company_ID and Bdds; name, level, the Param fields
		/// and both item lists start at their defaults, so the copy shares no list with this one.
		/// </summary>
		public TVTDashboard copyApplication() {
			TVTDashboard cp1 = new TVTDashboard();
			cp1.company_ID = this.company_ID;
			cp1.Bdds = this.Bdds;
			return cp1;
		}
		public int compteur = 0;
		public int company_ID = 0;
		public string name = "";
		public string Bdds = "";
		public int level = 0;
		public int dirType = 0;
		public string Param1 = "";
		public string Param2 = "";
		public string Param3 = "";
		public string Param4 = "";
		public string Param5 = "";
		public List<TVTDashboardItem> ldi = new List<TVTDashboardItem>();
		public List<TVTDashboardItem> ldiD = new List<TVTDashboardItem>();
		/// <summary>
		/// Forwards to putArgument of each item in ldi, in list order; items in ldiD are not
		/// visited.
		/// </summary>
		public void putArgument() {
			if (ldi.Count > 0) {
				for (int i = 0; i < ldi.Count; i++) {
					ldi[i].putArgument();
				}
			}
		}
		public void faitArgument() {
		}
		/// <summary>
		/// Same cast rule as the multi-wall comparer: obj must be a TVTDashboard, or this throws.
		/// </summary>
		int IComparable.CompareTo(object obj) {
			TVTDashboard p = (TVTDashboard)obj;
			return String.Compare(this.name, p.name);
		}
	}
	[System.Reflection.Obfuscation(Exclude = true)]
	[Serializable]
	public class TVToolsResponseGetCompaniesEVW{
		public List<int> id = new List<int>();
		public List<int> master = new List<int>();
		public List<string> name = new List<string>();
		public string error = "";
	}
	/// <summary>
	/// A computer record whose S4 and S5 strings pack extra values; most of the XmlIgnore fields
	/// below are derived from them by metArgument, and faitArgument (S4) and faitArgument1 (S5)
	/// write them back.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	[Serializable]
	public class TVToolsResponseComputersEVW
	{
		public string Description;
		/// <summary>
		/// Appends one line, the current local time, ':' and mes, to a fixed log file, creating the
		/// file when it is absent. Any exception, such as a missing folder, is swallowed, so
		/// logging never stops the caller.
		/// </summary>
		public void AjouteDebug(string mes)
		{
			try
			{
				StreamWriter sw;
				string fileDebug = "c:\\tvtools\\log.txt";
				if (File.Exists(fileDebug))
				{
					sw = File.AppendText(fileDebug);
				}
				else
				{
					sw = File.CreateText(fileDebug);
				}

				sw.WriteLine(DateTime.Now.ToString() + ":" + mes);
				sw.Flush();
				sw.Close();
			}
			catch { }
		}
		/// <summary>
		/// Copies the serialized fields and Description into a new object; the XmlIgnore fields
		/// keep their defaults on the copy, so call metArgument on it to rebuild them from S4 and
		/// S5.
		/// </summary>
		public TVToolsResponseComputersEVW copie() {
			TVToolsResponseComputersEVW cp = new TVToolsResponseComputersEVW();
			cp.counterID = this.counterID;
			cp.PCName = this.PCName;
			cp.machineCode = this.machineCode;
			cp.type = this.type;
			cp.company_ID = this.company_ID;
			cp.Description = this.Description;
			cp.MaintenanceType = this.MaintenanceType;
			cp.MaintenanceLogin = this.MaintenanceLogin;
			cp.MaintenancePassword = this.MaintenancePassword;
			cp.MaintenanceName = this.MaintenanceName;
			cp.S1 = this.S1;
			cp.S2 = this.S2;
			cp.S3 = this.S3;
			cp.S4 = this.S4;
			cp.S5 = this.S5;
			cp.S6 = this.S6;
			cp.level = this.level;
			cp.levelName = this.levelName;
			cp.present = this.present;
			return cp;
		}
		public int counterID = 0;
		public string PCName = "";
		public string machineCode = "";
		public int type = 0;
		public int company_ID =0;

		public int MaintenanceType=0;
		public string MaintenanceLogin = "";
		public string MaintenancePassword = "";
		public string MaintenanceName = "";
		public string S1 = "";
		public string S2 = "";
		public string S3 = "";
		public string S4 = "";
		public string S5 = "";
		public string S6 = "";


		public int level = 0;
		public string levelName = "";
		public bool present = true;
		[System.Xml.Serialization.XmlIgnore]
		public int doNotSendAlarm = 0;
		[System.Xml.Serialization.XmlIgnore]
		public int picture = 0;
		[System.Xml.Serialization.XmlIgnore]
		public int flag1 = 0;
		[System.Xml.Serialization.XmlIgnore]
		public string IP = "";
		[System.Xml.Serialization.XmlIgnore]
		public string infoIP = "";
		[System.Xml.Serialization.XmlIgnore]
		public string lat = "";
		[System.Xml.Serialization.XmlIgnore]
		public string lon = "";
		[System.Xml.Serialization.XmlIgnore]
		public string var0 = "";
		[System.Xml.Serialization.XmlIgnore]
		public string var1 = "";
		[System.Xml.Serialization.XmlIgnore]
		public string var2 = "";
		[System.Xml.Serialization.XmlIgnore]
		public int dureeMedia = 0;
		[System.Xml.Serialization.XmlIgnore]
		public string listeMedia = "";
		[System.Xml.Serialization.XmlIgnore]
		public bool mustIncludePauseEmi = false;
		[System.Xml.Serialization.XmlIgnore]
		public int heure1 = 0;
		[System.Xml.Serialization.XmlIgnore]
		public int heure2 = 0;
		[System.Xml.Serialization.XmlIgnore]
		public int heure3 = 0;
		[System.Xml.Serialization.XmlIgnore]
		public int heure4 = 0;
		[System.Xml.Serialization.XmlIgnore]
		public int heure5 = 0;
		[System.Xml.Serialization.XmlIgnore]
		public int heure6 = 0;
		[System.Xml.Serialization.XmlIgnore]
		public string timeZone = "";
		[System.Xml.Serialization.XmlIgnore]
		public string MAC = "";
		[System.Xml.Serialization.XmlIgnore]
		public int freeSpace = 0;
		[System.Xml.Serialization.XmlIgnore]
		public bool alarm = false;
		[System.Xml.Serialization.XmlIgnore]
		public string ipLocal = "";
		[System.Xml.Serialization.XmlIgnore]
		public int RDPWidth = 0;
		[System.Xml.Serialization.XmlIgnore]
		public int RDPHeight = 0;
		[System.Xml.Serialization.XmlIgnore]
		public int licencePb = 0;
		[System.Xml.Serialization.XmlIgnore]
		public string Kasa1 = "";
		[System.Xml.Serialization.XmlIgnore]
		public string Kasa2 = "";
		[System.Xml.Serialization.XmlIgnore]
		public string Kasa3 = "";
		[System.Xml.Serialization.XmlIgnore]
		public string selectedDevices="";
		[System.Xml.Serialization.XmlIgnore]
		public int currentLevel = 0;
		

		/// <summary>
		/// Clears each field it derives before reading, so a key absent from S4 or S5 reads back as
		/// 0, false or empty rather than keeping an older value. A numeric key whose text fails
		/// Int32.Parse is left at 0.
		/// </summary>
		public void metArgument()
		{
			doNotSendAlarm = 0;
			picture =0;
			flag1 = 0;
			IP = "";
			infoIP = "";
			var0 = "";
			var1 = "";
			var2 = "";
			lat="";
			lon="";
			MAC = "";
			freeSpace = 0;
			ipLocal = "";
			alarm = false;
			licencePb = 0;
			RDPWidth = 0;
			RDPHeight = 0;
			Kasa1 = "";
			Kasa2 = "";
			Kasa3 = "";
			selectedDevices = "";

			// Reads keys 1 to 12 and 14 of S4; key 13 is neither read here nor written by
			// faitArgument.
			if (S4!=null && S4!="")
			{				
				string st = getArgument(S4, 1);
				if (st != "")
				{
					try
					{
						doNotSendAlarm = Int32.Parse(st);
					}
					catch { }
				}
				st = getArgument(S4, 2);
				if (st != "")
				{
					try
					{
						picture = Int32.Parse(st);
					}
					catch { }
				}

				st = getArgument(S4, 3);
				if (st != "")
				{
					try
					{
						flag1 = Int32.Parse(st);
					}
					catch { }
				}
				IP = getArgument(S4, 4);
				infoIP = getArgument(S4, 5);
				lat = getArgument(S4, 6);
				lon = getArgument(S4, 7);
				st = getArgument(S4, 8);
				if (st != "")
				{
					try
					{
						RDPWidth = Int32.Parse(st);
					}
					catch { }
				}
				st = getArgument(S4, 9);
				if (st != "")
				{
					try
					{
						RDPHeight = Int32.Parse(st);
					}
					catch { }
				}
				Kasa1 = getArgument(S4, 10);
				Kasa2 = getArgument(S4, 11);
				Kasa3 = getArgument(S4, 12);
				selectedDevices = getArgument(S4, 14);
			}
			// Reads keys 1 to 7 of S5.
			if (S5 != null && S5 != "") {
				MAC = getArgument(S5, 1);
				string s = getArgument(S5, 2);
				if (s != "")
				{
					try
					{
						freeSpace = Int32.Parse(s);
						// alarm is derived only here, when key 2 parses to a value below 15, and
						// faitArgument1 does not store it. A freeSpace of 0 is never written, so
						// it reads back as a missing key and leaves alarm false, while a stored 5
						// sets alarm.
						if (freeSpace < 15)
							alarm = true;
					}
					catch { }
				}
				ipLocal = getArgument(S5, 3);
				s = getArgument(S5, 4);
				if (s != "")
				{
					try
					{
						licencePb = Int32.Parse(s);
					}
					catch { }
				}
				var0 = getArgument(S5, 5);
				var1 = getArgument(S5, 6);
				var2 = getArgument(S5, 7);
			}
		}
		/// <summary>
		/// Returns the value stored under key num in a "key,value¤key,value" string, or "" when the
		/// key is absent or the text is malformed. It walks entry by entry: it reads the key up to
		/// the next comma, returns the text up to the next '¤' (or the end) on a match, and
		/// otherwise jumps past the next '¤'. Example with source "1,1¤2,3¤6,45.2" and num 6: keys
		/// 1 and 2 are passed over, key 6 matches at the comma at index 9, no '¤' follows, so
		/// "45.2" is returned.
		/// </summary>
		public string getArgument(string source, int num)
		{
			int p; int oldp = -1;
			int virg = -1;
			int n = -1;
			try
			{
				if (source == null || source == "") return "";
				while (true)
				{
					// Only the first comma after a key ends that key, so a value may itself
					// contain commas; a value containing '¤' is cut at that sign when read back.
					virg = source.IndexOf(',', oldp + 1);
					if (virg == -1) return "";
					string st = source.Substring(oldp + 1, virg - oldp - 1);
					// A key that is not a number throws here, and the catch turns that into "".
					n = Int32.Parse(st);
					// Keys must ascend: reaching a key above num stops the search, which is why
					// the writers add keys in rising order.
					if (n > num)
						return "";
					if (n == num)
					{
						p = source.IndexOf('¤', virg + 1);
						if (p == -1)
						{
							return source.Substring(virg + 1);
						}
						else
						{
							return source.Substring(virg + 1, p - virg - 1);
						}
					}
					oldp = source.IndexOf('¤', virg + 1);
					if (oldp == -1)
					{
						return "";
					}
				}
			}
			catch { }
			return "";
		}
		/// <summary>
		/// Rebuilds S4 from scratch in rising key order, 1 to 12 then 14, leaving out each zero
		/// number or empty string; it writes nothing to S5. Example: picture 3 and lat "45.2" alone
		/// give "2,3¤6,45.2".
		/// </summary>
		public void faitArgument()
		{
			S4 = "";
			if (doNotSendAlarm != 0)
				S4= addArgument(S4, 1, doNotSendAlarm.ToString());
			if (picture != 0)
				S4 = addArgument(S4, 2, picture.ToString());
			if (flag1 != 0)
				S4 = addArgument(S4, 3, flag1.ToString());
			if (IP!="")
				S4 = addArgument(S4, 4, IP);
			if (infoIP != "")
				S4 = addArgument(S4, 5, infoIP);
			if (lat != "")
				S4 = addArgument(S4, 6, lat);
			if (lon != "")
				S4 = addArgument(S4, 7, lon);
			if (RDPWidth != 0)
				S4 = addArgument(S4, 8, RDPWidth.ToString());
			if (RDPHeight != 0)
				S4 = addArgument(S4, 9, RDPHeight.ToString());
			if (Kasa1 != "")
				S4 = addArgument(S4, 10, Kasa1);
			if (Kasa2 != "")
				S4 = addArgument(S4, 11, Kasa2);
			if (Kasa3 != "")
				S4 = addArgument(S4, 12, Kasa3);
			if (selectedDevices != "")
				S4 = addArgument(S4, 14,selectedDevices);
		}
		/// <summary>
		/// Same scheme for S5 with keys 1 to 7, rebuilt from scratch; alarm is not stored, because
		/// metArgument derives it from freeSpace.
		/// </summary>
		public void faitArgument1()
		{
			S5 = "";
			if (MAC != "")
				S5 = addArgument(S5, 1, MAC);
			if (freeSpace != 0)
				S5 = addArgument(S5, 2, freeSpace.ToString());
			if (ipLocal != "")
				S5 = addArgument(S5, 3, ipLocal);
			if (licencePb != 0)
				S5 = addArgument(S5, 4, licencePb.ToString());
			if (var0 != "")
				S5 = addArgument(S5, 5, var0);
			if (var1 != "")
				S5 = addArgument(S5, 6, var1);
			if (var2 != "")
				S5 = addArgument(S5, 7, var2);
		}
		/// <summary>
		/// Appends "num,arg" to source, with '¤' before it unless source is empty. A null source
		/// counts as empty, and a null or empty arg returns source unchanged. It checks neither
		/// order nor duplicates, so callers must add keys in rising order for getArgument to find
		/// them.
		/// </summary>
		public string addArgument(string source,int num,string arg)
		{
			if (source == null) source = "";
			if (arg == null || arg == "") return source;
			else if (source == "") return source+ num.ToString() + "," +  arg;
			else return source + "¤" + num.ToString() + "," + arg;
		}
	}
	/// <summary>
	/// A computer row whose Param1 packs up to 31 numbered settings. The XmlIgnore properties are
	/// filled from Param1 by putArgument and written back by faitArgument, and the XmlIgnore fields
	/// at the end hold runtime state that is not serialized. Sorting is by PCName.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class TVTComputer : basicParametersClass, IComparable
	{
		[System.Xml.Serialization.XmlIgnore]
		public string version { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string TVLauncher { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string TVService { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string Brand { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string Display { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string Hardware { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public bool rooted { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string androidVersion { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string screenResolution { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string audio { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string timezone { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string levelName { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string ScreenOrientation { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string CacheUpdateDelay { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string StreamExoplayer { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string DisableExoplayer { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string VideoRenderMode { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string DisableWebSocket { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string EnableWebSocketServer { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string WebSocketServer { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string UserVariable0 { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string UserVariable1 { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string UserVariable2 { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string UserVariable3 { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string UserVariable4 { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string UserVariable5 { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string UserVariable6 { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string UserVariable7 { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string UserVariable8 { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string lanInfo { get; set; }
		[System.Xml.Serialization.XmlIgnore]
		public string licence { get; set; }
		
		/// <summary>
		/// Clears every property to empty or false before reading, so a key missing from Param1
		/// does not keep an earlier value; when Param1 is null or empty, all of them stay cleared.
		/// </summary>
		public void putArgument()
		{
			string s;

			version = "";
			TVLauncher = "";
			TVService = "";
			Brand = "";
			Display = "";
			Hardware = "";
			rooted = false;
			androidVersion = "";
			screenResolution = "";
			audio = "";
			timezone = "";
			levelName = "";
			ScreenOrientation = "";
			CacheUpdateDelay = "";
			StreamExoplayer = "";
			DisableExoplayer = "";
			VideoRenderMode = "";
			DisableWebSocket = "";
			EnableWebSocketServer = "";
			WebSocketServer = "";
			UserVariable0 = "";
			UserVariable1 = "";
			UserVariable2 = "";
			UserVariable3 = "";
			UserVariable4 = "";
			UserVariable5 = "";
			UserVariable6 = "";
			UserVariable7 = "";
			UserVariable8 = "";
			lanInfo = "";
			licence = "";

			if (Param1 != null && Param1 != "")
			{
				version = getArgument(Param1, 1);
				Brand = getArgument(Param1, 2);
				Display = getArgument(Param1, 3);
				Hardware = getArgument(Param1, 4);
				androidVersion = getArgument(Param1, 5);
				screenResolution = getArgument(Param1, 6);
				audio = getArgument(Param1, 7);
				timezone = getArgument(Param1, 8);
				TVLauncher = getArgument(Param1, 9);
				TVService = getArgument(Param1, 10);
				// Only the exact text "true" sets rooted; faitArgument writes that text, so any
				// other stored value reads back as false.
				s = getArgument(Param1, 11);
				if(s=="true")
				{
					rooted = true;
				}
				levelName = getArgument(Param1, 12);
				ScreenOrientation = getArgument(Param1, 13);
				CacheUpdateDelay = getArgument(Param1, 14);
				StreamExoplayer = getArgument(Param1, 15);
				DisableExoplayer = getArgument(Param1, 16);
				VideoRenderMode = getArgument(Param1, 17);
				DisableWebSocket = getArgument(Param1, 18);
				EnableWebSocketServer = getArgument(Param1, 19);
				WebSocketServer = getArgument(Param1, 20);
				UserVariable0 = getArgument(Param1, 21);
				UserVariable1 = getArgument(Param1, 22);
				UserVariable2 = getArgument(Param1, 23);
				UserVariable3 = getArgument(Param1, 24);
				UserVariable4 = getArgument(Param1, 25);
				UserVariable5 = getArgument(Param1, 26);
				UserVariable6 = getArgument(Param1, 27);
				UserVariable7 = getArgument(Param1, 28);
				UserVariable8 = getArgument(Param1, 29);
				lanInfo = getArgument(Param1, 30);
				licence = getArgument(Param1, 31);
			}	
		}
		/// <summary>
		/// Rebuilds Param1 from scratch with keys 1 to 31 in rising order, skipping empty
		/// properties and writing key 11 only when rooted; Param2 to Param5 are untouched. A
		/// property still null, as before any putArgument call, passes the != "" test but is
		/// skipped by addArgument. Example: Brand "X" with rooted set gives "2,X¤11,true".
		/// </summary>
		public void faitArgument()
		{
			Param1 = "";
			if(version!="")
			{
				Param1 = addArgument(Param1, 1, version);
			}
			if(Brand!="")
			{
				Param1 = addArgument(Param1, 2, Brand);
			}
			if (Display != "")
			{
				Param1 = addArgument(Param1, 3, Display);
			}
			if (Hardware != "")
			{
				Param1 = addArgument(Param1, 4, Hardware);
			}
			if (androidVersion != "")
			{
				Param1 = addArgument(Param1, 5, androidVersion);
			}
			if (screenResolution != "")
			{
				Param1 = addArgument(Param1, 6, screenResolution);
			}
			if (audio != "")
			{
				Param1 = addArgument(Param1, 7, audio);
			}
			if (timezone != "")
			{
				Param1 = addArgument(Param1, 8, timezone);
			}
			if (TVLauncher != "")
			{
				Param1 = addArgument(Param1, 9, TVLauncher);
			}
			if (TVService != "")
			{
				Param1 = addArgument(Param1, 10, TVService);
			}
			if (rooted)
			{
				Param1 = addArgument(Param1, 11, "true");
			}
			if (levelName != "")
			{
				Param1 = addArgument(Param1, 12, levelName);
			}
			if (ScreenOrientation != "")
			{
				Param1 = addArgument(Param1, 13, ScreenOrientation);
			}
			if (CacheUpdateDelay != "")
			{
				Param1 = addArgument(Param1, 14, CacheUpdateDelay);
			}
			if (StreamExoplayer != "")
			{
				Param1 = addArgument(Param1, 15, StreamExoplayer);
			}
			if (DisableExoplayer != "")
			{
				Param1 = addArgument(Param1, 16, DisableExoplayer);
			}
			if (VideoRenderMode != "")
			{
				Param1 = addArgument(Param1, 17, VideoRenderMode);
			}
			if (DisableWebSocket != "")
			{
				Param1 = addArgument(Param1, 18, DisableWebSocket);
			}
			if (EnableWebSocketServer != "")
			{
				Param1 = addArgument(Param1, 19, EnableWebSocketServer);
			}
			if (WebSocketServer != "")
			{
				Param1 = addArgument(Param1, 20, WebSocketServer);
			}
			if (UserVariable0 != "")
			{
				Param1 = addArgument(Param1, 21, UserVariable0);
			}
			if (UserVariable1 != "")
			{
				Param1 = addArgument(Param1, 22, UserVariable1);
			}
			if (UserVariable2 != "")
			{
				Param1 = addArgument(Param1, 23, UserVariable2);
			}
			if (UserVariable3 != "")
			{
				Param1 = addArgument(Param1, 24, UserVariable3);
			}
			if (UserVariable4 != "")
			{
				Param1 = addArgument(Param1, 25, UserVariable4);
			}
			if (UserVariable5 != "")
			{
				Param1 = addArgument(Param1, 26, UserVariable5);
			}
			if (UserVariable6 != "")
			{
				Param1 = addArgument(Param1, 27, UserVariable6);
			}
			if (UserVariable7 != "")
			{
				Param1 = addArgument(Param1, 28, UserVariable7);
			}
			if (UserVariable8 != "")
			{
				Param1 = addArgument(Param1, 29, UserVariable8);
			}
			if (lanInfo != "")
			{
				Param1 = addArgument(Param1, 30, lanInfo);
			}
			if (licence != "")
			{
				Param1 = addArgument(Param1, 31, licence);
			}
		}
		int IComparable.CompareTo(object obj) {
			TVTComputer p = (TVTComputer)obj;
			return String.Compare(this.PCName, p.PCName);
		}

		public int compteur = 0;
		public int company_ID = 0;
		public string PCName = "";
		public int type = 0;
		public string machineCode = "";
		public string MAC = "";
		public int Level = 0;
		public string Param1 = "";	
		public string Param2 = "";
		public string Param3 = "";
		public string Param4 = "";
		public string Param5 = "";
		public DateTime lastModified = new DateTime(1900, 1, 1);
		public int compteurEVW = 0;
		public DateTime dateCommande = new DateTime(1900, 1, 1);
		public DateTime dateFinGarantie = new DateTime(1900, 1, 1);
		public string numeroSerie = "";
		public string numeroCommande = "";
		public string site = "";
		[System.Xml.Serialization.XmlIgnore]
		public int state = 0;
		[System.Xml.Serialization.XmlIgnore]
		public string since = "";
		[System.Xml.Serialization.XmlIgnore]
		public TVToolsResponseComputersEVW computer = null;
		[System.Xml.Serialization.XmlIgnore]
		public DateTime sinceDate = new DateTime(1900, 1, 1);
		[System.Xml.Serialization.XmlIgnore]
		public bool stop = false;
		[System.Xml.Serialization.XmlIgnore]
		public int currentElementSinceI=0;
		[System.Xml.Serialization.XmlIgnore]
		public string currentElement = "";
		[System.Xml.Serialization.XmlIgnore]
		public bool diffuseurEstOK = false;
		[System.Xml.Serialization.XmlIgnore]
		public string _PCInfo = "";
		[System.Xml.Serialization.XmlIgnore]
		public string _PCInfoWS = "";
		[System.Xml.Serialization.XmlIgnore]
		public bool done = false;
		[System.Xml.Serialization.XmlIgnore]
		public int nothing = 0;
	}
	/// <summary>
	/// One timestamped entry of a computer report; a list sort puts the earliest date first.
	/// </summary>
	public class reportCpInfo : IComparable{
		public int counter;
		public DateTime date;
		public string type;
		public string info;
		int IComparable.CompareTo(object obj) {
			reportCpInfo p = (reportCpInfo)obj;
			return DateTime.Compare(this.date, p.date);
		}
	}
	/// <summary>
	/// Report rows for one level, with its entries in infos; these rows sort by name.
	/// </summary>
	public class reportCp : IComparable
	{
		public int level;
		public string name;
		public string version;
		public string levelName;
		public string Brand;
		public string Display;
		public string Hardware;
		public string AndroidVersion;
		public int state=0;
		int IComparable.CompareTo(object obj) {
			reportCp p = (reportCp)obj;
			return string.Compare(this.name,p.name);
		}
		public List<reportCpInfo> infos = new List<reportCpInfo>();
	}
	
	public class reportCpHead
	{
		/// <summary>
		/// Merges reports by level with a linear search. If a report with the same level already
		/// exists, only cp.infos[0] is appended to it and the rest of cp is dropped, so cp must
		/// carry at least one entry in that case. Example: adding A (level 2, entry x), then B
		/// (level 2, entry y), leaves one item A whose infos are x and y.
		/// </summary>
		public void ajouteReportCp(reportCp cp)
		{
			if (items.Count != 0)
			{
				for (int i = 0; i < items.Count; i++)
				{
					if (cp.level == items[i].level)
					{
						items[i].infos.Add(cp.infos[0]);
						return;
					}
				}
			}
			items.Add(cp);
		}
		public List<reportCp> items = new List<reportCp>();
	}

	/// <summary>
	/// A report row identified by compteur; these rows sort by name.
	/// </summary>
	public class reportCp1 : IComparable
	{
		public int compteur;
		public string name;
		public string levelName;
		public int state = 0;
		int IComparable.CompareTo(object obj) {
			reportCp1 p = (reportCp1)obj;
			return string.Compare(this.name, p.name);
		}
	}
	public class reportCpHead1
	{
		/// <summary>
		/// Keeps the first row for each compteur; a later row with the same compteur is dropped
		/// whole, fields included, after a linear search.
		/// </summary>
		public void ajouteReportCp(reportCp1 cp)
		{
			if (items.Count != 0)
			{
				for (int i = 0; i < items.Count; i++)
				{
					if (cp.compteur == items[i].compteur)
					{
						return;
					}
				}
			}
			items.Add(cp);
		}
		public List<reportCp1> items = new List<reportCp1>();
	}
	/// <summary>
	/// One row of table ApplicationItems: compteur, dashboard (the TVTDashboard's compteur), type,
	/// mid, order, name, Param1 to Param5. An item keeps its values in its Param columns as they
	/// are, so putArgument has nothing to unpack.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class TVTDashboardItem : basicParametersClass, IComparable {
		public int compteur = 0;
		public int dashboard = 0;
		public int type = 0;
		public int mid = 0;
		public int order = 0;
		public string name = "";
		public string Param1 = "";
		public string Param2 = "";
		public string Param3 = "";
		public string Param4 = "";
		public string Param5 = "";
		public void putArgument() {
		}
		int IComparable.CompareTo(object obj) {
			TVTDashboardItem p = (TVTDashboardItem)obj;
			return String.Compare(this.name, p.name);
		}
	}
}
