/*
 * Holds the model types for bookings, rooms, sites, tree entries, logs, stored token responses and
 * publications. Most are plain data holders whose constructors or field initializers replace nulls
 * with empty strings or zeros. TELREVEXTwitterParams and TVTRSSFeed also save and load themselves
 * as XML. Their write passes the object to SerializeObject, which runs XmlSerializer into an
 * indented UTF-8 memory buffer and writes the decoded text with File.CreateText. Their load reads
 * the file as text, adds the schema namespaces to the root tag when they are missing, encodes the
 * text back to UTF-8 bytes and deserializes a new instance, so the object load is called on is
 * left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace DorvoMex.Models
{
    public class booking
    {
		public int roomId { get; set; }
		public bool mustDoIt { get; set; }  
		public string startDate { get; set; }
		public string endDate { get; set; }
		public string title { get; set;  }
		public string description { get; set; }
		public string recurrence { get; set; }
		public string exception { get; set; }
		public string eventId { get; set; }
		public string recurringEventId { get; set; }
		public int color { get; set; }
		public string attachment1 { get; set; }
		public string attachment2 { get; set; }
		public string attachment3 { get; set; }
		public int status { get; set; }
		public string author { get; set; }
		public int authorId { get; set; }
		public DateTime CreatedDate { get; set; }
		public DateTime lastModifiedDate { get; set; }
		public string lastModifiedBy { get; set; }
		public int lastModifiedId { get; set; }
		public int linked { get; set; }
		public int consent { get; set; }
		public string confCode { get; set; }
		public int recurrenceType { get; set; }
		public QuaviZo.sources.recurBooking RecurBooking { get; set; }
		public string authorEmail { get; set; }
		public int doNotShow { get; set; }

		/// <summary>
		/// Every string property starts as "" and every int as 0, except mustDoIt, which starts as
		/// true. RecurBooking is set to null explicitly. CreatedDate and lastModifiedDate are not
		/// assigned, so they keep default(DateTime).
		/// </summary>
		public booking()
		{
			this.roomId = 0;
			this.mustDoIt = true;
			this.startDate = "";
			this.endDate = "";
			this.title = "";
			this.description = "";
			this.recurrence = "";
			this.exception = "";
			this.eventId = "";
			this.recurringEventId = "";
			this.color = 0;
			this.attachment1 = "";
			this.attachment2 = "";
			this.attachment3 = "";
			this.status = 0;
			this.author = "";
			this.authorEmail = "";
			this.authorId = 0;
			this.consent = 0;
			lastModifiedBy = "";
			lastModifiedId = 0;
			linked = 0;
			confCode = "";
			recurrenceType = 0;
			RecurBooking = null;
			doNotShow = 0;
		}
	}

	public class bookingParameters
	{
		public int batimentId { get; set; }
		public int attendeesNum { get; set; }
		public string date { get; set; }
		public int visio { get; set; }
		public int roomId { get; set; }
		public int mode { get; set; }

		/// <summary>
		/// Only mode is set. The other ints stay 0 and date stays null.
		/// </summary>
		public bookingParameters()
		{
			mode = 0;
		}
	}

	public class bookingRoom
	{
		public int id { get; set; }
		public string Name { get; set; }
		public string Param { get; set; }
		public string Description { get; set; }
		public int capacity { get; set; }
		public string Params { get; set; }
		public string signageName { get; set; }
		public string calendarName { get; set; }
		public QuaviZo.sources.RoomDatas roomDatas { get; set; }
		public string personInCharge { get; set; }
		public string defaultDescription { get; set; }

		/// <summary>
		/// roomDatas is always created here, so a new room never has a null roomDatas. Name, Param,
		/// Description and Params are not assigned and stay null.
		/// </summary>
		public bookingRoom()
		{
			roomDatas = new QuaviZo.sources.RoomDatas();
			this.signageName = "";
			this.calendarName = "";
			this.personInCharge = "";
			this.defaultDescription = "";
		}
	}

	/// <summary>
	/// Has no constructor, so every int is 0 and every string is null until it is assigned.
	/// </summary>
	public class bookingSites
	{
		public int compteur { get; set; }
		public string Name { get; set; }
		public int id { get; set; }
		public string Param { get; set; }
		public int bookingType { get; set; }
	}

	public class bookingTreeList
	{
		public int compteur { get; set; }
		public string Name { get; set; }
		public int id { get; set; }
		public int level { get; set; }
		public int type { get; set; }
		public string Param { get; set; }
		public bool capteurs { get; set; }
		public int mode { get; set; }

		public bookingTreeList()
		{
			mode = 0;
		}
	}

	public class userLogs
    {
		public int id = 0;
		public int type = 0;
		public string typeS = "";
		public int idElt = 0;
		public int idUser = 0;
		public string userName = "";
		/// <summary>
		/// dt starts at a fixed value from its initializer instead of default(DateTime).
		/// </summary>
		public DateTime dt = new DateTime(1900, 1, 1);
		public string Param = "";
	}

	public class StoredResponse
	{
		public string access_token { get; set; }
		public string token_type { get; set; }

		/// <summary>
		/// Nullable, so an absent expiry stays null and is not confused with 0.
		/// </summary>
		public long? expires_in { get; set; }

		public string refresh_token { get; set; }

		/// <summary>
		/// Issued is stored as text. DateTime.MinValue.ToString() is formatted with the current
		/// culture, so the stored string depends on the machine's culture settings.
		/// </summary>
		public string Issued { get; set; }

		public StoredResponse(string pRefreshToken)
		{
			refresh_token = pRefreshToken;
			Issued = DateTime.MinValue.ToString();
		}

		public StoredResponse()
		{
			Issued = DateTime.MinValue.ToString();
		}
	}


	public class multicastPublication
    {
		public string encryptedPassword = "";
		public string name = "";
		public int id = 0;
		public int idr = 0;
		public string parameters = "";
		public int emergency = 0;
	}

	public class TELREVEXTwitterElt
    {
		public string site = "";
		public string destFilename = "";
		/// <summary>
		/// Defaults of 15 for maxDays and 10 for maxTweets apply whenever the XML omits these
		/// elements, because the initializers run before deserialization fills in the fields.
		/// </summary>
		public int maxDays = 15;
		public int maxTweets = 10;
	}

	/// <summary>
	/// Fixes the XML root element name, which must match the literal tag that load searches for and
	/// replaces.
	/// </summary>
	[System.Xml.Serialization.XmlRootAttribute("TELREVEXTwitterParams")]
	public class TELREVEXTwitterParams
	{
		public string consumerKey = "YOUR_CONSUMER_KEY";
		public string consumerSecret = "YOUR_CONSUMER_SECRET";
		public string accessToken = "YOUR_ACCESS_TOKEN";
		public string accessTokenSecret = "YOUR_ACCESS_TOKEN_SECRET";
		public string rootDir = "c:\\temp";
		/// <summary>
		/// XmlSerializer writes each element of the list as a nested child of the root. An empty
		/// list produces an empty element.
		/// </summary>
		public List<TELREVEXTwitterElt> Elts = new List<TELREVEXTwitterElt>();

		/// <summary>
		/// A default UTF8Encoding does not throw on invalid byte sequences; it decodes them as
		/// replacement characters.
		/// </summary>
		public static string UTF8ByteArrayToString(byte[] characters)
		{
			System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
			string constructedString = encoding.GetString(characters);
			return (constructedString);
		}

		// Converts the String to UTF8 Byte array and is used in De serialization
		public static byte[] StringToUTF8ByteArray(string pXmlString)
		{
			System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
			byte[] byteArray = encoding.GetBytes(pXmlString);
			return byteArray;
		}


		// Serialize an object into an XML file
		public static void SerializeObject(object pObject, string filename)
		{
			// Any failure is caught and printed to the console, so callers of SerializeObject,
			// including write, never get an exception from it.
			try
			{
				string XmlizedString = null;
				System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
				System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(pObject.GetType());
				System.Xml.XmlTextWriter xmlTextWriter = new System.Xml.XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);
				xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
				xs.Serialize(xmlTextWriter, pObject);
				// BaseStream is the same MemoryStream passed to the XmlTextWriter, so ToArray
				// returns the serialized bytes.
				memoryStream = (System.IO.MemoryStream)xmlTextWriter.BaseStream;
				XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());

				// File.CreateText creates the file or overwrites an existing one, then writes the
				// string as UTF-8.
				System.IO.StreamWriter writer = System.IO.File.CreateText(filename);
				writer.Write(XmlizedString);
				writer.Close();
				writer.Dispose();
			}
			catch (Exception e)
			{
				Console.WriteLine("error:" + e.Message.ToString());
			}
		}

		/// <summary>
		/// Returns null if the file cannot be read. If reading succeeds but building the serializer
		/// or parsing fails, it returns the default-constructed instance from the next assignment,
		/// with the initializer defaults.
		/// </summary>
		public TELREVEXTwitterParams load(string fname)
		{
			TELREVEXTwitterParams rep = null;

			try
			{
				System.IO.StreamReader file = new System.IO.StreamReader(fname);

				string xmlString = file.ReadToEnd();
				file.Close();
				file.Dispose();

				// Files written without the XML Schema instance namespace get a declaration and
				// both namespaces spliced into the root tag. Only an exact, attribute-free
				// "<TELREVEXTwitterParams>" tag is matched, and the case-insensitive search means
				// any casing of the attribute counts as present.
				int idx = xmlString.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);

				if (idx == -1)
				{
					xmlString = xmlString.Replace("<TELREVEXTwitterParams>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><TELREVEXTwitterParams xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
				}

				// This assignment is why a parse error yields a default object instead of null:
				// Deserialize throws before rep is replaced.
				rep = new TELREVEXTwitterParams();
				System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(this.GetType());
				// The edited string is encoded back to bytes because XmlSerializer.Deserialize
				// reads from a Stream.
				System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(StringToUTF8ByteArray(xmlString));

				rep = (TELREVEXTwitterParams)xs.Deserialize(memoryStream);
			}
			catch (Exception ex)
			{
				Console.WriteLine("error: " + ex.Message.ToString());
			}

			return rep;
		}

		public void write(string fname)
		{
			try
			{
				SerializeObject(this, fname);
			}
			catch (Exception ex)
			{
				Console.WriteLine("error: " + ex.Message.ToString());
			}
		}
	}


	public class TVTRSSElt
	{
		public string title = "";
		public string picture = "";
		public string date = "";
		public string fromName = "";
		public string fromScreenName = "";
		public string fromPicture = "";
	}


	/// <summary>
	/// No XmlRoot attribute is present, so XmlSerializer uses the class name TVTRSSFeed as the root
	/// element, which is the tag load looks for.
	/// </summary>
	public class TVTRSSFeed
	{
		public List<TVTRSSElt> items = new List<TVTRSSElt>();

		public static string UTF8ByteArrayToString(byte[] characters)
		{
			System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
			string constructedString = encoding.GetString(characters);
			return (constructedString);
		}

		// Converts the String to UTF8 Byte array and is used in De serialization
		public static byte[] StringToUTF8ByteArray(string pXmlString)
		{
			System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
			byte[] byteArray = encoding.GetBytes(pXmlString);
			return byteArray;
		}


		// Serialize an object into an XML file
		public static void SerializeObject(object pObject, string filename)
		{
			try
			{
				string XmlizedString = null;
				System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
				System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(pObject.GetType());
				System.Xml.XmlTextWriter xmlTextWriter = new System.Xml.XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);
				xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
				xs.Serialize(xmlTextWriter, pObject);
				memoryStream = (System.IO.MemoryStream)xmlTextWriter.BaseStream;
				XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());

				System.IO.StreamWriter writer = System.IO.File.CreateText(filename);
				writer.Write(XmlizedString);
				writer.Close();
				writer.Dispose();
			}
			catch (Exception e)
			{
				Console.WriteLine("error:" + e.Message.ToString());
			}
		}

		/// <summary>
		/// Follows the same path as TELREVEXTwitterParams.load. It returns null when the file
		/// cannot be read and a fresh empty feed when parsing fails.
		/// </summary>
		public TVTRSSFeed load(string fname)
		{
			TVTRSSFeed rep = null;

			try
			{
				System.IO.StreamReader file = new System.IO.StreamReader(fname);

				string xmlString = file.ReadToEnd();
				file.Close();
				file.Dispose();

				int idx = xmlString.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);

				if (idx == -1)
				{
					// Only an exact, attribute-free "<TVTRSSFeed>" opening tag is replaced, so a
					// root tag that carries other attributes is left unchanged.
					xmlString = xmlString.Replace("<TVTRSSFeed>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><TVTRSSFeed xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
				}

				rep = new TVTRSSFeed();
				System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(this.GetType());
				System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(StringToUTF8ByteArray(xmlString));

				rep = (TVTRSSFeed)xs.Deserialize(memoryStream);
			}
			catch (Exception ex)
			{
				Console.WriteLine("error: " + ex.Message.ToString());
			}

			return rep;
		}

		/// <summary>
		/// SerializeObject already catches its own exceptions, so this handler only sees errors
		/// raised before that call starts.
		/// </summary>
		public void write(string fname)
		{
			try
			{
				SerializeObject(this, fname);
			}
			catch (Exception ex)
			{
				Console.WriteLine("error: " + ex.Message.ToString());
			}
		}

	}



	/// <summary>
	/// Both flags start as false and id starts as 0 until they are assigned.
	/// </summary>
	public class userDir
	{
		public int id = 0;
		public bool attached = false;
		public bool writeAccess = false;
	}

	/// <summary>
	/// All strings start as "" and all numbers as 0, so an unfilled instance serializes without
	/// nulls.
	/// </summary>
	public class slFieldP
	{
		public int num = 0;
		public string original = "";
		public string fbId = "";
		public string timestamp = "";
		public int width = 0;
		public int height = 0;
		public string url = "";
	}

	/// <summary>
	/// The fields start as zero, false or "" and carry no validation. Any check on ext or base64 is
	/// left to the code that uses them.
	/// </summary>
	public class importExcelClass
	{
		public int databaseID = 0;
		public bool addEnreg = false;
		public string base64 = "";
		public string ext = "";
		public int type = 0;
	}
}
