/*
 * Creates or edits one room booking from a posted booking object and returns either "ID:" followed
 * by the event's identifier or a string starting with "Error:". The request first has its dates
 * parsed and the caller's rights and room access checked. It then goes down one of two paths. When
 * the booking element is in MODE_TVTOOLS_BDD, the event and its recurrence rows are written
 * through v.myTVTHelper.TVT.tvtEVW, and the booking and floor files are regenerated when the start
 * falls in the room's display window. In every other mode the event goes through v.m.verifieEvent.
 * Both paths then write a log entry and send a consent mail that depends on the final status. The
 * two private helpers at the end decide floor by floor whether the floor events must be rebuilt,
 * and rebuild them.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Threading.Tasks;
using System.IO;
using System.Xml.Serialization;
using System.Net.Mail;
using DorvoMex.Models;
using QuaviZo.sources;

namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : ApiController
    {
        /// <summary>
        /// Requires an authenticated caller. Every failure is returned as a string beginning
        /// "Error:" rather than as an HTTP error status. Any exception thrown after the date checks
        /// is caught at the end and returned as "Error: Exception:" plus its message. If v.tvtUser
        /// is null, the try block runs nothing and the method returns the empty error string.
        /// </summary>
        [Authorize]
        [HttpPost]
        public async Task<string> bookingCreateEvent(booking resa)
        {
            // The two debug lines record the room, the raw date strings and the whole serialized
            // request before anything is validated.
            AjouteDebug("bookingCreateEvent: for room="+resa .roomId+ " from "+resa .startDate +" to "+resa .endDate );
            AjouteDebug("bookingCreateEvent: resa=" + SerializeObject(resa));
            DateTime StartDate = DateTime.Now;
            try
            {
                // Only the exact pattern day/month/year hours:minutes:seconds with a 24-hour clock
                // and two-digit fields is accepted, read with the invariant culture. Any other
                // shape, or a null string, ends the call with the start-date error.
                StartDate = DateTime.ParseExact(resa.startDate, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                AjouteDebug("bookingCreateEvent:error =" + e.Message.ToString());
                return "Error: cannot parse start Date";
            }
            DateTime EndDate = DateTime.Now;
            try
            {
                // The end date is parsed with the same pattern, and a failure returns its own
                // message so the caller can tell which field was wrong.
                EndDate = DateTime.ParseExact(resa.endDate, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                AjouteDebug("bookingCreateEvent:error1 =" + e.Message.ToString());
                return "Error: cannot parse end Date";
            }
            // A zero-length booking is only allowed when both times are exactly midnight, where it
            // is read as a whole-day booking. For example, start and end both at 00:00 on the same
            // day become 00:00 that day to 00:00 the next day. Equal times at any other hour are
            // rejected. An end before the start is not checked here.
            if (StartDate == EndDate)
            {
                if (StartDate.Hour == 0 && StartDate.Minute == 0 && EndDate.Hour == 0 && EndDate.Minute == 0)
                {
                    EndDate = EndDate.AddDays(1);
                }
                else
                {
                    AjouteDebug("bookingCreateEvent:StartDate cannot be equal to EndDate. Cannot create event.");
                    return "Error: StartDate cannot be equal to EndDate. Cannot create event.";
                }
            }
            // The view bag carries the user, the booking element and the helpers used for the rest
            // of the method. A null bag or an empty userEmail stops the call before any rights are
            // checked.
            myViewBag v = getViewBag(true);
            if (v == null)
            {
                return "Error: big error1";
            }
            String error = "";
            if (v.userEmail == "")
            {
                return "Error: big error2";
            }
            try
            {
                if (v.tvtUser != null)
                {
                    // The booking element is loaded lazily, only when setTVTBookingElt is still
                    // false. After loading, tvtBookingElt must be present and list at least one
                    // building, or the caller is refused.
                    if (v.setTVTBookingElt == false)
                    {
                        AjouteDebug("bookingCreateEvent setUserTELREVEXBookingElt=false");
                        setUserTELREVEXBookingElt(v);
                    }
                    if (v.tvtBookingElt == null)
                    {
                        AjouteDebug("bookingCreateEvent: tvtBookingElt=null!");
                        return "Error: not authorized";
                    }
                    
                    if (v.tvtBookingElt.Batiments == null || v.tvtBookingElt.Batiments.Count == 0)
                    {
                        AjouteDebug("bookingCreateEvent: v.tvtBookingElt.Batiments == null");
                        return "Error: not authorized1";
                    }
                    Room r = null;
                    Batiment bat = null;
                    // Searches every building for the requested room id and keeps the matching
                    // room together with its building. The break only leaves the inner room loop,
                    // so the outer loop carries on through the remaining buildings.
                    for (int i = 0; i < v.tvtBookingElt.Batiments.Count; i++)
                    {
                        Batiment b = v.tvtBookingElt.Batiments[i];
                        if (b.Rooms != null && b.Rooms.Count > 0)
                        {
                            for (int j = 0; j < b.Rooms.Count; j++)
                            {
                                if (b.Rooms[j].id == resa.roomId)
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
                    // A room id that is not in any building the element lists is treated as an
                    // authorization failure, not as a missing-room error.
                    if (r == null)
                    {
                        AjouteDebug("bookingCreateEvent not authorized for romm id=" + resa.roomId);
                        return "Error: not authorized";
                    }
                    //test booking
                    r.metArgument();
                    // A user without the connected-user web access bit is only let through when
                    // they hold the administrator right.
                    bool b1 = v.myTVTHelper.getBitFromValue(v.tvtUser.webAccessRights, (int)weaUserRights.WEB_ACCESS_CONNECTED_USER);
                    if (b1 == false)
                    {
                        if (v.tvtUser.R.rights[(int)userRights.RIGHT_ADMINISTRATOR] == 0)
                        {
                            AjouteDebug("bookingCreateEvent user not authorized! " + v.tvtUser.Name);
                            return "Error: not authorized";
                        }
                    }
                    if (v.tvtUser.R.rights[(int)userRights.RIGHT_ADMINISTRATOR] == 0)
                    {
                        // The booking user type is bits 4 to 7 of webAccessval1. For example, 0x2A
                        // masked with 0xF0 gives 0x20, and dividing by 16 gives type 2.
                        // Non-administrators of type USER_WEB_WITHOUT_BOOKING can read but cannot
                        // book.
                        int bookingUserType = (v.tvtUser.webAccessval1 & 0xF0) / 16;
                        //si on autorise tout le monde à effacer, la détection du type utilisateur est incohérente quant au droit d'effacement
                        if (bookingUserType == (int)tvtBookingUserType.USER_WEB_WITHOUT_BOOKING)
                        {
                            AjouteDebug("bookingCreateEvent user is only a reader: not authorized! " + v.tvtUser.Name);
                            return "Error: not authorized";
                        }
                    }
                    // doitf stays true unless an authorized user is approving a waiting request.
                    // While it is true, the author fields are overwritten with the current user
                    // and a "modified" mail is sent. When it is false, the original author is kept
                    // and an "erased" mail is sent.
                    bool doitf = true;
                    if (v.tvtBookingElt.mode==MODE_TVTOOLS_BDD)
                    {
                        // The fr-FR culture is only used to format the day appended to Param2 when
                        // a single occurrence is split off from a series.
                        var cultureInfo = new System.Globalization.CultureInfo("fr-FR");
                        AjouteDebug("bookingCreateEvent v.tvtBookingElt.mode == 6");
                        string res = "";
                        TVTRoomTVToolsEventBDD rev;
                        // A non-empty eventId means an edit of an existing event, and an empty one
                        // means a new event.
                        if (resa.eventId != "")
                        {
                            AjouteDebug("bookingCreateEvent edition " + resa.eventId);
                            int id = 0;
                            // A non-numeric eventId leaves id at 0, which is refused. A negative
                            // id designates a recurrence row rather than an event.
                            try { id = int.Parse(resa.eventId); }
                            catch { }
                            if (id == 0)
                            {
                                AjouteDebug("bookingCreateEvent id=0");
                                return "Error: not authorized";
                            }
                            AjouteDebug("bookingCreateEvent id0=" + id);
                            TVTRoomTVToolsEventRecurBDD recur = null;
                            if (id < 0)
                            {
                                // For a negative id, the recurrence row -id is looked up and its
                                // eventId replaces id, so the edit is applied to the parent event.
                                // That row is kept in recur, which tells the later branches that
                                // the edit came from one occurrence.
                                List<TVTRoomTVToolsEventRecurBDD> recurl= v.myTVTHelper.TVT.tvtEVW.getTVTRoomTVToolsEventsRecurSQL(-id, 0, DateTime.Now, EVENT_STATUS_SUCCESS);
                                id = 0;
                                if (recurl != null && recurl.Count > 0)
                                {
                                    recur = recurl[0];
                                    id=recurl[0].eventId;
                                }
                                if (id == 0)
                                {
                                    AjouteDebug("bookingCreateEvent id1=0");
                                    return "Error: not authorized1";
                                }
                            }
                            AjouteDebug("bookingCreateEvent id=" + id + "resa.doNotShow=" + resa.doNotShow);
                            // Loads the event with only successful events included. The result is
                            // refused if it belongs to another room or another building than the
                            // one found for the caller, so an event cannot be edited through a
                            // room the caller was cleared for.
                            List<TVTRoomTVToolsEventBDD> events = v.myTVTHelper.TVT.tvtEVW.getTVTRoomTVToolsEventsSQL(id, "", 0, new DateTime(1900, 1, 1), TVT_ONLY_SUCCESS_EVENT);
                            if (events == null)
                            {
                                AjouteDebug("bookingCreateEvent no event");
                                return "Error: big error3";
                            }
                            rev = events[0];
                            if (rev.roomId != resa.roomId || rev.batId != bat.id)
                            {
                                AjouteDebug("bookingCreateEvent not same room!");
                                return "Error: big error4";
                            }
                            // putArgument is called before the fields are overwritten and before
                            // myRecurBooking and Param2 are used further down.
                            rev.putArgument();
                            rev.title = resa.title;
                            rev.description = resa.description;
                            rev.recurrence = resa.recurrence;
                            rev.exception = resa.exception;
                            rev.colorID = ((int)resa.color).ToString();
                            rev.doNotShow = resa.doNotShow;
                            // Each attachment follows the same rule. An empty incoming value
                            // clears the stored one. An incoming value containing the stored value
                            // keeps it as is. Anything else is passed to prepareBraraLinAttachment
                            // together with the previous stored value.
                            if (resa.attachment1 != "")
                            {
                                if (rev.attachment1 != "" && resa.attachment1.Contains(rev.attachment1))
                                {
                                }
                                else
                                {
                                    rev.attachment1 = prepareBraraLinAttachment(v, resa.attachment1, rev.attachment1);
                                }
                            }
                            else
                            {
                                rev.attachment1 = "";
                            }
                            if (resa.attachment2 != "")
                            {
                                if (rev.attachment2 != "" && resa.attachment2.Contains(rev.attachment2))
                                {
                                }
                                else
                                {
                                    rev.attachment2 = prepareBraraLinAttachment(v, resa.attachment2, rev.attachment2);
                                }
                            }
                            else
                            {
                                rev.attachment2 = "";
                            }
                            if (resa.attachment3 != "")
                            {
                                if (rev.attachment3 != "" && resa.attachment3.Contains(rev.attachment3))
                                {
                                }
                                else
                                {
                                    rev.attachment3 = prepareBraraLinAttachment(v, resa.attachment3, rev.attachment3);
                                }
                            }
                            else
                            {
                                rev.attachment3 = "";
                            }
                            // Consent is only honoured for administrators or booking user types 1
                            // and 2. It applies only when the request is in
                            // STATUS_CREATE_EVENT_WAITING and targets an existing event. The
                            // status is then reset to 0, the approver is recorded, and doitf turns
                            // false so that the original author is kept.
                            if (resa.consent == 1)
                            {
                                int bookingUserType = (v.tvtUser.webAccessval1 & 0xF0) / 16;
                                if (v.tvtUser.R.rights[(int)userRights.RIGHT_ADMINISTRATOR] == 0 && bookingUserType != 1 && bookingUserType != 2)
                                {
                                    //on a pas le droit de créer/consentir seul un évément.
                                }
                                else
                                {
                                    if (resa.status == STATUS_CREATE_EVENT_WAITING && resa.eventId != "")
                                    {
                                        doitf = false;
                                        rev.status = 0;
                                        rev.consentName = v.tvtUser.Name;
                                        rev.consentId = v.tvtUser.Compteur;
                                        rev.consentDate = DateTime.Now;
                                    }
                                }
                            }
                            if (doitf == true)
                            {
                                rev.author = v.tvtUser.Name;
                                rev.authorMail = v.tvtUser.email;
                                rev.authorId = v.tvtUser.Compteur;
                            }
                            // lastModifiedBy and lastModifiedId always take the current user, even
                            // when the author is preserved.
                            rev.lastModifiedBy = v.tvtUser.Name;
                            rev.lastModifiedId = v.tvtUser.Compteur;
                            if (recur == null) AjouteDebug("bookingCreateEvent recur=null");
                            if (resa.RecurBooking == null) AjouteDebug("bookingCreateEvent resa.RecurBooking=null");
                            List<TVTRoomTVToolsEventRecurBDD> recurEvents = null;
                            // To build the occurrence list for the conflict check, the incoming
                            // recurrence rule and the RFC5545 type are placed on rev for a moment.
                            // createRfc5545Events is called with false, and then the stored rule
                            // and type are put back. The branches below test rev.myRecurBooking
                            // and rev.recurrenceType and must still see the stored values.
                            if (resa.RecurBooking != null)
                            {
                                recurBooking rec = rev.myRecurBooking;
                                int type = rev.recurrenceType;
                                rev.myRecurBooking = resa.RecurBooking;
                                rev.recurrenceType = EVENT_TYPE_RFC5545;
                                recurEvents = createRfc5545Events(v, rev, false);
                                rev.myRecurBooking = rec;
                                rev.recurrenceType = type;
                            }
                            // Conflicts are checked for the requested start and end and for any
                            // occurrences. rev.compteur is passed so that the event does not clash
                            // with itself. A conflict stops the edit before anything is written.
                            if (verifieSiPeutCreerEventDansSolutionTVTools(v, resa.roomId, StartDate, EndDate, rev.compteur, recurEvents) == false)
                            {
                                return "Error: l'événément modifiét est en conflit avec un autre événement, il ne peut pas être créé.";
                            }
                            // This branch runs when one occurrence of a series is edited without a
                            // new rule. The parent is reloaded, its stored occurrences are
                            // deleted, and the occurrence's day is appended to Param2, separated
                            // by ";" and formatted day/month/year. The parent is then saved and
                            // its occurrences rebuilt. rev is finally inserted as a separate event
                            // carrying the new dates and the current user as author.
                            if (recur!=null && resa.RecurBooking==null)//enlève le cas où on modifie un événement récurrent existant
                            {
                                AjouteDebug("bookingCreateEvent A1");
                                List<TVTRoomTVToolsEventBDD> events1 = v.myTVTHelper.TVT.tvtEVW.getTVTRoomTVToolsEventsSQL(id, "", 0, new DateTime(1900, 1, 1), TVT_ONLY_SUCCESS_EVENT);
                                if (events1 != null)
                                {
                                    AjouteDebug("bookingCreateEvent A2");
                                    TVTRoomTVToolsEventBDD rev1 = events1[0];
                                    rev1.putArgument();
                                    if (rev1.myRecurBooking != null)
                                    {
                                        AjouteDebug("bookingCreateEvent A3");
                                        v.myTVTHelper.TVT.tvtEVW.TVTRoomTVToolsEventRecurDeleteSQL(id, 1);
                                        if (rev1.Param2 != "") rev1.Param2 += ";";
                                        DateTime dtv = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day);
                                        rev1.Param2 += dtv.ToString("dd/MM/yyyy", cultureInfo);
                                        v.myTVTHelper.TVT.tvtEVW.TVTRoomTVToolsEventUpdateSQL(rev1);
                                        createRfc5545Events(v, rev1, true);
                                    }
                                }
                                rev.StartDate = StartDate;
                                rev.EndDate = EndDate;
                                rev.author = v.tvtUser.Name;
                                rev.authorMail = v.tvtUser.email;
                                rev.authorId = v.tvtUser.Compteur;
                                rev.lastModifiedBy = v.tvtUser.Name;
                                rev.lastModifiedId = v.tvtUser.Compteur;
                                v.myTVTHelper.TVT.tvtEVW.TVTRoomTVToolsEventAddSQL(rev);
                            }
                            else
                            {
                                // This branch runs when a series is edited from one of its
                                // occurrences. The parent keeps its own day but takes the new
                                // start time and the new duration, with seconds set to zero. For
                                // example, a parent on day D at 09:00 edited to 14:30–16:00 gives
                                // ts.TotalMinutes = 90, so the new times are D 14:30 to D 16:00.
                                if (recur != null && resa.RecurBooking != null)// cas où on modifie une série depuis le fils non récurrent
                                {
                                    AjouteDebug("bookingCreateEvent B1 on modifie la série... mais pas depuis l'élément principal, il faut préserver les dates et mettre éventuellement les nouvelles heures");
                                    // l'évément doit être modifié avec les nouvelles dates.
                                    TimeSpan ts = EndDate - StartDate;
                                    AjouteDebug("ts.Minutes=" + ts.Minutes + " " + StartDate.ToShortDateString() + ":" + StartDate.ToShortTimeString() + " - " + EndDate.ToShortDateString() + ":" + EndDate.ToShortTimeString());
                                    rev.StartDate = new DateTime(rev.StartDate.Year, rev.StartDate.Month, rev.StartDate.Day, StartDate.Hour, StartDate.Minute, 0);
                                    rev.EndDate = rev.StartDate.AddMinutes(ts.TotalMinutes);
                                    AjouteDebug("après " + rev.StartDate.ToShortDateString() + ":" + rev.StartDate.ToShortTimeString() + " - " + rev.EndDate.ToShortDateString() + ":" + rev.EndDate.ToShortTimeString());
                                }
                                else//cas classique de modification d'un évément sans récurrence
                                {
                                    AjouteDebug("bookingCreateEvent C1");
                                    rev.StartDate = StartDate;
                                    rev.EndDate = EndDate;
                                    // When the main event of an RFC5545 series is edited without a
                                    // rule in the request, its stored rule is copied into
                                    // resa.RecurBooking. The code below then keeps the series and
                                    // regenerates its occurrences on the new dates instead of
                                    // dropping them.
                                    if (resa.RecurBooking == null && rev.recurrenceType == (int)TVT_TVTOOLS_EVENT_TYPE.EVENT_TYPE_RFC5545)// pas de récurrence envoyée, c'est une modif du principal
                                    {// on reprend entièrement les dates données.
                                        if (rev.myRecurBooking != null)//c'était un élément principal d'une récurrence RFC5545
                                        {//on doit quand même préserver le récurrent quand on modifie un événément récurrent
                                         //l'évément peut être modifié avec les nouvelles dates.
                                            resa.RecurBooking = rev.myRecurBooking;
                                        }
                                    }
                                }
                                // Any rule that is present switches the event to the RFC5545 type,
                                // whatever type it had before.
                                if (resa.RecurBooking !=null) { 
                                    // ce qui est envoyé est un élément récurrent soit TVTOOLS SOIT RFC5545
                                    rev.recurrenceType = EVENT_TYPE_RFC5545;// on repasse toujours à RFC5545 
                                    rev.myRecurBooking = resa.RecurBooking;
                                }
                                // The event is saved first, then its stored occurrences for id are
                                // removed. New occurrences are only generated afterwards, and only
                                // when a rule is present, so an event that loses its rule is left
                                // with none.
                                v.myTVTHelper.TVT.tvtEVW.TVTRoomTVToolsEventUpdateSQL(rev);
                                v.myTVTHelper.TVT.tvtEVW.TVTRoomTVToolsEventRecurDeleteSQL(id, 1);
                                if (resa.RecurBooking != null)
                                {
                                    createRfc5545Events(v, rev, true);
                                }
                            }
                            // The "ID:" prefix is what the logging and mail step below tests for.
                            res = "ID:" + rev.compteur;
                        }
                        else
                        {
                            // Builds a new event in the caller's booking element and building.
                            // recurringEventId is 0, and every attachment is either prepared with
                            // no previous value or set to empty.
                            rev = new TVTRoomTVToolsEventBDD();
                            rev.batId = bat.id;
                            rev.solId = v.tvtBookingElt.idBElt;
                            rev.roomId = resa.roomId;
                            rev.eventId = "";
                            rev.StartDate = StartDate;
                            rev.EndDate = EndDate;
                            rev.title = resa.title;
                            rev.description = resa.description;
                            rev.recurrence = resa.recurrence;
                            rev.exception = resa.exception;
                            rev.recurringEventId = 0;
                            rev.colorID = ((int)resa.color).ToString();
                            rev.doNotShow = resa.doNotShow;
                            if (resa.attachment1 != "")
                                rev.attachment1 = prepareBraraLinAttachment(v, resa.attachment1, "");
                            else
                                rev.attachment1 = "";
                            if (resa.attachment2 != "")
                                rev.attachment2 = prepareBraraLinAttachment(v, resa.attachment2, "");
                            else
                                rev.attachment2 = "";
                            if (resa.attachment3 != "")
                                rev.attachment3 = prepareBraraLinAttachment(v, resa.attachment3, "");
                            else
                                rev.attachment3 = "";
                            rev.author = v.tvtUser.Name;
                            rev.authorMail = v.tvtUser.email;
                            rev.authorId = v.tvtUser.Compteur;
                            rev.lastModifiedBy = v.tvtUser.Name;
                            rev.lastModifiedId = v.tvtUser.Compteur;
                            // The status comes from the request. Non-administrators of booking
                            // user type 3 always get status 1.
                            rev.status = resa.status;// c'est le status initial, attente de modération, comme n'importe quel booking
                            if (v.tvtUser.R.rights[(int)userRights.RIGHT_ADMINISTRATOR] == 0)
                            {
                                int bookingUserType = (v.tvtUser.webAccessval1 & 0xF0) / 16;
                                if (bookingUserType == 3)
                                {
                                    rev.status = 1;
                                }
                            }
                            if (resa.RecurBooking != null)
                            {
                                rev.recurrenceType = EVENT_TYPE_RFC5545;// c'est forcément RFC5545
                                rev.myRecurBooking = resa.RecurBooking;
                            }
                            // 1 - vérifications que la date peut exister avec récurrences ET résa simple
                            List<TVTRoomTVToolsEventRecurBDD> recurEvents = createRfc5545Events(v, rev, false);
                            if (verifieSiPeutCreerEventDansSolutionTVTools(v, resa.roomId, StartDate, EndDate, 0, recurEvents) == false)
                            {
                                return "Error: le nouvel événement est en conflit avec un autre événement, il ne peut pas être créé.";
                            }
                            // compteur is read only after the insert to form the result. The
                            // occurrences are generated with true only once the event row exists.
                            v.myTVTHelper.TVT.tvtEVW.TVTRoomTVToolsEventAddSQL(rev);
                            res = "ID:" + rev.compteur;
                            if (resa.RecurBooking != null)
                            {
                                createRfc5545Events(v, rev, true);
                            }
                        }
                        // Stamps the room in memory and in the database, and the building, with
                        // the time of this change. regardeSiDoitRefaireEvenementFloor compares the
                        // room stamp against each floor's lastModified.
                        r.lastModifiedEvent = DateTime.Now;
                        v.myTVTHelper.TVT.tvtEVW.RoomUpdateLastModifiedEventSQL(r.id);
                        v.myTVTHelper.TVT.tvtEVW.BatimentUpdateLastModifiedEventSQL(bat.id);
                        // The regeneration window runs from today at 00:00 to nbreJour days later
                        // at 00:00, both included, and a value of 0 is treated as 1. For example,
                        // with nbreJour 3, a start anywhere from today 00:00 up to exactly 00:00
                        // three days later regenerates the files. Later starts do not.
                        int nbreJour = r.nbreJour;
                        if (nbreJour == 0) nbreJour = 1;
                        DateTime dt1 = DateTime.Now;
                        DateTime dt = new DateTime(dt1.Year, dt1.Month, dt1.Day);
                        dt1 = dt.AddDays(nbreJour);
                        if (StartDate >= dt && StartDate <= dt1)
                        {
                            // The booking file is regenerated for the room. All floors of the
                            // building are then rebuilt without the date test, because mode is
                            // false.
                            genereBookingFile(v, v.tvtBookingElt, bat, r, true);

                            refaitEvenementsFloors(v, v.tvtBookingElt, bat, false);//on regénère sans regarder si l'événement a été refait, ça permet d'éliminer les évements floors pointant sur des salles détruites.
                        }
                        if (res.StartsWith("ID:"))
                        {
                            // A log entry is written for each successful call, typed as modified
                            // or created according to whether an eventId was sent. Param1 holds
                            // the room name, the raw start string and the title.
                            logs log = new logs();
                            log.dt = DateTime.Now;
                            log.idElt = 0;
                            log.idUser = v.tvtUser.Compteur;
                            if (resa.eventId != "")
                            {
                                log.type = (int)logType.LOG_EVENT_MODIFIED;
                                log.Param1 = "room=" + r.name + " " + resa.startDate + " " + resa.title;
                            }
                            else
                            {
                                log.type = (int)logType.LOG_EVENT_CREATED;
                                log.Param1 = "room=" + r.name + " " + resa.startDate + " " + resa.title;
                            }
                            v.myTVTHelper.TVT.tvtEVW.sauveLogs(log, log.idUser);
                            // An event still waiting for approval is copied into a room event row
                            // and announced as waiting. The mail's modifEvent flag is true for
                            // edits.
                            if (rev.status == STATUS_CREATE_EVENT_WAITING)
                            {
                                bool modifEvent = false;
                                if (resa.eventId != "") modifEvent = true;
                                TVTRoomEventBDD rev2 = createTVTRoomEventBDDFromTVToolsEvent(v, bat, r, rev);
                                v.myTVTHelper.TVT.tvtEVW.updateOrCreateTVTRoomEventsSQL(rev2);
                                await prepareMailForConsent(v, r, rev2, STATUS_CREATE_EVENT_WAITING, modifEvent);//on notifie sur la première date..
                            }
                            else
                            {
                                // An approval, where doitf is false, sends the erased notice and
                                // then deletes the room event row with flag 2. Any other change
                                // sends the modified notice.
                                if (doitf == false)
                                {
                                    AjouteDebug(("bookingCreateEvent K2 " + rev.authorId));
                                    TVTRoomEventBDD rev2 = createTVTRoomEventBDDFromTVToolsEvent(v, bat, r, rev);
                                    await prepareMailForConsent(v, r, rev2, STATUS_CREATE_EVENT_ERASED, false);
                                    v.myTVTHelper.TVT.tvtEVW.TVTRoomEventDeleteSQL(0, rev2.eventId, 2);
                                }
                                else
                                {
                                    TVTRoomEventBDD rev2 = createTVTRoomEventBDDFromTVToolsEvent(v, bat, r, rev);
                                    await prepareMailForConsent(v, r, rev2, STATUS_CREATE_EVENT_MODIFIED, false);//STATUS_CREATE_EVENT_MODIFIED ce n'est pas puisqu'on ne vient pas de le modifier.
                                }
                            }
                        }
                        return res;
                    }// cas v.tvtBookingElt.mode == 6
                    //ce qui suit est pour tous les autres modes (hormis TVTools)
                    AjouteDebug("bookingCreateEvent booking filename=" + v.tvtBookingElt.filename);
                    if (v.m == null)
                    {
                        DateTime dt = DateTime.Now;
                        string bookingFilename = Path.GetFileNameWithoutExtension(v.tvtBookingElt.filename);
                        v.m = new myBookingModel(dt, bookingFilename, localDir, 0, 0, 0, v.userEmail);
                        if (v.m == null)
                        {
                            AjouteDebug("bookingCreateEvent v.m == null!!!");
                            return "Error: big error5";
                        }
                    }
                    booking resa2 = null;
                    TVTRoomEventBDD a = new TVTRoomEventBDD();
                    // On an edit, the stored event is fetched only when at least one attachment is
                    // non-empty. Each non-empty attachment is kept when it contains the stored
                    // value and is otherwise passed to prepareAttachment. Empty incoming
                    // attachments are not assigned on this path.
                    if (resa.eventId != "")
                    {
                        if (resa.attachment1 != "" || resa.attachment2 != "" || resa.attachment3 != "")
                        {
                            resa2 = await bookingGetEvent(0, resa.roomId, resa.eventId, 0);
                            if (resa2 != null)
                            {
                                if (resa.attachment1 != "")
                                {
                                    if (resa2.attachment1 != "" && resa.attachment1.Contains(resa2.attachment1))
                                    {
                                    }
                                    else
                                    {
                                        a.attachment1 = prepareAttachment(v, resa.attachment1, resa2.attachment1);
                                    }
                                }
                                if (resa.attachment2 != "")
                                {
                                    if (resa2.attachment2 != "" && resa.attachment2.Contains(resa2.attachment2))
                                    {
                                    }
                                    else
                                    {
                                        a.attachment2 = prepareAttachment(v, resa.attachment2, resa2.attachment2);
                                    }
                                }
                                if (resa.attachment3 != "")
                                {
                                    if (resa2.attachment3 != "" && resa.attachment3.Contains(resa2.attachment3))
                                    {
                                    }
                                    else
                                    {
                                        a.attachment3 = prepareAttachment(v, resa.attachment3, resa2.attachment3);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // On a creation, prepareAttachment is called for all three slots,
                        // including empty ones, with no previous value.
                        a.attachment1 = prepareAttachment(v, resa.attachment1, "");
                        a.attachment2 = prepareAttachment(v, resa.attachment2, "");
                        a.attachment3 = prepareAttachment(v, resa.attachment3, "");
                    }

                    // Copies the request onto the event passed to verifieEvent. The dates are the
                    // parsed values, possibly extended by a day, not the raw strings.
                    // lastModifiedBy and lastModifiedId are always the current user.
                    a.roomId = resa.roomId;
                    a.eventId = resa.eventId;
                    a.StartDate = StartDate;
                    a.EndDate = EndDate;
                    a.title = resa.title;
                    a.description = resa.description;
                    a.recurrence = resa.recurrence;
                    a.exception = resa.exception;
                    a.recurringEventId = resa.recurringEventId;
                    a.colorID = ((int)resa.color).ToString();
                    a.mustDoIt = resa.mustDoIt;
                    a.lastModifiedBy = v.tvtUser.Name;
                    a.lastModifiedId = v.tvtUser.Compteur;
                    if (resa.RecurBooking != null)
                    {
                        a.myRecurBooking = resa.RecurBooking;
                    }
                    // Same consent rule as the MODE_TVTOOLS_BDD path, except that it tests for
                    // status 1. The original author is fetched, reusing resa2 if the attachment
                    // step already loaded it. If the event cannot be found, the author fields stay
                    // unset, but the status is still reset to 0 and the approver is recorded.
                    if (resa.consent == 1)
                    {
                        int bookingUserType = (v.tvtUser.webAccessval1 & 0xF0) / 16;
                        if (v.tvtUser.R.rights[(int)userRights.RIGHT_ADMINISTRATOR] == 0 && bookingUserType != 1 && bookingUserType != 2)
                        {
                            //on a pas le droit de créer/consentir seul un évément.
                            //procédure normale pour créer un evénement bloqué en attente de confirmation.
                        }
                        else
                        {
                            if (resa.status == 1 && resa.eventId != "")
                            {//c'est un utilisateur qui a le droit de créer/consentir seul un évément, il accepte une demande
                                doitf = false;
                                if (resa2 == null)
                                {
                                    resa2 = await bookingGetEvent(0, resa.roomId, resa.eventId, 0);
                                }
                                if (resa2 != null)
                                {
                                    a.author = resa2.author;
                                    a.authorId = resa2.authorId;
                                    a.authorEmail = resa2.authorEmail;
                                }
                                else
                                {
                                    AjouteDebug("bookingCreateEvent cannot find event in resa2!");
                                }
                                a.status = 0;//on va chercher l'auteur de l'événement.
                                a.consentName = v.tvtUser.Name;
                                a.consentId = v.tvtUser.Compteur;
                                a.consentDate = DateTime.Now;
                            }
                        }
                    }
                    // Outside an approval, the current user becomes the author and the requested
                    // status is kept.
                    if (doitf == true)
                    {
                        a.author = v.tvtUser.Name;
                        a.authorEmail = v.tvtUser.email;
                        a.authorId = v.tvtUser.Compteur;
                        a.status = resa.status;
                    }
                    // Type 3 non-administrators always get status 1. They cannot reach the consent
                    // branch, which needs an administrator or type 1 or 2, so this only replaces a
                    // status taken from the request.
                    if (v.tvtUser.R.rights[(int)userRights.RIGHT_ADMINISTRATOR] == 0)
                    {
                        int bookingUserType = (v.tvtUser.webAccessval1 & 0xF0) / 16;
                        if (bookingUserType == 3)
                        {
                            a.status = 1;
                        }
                    }
                    AjouteDebug("bookingCreateEvent status=" + a.status);
                    bool c=false;
                    // c records whether this was an edit. It chooses the log type and the mail's
                    // edit flag.
                    if (resa.eventId !="") { c = true; }
                    AjouteDebug("bookingCreateEvent before att1=" + resa.attachment1 + " att2=" + resa.attachment2 + " att3=" + resa.attachment3 + " confCode=" + a.confCode);
                    {
                        // verifieEvent decides the outcome. Only a result starting with "ID:"
                        // leads to logging, the job file and mails, and any other result is
                        // returned to the caller unchanged.
                        string res = await v.m.verifieEvent(a);
                        if (res.StartsWith("ID:"))
                        {
                            logs log = new logs();
                            log.dt = DateTime.Now;
                            log.idElt = 0;
                            log.idUser = v.tvtUser.Compteur;
                            if (c==true)
                            {
                                log.type = (int)logType.LOG_EVENT_MODIFIED;
                                log.Param1 = "room=" + r.name + " " + resa.startDate + " " + resa.title;
                            }
                            else
                            {
                                log.type = (int)logType.LOG_EVENT_CREATED;
                                log.Param1 = "room=" + r.name + " " + resa.startDate + " " + resa.title;
                            }
                            v.myTVTHelper.TVT.tvtEVW.sauveLogs(log, log.idUser);
                            // A job file for the room is written with var1 set to 1 after its
                            // directories are created.
                            string filename = getJobFilenameV2(v, resa.roomId);
                            GeneralParams gp = new GeneralParams();
                            gp.var1 = 1;
                            creeTousDirectory(filename);
                            gp.write(filename);
                            // A waiting event is stored as a room event row tied to this booking
                            // element and building. Its eventId comes from the result minus the
                            // "ID:" prefix, for example "ID:42" gives "42". The site name is
                            // blanked when the element has a single building, and the title is
                            // copied into Param2.
                            if (a.status == 1)
                            {
                                // When no building is found for the room, no room event row is
                                // written and no waiting mail is sent.
                                Batiment b = getBatimentFromRoom(v, resa.roomId);
                                if (b != null)
                                {
                                    AjouteDebug("bookingCreateEvent got batiment: " + b.name);
                                    a.bookingId = v.tvtBookingElt.idBElt;
                                    a.siteId = b.id;
                                    a.siteName = b.name;
                                    if (v.tvtBookingElt != null && v.tvtBookingElt.Batiments != null && v.tvtBookingElt.Batiments.Count == 1) a.siteName = "";
                                    a.roomName = r.name;
                                    a.roomId = r.id;
                                    a.eventId = res.Substring(3);
                                    a.Param2 = a.title;
                                    v.myTVTHelper.TVT.tvtEVW.updateOrCreateTVTRoomEventsSQL(a);
                                    AjouteDebug("bookingCreateEvent K1 " + a.authorId);
                                    await prepareMailForConsent(v, r, a, STATUS_CREATE_EVENT_WAITING, c);
                                }
                            }
                            else
                            {
                                // As in the other path, an approval sends the erased notice and
                                // deletes the room event row with flag 2, and any other change
                                // sends the modified notice.
                                if (doitf == false)
                                {
                                    AjouteDebug("bookingCreateEvent K2 " + a.authorId);
                                    await prepareMailForConsent(v, r, a, STATUS_CREATE_EVENT_ERASED, false);
                                    v.myTVTHelper.TVT.tvtEVW.TVTRoomEventDeleteSQL(0, a.eventId, 2);
                                }
                                else
                                {
                                    await prepareMailForConsent(v, r, a, STATUS_CREATE_EVENT_MODIFIED, false);//STATUS_CREATE_EVENT_MODIFIED ce n'est pas puisqu'on ne vient pas de le modifier.
                                }
                            }
                        }
                        AjouteDebug("bookingCreateEvent res=" + res);
                        return res;
                    }
                }
            }
            catch (Exception e)
            {
                AjouteDebug("bookingCreateEvent Exception error:" + e.Message.ToString());
                error = "Error: Exception:" + e.Message.ToString();
            }
            return error;
        }
        /// <summary>
        /// Returns true as soon as one room of the building belongs to floor f, either through
        /// floorID or through an entry of floorIDrf, and has lastModifiedEvent later than the
        /// floor's lastModified. It returns false when no such room exists, when the building has
        /// no rooms, or when any exception is raised, which is logged. The rooms are scanned in
        /// order, and metArgument is called on each one before its floor fields are read.
        /// </summary>
        private bool regardeSiDoitRefaireEvenementFloor(myViewBag v, TVTBookingElt t, Batiment bat, Floor f)
        {
            try
            {
                int id = f.id;
                for (int i = 0; i < bat.Rooms.Count; i++)
                {
                    bat.Rooms[i].metArgument();
                    if (bat.Rooms[i].floorID == id)
                    {
                        Room r = bat.Rooms[i];
                        if (r.lastModifiedEvent > f.lastModified)
                        {
                            AjouteDebug("regardeSiDoitRefaireEvenementFloor floor=" + f.name + " room=" + r.name + " date=" + r.lastModifiedEvent.ToShortDateString() + " " + r.lastModifiedEvent.ToShortTimeString() + " lastSaved=" + f.lastModified.ToShortDateString() + " " + f.lastModified.ToShortTimeString());
                            return true;
                        }
                    }
                    if (bat.Rooms[i].floorIDrf != null && bat.Rooms[i].floorIDrf.Count > 0)
                    {
                        for (int j = 0; j < bat.Rooms[i].floorIDrf.Count; j++)
                        {
                            if (bat.Rooms[i].floorIDrf[j].id == id)
                            {
                                if (bat.Rooms[i].lastModifiedEvent > f.lastModified)
                                {
                                    AjouteDebug("regardeSiDoitRefaireEvenementFloor1 floor=" + f.name + " room=" + bat.Rooms[i].name + " date=" + bat.Rooms[i].lastEWSDate.ToShortDateString() + " " + bat.Rooms[i].lastEWSDate.ToShortTimeString() + " lastSaved=" + f.lastSaved.ToShortDateString() + " " + f.lastSaved.ToShortTimeString());
                                    return true;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                AjouteDebug("regardeSiDoitRefaireEvenementFloor Exception: " + e.Message);
            }
            return false;
        }
        /// <summary>
        /// Walks every floor of the building and calls refaitEvenementsFloor for each one that
        /// needs it. With mode true, a floor is rebuilt only when
        /// regardeSiDoitRefaireEvenementFloor reports a newer room change. With mode false, as
        /// bookingCreateEvent calls it, every floor is rebuilt. A building with a null or empty
        /// floor list does nothing. An exception is logged and ends the loop early, so the
        /// remaining floors are skipped.
        /// </summary>
        private void refaitEvenementsFloors(myViewBag v, TVTBookingElt t, Batiment bat, bool mode)
        {
            try
            {
                AjouteDebug("refaitEvenementsFloors");
                if (bat.Floors != null && bat.Floors.Count > 0)
                {
                    for (int i = 0; i < bat.Floors.Count; i++)
                    {
                        bool b = true;
                        if (mode == true)//mode=true, on test, false on le fait d'office.
                        {
                            b = regardeSiDoitRefaireEvenementFloor(v, t, bat, bat.Floors[i]);
                        }
                        if (b == true)
                        {
                            refaitEvenementsFloor(v, t, bat, bat.Floors[i]);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AjouteDebug("refaitEvenementsFloors Exception: " + e.Message);
            }
        }

    }
}
