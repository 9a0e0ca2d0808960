/*
 * Holds the XmlSerializer data for text design objects: the text content as RTF, HTML and CTXT
 * strings, layout and font values, a block of cont_ fields, and a tO_ block of ten string slots
 * and ten int slots. It also has the fields it redeclares with new over those inherited from
 * XMLDesignObjetG. Only public, non-ignored fields reach the XML, so the three decoded strings
 * marked XmlIgnore and the private Texture, TextureT and Cadre are never written.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
  [System.Reflection.Obfuscation(Exclude = true)]
  public class XMLDesignTexte : XMLDesignObjetG
  {
    /// <summary>
    /// textLen is a separate integer, and nothing in this class ties it to the length of RTF, HTML
    /// or CTXT.
    /// </summary>
    public int textLen = 0;
    public string RTF = "";
    public string HTML = "";
    public string CTXT = "";
    public int textAlignment = 0;
    public int textSpacing = 0;

    public int top = 0;

    public int textFirstLineMargin = 0;
    public int textLeftMargin = 0;
    public int textRightMargin = 0;
    public int textTabSpacing = 0;
    public int textTabType = 0;

    public int textStrokeColor = 0;
    public int textFillColor = 0;
    public string textFontFace = "";
    public int textFontSize = 0;

    public int modeTableau = 0;
    public int arabe = 0;

    /********************************************************/
    /*  Nouveau pour les donnees externes texte             */
    /********************************************************/
    public int cont_h = 0;
    public int cont_w = 0;
    public int cont_mode = 0;
    public int cont_numRecordSet = 0;
    public int cont_p2 = 0;
    public int cont_p3 = 0;
    public int cont_typePassage = 0;
    public int cont_ajusterLongueur = 0;
    public int cont_defaultPage = 0;
    public int cont_incTime = 0;
    public string cont_DonneesCFiltre = "";
    public string cont_DonneesCFiltre1 = "";
    public int cont_builtPageNum = 0;
    /// <summary>
    /// Unlike the int fields around it, textNbreLigne is a string, so an empty element and a
    /// missing one both read back as an empty string.
    /// </summary>
    public string textNbreLigne = "";
    /********************************************************/


    /********************************************************/
    /*  Nouveau pour l'outil de generation auto             */
    /********************************************************/
    public int tO_type = 0;
    /// <summary>
    /// The tO_vars and tO_var slots are numbered fields, not arrays. Each is written as its own
    /// element, and adding a slot means adding a field.
    /// </summary>
    public int tO_templateNum = 0;
    public string tO_title = "";
    public string tO_vars0 = "";
    public string tO_vars1 = "";
    public string tO_vars2 = "";
    public string tO_vars3 = "";
    public string tO_vars4 = "";
    public string tO_vars5 = "";
    public string tO_vars6 = "";
    public string tO_vars7 = "";
    public string tO_vars8 = "";
    public string tO_vars9 = "";
    public int tO_var0 = 0;
    public int tO_var1 = 0;
    public int tO_var2 = 0;
    public int tO_var3 = 0;
    public int tO_var4 = 0;
    public int tO_var5 = 0;
    public int tO_var6 = 0;
    public int tO_var7 = 0;
    public int tO_var8 = 0;
    public int tO_var9 = 0;
    /********************************************************/

    public int transparent = 0;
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
    /// These are private, so XmlSerializer skips them. The new modifier hides the inherited names
    /// only inside this class body.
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

    /// <summary>
    /// These XmlIgnore copies are never written or read, so after deserialization they stay empty
    /// until code assigns them.
    /// </summary>
    [XmlIgnore()]
    public string decodedRTF = "";
    [XmlIgnore()]
    public string decodedHTML = "";
    [XmlIgnore()]
    public string decodedCTXT = "";

    /***********************************/
    /*          Keyframing (texte)     */
    /***********************************/
    public new int keyFMode = 0;
    public new int keyFNbreNodes = 0;
    /// <summary>
    /// Written as a keyFNodes element with one keyFNode child per string. keyFNbreNodes is not kept
    /// in step with the list here.
    /// </summary>
    [XmlArray("keyFNodes"), XmlArrayItem("keyFNode")]
    public new List<string> keyFNode = new List<string>();

  }
}
