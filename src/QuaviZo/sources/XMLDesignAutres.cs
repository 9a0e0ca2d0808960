/*
 * Declares the XmlSerializer data classes for animation, video and sound design objects. Each
 * derives from XMLDesignObjetG and adds public fields that are written as XML elements named after
 * the field. The animation and video classes redeclare the keyframe fields with new, so code that
 * uses the derived type reads and writes these copies, not the inherited ones.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
  [System.Reflection.Obfuscation(Exclude = true)]
  public class XMLDesignAnim : XMLDesignObjetG
  {
    /// <summary>
    /// Every field starts at zero or an empty string, and that value stays in place when its
    /// element is missing from the XML being deserialized.
    /// </summary>
    public string nomAnim = "";

    public int pointEntree = 0;
    public int pointSortie = 0;
    public int transparent = 0;
    public int boucle = 0;
    public int temps = 0;
    public int coller = 0;
    public int dxD = 0;
    public int dyD = 0;
    public int opacite = 0;

    public int nbreImageSeconde = 0;

    /***********************************/
    /*          Keyframing (anim)      */
    /***********************************/
    public new int keyFMode = 0;
    public new int keyFNbreNodes = 0;
    /// <summary>
    /// The list is written as a keyFNodes wrapper element with one keyFNode element per string.
    /// keyFNbreNodes is a separate field, and nothing here keeps it equal to the list count.
    /// </summary>
    [XmlArray("keyFNodes"), XmlArrayItem("keyFNode")]
    public new List<string> keyFNode = new List<string>();
  }

  [System.Reflection.Obfuscation(Exclude = true)]
  public class XMLDesignVideo : XMLDesignObjetG
  {
    public string nomVideo = "";
    public int pointEntree = 0;
    public int pointSortie = 0;
    public int modeVolume = 0;
    public int Volume = 0;
    public int modeAffichage = 0;
    public int DShow = 0;
    public int delaiVideo = 0;
    public int sourceLength = 0;
    public int relancerSon = 0;
    public int modeRatio = 0;
    public int TailleOrigineX = 0;
    public int TailleOrigineY = 0;
    public int cropDX = 0;
    public int cropDY = 0;
    public int cropTX = 0;
    public int cropTY = 0;
    public string incrustation = "";

    /***********************************/
    /*          Keyframing (video)     */
    /***********************************/
    public new int keyFMode = 0;
    public new int keyFNbreNodes = 0;
    [XmlArray("keyFNodes"), XmlArrayItem("keyFNode")]
    public new List<string> keyFNode = new List<string>();
  }

  [System.Reflection.Obfuscation(Exclude = true)]
  public class XMLDesignSon : XMLDesignObjetG
  {
    public string nomSon = "";

    public int pointEntree = 0;
    public int pointSortie = 0;
    public int sonMode = 0;
    public int Volume = 0;

    public int fonduIn = 0;
    public int fonduOut = 0;
    public int fonduInDuree = 0;
    public int fonduOutDuree = 0;
    public int modeArret = 0;
    public int continueR = 0;

    public int doitBoucle = 0;
    public int doitAlea = 0;
    public int doitCross = 0;
    public string Sequence = "";
  }
}
