/*
 * Lets a caller with admin rights or a master or admin booking role act on the stored consent
 * requests of their booking element, then returns the requests that are left. The `mode` argument
 * picks the action: approve one or all, delete one or all, or just clear the stored rows.
 * getConsentList first loads the caller's view bag and checks the caller's rights. It then reads
 * the request rows for the booking element, applies the chosen action, and finally maps the
 * surviving rows to PEvents2 items while deleting rows that ended before today. Deletions call
 * deleteBookingEvent, and notifications go through prepareMailForConsent. The two private helpers
 * build an hour's occupancy code from four fifteen-minute overlap checks against a list of events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Dynamic;
using System.Globalization;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Security;
using QuaviZo.sources;
using DorvoMex.Models;

namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : ApiController
    {
        /// <summary>
        /// Mode values handled below: 0 or any unknown value only lists; 1 approves the request
        /// whose compteur equals requestId; 2 approves every request with status 1; 3 deletes every
        /// request's booking; 4 deletes the booking of the request matching requestId; 5 only drops
        /// the stored request rows. Errors come back as text in res.error rather than as HTTP
        /// status codes. Steps that ran before a failure are not undone.
        /// </summary>
        [Authorize]
        [HttpPost]
        public async Task<bookingDatas2> getConsentList(int mode, int requestId)
        {
            // Used only to format StartDate in the log texts below. The pattern "dd/MM/yyyy
            // HH:mm:" ends with a literal colon.
            CultureInfo provider = new CultureInfo("fr-FR");
            bookingDatas2 res = new bookingDatas2();
            // All later state comes from this view bag: the user, the booking element, the helper
            // objects and the cached booking model v.m. A null result stops the call at once.
            myViewBag v = getViewBag(true);
            if (v == null)
            {
                res.error = "no viewbag";
                return res;
            }
            // Only the empty string is rejected here, so a null userEmail gets past this check.
            if (v.userEmail == "")
            {
                res.error = "no user email";
                return res;
            }
            if (v.telrevexUser == null)
            {
                AjouteDebug("getConsentList no user!");
                res.error = "error";
                return res;
            }
            // The booking element is loaded on demand, only while the flag is false. The null test
            // that follows catches a load that left it unset.
            if (v.setTELREVEXBookingElt == false)
            {
                setUserTELREVEXBookingElt(v);
            }
            if (v.telrevexBookingElt == null)
            {
                AjouteDebug("getConsentList v.telrevexBookingElt is null!!");
                res.error = "v.telrevexBookingElt is null";
                return res;
            }
            // The booking role sits in bits 4 to 7 of webAccessval1. For example, 0x35 & 0xF0 =
            // 0x30, and 0x30 / 16 = 3.
            int bookingUserType = (v.telrevexUser.webAccessval1 & 0xF0) / 16;
            // Access is granted when the Admin right is nonzero or the booking role is master or
            // admin. The check covers every mode, even though the debug text names mode 1.
            if ((v.telrevexUser.R.rights[(int)enumRights.Admin] == 0) && (bookingUserType != (int)bookingRights.master) && (bookingUserType != (int)bookingRights.admin))
            {
                AjouteDebug("getConsentList mode=1 only for admin");
                res.error = "not authorized";
                return res;
            }
            try
            {
                int i;
                // The two branches consent differently. Here the stored BraraLin event is updated
                // directly. The else branch re-submits the request through
                // myBookingModel.verifieEvent and writes a job file when that succeeds.
                if (v.telrevexBookingElt.mode == (int)bookingSource2.roomeventTVTick)
                {
                    // Request rows are read by the booking element id, with "" and 3 as the other
                    // arguments. A null or empty result returns "no event" before the switch, so
                    // even mode 5 and the listing are skipped when nothing is stored.
                    List<TVTRoomEventBDD> events = v.myTELREVEXHelper.TVT.tvtEVW.getTELREVEXRoomEventsSQL(v.telrevexBookingElt.idBElt,"",3);

                    if (events == null || events.Count == 0)
                    {
                        // no events
                        res.error = "no event";
                        return res;
                    }
                    int cur = -1;
                    AjouteDebug("getConsentList mode=" + mode);
                    AjouteDebug("getConsentList events=" + SerializeObject(events));

                    switch (mode)
                    {
                        case 1:
                            // one agree
                           
                            cur = -1;
                            i = 0;
                            // The search stops at the first row whose compteur equals requestId.
                            // If none matches, cur stays -1 and nothing is changed.
                            for (; i < events.Count; i++)
                            {
                                AjouteDebug("getConsentList events[i].compteur =" + events[i].compteur + " requestId=" + requestId);
                                if (events[i].compteur == requestId)
                                {
                                    cur = i;
                                    break;
                                }
                            }
                            if (cur != -1)
                            {
                                // putArgument runs before status is read, in the same order as in
                                // every approval path of this method.
                                events[cur].putArgument();
                                AjouteDebug("getConsentList found events[i].compteur =" + events[cur].compteur + " status=" + events[cur].status);
                                // Only a status of 1 is approved. Any other status just writes a
                                // debug line, and the row is left in the database.
                                if (events[cur].status == 1)
                                {
                                    Room r = null;
                                    Batiment bat = null;
                                    // The outer loop keeps scanning after a hit, so r and bat end
                                    // up holding the last building whose rooms contain the id. If
                                    // no room matches, r stays null and the r.id comparison below
                                    // throws, ending in the outer catch.
                                    for (int ii = 0; ii < v.telrevexBookingElt.Batiments.Count; ii++)
                                    {
                                        Batiment b= v.telrevexBookingElt.Batiments[ii];
                                        if (b.Rooms != null && b.Rooms.Count > 0)
                                        {
                                            for (int j = 0; j < b.Rooms.Count; j++)
                                            {
                                                if (b.Rooms[j].id == events[cur].roomId)
                                                {
                                                    r = b.Rooms[j];
                                                    bat = b;
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            AjouteDebug("getConsentList: no room for bat " + b.name);
                                        }
                                    }
                                    // status 0 => Télévisualisation

                                    int id = 0;
                                    try
                                    {
                                        // A non-numeric eventId is swallowed here, and the lookup
                                        // below then runs with id 0.
                                        id = int.Parse(events[cur].eventId);
                                    }
                                    catch { }
                                    // Fetches the stored event that the request points to. Only
                                    // the first entry of the result is used.
                                    List<TVTRoomTVToolsEventBDD> braralinEvents = v.myTELREVEXHelper.TVT.tvtEVW.getTVTRoomTVToolsEventsSQL(id, "", 0, new DateTime(1900,1,1), 1);

                                    // Only null is tested. An empty list makes braralinEvents[0]
                                    // throw, which ends in the outer catch rather than in "no
                                    // event1".
                                    if (braralinEvents == null)
                                    {
                                        AjouteDebug("getConsentList  no event1");
                                        // no events
                                        res.error = "no event1";
                                        return res;
                                    }
                                    TVTRoomTVToolsEventBDD rev = braralinEvents[0];
                                    // The stored event must belong to the same room and building
                                    // that the request's roomId resolved to. Otherwise the call
                                    // returns "no event2" before anything is written.
                                    if (rev.roomId != r.id || rev.batId != bat.id)
                                    {
                                        AjouteDebug("getConsentList not same room!");
                                        // no events
                                        res.error = "no event2";
                                        return res;
                                    }

                                    // The event is approved by setting status 0 and stamping who
                                    // consented and when. The update call then writes it back.
                                    rev.putArgument();
                                    rev.status = 0;
                                    rev.consentName = v.telrevexUser.Name;
                                    rev.consentId = v.telrevexUser.Compteur;
                                    rev.consentDate = DateTime.Now;
                                    v.myTELREVEXHelper.TVT.tvtEVW.TVTRoomTVToolsEventUpdateSQL(rev);
                                    // The room's last-modified mark is refreshed first, then the
                                    // building's.
                                    v.myTELREVEXHelper.TVT.tvtEVW.RoomUpdateLastModifiedEventSQL(r.id);
                                    v.myTELREVEXHelper.TVT.tvtEVW.BatimentUpdateLastModifiedEventSQL(bat.id);

                                    // The window runs from today's midnight to nbreJour days
                                    // later, with 0 treated as 1. For example, nbreJour 0 at 14:30
                                    // on day D gives the window D 00:00 to D+1 00:00.
                                    int nbreJour = r.nbreJour;
                                    if (nbreJour == 0) nbreJour = 1;
                                    DateTime ddt1 = DateTime.Now;
                                    DateTime ddt = new DateTime(ddt1.Year, ddt1.Month, ddt1.Day);
                                    ddt1 = ddt.AddDays(nbreJour);
                                    // Both ends of the window are inclusive. Only events starting
                                    // inside it trigger regeneration of the booking file and of
                                    // the floor events.
                                    if (rev.StartDate >= ddt && rev.StartDate <= ddt1)
                                    {
                                        genereBookingFile(v, v.telrevexBookingElt, bat, r, true);
                                        // refait evenements floors
                                        refaitEvenementsFloors(v, v.telrevexBookingElt, bat, false);
                                    }
                                    logs log = new logs();
                                    log.dt = DateTime.Now;
                                    log.idElt = 0;
                                    log.idUser = v.telrevexUser.Compteur;
                                    log.type = (int)LOGS_ACTIONS.SET_EVENT_STATUS;
                                    // The log text is built as room name, then start date in the
                                    // French pattern, then title.
                                    log.Param1 = events[cur].roomName + " " + events[cur].StartDate.ToString("dd/MM/yyyy HH:mm:", provider) + " "+events[cur].title;
                                    v.myTELREVEXHelper.TVT.tvtEVW.sauveLogs(log, log.idUser);

                                    res.error = "OK";
                                    // The mail goes out before the request row is deleted. If the
                                    // mail call throws, the catch is reached and the row stays
                                    // stored.
                                    await prepareMailForConsent(v, r, events[cur],0,false);
                                    // Single rows are deleted by passing their compteur with 0.
                                    // The delete-all calls below pass the booking element id with
                                    // 1 instead.
                                    v.myTELREVEXHelper.TVT.tvtEVW.TVTRoomEventDeleteSQL(events[cur].compteur, "",0);

                                }
                                else
                                {
                                    AjouteDebug("getConsentList strange status!=1");
                                }
                            }
                            else
                            {
                                AjouteDebug("getConsentList not found");

                            }
                            break;
                        case (2):
                            // all agree

                            
                            cur = -1;
                            // Every row with status 1 goes through the same approval steps as mode
                            // 1. This mode writes no per-row log and does not regenerate the
                            // booking file.
                            for (i = 0; i < events.Count; i++)
                            {
                                cur = i;
                                events[cur].putArgument();
                                if (events[cur].status == 1)
                                {
                                    Room r = null;
                                    Batiment bat = null;
                                    for (int ii = 0; ii < v.telrevexBookingElt.Batiments.Count; ii++)
                                    {
                                        Batiment b = v.telrevexBookingElt.Batiments[ii];
                                        if (b.Rooms != null && b.Rooms.Count > 0)
                                        {
                                            for (int j = 0; j < b.Rooms.Count; j++)
                                            {
                                                if (b.Rooms[j].id == events[cur].roomId)
                                                {
                                                    r = b.Rooms[j];
                                                    bat = b;
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            AjouteDebug("verifyIfRommIsAccessible: no room for bat " + b.name);
                                        }
                                    }

                                    // status 0 => Télévisualisation
                                    int id = 0;
                                    try
                                    {
                                        id = int.Parse(events[cur].eventId);
                                    }
                                    catch { }
                                    List<TVTRoomTVToolsEventBDD> braralinEvents = v.myTELREVEXHelper.TVT.tvtEVW.getTVTRoomTVToolsEventsSQL(id, "", 0, new DateTime(1900,1,1), 1);

                                    // An early return here leaves the rows already handled in this
                                    // loop approved and deleted, and it skips the delete-all and
                                    // the summary log below.
                                    if (braralinEvents == null)
                                    {
                                        AjouteDebug("getConsentList  no event1");
                                        // no events
                                        res.error = "no event1";
                                        return res;
                                    }
                                    TVTRoomTVToolsEventBDD rev = braralinEvents[0];
                                    if (rev.roomId != r.id || rev.batId != bat.id)
                                    {
                                        AjouteDebug("getConsentList not same room!");
                                        // no events
                                        res.error = "no event2";
                                        return res;
                                    }

                                    rev.putArgument();
                                    rev.status = 0;
                                    rev.consentName = v.telrevexUser.Name;
                                    rev.consentId = v.telrevexUser.Compteur;
                                    rev.consentDate = DateTime.Now;
                                    v.myTELREVEXHelper.TVT.tvtEVW.TVTRoomTVToolsEventUpdateSQL(rev);
                                    v.myTELREVEXHelper.TVT.tvtEVW.RoomUpdateLastModifiedEventSQL(r.id);
                                    v.myTELREVEXHelper.TVT.tvtEVW.BatimentUpdateLastModifiedEventSQL(bat.id);
                                    // res.error becomes "OK" only if at least one row had status
                                    // 1. Otherwise it keeps whatever value it had on entry.
                                    res.error = "OK";
                                    await prepareMailForConsent(v, r, events[cur],0,false);
                                    v.myTELREVEXHelper.TVT.tvtEVW.TVTRoomEventDeleteSQL(events[cur].compteur, "",0);
                                    r = null;
                                    bat = null;
                                }
                            }
                            // remove all events
                            v.myTELREVEXHelper.TVT.tvtEVW.TVTRoomEventDeleteSQL(v.telrevexBookingElt.idBElt, "",1);
                            events = new List<TVTRoomEventBDD>();
                            logs log2 = new logs();
                            log2.dt = DateTime.Now;
                            log2.idElt = 0;
                            log2.idUser = v.telrevexUser.Compteur;
                            log2.type = (int)LOGS_ACTIONS.SET_EVENT_STATUS;
                            log2.Param1 = "Agree all consents";
                            v.myTELREVEXHelper.TVT.tvtEVW.sauveLogs(log2, log2.idUser);

                            break;

                        case (3):
                            // all delete
                            cur = -1;
                            // Every row's booking is deleted, whatever its status.
                            for (i = 0; i < events.Count; i++)
                            {
                                cur = i;
                                // The title is replaced by Param2 before the delete and the mail,
                                // so both see the Param2 text.
                                events[cur].title = events[cur].Param2;
                                TVTAwesomiumParams tvres = await deleteBookingEvent(v, events[cur].roomId, events[cur].eventId,"",false,true);
                                // Mail kind 2 is used for deletions, and kind 0 for approvals.
                                // This mode passes no room, while mode 4 passes the room it found.
                                await prepareMailForConsent(v, null, events[cur],2,false);
                            }
                            // remove all events
                            v.myTELREVEXHelper.TVT.tvtEVW.TVTRoomEventDeleteSQL(v.telrevexBookingElt.idBElt, "",1);
                            events = new List<TVTRoomEventBDD>();
                            logs log3 = new logs();
                            log3.dt = DateTime.Now;
                            log3.idElt = 0;
                            log3.idUser = v.telrevexUser.Compteur;
                            log3.type = (int)LOGS_ACTIONS.DELETE_EVENT_STATUS;
                            log3.Param1 = "delete all consents";
                            v.myTELREVEXHelper.TVT.tvtEVW.sauveLogs(log3, log3.idUser);
                            break;

                        case (4):
                            // one delete
                            
                            cur = -1;
                            // The loop does not break, so when several rows share the requestId,
                            // the last one is used.
                            for (i = 0; i < events.Count; i++)
                            {
                                if (events[i].compteur == requestId) cur = i;
                            }
                            string deletedEventText = "";
                            if (cur != -1)
                            {
                                Room r = null;
                                Batiment bat = null;
                                // Unlike the approval lookups, this loop stops at the first
                                // building that holds the room. r can still be null and is then
                                // passed on to the mail call.
                                for (int ii = 0; ii < v.telrevexBookingElt.Batiments.Count && r == null; ii++)
                                {
                                    Batiment b = v.telrevexBookingElt.Batiments[ii];
                                    if (b.Rooms != null && b.Rooms.Count > 0)
                                    {
                                        for (int j = 0; j < b.Rooms.Count; j++)
                                        {
                                            if (b.Rooms[j].id == events[cur].roomId)
                                            {
                                                r = b.Rooms[j];
                                                bat = b;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        AjouteDebug("verifyIfRommIsAccessible: no room for bat " + b.name);
                                    }
                                }

                                events[cur].title = events[cur].Param2;
                                TVTAwesomiumParams tvres = await deleteBookingEvent(v, events[cur].roomId, events[cur].eventId,"",false,true);
                                await prepareMailForConsent(v,r, events[cur],2,false);
                                v.myTELREVEXHelper.TVT.tvtEVW.TVTRoomEventDeleteSQL(events[cur].compteur, "",0);
                                deletedEventText = events[cur].roomName + " " + events[cur].StartDate.ToString("dd/MM/yyyy HH:mm:", provider) + " " + events[cur].title;
                                // The row is removed from the list so it is not part of the
                                // response.
                                events.RemoveAt(cur);
                            }
                            // The log is written even when no row matched. Param1 is then the
                            // empty string.
                            logs log4 = new logs();
                            log4.dt = DateTime.Now;
                            log4.idElt = 0;
                            log4.idUser = v.telrevexUser.Compteur;
                            log4.type = (int)LOGS_ACTIONS.DELETE_EVENT_STATUS;
                            log4.Param1 = deletedEventText;
                            v.myTELREVEXHelper.TVT.tvtEVW.sauveLogs(log4, log4.idUser);
                            break;

                        case (5):
                            // clear all
                            v.myTELREVEXHelper.TVT.tvtEVW.TVTRoomEventDeleteSQL(v.telrevexBookingElt.idBElt, "",1);
                            events = new List<TVTRoomEventBDD>();
                            logs log5 = new logs();
                            log5.dt = DateTime.Now;
                            log5.idElt = 0;
                            log5.idUser = v.telrevexUser.Compteur;
                            log5.type = (int)LOGS_ACTIONS.CLEAR_EVENT_STATUS;
                            log5.Param1 = "delete all consent datas";
                            v.myTELREVEXHelper.TVT.tvtEVW.sauveLogs(log5, log5.idUser);
                            break;
                        case (0):
                        default:
                            break;
                    }

                    DateTime dt1 = DateTime.Now;
                    // Rows that ended before today's midnight are purged. For example, at 09:00 a
                    // row ending yesterday at 23:00 is deleted, while one ending today at 00:30 is
                    // kept.
                    DateTime dt = new DateTime(dt1.Year,dt1.Month,dt1.Day,0,0,0);
                    AjouteDebug("getConsentList event count="+events.Count + " events=" + SerializeObject(events));
                    res.products = new List<PEvents2>();
                    for (i = 0; i < events.Count; i++)
                    {
                        PEvents2 pe = new PEvents2();
                        pe._StartDate = events[i].StartDate;
                        pe._EndDate= events[i].EndDate;
                        // An expired row is deleted from the database and left out of the
                        // response. The PEvents2 built for it is discarded.
                        if (events[i].EndDate < dt)
                        {
                            v.myTELREVEXHelper.TVT.tvtEVW.TVTRoomEventDeleteSQL(events[i].compteur, "",0);
                        }
                        else
                        {
                            pe.title = events[i].Param2;
                            pe.siteName = events[i].siteName;
                            pe.roomName = events[i].roomName;
                            pe.siteId = events[i].siteId;
                            pe.roomId = events[i].roomId;
                            pe.id = events[i].eventId;
                            pe.status = events[i].status;
                            pe.linked = events[i].linked;
                            pe.author = events[i].author;
                            // This compteur is the value a client sends back as requestId for
                            // modes 1 and 4.
                            pe.requestId = events[i].compteur;
                            res.products.Add(pe);
                        }
                    }

                }
                else
                {
                    // The request rows are read and checked exactly as in the other branch.
                    List<TVTRoomEventBDD> events = v.myTELREVEXHelper.TVT.tvtEVW.getTELREVEXRoomEventsSQL(v.telrevexBookingElt.idBElt,"",3);

                    if (events == null || events.Count == 0)
                    {
                        // no events
                        res.error = "no event";
                        return res;
                    }
                    int cur = -1;
                    // The booking model is created only for modes other than 0, from the current
                    // time and the booking file name without its extension. It is stored on the
                    // view bag, so later calls reuse it.
                    if (mode != 0)
                    {
                        if (v.m == null)
                        {
                            DateTime dt2 = DateTime.Now;
                            string bookingFilename = System.IO.Path.GetFileNameWithoutExtension(v.telrevexBookingElt.filename);
                            v.m = new myBookingModel(dt2, bookingFilename, localDir, 0, 0, 0, v.userEmail, 0, false, false,"");
                            if (v.m == null)
                            {
                                AjouteDebug("getConsentList v.m == null!!!");
                                res.error = "v.m == null!";
                                return res;
                            }
                        }
                    }
                    AjouteDebug("getConsentList mode=" + mode);

                    switch (mode)
                    {
                        case 1:

                            cur = -1;

                            for (i = 0; i < events.Count; i++)
                            {
                                AjouteDebug("getConsentList events[i].compteur =" + events[i].compteur + " requestId=" + requestId);
                                // The loop does not break, so the last row with a matching
                                // compteur is used.
                                if (events[i].compteur == requestId) cur = i;
                            }
                            if (cur != -1)
                            {
                                AjouteDebug("getConsentList events[i].compteur =" + events[cur].compteur + " requestId=" + requestId);
                                // title and limitedUpdate are set before putArgument. Status is
                                // read only after that call.
                                events[cur].title = events[cur].Param2;
                                events[cur].limitedUpdate = 1;
                                events[cur].putArgument();
                                if (events[cur].status == 1)
                                {
                                    // Same room lookup as the other branch. Here r and bat are
                                    // only passed on to the mail.
                                    Room r = null;
                                    Batiment bat = null;
                                    for (int ii = 0; ii < v.telrevexBookingElt.Batiments.Count; ii++)
                                    {
                                        Batiment b = v.telrevexBookingElt.Batiments[ii];
                                        if (b.Rooms != null && b.Rooms.Count > 0)
                                        {
                                            for (int j = 0; j < b.Rooms.Count; j++)
                                            {
                                                if (b.Rooms[j].id == events[cur].roomId)
                                                {
                                                    r = b.Rooms[j];
                                                    bat = b;
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            AjouteDebug("verifyIfRommIsAccessible: no room for bat " + b.name);
                                        }
                                    }

                                    AjouteDebug("getConsentList title= " + events[cur].title);

                                    AjouteDebug("getConsentList found " + events[cur].eventId);

                                   
                                    // The consent fields and mustDoIt are set first. faitArgument
                                    // then runs after them and before verifieEvent, so the event
                                    // handed to the model carries all of these values.
                                    events[cur].status = 0;
                                    events[cur].consentName = v.telrevexUser.Name;
                                    events[cur].consentId = v.telrevexUser.Compteur;
                                    events[cur].consentDate = DateTime.Now;
                                    events[cur].mustDoIt = true;
                                    events[cur].limitedUpdate = 1;
                                    events[cur].faitArgument();
                                    // status 0 => Télévisualisation
                                    string res1 = await v.m.verifieEvent(events[cur]);
                                    if (res1.StartsWith("ID:"))
                                    {
                                        logs log = new logs();
                                        log.dt = DateTime.Now;
                                        log.idElt = 0;
                                        log.idUser = v.telrevexUser.Compteur;
                                        log.type = (int)LOGS_ACTIONS.SET_EVENT_STATUS;
                                        log.Param1 = events[cur].roomName + " " + events[cur].StartDate.ToString("dd/MM/yyyy HH:mm:", provider) + " "+ events[cur].title;
                                        v.myTELREVEXHelper.TVT.tvtEVW.sauveLogs(log, log.idUser);
                                        AjouteDebug("getConsentList success");
                                       
                                            // change avec jobs id
                                        var filename = getJobFilenameV2(v, events[cur].roomId);
                                        // File ?
                                        GeneralParams gp = new GeneralParams();
                                        gp.var1 = 1;
                                        creeTousDirectory(filename);
                                        gp.write(filename);
                                        res.error = "OK";
                                        await prepareMailForConsent(v, r, events[cur],0,false);
                                    }
                                    else
                                    {
                                        AjouteDebug("getConsentList error=" + res1);
                                        // The reply text is passed back to the caller after
                                        // "error: ".
                                        res.error = "error: " + res1;
                                    }

                                    // The request row is deleted whether verifieEvent succeeded or
                                    // not.
                                    v.myTELREVEXHelper.TVT.tvtEVW.TVTRoomEventDeleteSQL(events[cur].compteur, "",0);
                                }
                                else
                                {
                                    AjouteDebug("getConsentList not found");
                                }
                                // The matched row is removed from the response list even when its
                                // status was not 1 and its row is still stored.
                                events.RemoveAt(cur);
                            }
                            break;
                        case (2):
                            cur = -1;
                            for (i = 0; i < events.Count; i++)
                            {
                                cur = i;
                                // Each row gets the same preparation as in mode 1 before its
                                // status is checked.
                                events[cur].limitedUpdate = 1;
                                events[cur].title = events[cur].Param2;
                                events[cur].putArgument();
                                if (events[cur].status == 1)
                                {
                                    Room r = null;
                                    Batiment bat = null;
                                    for (int ii = 0; ii < v.telrevexBookingElt.Batiments.Count; ii++)
                                    {
                                        Batiment b = v.telrevexBookingElt.Batiments[ii];
                                        if (b.Rooms != null && b.Rooms.Count > 0)
                                        {
                                            for (int j = 0; j < b.Rooms.Count; j++)
                                            {
                                                if (b.Rooms[j].id == events[cur].roomId)
                                                {
                                                    r = b.Rooms[j];
                                                    bat = b;
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            AjouteDebug("verifyIfRommIsAccessible: no room for bat " + b.name);
                                        }
                                    }
                                    
                                    events[cur].status = 0;
                                    events[cur].consentName = v.telrevexUser.Name;
                                    events[cur].consentId = v.telrevexUser.Compteur;
                                    events[cur].consentDate = DateTime.Now;
                                    events[cur].mustDoIt = true;
                                    events[cur].faitArgument();
                                    // status 0 => Télévisualisation
                                    string res1 = await v.m.verifieEvent(events[cur]);
                                    if (res1.StartsWith("ID:"))
                                    {
                                        // change avec jobs id
                                        var filename =  getJobFilenameV2(v, events[cur].roomId);
                                        // File ?
                                        GeneralParams gp = new GeneralParams();
                                        gp.var1 = 1;
                                        creeTousDirectory(filename);
                                        gp.write(filename);
                                        // Once a failure has set an "error: ..." text, a later
                                        // success does not reset it to "OK". For example, if A
                                        // fails and B succeeds, the response keeps A's error. A
                                        // later failure replaces the text with its own.
                                        if (!res.error.StartsWith("error"))
                                        {
                                            res.error = "OK";
                                        }
                                        await prepareMailForConsent(v, r, events[cur],0,false);
                                    }
                                    else res.error = "error: " + res1;
                                    // The row is deleted here even when verification failed, and
                                    // the delete-all below would remove it anyway.
                                    v.myTELREVEXHelper.TVT.tvtEVW.TVTRoomEventDeleteSQL(events[cur].compteur, "",0);

                                    r = null;
                                    bat = null;
                                }
                            }
                            // remove all events
                            v.myTELREVEXHelper.TVT.tvtEVW.TVTRoomEventDeleteSQL(v.telrevexBookingElt.idBElt, "",1);
                            events = new List<TVTRoomEventBDD>();
                            logs log2 = new logs();
                            log2.dt = DateTime.Now;
                            log2.idElt = 0;
                            log2.idUser = v.telrevexUser.Compteur;
                            log2.type = (int)LOGS_ACTIONS.SET_EVENT_STATUS;
                            log2.Param1 = "Agree all consents";
                            v.myTELREVEXHelper.TVT.tvtEVW.sauveLogs(log2, log2.idUser);
                            break;

                        case (3):
                            // all delete
                            cur = -1;
                            for (i = 0; i < events.Count; i++)
                            {
                                cur = i;
                                events[cur].title = events[cur].Param2;
                                // Deletion works the same way as mode 3 of the other branch:
                                // Param2 becomes the title, the booking is deleted, and a kind-2
                                // mail with no room is sent.
                                TVTAwesomiumParams tvres = await deleteBookingEvent(v, events[cur].roomId, events[cur].eventId,"",false,true);
                                await prepareMailForConsent(v, null, events[cur],2,false);
                            }
                            // remove all events
                            v.myTELREVEXHelper.TVT.tvtEVW.TVTRoomEventDeleteSQL(v.telrevexBookingElt.idBElt, "",1);
                            events = new List<TVTRoomEventBDD>();
                            logs log3 = new logs();
                            log3.dt = DateTime.Now;
                            log3.idElt = 0;
                            log3.idUser = v.telrevexUser.Compteur;
                            log3.type = (int)LOGS_ACTIONS.DELETE_EVENT_STATUS;
                            log3.Param1 = "delete all consents";
                            v.myTELREVEXHelper.TVT.tvtEVW.sauveLogs(log3, log3.idUser);
                            break;

                        case (4):
                            // one delete
                            // find event
                            cur = -1;
                            // As in the other branch, the last row matching requestId is used.
                            for (i = 0; i < events.Count; i++)
                            {
                                if (events[i].compteur == requestId) cur = i;
                            }
                            string deletedEventText = "";
                            if (cur != -1)
                            {
                                Room r = null;
                                Batiment bat = null;
                                // The lookup stops at the first building holding the room. A null
                                // r is passed on unchanged.
                                for (int ii = 0; ii < v.telrevexBookingElt.Batiments.Count && r == null; ii++)
                                {
                                    Batiment b = v.telrevexBookingElt.Batiments[ii];
                                    if (b.Rooms != null && b.Rooms.Count > 0)
                                    {
                                        for (int j = 0; j < b.Rooms.Count; j++)
                                        {
                                            if (b.Rooms[j].id == events[cur].roomId)
                                            {
                                                r = b.Rooms[j];
                                                bat = b;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        AjouteDebug("verifyIfRommIsAccessible: no room for bat " + b.name);
                                    }
                                }

                                events[cur].title = events[cur].Param2;
                                TVTAwesomiumParams tvres = await deleteBookingEvent(v, events[cur].roomId, events[cur].eventId,"",false,true);
                                await prepareMailForConsent(v, r, events[cur],2,false);
                                v.myTELREVEXHelper.TVT.tvtEVW.TVTRoomEventDeleteSQL(events[cur].compteur, "",0);
                                deletedEventText = events[cur].roomName + " " + events[cur].StartDate.ToString("dd/MM/yyyy HH:mm:", provider) + " " + events[cur].title;
                                // The row is removed so it is not returned. The log below still
                                // runs when nothing matched.
                                events.RemoveAt(cur);
                            }
                            logs log4 = new logs();
                            log4.dt = DateTime.Now;
                            log4.idElt = 0;
                            log4.idUser = v.telrevexUser.Compteur;
                            log4.type = (int)LOGS_ACTIONS.DELETE_EVENT_STATUS;
                            log4.Param1 = deletedEventText;
                            v.myTELREVEXHelper.TVT.tvtEVW.sauveLogs(log4, log4.idUser);
                            break;

                        case (5):
                            // clear all
                            v.myTELREVEXHelper.TVT.tvtEVW.TVTRoomEventDeleteSQL(v.telrevexBookingElt.idBElt, "",1);
                            events = new List<TVTRoomEventBDD>();
                            logs log5 = new logs();
                            log5.dt = DateTime.Now;
                            log5.idElt = 0;
                            log5.idUser = v.telrevexUser.Compteur;
                            log5.type = (int)LOGS_ACTIONS.CLEAR_EVENT_STATUS;
                            log5.Param1 = "delete all consent datas";
                            v.myTELREVEXHelper.TVT.tvtEVW.sauveLogs(log5, log5.idUser);
                            break;
                        case (0):
                        default:
                            break;
                    }

                    DateTime dt1 = DateTime.Now;
                    DateTime dt = new DateTime(dt1.Year, dt1.Month, dt1.Day, 0, 0, 0);

                    AjouteDebug("getConsentList event count=" + events.Count + " events=" + SerializeObject(events));
                    res.products = new List<PEvents2>();
                    for (i = 0; i < events.Count; i++)
                    {
                        PEvents2 pe = new PEvents2();
                        pe._StartDate = events[i].StartDate;
                        pe._EndDate = events[i].EndDate;
                        // Expired rows are purged in the same way as in the other branch, against
                        // today's midnight.
                        if (events[i].EndDate < dt)
                        {
                            v.myTELREVEXHelper.TVT.tvtEVW.TVTRoomEventDeleteSQL(events[i].compteur, "",0);
                        }
                        else
                        {
                            pe.title = events[i].Param2;
                            pe.siteName = events[i].siteName;
                            pe.roomName = events[i].roomName;
                            pe.siteId = events[i].siteId;
                            pe.roomId = events[i].roomId;
                            pe.id = events[i].eventId;
                            pe.status = events[i].status;
                            pe.linked = events[i].linked;
                            pe.author = events[i].author;
                            pe.requestId = events[i].compteur;
                            res.products.Add(pe);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from either branch ends up here. The message is copied into
                // res.error, and the work already done stays in place.
                AjouteDebug("getConsentList Exception error:" + e.Message.ToString());
                res.error = "Exception error: " + e.Message.ToString();
            }
            return res;
        }

        /// <summary>
        /// Checks four consecutive fifteen-minute slots from dtStart and gives them the weights 2,
        /// 4, 8 and 16. For example, if only the first and third slots overlap an event, the result
        /// is 2 + 8 = 10. A free hour gives 0.
        /// </summary>
        private int searchAppointmentsHeure(string path, Product prod, List<TVTRoomTVToolsEventBDD> myEvents, DateTime dtStart)
        {
            int res = 0;
            if (searchAppointments(path, prod, myEvents, dtStart)) res +=2;
            dtStart = dtStart.AddMinutes(15);
            if (searchAppointments(path, prod, myEvents, dtStart)) res+=4;
            dtStart = dtStart.AddMinutes(15);
            if (searchAppointments(path, prod, myEvents, dtStart)) res+=8;
            dtStart = dtStart.AddMinutes(15);
            if (searchAppointments(path, prod, myEvents, dtStart)) res+=16;
            // All four slots busy would add up to 2 + 4 + 8 + 16 = 30. That case is reported as 1
            // instead.
            if (res == 30) res = 1;
            return res;
        }

        private bool searchAppointments(string path, Product prod,  List<TVTRoomTVToolsEventBDD> myEvents, DateTime dtStart)
        {
            // The slot is half-open, so an event only touching its edge does not count. For
            // example, with the slot 10:00 to 10:15, an event from 10:15 to 11:00 is not a hit,
            // but one from 09:50 to 10:01 is.
            DateTime dtStop = dtStart.AddMinutes(15);
            for (int i = 0; i < myEvents.Count; i++)
            {
                TVTRoomTVToolsEventBDD ev = myEvents[i];
                // The method returns on the first overlapping event. An empty list gives false.
                if (ev.StartDate < dtStop && ev.EndDate > dtStart)
                {
                    return true;
                }
            }
            return false;
        }


    }
}
