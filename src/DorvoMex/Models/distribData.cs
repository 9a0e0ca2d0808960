using System;
using System.Collections.Generic;
using QuaviZo.sources;

namespace DorvoMex.Models
{
    /// <summary>
    /// Context of a dealer-network import (ADGetDatasFromExcel): the dealers and garages of the
    /// spreadsheet and the head user, levels and media the new accounts are made from.
    /// </summary>
    public class distribData
    {
        public List<distributeur> distribs = new List<distributeur>();
        public List<TVTUser> userl;
        public TVTUser refUser;
        public int refUserId;
        public ScheduleLevels slSource;
        public List<MediaItems> mil;
        public List<MediaItems> pll;
        public List<ScheduleLevels> sll;
        public int headUserId, headScheduleLevelId, headMediaId, headPlaylistId, playlistId;
        public int localId, infoId, infoIdR, meteoId;
        public int defaultLocalId, defaultInfoId, defaultInfoIdR, defaultMeteoId;
        public int distribMediaId, distribPlaylistId, distribScheduleLevelId;
    }

    public class distributeur
    {
        public string name = "";
        public string refe = "";
        public List<garage> garages = new List<garage>();
    }

    /// <summary>One row of the dealer spreadsheet; garages sort by name.</summary>
    public class garage : IComparable
    {
        public string name = "", refe = "", type = "", adresse = "", cp = "", ville = "", telephone = "";
        public string interlocuteur = "", plageOuverture = "";
        public string animateur = "", animateurName = "", animateurEmail = "", animateurTelephone = "";

        public int CompareTo(object obj)
        {
            return string.Compare(name, ((garage)obj).name);
        }
    }

    public class garageList
    {
        public string name = "";
        public int refe;
    }

    public class ADPublishCheckedElt
    {
        public int id;
        public bool enabled;
    }

    /// <summary>A master database to publish: its file, the ids it carries and its loaded XML.</summary>
    public class ADPublishOpMDB
    {
        public int id;
        public string databaseName = "";
        public List<int> ids = new List<int>();
        public myXML xml = new myXML();
    }

    /// <summary>The records to delete from one database (sibling of EmployeeList).</summary>
    public class EmployeeDeleteList
    {
        public int databaseId;
        public List<int> employeeIDs;
    }
}
