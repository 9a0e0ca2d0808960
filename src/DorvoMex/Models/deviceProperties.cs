/*
 * Flat record of one device's settings and status, held in public fields. Each field starts at a
 * fixed default, so a new instance has empty strings, zero numbers and false flags, apart from the
 * two exceptions noted below.
 */
using System.Web;
using QuaviZo.sources;

namespace DorvoMex.Models
{
    public class deviceProperties
    {
        public int counterID = 0;
        public string PCName = "";
        public string machineCode = "";
        public int type = 0;
        public int company_ID = 0;
        public int MaintenanceType = 0;
        public string MaintenanceLogin = "";
        public string MaintenancePassword = "";
        public string MaintenanceName = "";
        public string S1 = "";
        public string S2 = "";
        public string S3 = "";
        public string S4 = "";
        public string S5 = "";
        public string S6 = "";
        public int level = 0;
        public string levelName = "";
        /// <summary>
        /// This field has no initializer, so Description is null on a new instance while every
        /// other string starts empty.
        /// </summary>
        public string Description;
        /// <summary>
        /// The only flag that starts true.
        /// </summary>
        public bool present = true;

        public int doNotSendAlarm = 0;
        public int picture = 0;
        public int flag1 = 0;
        public string IP = "";
        public string infoIP = "";
        public string lat = "";
        public string lon = "";
        public string var0 = "";
        public string var1 = "";
        public string var2 = "";
        public int dureeMedia = 0;
        public string listeMedia = "";
        public bool mustIncludePauseEmi = false;
        /// <summary>
        /// Six separate int fields, each starting at 0; nothing here limits their values.
        /// </summary>
        public int heure1 = 0;
        public int heure2 = 0;
        public int heure3 = 0;
        public int heure4 = 0;
        public int heure5 = 0;
        public int heure6 = 0;
        public string MAC = "";
        public int freeSpace = 0;
        public bool alarm = false;
        public string ipLocal = "";
        public int RDPWidth = 0;
        public int RDPHeight = 0;
        public int licencePb = 0;
        public string Kasa1 = "";
        public string Kasa2 = "";
        public string Kasa3 = "";
        public string infos = "";
        public bool checkboxMessageFlag = false;
        public bool checkboxState1 = false;
        public bool checkboxState2 = false;
        public bool checkboxState3 = false;
        public bool checkboxState4 = false;
        public string selectedDevices = "";
    }
}
