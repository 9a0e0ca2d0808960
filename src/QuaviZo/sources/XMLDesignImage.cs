/*
 * Holds the XmlSerializer data for XMLDesignImage and for XMLDesignFond, which adds only nomImage
 * to the inherited fields. XMLDesignImage redeclares many inherited members with new, from Ombrage
 * through ratio and the keyframe fields. Code typed as XMLDesignImage therefore reads and writes
 * its own copies, each starting at zero or empty.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
  [System.Reflection.Obfuscation(Exclude = true)]
  public class XMLDesignImage : XMLDesignObjetG
  {
    public string nomImage = "";
    public int transparent = 0;
    public int chromaKey = 0;
    public int myTemps = 0;

    public new int Ombrage = 0;
    public new int OmbrageDx = 0;
    public new int OmbrageDy = 0;
    public new int OmbrageRayon = 0;
    public new int OmbrageAngle = 0;
    public new int OmbrageFlou = 0;
    public new int OmbrageIntensite = 0;
    public new int OmbrageR = 0;
    public new int OmbrageG = 0;
    public new int OmbrageB = 0;
    public new int Extrusion = 0;

    public new int ETaille = 0;
    public new int EDx = 0;
    public new int EDy = 0;
    public new int ExtrusionR = 0;
    public new int ExtrusionG = 0;
    public new int ExtrusionB = 0;

    /// <summary>
    /// These three are private, so XmlSerializer skips them because it writes only public fields
    /// and properties. The new modifier on a private member hides the inherited name only inside
    /// this class.
    /// </summary>
    private new string Texture = "";
    private new string TextureT = "";
    private new string Cadre = "";

    public new int TextureMode = 0;
    public new int TextureTMode = 0;
    public new int CadreMode = 0;
    public new int AntiAR = 0;
    public new int AntiAG = 0;
    public new int AntiAB = 0;
    public new int C1Degrade = 0;
    public new int C2Degrade = 0;
    public new int ModeDegrade = 0;
    public new int ratio = 0;

    /***********************************/
    /*          Keyframing (image)     */
    /***********************************/
    public new int keyFMode = 0;
    public new int keyFNbreNodes = 0;
    [XmlArray("keyFNodes"), XmlArrayItem("keyFNode")]
    public new List<string> keyFNode = new List<string>();

  }

  [System.Reflection.Obfuscation(Exclude = true)]
  public class XMLDesignFond : XMLDesignObjetG
  {
    public string nomImage = "";
  }
}
