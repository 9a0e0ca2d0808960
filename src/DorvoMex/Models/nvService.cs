// Plain stand-in for the two web-service references of the controller: the device service
// (<host>/nvs/TVToolsWebservice.asmx, a server that commands the players) and the feed service
// of another installation. Neither can be had here: the client answers every call with an error.
// Only the members the controller uses.
using System.Collections.Generic;

namespace DorvoMex.nvService
{
    public class TVToolsResponse
    {
        public string res;
        public string error;
    }

    public class BraraLinResponseByte1
    {
        public byte[] res;
        public int v1;
        public string error;
    }

    public class BraraLinResponseSendCommandPPC
    {
        public string mess;
        public List<string> resMess;
        public string error;
    }

    /// <summary>Client of the device service: stand-in, every call answers an error.</summary>
    public class TVToolsWebservice
    {
        public const string notAvailable = "the device service is not available";
        public string Url;

        public TVToolsWebservice(string url)
        {
            Url = url;
        }

        public TVToolsResponse genericMethod(int method, int v1, int v2, string s1, string s2)
        {
            return new TVToolsResponse { error = notAvailable };
        }

        public BraraLinResponseByte1 genericMethod1(int method, BraraLinResponseByte1 r)
        {
            return new BraraLinResponseByte1 { v1 = r.v1, error = notAvailable };
        }

        public void sendCommandPPCDebut1(int[] ids, string command, int numID)
        {
        }

        public BraraLinResponseSendCommandPPC sendCommandPPCLoop1(int numID)
        {
            return new BraraLinResponseSendCommandPPC { error = notAvailable };
        }

        public void breakCommandPPC2(int numID)
        {
        }

        public void StopSession(int numID)
        {
        }

        public TVToolsResponse getPlayerPCState2(int[] companyIds)
        {
            return new TVToolsResponse { error = notAvailable };
        }
    }
}

namespace DorvoMex.LorsadexService
{
    public class BraraLinResponseByte
    {
        public byte[] res;
        public int v1;
        public string error;
    }
}
