/*
 * Defines the XmlSerializer classes for design documents. XMLDesignPages holds page settings and a
 * list of XMLDesignObject entries, XMLDesignObject and XMLBDD each carry a serialized Core string
 * beside fields marked XmlIgnore, and XMLDesignBDD is a field of XMLBDD that is not serialized
 * with it. TVToolsPDFVSettings also does the file I/O: write hands the instance to
 * SerializeObject, which builds indented UTF-8 XML in memory before it creates the file. load
 * reads a file, adds the XML declaration and namespace attributes when they are missing, and
 * deserializes a fresh instance.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Data.OleDb;

using System.Security.Cryptography;
using System.Xml;
using System.Reflection;

namespace QuaviZo.sources
{
  /// <summary>
  /// XmlRoot names the element only when this class is the document root. Inside XMLDesignPages,
  /// each entry is written as an OBJECT element, as set by XmlArrayItem.
  /// </summary>
  [XmlRootAttribute("XMLDesignObject")]
  [System.Reflection.Obfuscation(Exclude = true)]
  public class XMLDesignObject
  {
    public int typeObjet = 0;
    public string Core = "";
    /// <summary>
    /// decodedCore and objg are XmlIgnore, so only typeObjet and Core reach the XML. A freshly
    /// deserialized object has these two at their initial values.
    /// </summary>
    [XmlIgnore()]
    public string decodedCore = "";

    [XmlIgnore()]
    public XMLDesignObjetG objg = new XMLDesignObjetG();
  }

  [XmlRootAttribute("XMLDesignPages")]
  [System.Reflection.Obfuscation(Exclude = true)]
  public class XMLDesignPages
  {
    public int visible = 0;
    public int myTemps = 0;
    public int myTempsf = 0;

    public string effetAppName = "";
    public string effetAppParam = "";
    public int effetAppSpeed = 0;
    public int tempsDepasse = 0;

    public int pointStat = 0;
    public int condJ = 0;
    public int dateDebut = 0;
    public int dateFin = 0;
    public int heurejDebut = 0;
    public int heurejFin = 0;
    /// <summary>
    /// nbreObjet is stored on its own, and nothing in this class keeps it equal to objets.Count.
    /// </summary>
    public int nbreObjet = 0;
    public int dureePage = 0;
    public int RColor = 0;
    public int GColor = 0;
    public int BColor = 0;
    public string dateDebutS = "";
    public string dateFinS = "";

    public string nomPage = "";

    [XmlArray("OBJECTS"), XmlArrayItem("OBJECT")]
    public List<XMLDesignObject> objets = new List<XMLDesignObject>();
  }

  [XmlRootAttribute("XMLDesignBDD")]
  [System.Reflection.Obfuscation(Exclude = true)]
  public class XMLDesignBDD
  {
    public int DonneesFL = 0;
    public int DonneesNombreChamps = 0;
    public int DonneesOrg = 0;
    public string DonneesExcelFilename = "";
    public string DonneesExcelSheet = "";
    public string DonneesExcelStartCell = "";
    public string DonneesMDBSQL = "";
    public string DonneesMDBFilename = "";
    public string DonneesConnectionString = ""; // ex RSSServer

    public string DonneesRSSName = "";
    public string RoomBookingVar = "";           // must be stored ass String because this is lagacy code and name "Type" should not exist in this class
    public string customDate = "";

    public string DonneesTrie = "";
    public string DonneesFiltre = "";
    public int DonneesFirst = 0;
    public int DonneesPage = 0;

    public string typeDonneesEntree = "";

    public string name = "";
    public string tempFile = "";

    public int datasCollectorMode = 0;
    public int datasCollectorDelai = 0;
    public string DonneesFiltre1 = "";
  }

  [XmlRootAttribute("XMLBDD")]
  [System.Reflection.Obfuscation(Exclude = true)]
  public class XMLBDD
  {
    public string Core = "";
    [XmlIgnore()]
    public string decodedCore = "";
    /// <summary>
    /// Not serialized, so an XMLBDD file holds only Core. After each deserialization, xmlDesignBDD
    /// is a new XMLDesignBDD with all defaults.
    /// </summary>
    [XmlIgnore()]
    public XMLDesignBDD xmlDesignBDD = new XMLDesignBDD();
  }

  [System.Reflection.Obfuscation(Exclude = true)]
  public class ScheduleListElt
  {
    public string levelName = "";
    public List<string> name = new List<string>();
    public List<int> type = new List<int>();
    public int subLevelIndex = 0;
    public int id = 0;
  }

  [System.Reflection.Obfuscation(Exclude = true)]
  public class TVTSyncFile
  {
    public string name = "";
    public int type = 0;  // 0: directory, 1: file
    public bool doit = false;
  }

  [System.Reflection.Obfuscation(Exclude = true)]
  public class TVToolsPDFVSettings
  {
    public string pdfName = "";  // tvdata/temp : nom unique
    public int hwnd = 0;
    public string priveTemp = "";  // tvprive/temp
    public int dpi = 0;
    public int taillex = 0;  // et pas taille
    public int tailley = 0;
    public int modeAndroid = 0;
    public string fullName = ""; // nom complet du fichier
    public int start = 0;
    public int end = 0;

    public static string UTF8ByteArrayToString(Byte[] characters)
    {
      System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
      String constructedString = encoding.GetString(characters, 0, characters.Length);
      return (constructedString);
    }

    public static Byte[] StringToUTF8ByteArray(string pXmlString)
    {
      System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
      Byte[] byteArray = encoding.GetBytes(pXmlString);
      return byteArray;
    }


    /// <summary>
    /// Serializes any object to an indented UTF-8 XML file. Errors are only written to the console;
    /// if serialization fails, the file is left untouched.
    /// </summary>
    public static void SerializeObject(object pObject, string filename)
    {
      string XmlizedString = "";
      try
      {
        // utf-8 vs utf-16
        MemoryStream memoryStream = new MemoryStream();
        // The serializer is built for the runtime type of pObject, so a null pObject throws here
        // and ends up in the catch below.
        XmlSerializer xs = new XmlSerializer(pObject.GetType());
        XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);
        xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
        xs.Serialize(xmlTextWriter, pObject);
        // BaseStream is the same MemoryStream that was passed to the writer, so ToArray returns
        // the serialized bytes.
        memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
        XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
      }
      catch (Exception e)
      {
        Console.WriteLine("error:" + e.Message.ToString());
        return;
      }

      // write into File
      try
      {
        // File.CreateText creates the file, or truncates an existing one, and writes UTF-8. This
        // step runs only once the whole XML string has been built.
        StreamWriter f = File.CreateText((string)filename);
        f.Write(XmlizedString);
        f.Close();
        f.Dispose();
      }
      catch (Exception e)
      {
        Console.WriteLine("error:" + e.Message.ToString());
      }
    }

    /// <summary>
    /// Returns a new instance rather than filling this one. Any exception, such as a missing file
    /// or XML that does not deserialize, yields null.
    /// </summary>
    public TVToolsPDFVSettings load(string path)
    {
      TVToolsPDFVSettings tvtpdfvset = null;
      try
      {
        // decodage fichier en memoire
        StreamReader fichier = new StreamReader(path);
        string xxx = fichier.ReadToEnd();
        fichier.Close();
        fichier.Dispose();

        // Case-insensitive search for the xsi namespace declaration that XmlSerializer puts on the
        // root element. If it is absent, the file was written without that header.
        int testHeader = xxx.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"",
            StringComparison.OrdinalIgnoreCase);

        if (testHeader == -1)
        {
          // Example: text starting with <TVToolsPDFVSettings><dpi>96</dpi> becomes the XML
          // declaration followed by <TVToolsPDFVSettings xmlns:xsi=...
          // xmlns:xsd=...><dpi>96</dpi>. A root tag that has any attributes does not match and is
          // left as is.
          xxx = xxx.Replace("<TVToolsPDFVSettings>",
                  "<?xml version=\"1.0\" encoding=\"utf-8\"?><TVToolsPDFVSettings xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
        }


        tvtpdfvset = new TVToolsPDFVSettings();
        XmlSerializer formatter = new XmlSerializer(this.GetType());
        // The possibly rewritten text is turned back into UTF-8 bytes so the serializer reads it
        // from memory, not from the file.
        var stream = new MemoryStream(StringToUTF8ByteArray(xxx));

        tvtpdfvset = (TVToolsPDFVSettings)formatter.Deserialize(stream);

      }
      catch (Exception exc)
      {
        string titi = "in EcranCommandParams load: " + exc.Message.ToString();
        tvtpdfvset = null;
      }

      return tvtpdfvset;
    }

    /// <summary>
    /// Returns nothing, so callers cannot tell whether the file was written. SerializeObject
    /// reports failures only on the console.
    /// </summary>
    public void write(string fname)
    {
      try
      {
        SerializeObject(this, fname);
      }
      catch (Exception exc)
      {
        string exceptStr = "error in EcranCommandParams write: " + exc.Message.ToString();
      }
    }
  }

  [XmlRootAttribute("DesignListItem")]
  [System.Reflection.Obfuscation(Exclude = true)]
  public class DesignListItem
  {
    public string name = "";
    public string date = "";
  }
}
