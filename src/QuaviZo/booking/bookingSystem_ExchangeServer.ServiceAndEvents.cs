using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Exchange.WebServices.Data;
using QuaviZo.sources;

namespace QuaviZo.booking
{
    /// <summary>
    /// The Exchange side shared by the parts: the service of a room, its calendar folder, the
    /// attachments and the create and delete used by the room synchronisation.
    /// </summary>
    public partial class bookingSystem
    {
        /// <summary>
        /// Extended property that tags each appointment written by this service with the Param1
        /// of its event (TVTRoomEventBDD.faitArgument), so it can be matched again.
        /// </summary>
        private ExtendedPropertyDefinition _extendedPropEventId = new ExtendedPropertyDefinition(new Guid("52c56ac1-d3b8-4cf4-b6c1-2106552dadde"), "TELREVEXEventParam1", MapiPropertyType.String);

        /// <summary>
        /// Connects room r to its Exchange server and keeps the service in r.myService: the
        /// room's account, else the configuration's (a crypted password is decrypted by the
        /// helper), on the room's url, else the configuration's Exchange 2007 one, or 2010 one, else its url.
        /// </summary>
        public Task<ExchangeService> GetExchangeService(TVTBookingElt Be, Room r)
        {
            ExchangeService service = null;
            try
            {
                bool e2007 = r.exchange2007Mode || (Be.exchange2007URL != null && Be.exchange2007URL != "");
                service = new ExchangeService(e2007 ? ExchangeVersion.Exchange2007_SP1 : ExchangeVersion.Exchange2010_SP1);
                string user = r.user != "" ? r.user : Be.user;
                string password = r.password;
                string crypted = r.cryptedPassword;
                if (password == "" && crypted == "")
                {
                    password = Be.password;
                    crypted = Be.cryptedPassword;
                }
                if (password == "" && crypted != "") password = myTVTHelper.decryptString(crypted);
                service.Credentials = new WebCredentials(user, password);
                string url = r.url;
                if (url == null || url == "") url = e2007 ? Be.exchange2007URL : (Be.exchange2010URL != "" ? Be.exchange2010URL : Be.url);
                service.Url = new Uri(url);
                r.traceListener = new EWSTraceListener();
                service.TraceListener = r.traceListener;
                service.TraceEnabled = p != null && p.modeDebug;
                r.myService = service;
            }
            catch (Exception e)
            {
                AjouteDebug("GetExchangeService room=" + r.name + " Exception: " + e.Message);
            }
            return Task.FromResult(service);
        }

        /// <summary>The folder named name directly under parentId, or null.</summary>
        public FolderId FindPublicFolder(ExchangeService service, FolderId parentId, string name)
        {
            FindFoldersResults res = Folder.Bind(service, parentId).FindFolders(new FolderView(100));
            foreach (Folder f in res.Folders)
            {
                if (f.DisplayName == name) return f.Id;
            }
            return null;
        }

        /// <summary>
        /// Reads the appointments of room r from startDate for nbreJours days into r.tvtr
        /// (emptied first when raz): the room's calendar is "ID:&lt;folder id&gt;", "mail:&lt;room
        /// address&gt;", a public folder name, or empty for the account's own calendar.
        /// </summary>
        public void chercheEvenementsRoomJour(TVTBookingElt Be, Batiment bat, Room r, bool doNotSaveID, int mode, List<GeneralParams> gpl, bool raz, DateTime startDate, int nbreJours, bool modeStats)
        {
            string debugMess = "";
            string err = "";
            try
            {
                if (raz) r.tvtr = new List<TVTRoomEvent>();
                if (r.myService == null) GetExchangeService(Be, r).Wait();
                FolderId fId = null;
                string cal = r.calendarName;
                if (cal.StartsWith("ID:")) fId = cal.Substring(3);
                else if (cal.StartsWith("mail:")) fId = new FolderId(WellKnownFolderName.Calendar, cal.Substring(5));
                else if (cal != "") fId = FindPublicFolder(r.myService, Folder.Bind(r.myService, WellKnownFolderName.PublicFoldersRoot).Id, cal);
                getAppointments2(r.myService, fId, r, bat, Be, doNotSaveID, gpl, startDate, startDate.AddDays(nbreJours), modeStats, ref debugMess, ref err);
            }
            catch (Exception e)
            {
                err = e.Message;
            }
            if (err != "") AjouteDebug("chercheEvenementsRoomJour room=" + r.name + " error: " + err);
        }

        /// <summary>
        /// Exchange is the one outside calendar this service writes to.
        /// </summary>
        public Task<string> creeEvent(TVTBookingElt Be, Batiment bat, Room r, TVTRoomEventBDD rev)
        {
            return creeEventE(Be, bat, r, rev);
        }

        /// <summary>Hard-deletes appointment idEvent of room r: idEvent on success, else "".</summary>
        public async Task<string> deleteEventASync(TVTBookingElt Be, Batiment bat, Room r, string idEvent)
        {
            try
            {
                if (r.myService == null) await GetExchangeService(Be, r);
                Appointment a = Appointment.Bind(r.myService, new ItemId(idEvent), new PropertySet(BasePropertySet.IdOnly));
                a.Delete(DeleteMode.HardDelete);
                return idEvent;
            }
            catch (Exception e)
            {
                AjouteDebug("deleteEventASync room=" + r.name + " id=" + idEvent + " Exception: " + e.Message);
            }
            return "";
        }

        /// <summary>
        /// Appointment idEvent of room r read back: subject, body, start, end, the first three file
        /// attachments ("display name;file") and the Param1 creeEventE tags it with, read by
        /// putArgument. Null when it can't be bound.
        /// </summary>
        public async Task<TVTRoomEventBDD> getEventASync(TVTBookingElt Be, Room r, string idEvent)
        {
            try
            {
                if (r.myService == null) await GetExchangeService(Be, r);
                Appointment a = Appointment.Bind(r.myService, new ItemId(idEvent), new PropertySet(BasePropertySet.FirstClassProperties,
                    ItemSchema.Subject, ItemSchema.Body, AppointmentSchema.Start, AppointmentSchema.End, ItemSchema.Attachments, _extendedPropEventId));
                if (a == null) return null;
                TVTRoomEventBDD rev = new TVTRoomEventBDD { roomId = r.id, eventId = idEvent, title = a.Subject, StartDate = a.Start, EndDate = a.End };
                if (a.Body != null) rev.description = a.Body.Text;
                string[] att = { "", "", "" };
                int n = 0;
                for (int i = 0; i < a.Attachments.Count && n < 3; i++)
                {
                    if (a.Attachments[i] is FileAttachment f) att[n++] = downloadFileExchange(f);
                }
                rev.attachment1 = att[0];
                rev.attachment2 = att[1];
                rev.attachment3 = att[2];
                foreach (ExtendedProperty ep in a.ExtendedProperties)
                {
                    if (ep.PropertyDefinition.PropertySetId == _extendedPropEventId.PropertySetId) rev.Param1 = ep.Value.ToString();
                }
                rev.putArgument();
                return rev;
            }
            catch (Exception e)
            {
                AjouteDebug("getEventASync room=" + r.name + " id=" + idEvent + " Exception: " + e.Message);
            }
            return null;
        }

        /// <summary>
        /// Attaches the files of an event: each is "display name;file" (or a bare file name) in
        /// TVToolsDir\misc\booking\files, as the booking actions store them. A name already
        /// attached is not added again.
        /// </summary>
        private void addAttachments(Appointment a, string att1, string att2, string att3)
        {
            foreach (string att in new string[] { att1, att2, att3 })
            {
                if (att == null || att == "") continue;
                string[] l = att.Split(';');
                string file = l[l.Length - 1];
                string name = l.Length > 1 ? l[l.Length - 2] : file;
                string path = myTVTHelper.TVT.TVToolsDir + "\\misc\\booking\\files\\" + file;
                bool present = false;
                for (int i = 0; i < a.Attachments.Count; i++)
                {
                    if (a.Attachments[i].Name == name) present = true;
                }
                if (present) continue;
                if (File.Exists(path)) a.Attachments.AddFileAttachment(name, path);
                else AjouteDebug("addAttachments no file " + path);
            }
        }

        /// <summary>
        /// Saves an Exchange attachment into TVToolsDir\misc\booking\files, once per attachment
        /// id, and returns it in the form the events store ("display name;file"), or "".
        /// </summary>
        private string downloadFileExchange(FileAttachment file)
        {
            try
            {
                byte[] h = System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(file.Id));
                string fname = BitConverter.ToString(h).Replace("-", "") + Path.GetExtension(file.Name);
                string path = myTVTHelper.TVT.TVToolsDir + "\\misc\\booking\\files\\" + fname;
                if (!File.Exists(path))
                {
                    myTVTHelper.TVT.creeTousDirectory(path);
                    file.Load(path);
                }
                return file.Name + ";" + fname;
            }
            catch (Exception e)
            {
                AjouteDebug("downloadFileExchange Exception: " + e.Message);
            }
            return "";
        }
    }
}
