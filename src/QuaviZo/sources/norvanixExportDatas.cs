using System;
using System.Collections.Generic;

namespace QuaviZo.sources
{
    /// <summary>
    /// A store of the spreadsheet export: its devices and its licences.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class norvanixExportDatasC1
    {
        public string store = "";
        public int storeId = 0;
        public List<norvanixExportDatasC2> devices = new List<norvanixExportDatasC2>();
        public List<norvanixExportDatasC3> licences = new List<norvanixExportDatasC3>();
    }

    /// <summary>
    /// One device of a store.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class norvanixExportDatasC2
    {
        public string nomPlayer = "";
        public string mac = "";
        public string serialNumber = "";
        public DateTime dateAchat = new DateTime();
        public string licence = "";
        public string licence2 = "";
    }

    /// <summary>
    /// One licence order line: licence is the code without dashes in lower case, licence2 as read.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class norvanixExportDatasC3
    {
        public string store = "";
        public int storeId = 0;
        public string licence = "";
        public string licence2 = "";
        public int Qte = 0;
        public string numeroCommande = "";
        public string refQuarolio = "";
        public string refInterne = "";
        public DateTime dateAchat = new DateTime();
        public DateTime dateExpiration = new DateTime();
        public DateTime dateRelance = new DateTime();
    }
}
