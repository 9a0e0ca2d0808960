using System;
using System.IO;
using System.Security.Claims;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Http;
using System.Xml;
using System.Xml.Serialization;
using DorvoMex.Models;
using QuaviZo.Helper;
using QuaviZo.sources;

namespace DorvoMex.Controllers
{
    /// <summary>
    /// The context every action starts from (getViewBag), the controller's debug log and the
    /// small helpers the other parts call unqualified.
    /// </summary>
    public partial class PreparationApiController : ApiController
    {
        /// <summary>Name of the debug log (applicationDir\PreparationApi.txt), the helper's too.</summary>
        private const string logName = "PreparationApi";
        private static readonly object logLock = new object();

        /// <summary>applicationDir and its parent folder, filled on first need (regardeSiDoitEncoderSurAutreCloud).</summary>
        private string localDir = "";
        private string BraraLinDir = "";

        private const int MODE_TVTOOLS_BDD = 6;
        // status of a booking event (booking.status): 0 accepted, 1 waiting for consent; the consent mails
        // (prepareMailForConsent) pass 0 for an approval (getConsentList), which bookingCreateEvent names
        // ERASED: the waiting status erased by a moderator; getConsentList passes 2 for a rejection.
        private const int STATUS_CREATE_EVENT_WAITING = 1;
        private const int STATUS_CREATE_EVENT_ERASED = 0;
        private const int STATUS_CREATE_EVENT_MODIFIED = 3;
        // passed as the day count of the event readers, unused by the modes called with them
        private const int EVENT_STATUS_SUCCESS = 1;
        private const int TVT_ONLY_SUCCESS_EVENT = 1;
        private const int EVENT_TYPE_RFC5545 = (int)TVT_TVTOOLS_EVENT_TYPE.EVENT_TYPE_RFC5545;

        /// <summary>
        /// The settings, the helper (null view bag when it can't start: the gates) and, when
        /// withUser, the signed-in user loaded by e-mail with its rights. userEmail stays "" when
        /// nobody is signed in or the user is unknown.
        /// </summary>
        private myViewBag getViewBag(bool withUser)
        {
            configuration c = HttpContext.Current == null ? null : HttpContext.Current.Application["Configuration"] as configuration;
            if (c == null)
            {
                AjouteDebug("getViewBag no configuration!");
                return null;
            }
            myViewBag v = new myViewBag();
            v.MediasDir = c.mediasDir;
            v.MediasURL = c.mediasURL;
            v.tvtslideDir = c.tvslideDir;
            v.TVToolsDir = c.TVToolsDir;
            string errors = "";
            bool success = false;
            try
            {
                v.myTVTHelper = new helper(c.applicationDir, c.TVToolsDir, logName, ref errors, ref success);
            }
            catch (Exception e)
            {
                errors = e.Message;
                success = false;
            }
            if (!success)
            {
                AjouteDebug("getViewBag cannot start helper: " + errors);
                return null;
            }
            if (!withUser) return v;
            string email = signedInEmail();
            if (email == "") return v;
            TVTUser u = v.myTVTHelper.TVT.tvtEVW.getTELREVEXUserSQL(email, 0, 0);
            if (u == null)
            {
                AjouteDebug("getViewBag no user for " + email);
                return v;
            }
            u.putArgument();
            u.R.chargeRights(u.rightString);
            v.tvtUser = u;
            v.userEmail = email;
            return v;
        }

        /// <summary>
        /// The e-mail claim of the principal BearerTokenHandler set: the request's, or, called
        /// outside a request, the context's or the thread's. "" when nobody is signed in.
        /// </summary>
        private string signedInEmail()
        {
            IPrincipal p = Request != null ? RequestContext.Principal : HttpContext.Current != null ? HttpContext.Current.User : Thread.CurrentPrincipal;
            ClaimsPrincipal cp = p as ClaimsPrincipal;
            if (cp == null || cp.Identity == null || !cp.Identity.IsAuthenticated) return "";
            Claim email = cp.FindFirst(ClaimTypes.Email);
            return email == null ? "" : email.Value;
        }

        /// <summary>Appends a dated line to the debug log when the settings ask for it (modeDebug).</summary>
        private void AjouteDebug(string mes)
        {
            ajouteLigne(logName, mes);
        }

        private void AjouteDebugLicence(string mes)
        {
            ajouteLigne(logName + "Licence", mes);
        }

        private void AjouteDebugS(string mes)
        {
            ajouteLigne(logName, mes);
        }

        private static void ajouteLigne(string name, string mes)
        {
            try
            {
                configuration c = HttpContext.Current == null ? null : HttpContext.Current.Application["Configuration"] as configuration;
                if (c == null || !c.modeDebug) return;
                lock (logLock)
                {
                    File.AppendAllText(c.applicationDir + "\\" + name + ".txt", DateTime.Now.ToString() + ":" + mes + Environment.NewLine);
                }
            }
            catch
            {
            }
        }

        /// <summary>The object as indented XML, "" when it can't be serialized (as helper.SerializeObject).</summary>
        private string SerializeObject(object pObject)
        {
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                new XmlSerializer(pObject.GetType()).Serialize(xmlTextWriter, pObject);
                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>Creates every folder of a file's path.</summary>
        private void creeTousDirectory(string filename)
        {
            debugIO.creeTousDirectory(filename);
        }

        /// <summary>Path of a media item (or of file inside the folder dirID) relative to its library root.</summary>
        private string getFullMediaItemName1(myViewBag v, int dirID, string file)
        {
            return v.myTVTHelper.getFullMediaItemName1(dirID, file);
        }

        private int getIDFromName(myViewBag v, string name)
        {
            return v.myTVTHelper.getIDFromName(name);
        }
    }
}
