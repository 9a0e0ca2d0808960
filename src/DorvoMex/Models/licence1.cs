/*
 * countLicence tallies licences by type and sorts by its types string. LLicence1 is a licence in
 * display form: it is built from a Licence1 record by unwrapping nullable values, formatting the
 * expiry date and trimming text, and some of its members are kept out of XML output.
 */
using System;
using System.Web;
using QuaviZo.sources;
using System.Xml.Serialization;

namespace DorvoMex.Models
{
    public class countLicence : IComparable
    {
        public int type = 0;
        public string types = "";
        public string param1 = "";
        public int count = 0;
        /// <summary>
        /// Works like the other comparers: another type throws InvalidCastException, a null obj
        /// fails on a.types, and the order is culture-sensitive.
        /// </summary>
        int IComparable.CompareTo(Object obj)
        {
            countLicence a = (countLicence)obj;
            return String.Compare(this.types, a.types);
        }
    }

    public class LLicence1
    {
        public int LicenceId { get; set; }
        public string Code { get; set; }
        public int CommandeId { get; set; }
        public string ScheduleLevel { get; set; }
        public string Nom_Cloud { get; set; }
        public int Type { get; set; }
        public string Date_Expiration { get; set; }
        public int Nb_Licences { get; set; }
        public int ClientTVToolsId { get; set; }
        public int DistributeurId { get; set; }
        public int InstallateurId { get; set; }
        public int ScheduleLevelId { get; set; }
        public string Ref_Client { get; set; }
        public string sType { get; set; }
        public string sStatus { get; set; }
        public string Date_Achat { get; set; }
        public string Commentaires { get; set; }
        public string error { get; set; }

        /// <summary>
        /// XmlIgnore keeps these four members out of what XmlSerializer writes and reads, so they
        /// exist only in memory.
        /// </summary>
        [XmlIgnore]
        public int ScheduleLevelId2 { get; set; }
        [XmlIgnore]
        public int Type2 { get; set; }
        [XmlIgnore]
        public string commandName = "";
        [XmlIgnore]
        public DateTime Date_ExpirationD { get; set; }


        /// <summary>
        /// Leaves everything at language defaults: strings null, ints 0, and Date_ExpirationD at
        /// DateTime.MinValue.
        /// </summary>
        public LLicence1()
        {
        }

        /// <summary>
        /// Sets the core members to empty or zero, then overwrites each one whose source value is
        /// present. Members not assigned here, such as Ref_Client, sType, sStatus and Type2, keep
        /// their defaults.
        /// </summary>
        public LLicence1(Licence1 com)
        {
            Code = "";
            ScheduleLevel = "";
            Type  = 0;
            Nom_Cloud = "";
            Date_Expiration = "";
            Nb_Licences = 0;
            ClientTVToolsId = 0;
            DistributeurId = 0;
            InstallateurId = 0;
            ScheduleLevelId = 0;
            error = "";

            LicenceId = com.LicenceId;
            if (com.Code != null) Code = com.Code.Trim();
            if (com.CommandeId != null)  CommandeId = com.CommandeId.Value;
            if (com.ScheduleLevel != null) ScheduleLevel = com.ScheduleLevel.Trim();
            if (com.Nom_Cloud != null) Nom_Cloud = com.Nom_Cloud.Trim();
            if (com.Type != null) Type = com.Type.Value;
            // The expiry is kept twice, as a day-first string and as a DateTime. When it is
            // missing, the string stays empty and the DateTime takes the year-1900 value.
            if (com.Date_Expiration != null)
            {
                Date_Expiration = com.Date_Expiration.Value.ToString("dd/MM/yyyy");
                Date_ExpirationD = com.Date_Expiration.Value;
            }
            else
                Date_ExpirationD = new DateTime(1900, 1, 1);

            if (com.Nb_Licences != null) Nb_Licences = com.Nb_Licences.Value;
            if (com.ClientBraraLinId != null) ClientTVToolsId = com.ClientBraraLinId.Value;
            if (com.DistributeurId != null) DistributeurId = com.DistributeurId.Value;
            if (com.InstallateurId != null) InstallateurId = com.InstallateurId.Value;
            if (com.ScheduleLevelId != null) ScheduleLevelId = com.ScheduleLevelId.Value;
            // param1 and param2 are trimmed into Commentaires and Date_Achat; Date_Achat stays an
            // unparsed string.
            if (com.param1 != null) Commentaires = com.param1.Trim();
            if (com.param2 != null) Date_Achat = com.param2.Trim();

            // This runs after the copy, so both a missing Type and a stored 0 end up as 2067.
            if (Type == 0)
            {
                Type = 2067;
            }
        }
    }
}
