using System.Web.Http;
using DorvoMex.Models;
using DorvoMex.nvService;

namespace DorvoMex.Controllers
{
    /// <summary>
    /// Connections to the device service (DorvoMex.nvService) and to the feed service of another
    /// installation (DorvoMex.LorsadexService); both are stand-ins here, so no session opens.
    /// </summary>
    public partial class PreparationApiController : ApiController
    {
        public class everyWhereConnection
        {
            public TVToolsWebservice oserviceEVW;
            public int myNumID;
            public bool status;
            public int EVWCompanyID;
        }

        /// <summary>
        /// The device-service client for the address the helper computed at start
        /// (TVTOptions.serverURL); status stays false: the service is a stand-in.
        /// </summary>
        private everyWhereConnection configureEVW(myViewBag v, bool openSession)
        {
            everyWhereConnection c = new everyWhereConnection();
            c.oserviceEVW = new TVToolsWebservice(v.myTVTHelper.mySingletonForTVT.myTVTOptions.serverURL);
            c.EVWCompanyID = v.myTVTHelper.TVT.myCompanyID;
            c.status = false;
            AjouteDebug("configureEVW " + c.oserviceEVW.Url + ": " + TVToolsWebservice.notAvailable);
            return c;
        }

        private NVSConnection configureNVS(myViewBag v, bool openSession)
        {
            AjouteDebug("configureNVS: " + TVToolsWebservice.notAvailable);
            return new NVSConnection { status = false };
        }

        private void initBraraLinResponseByte1(ref BraraLinResponseByte1 r)
        {
            r.res = null;
            r.v1 = 0;
            r.error = null;
        }

        private void initBraraLinResponseByte(ref DorvoMex.LorsadexService.BraraLinResponseByte r)
        {
            r.res = null;
            r.v1 = 0;
            r.error = null;
        }

        /// <summary>Call `method` of the other installation's feed service: a stand-in, it answers an error.</summary>
        private string getAnswerFromProd6(myViewBag v, int method, DorvoMex.LorsadexService.BraraLinResponseByte r)
        {
            return "Error: the feed service of the other installation is not available";
        }
    }
}
