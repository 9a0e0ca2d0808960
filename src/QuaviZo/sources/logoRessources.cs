/*
 * Data records for validation entries, resource messages, usage statistics and connection logs,
 * plus a resource class and a flat copy of it. Most are plain public fields with fixed starting
 * values, and dates start from a fixed early date instead of DateTime.MinValue. The logic sits in
 * ressource: copie flattens a resource and the category of its type into a ressourceD, and NameWPF
 * exposes the name of the type for display.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
using System.Windows;

namespace QuaviZo.sources
{
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class databaseValidation
    {
        public int id = 0;

        public int recordId = 0;
        public int databaseId = 0;
        public int databaseLevelId = 0;
        public int type = 0;
        public string databaseName = "";
        public DateTime dt = new DateTime(1900, 1, 1);
        public string Param1 = "";
        public string Param2 = "";
    }

    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class ressourceMess
    {
        public int id = 0;

        public int idRoom = 0;
        public int idBat = 0;
        public int idBElt = 0;
        public int categorie = 0;
        public int Type = 0;
        public System.DateTime dt = new System.DateTime(1900, 1, 1);
        public string Name = "";
        public string Param1 = "";
        public string Param2 = "";
        public string Param3 = "";
        public string Param4 = "";
        public string Param5 = "";
        /// <summary>
        /// The fields marked XmlIgnore, from typeIncident through r, are left out of XML; after
        /// deserialization they hold their initial values, empty strings or null.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string typeIncident = "";

        [System.Xml.Serialization.XmlIgnore]
        public string info = "";

        [System.Xml.Serialization.XmlIgnore]
        public string maDate = "";

        [System.Xml.Serialization.XmlIgnore]
        public TVTBookingElt t = null;

        [System.Xml.Serialization.XmlIgnore]
        public Batiment bat = null;
        [System.Xml.Serialization.XmlIgnore]
        public Room r = null;

    };

    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class logsStats // logs statistiques
    {
        public int id = 0;
        public int idUser = 0;
        public DateTime dt = new DateTime(1900, 1, 1);
        public int compteur1 = 0;
        public int compteur2 = 0;
        public int compteur3 = 0;
        public int compteur4 = 0;
        public string Param1 = "";
        public string Param2 = "";
    }

    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class logs // logs de connexion
    {
        public int id = 0;
        public int type = 0;
        public int idElt = 0;
        public int idUser = 0;
        public DateTime dt = new DateTime(1900, 1, 1);
        public string Param1 = "";
        public string Param2 = "";
    }

    /// <summary>
    /// A resource with an owner and five free-form parameter strings; its type name and category
    /// come from rt.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class ressource : System.ComponentModel.INotifyPropertyChanged
    {
        public int id = 0;
        public int Type = 0;

        public string Name = "";
        public bool modifs = false;

        /// <summary>
        /// Builds a flat ressourceD: id, Name, Type and Param1 to Param5 are copied, categorie
        /// comes from rt, and idRoom, idBat and idBElt stay 0 because ressource has no such fields.
        /// </summary>
        public ressourceD copie()
        {
            ressourceD rd = new ressourceD();
            rd.id = id;
            // Requires rt to be set; when rt is null this throws NullReferenceException.
            rd.categorie = rt.categorie;
            rd.Name = Name;
            rd.Type = Type;
            rd.Param1 = Param1;
            rd.Param2 = Param2;
            rd.Param3 = Param3;
            rd.Param4 = Param4;
            rd.Param5 = Param5;
            // ownerId, ownerType, Flags and modifs have no counterpart in ressourceD, so the copy
            // drops them.
            return rd;
        }

        public int ownerId = 0; //id dans le research du device ou de l'application concerné
        public int ownerType = 0; //0: ecran, 1: application

        // ecran(s): name1: écran sortie name2: écran entrée       type:type ressource (http,...)
        // app http: param1: json

        public string Param1 = "";
        public string Param2 = "";
        public string Param3 = "";
        public string Param4 = "";
        public string Param5 = "";
        public int Flags = 0;

        public ressourceType rt = null;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this,
                      new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Read-only in effect: it returns rt.Name, or the text error when rt is null.
        /// </summary>
        public string NameWPF
        {
            get
            {
                if (rt != null) return rt.Name; else return "error";
            }
            // The setter discards the value, so a binding that writes to NameWPF changes nothing;
            // a rename has to go through rt.Name.
            set
            {
            }
        }
    };


    /// <summary>
    /// Flat form of a resource, with room, building and element ids and a category number, filled
    /// by ressource.copie.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class ressourceD
    {
        public int id = 0;
        public int idRoom = 0;
        public int idBat = 0;
        public int idBElt = 0;
        public int categorie = 0;
        public int Type = 0;

        public string Name = "";

        public string Param1 = "";
        public string Param2 = "";
        public string Param3 = "";
        public string Param4 = "";
        public string Param5 = "";
    };
}
