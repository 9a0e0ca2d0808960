/*
 * LCommande turns a Commande1 record into a display form: nullable numbers are unwrapped, dates
 * become day-first strings and texts are trimmed. An empty lics list is ready to hold LLicence1
 * items. TvtLicence is a separate holder for a licence period, a counter and label fields.
 */
using System;
using System.Collections.Generic;
using System.Web;
using QuaviZo.sources;

namespace DorvoMex.Models
{
    public class LCommande
    {
        public int CommandeId { get; set; }
        public string Ref_Client { get; set; }
        public int DistributeurId { get; set; }
        public int InstallateurId { get; set; }
        public int ClientFinalId { get; set; }
        public string Date_Achat_Licences { get; set; }
        public string Demarrage_Abonnement { get; set; }
        public string Fin_Abonnement { get; set; }
        public string Commentaires { get; set; }
        public string Date_Facturation { get; set; }
        public string Date_Payment { get; set; }
        public int Nb_diffuseurs { get; set; }
        public int statut { get; set; }
        public int var1 { get; set; }
        public int var2 { get; set; }
        public int var3 { get; set; }
        public string param1 { get; set; }
        public string param2 { get; set; }
        public string param3 { get; set; }

        /// <summary>
        /// Neither constructor fills this list.
        /// </summary>
        public List<LLicence1> lics { get; set; }

        public string message { get; set; }
        public LCommande()
        {
            lics = new List<LLicence1>();
            message = "";
        }

        /// <summary>
        /// Each nullable source value is copied only when present. Otherwise the member keeps its
        /// default: 0 for ints and null for strings.
        /// </summary>
        public LCommande(Commande1 com)
        {
            lics = new List<LLicence1>();
            message = "";

            CommandeId = com.CommandeId; 
            // Trim strips surrounding spaces, so "  ABC " becomes "ABC".
            if (com.Ref_Client!= null) Ref_Client = com.Ref_Client.Trim(); 
            
            if (com.DistributeurId != null) DistributeurId = com.DistributeurId.Value;
            if (com.InstallateurId != null) InstallateurId = com.InstallateurId.Value;
            if (com.ClientFinalId != null) ClientFinalId = com.ClientFinalId.Value;
            // The "/" in the format is replaced by the current culture's date separator, so the
            // output can differ between cultures; day and month are always two digits.
            if (com.Date_Achat_Licences != null) Date_Achat_Licences = com.Date_Achat_Licences.Value.ToString("dd/MM/yyyy"); 
            if (com.Demarrage_Abonnement != null) Demarrage_Abonnement = com.Demarrage_Abonnement.Value.ToString("dd/MM/yyyy"); 
            if (com.Fin_Abonnement != null) Fin_Abonnement = com.Fin_Abonnement.Value.ToString("dd/MM/yyyy");

            if (com.Commentaires != null) Commentaires = com.Commentaires.Trim();

            if (com.Date_Facturation != null) Date_Facturation = com.Date_Facturation.Value.ToString("dd/MM/yyyy");
            // The source member is spelled Date_Payement, and its value goes into Date_Payment.
            if (com.Date_Payement != null) Date_Payment = com.Date_Payement.Value.ToString("dd/MM/yyyy"); 

            if (com.Nb_diffuseurs != null) Nb_diffuseurs = com.Nb_diffuseurs.Value; 
            if (com.var1 != null) var1 = com.var1.Value;
            if (com.var2 != null) var2 = com.var2.Value;
            if (com.var3 != null) var3 = com.var3.Value;
            // Copied as is: null stays null and no trimming is done.
            param1 = com.param1;
            param2 = com.param2;
            param3 = com.param3;
        }

    }

    /// <summary>
    /// Public fields. dtStart and dtEnd start at DateTime.MinValue, which is what new DateTime()
    /// gives.
    /// </summary>
    public class TvtLicence
    {
        public DateTime dtStart = new DateTime();
        public DateTime dtEnd = new DateTime();
        public int compteur = 0;
        public int level = 0;
        public string name = "";
        public int nbreDiffs = 0;
        public string ltype = "";
        public string message = "";
    }
}
