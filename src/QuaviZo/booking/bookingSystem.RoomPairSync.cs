/*
 * Keeps the calendars of two paired rooms in step. It copies events that exist on only one side to
 * the other side, and removes events that an earlier pass created but whose counterpart is gone.
 * testSynchroBookingElt first finds both rooms inside p.TELREVEXBookingElts and caches their
 * positions on bt. It then runs a pass only when both rooms have counted events and are ready, and
 * either an event count changed or more than ten minutes passed since room 1's last pass. The pass
 * compares tagged copies of each room's events, deletes or creates events through deleteEventASync
 * and creeEvent, and stores conflicts reported by creation in bs.tse with a prepared message text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuaviZo.sources;
using QuaviZo.Helper;

namespace QuaviZo.booking
{
    partial class bookingSystem
    {
        /// <summary>
        /// Returns true only when a full pass ran. It returns false when a room was not found, when
        /// a room has no counted events or is not ready, or when nothing triggered a pass. Room 1
        /// is bt.roomID1 inside booking element bt.bookingID1, and room 2 is bt.roomID2 inside
        /// bt.bookingID2. telrevexActionLog goes to handleActionsLogEltInSynchroBoolingElt, whose
        /// answer can stop an event from being handled.
        /// </summary>
        public async Task<bool> testSynchroBookingElt(TELREVEXBookingSynchro bs, TELREVEXBookingSynchroElt bt,string root, TELREVEXActionLog telrevexActionLog)
        {
            // Positions are searched only while bt.loaded is false. Once it is set, later calls
            // reuse the cached Belt, Bat and Room indices directly, so they rely on p's lists
            // keeping the same order and length.
            if (!bt.loaded)
            {
                // A zero in any of the four ids, or no booking elements at all, skips the search.
                // bt then stays unloaded and the method returns false just below.
                if (bt.bookingID1 != 0 && bt.bookingID2 != 0 && bt.roomID1 != 0 && bt.roomID2 != 0 && p != null && p.TELREVEXBookingElts != null && p.TELREVEXBookingElts.Count > 0)
                {
                    bool done = false;
                    // First search: take the first booking element whose idBElt equals bookingID1,
                    // then the first building in it holding a room whose id is roomID1. The break
                    // leaves only the room loop; the !done tests stop the building and element
                    // loops.
                    for (int i = 0; i < p.TELREVEXBookingElts.Count && !done; i++)
                    {
                        if (p.TELREVEXBookingElts[i].idBElt == bt.bookingID1)
                        {
                            if (p.TELREVEXBookingElts[i].Batiments != null && p.TELREVEXBookingElts[i].Batiments.Count > 0)
                            {
                                for (int j = 0; j < p.TELREVEXBookingElts[i].Batiments.Count && !done; j++)
                                {
                                    Batiment Be = p.TELREVEXBookingElts[i].Batiments[j];
                                    if (Be.Rooms != null && Be.Rooms.Count > 0)
                                    {
                                        for (int k = 0; k < Be.Rooms.Count; k++)
                                        {
                                            if (Be.Rooms[k].id == bt.roomID1)
                                            {

                                                done = true;
                                                // The element index is stored one higher and read
                                                // back minus one. A match at index 2 gives Belt1 =
                                                // 3, and p.TELREVEXBookingElts[bt.Belt1 - 1] later
                                                // reads index 2 again. Building and room indices are
                                                // stored unchanged.
                                                bt.Belt1 = (i + 1);
                                                bt.Bat1 = j;
                                                bt.Room1 = k;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    bool done1 = false;
                    // Same search for the second room, using bookingID2 and roomID2, filling
                    // Belt2, Bat2 and Room2.
                    for (int i = 0; i < p.TELREVEXBookingElts.Count && !done1; i++)
                    {
                        if (p.TELREVEXBookingElts[i].idBElt == bt.bookingID2)
                        {
                            if (p.TELREVEXBookingElts[i].Batiments != null && p.TELREVEXBookingElts[i].Batiments.Count > 0)
                            {
                                for (int j = 0; j < p.TELREVEXBookingElts[i].Batiments.Count && !done1; j++)
                                {
                                    Batiment Be = p.TELREVEXBookingElts[i].Batiments[j];
                                    if (Be.Rooms != null && Be.Rooms.Count > 0)
                                    {
                                        for (int k = 0; k < Be.Rooms.Count; k++)
                                        {
                                            if (Be.Rooms[k].id == bt.roomID2)
                                            {
                                                done1 = true;
                                                bt.Belt2 = (i + 1);
                                                bt.Bat2 = j;
                                                bt.Room2 = k;
                                                break;
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                    // Both rooms must be found. If only one is, bt.loaded stays false and the next
                    // call searches for both again from the start.
                    if (done & done1)
                    {
                        bt.loaded = true;
                    }


                }
            }
            // Unloaded means no pass and a false result, logged with bt.name.
            if (!bt.loaded) { AjouteDebugSynchro("testSynchroBookingElt return false for " + bt.name); return false; }
            // The two rooms are resolved from the cached indices, subtracting one from the element
            // index as stored above.
            Room r1 = p.TELREVEXBookingElts[bt.Belt1 - 1].Batiments[bt.Bat1].Rooms[bt.Room1];
            Room r2 = p.TELREVEXBookingElts[bt.Belt2 - 1].Batiments[bt.Bat2].Rooms[bt.Room2];
            AjouteDebugSynchro("testSynchroBookingElt entre room=" + r1.name + " id=" + r1.id + "count=" + r1.count + " and room=" + r2.name + " id=" + r2.id + " count=" + r2.count);
            // A pass needs events counted in both rooms and both rooms flagged ready. Otherwise
            // the final else logs "not ready" and returns false. Any create or delete below sets
            // ready to false, so the room blocks further passes until ready is true again.
            if (r1.count > 0 && r2.count > 0 && r1.ready && r2.ready)
            {
                bool doit1 = false;
                // A pass is due when either room's count differs from the count saved at the
                // previous pass. For example, lastCount 4 and count 5 sets doit1.
                if (r1.lastCount != r1.count || r2.lastCount != r2.count)
                {
                    doit1 = true;
                }
                // A pass is also due when more than ten minutes have gone by since room 1's last
                // pass. A pass 12 minutes ago gives TotalMinutes 12 > 10. While lastDateSynchro
                // still holds the fixed initial date it is compared with, only a count change can
                // start a pass.
                if (r1.lastDateSynchro != new DateTime(1900, 1, 1))
                {
                    TimeSpan ts = DateTime.Now - r1.lastDateSynchro;
                    if (ts.TotalMinutes > 10)
                    {
                        doit1 = true;
                    }
                }
                // With no trigger, the method returns false without touching either calendar.
                if (doit1)
                {
                    AjouteDebugSynchro("testSynchroBookingElt démarre procédure");
                    bt.TELREVEXRoomEvents = new List<TVTRoomEvent>();
                    // Counts are saved before any work. Even if calls below fail, the next call
                    // sees no count change and waits for the ten-minute rule unless a count moves
                    // again.
                    r1.lastCount = r1.count;
                    r2.lastCount = r2.count;
                    // The pass works on copies of each room's events, tagged by origin: flag 1 for
                    // room 1 and flag 2 for room 2. A room 1 copy still at flag 1 after the first
                    // loop has no identical event in room 2.
                    r1.tvtrCopie = new List<TVTRoomEvent>();
                    r2.tvtrCopie = new List<TVTRoomEvent>();
                    if (r1.tvtr != null && r1.tvtr.Count > 0)
                    {
                        for (int j = 0; j < r1.tvtr.Count; j++)
                        {
                            TVTRoomEvent re = r1.tvtr[j].copie();
                            re.flag = 1;
                            r1.tvtrCopie.Add(re);
                        }
                    }
                    else AjouteDebugSynchro("testSynchroBookingElt pas d'événement dans R1 (" + r1.name + ")!!");
                    if (r2.tvtr != null && r2.tvtr.Count > 0)
                    {
                        for (int j = 0; j < r2.tvtr.Count; j++)
                        {
                            TVTRoomEvent re = r2.tvtr[j].copie();
                            re.flag = 2;
                            r2.tvtrCopie.Add(re);

                        }

                    }
                    else AjouteDebugSynchro("testSynchroBookingElt pas d'événement dans R2 (" + r2.name + ")!!");
                    // Room 2 to room 1: each room 2 copy is looked up among the room 1 copies.
                    // doit stays true, so the event is handled, unless a counterpart or the
                    // action-log helper says otherwise.
                    if (r2.tvtrCopie != null && r2.tvtrCopie.Count > 0)
                    {
                        for(int k=0;k< r2.tvtrCopie.Count; k++)
                        {
                            TVTRoomEvent re = r2.tvtrCopie[k];
                            bool doit = true;
                            if (r1.tvtrCopie != null && r1.tvtrCopie.Count > 0)
                            {
                                for (int j = 0; j < r1.tvtrCopie.Count; j++)
                                {
                                    TVTRoomEvent ret = r1.tvtrCopie[j];
                                    // Same start, same end and a name match by compareName count
                                    // as the same event. The room 1 copy's flag drops to 0 so the
                                    // second loop skips it, and this room 2 event needs no action.
                                    if (re.startTime == ret.startTime && re.endTime  == ret.endTime)
                                    {


                                        if (compareName(re.name, ret.name))
                                        {
                                            ret.flag = 0;
                                            AjouteDebugSynchro("r2.tvtrCopie trouvé identique pour name=" + re.name + " start:" + re.startTime.ToString("dd/MM/yyyy HH:mm") + " end:" + re.endTime.ToString("dd/MM/yyyy HH:mm"));
                                            doit = false;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // When only the start times agree, the action-log helper
                                        // receives the room 1 event and this room 2 copy and its
                                        // answer becomes doit. The loop keeps checking later room
                                        // 1 entries.
                                        if (re.startTime  == ret.startTime)
                                        {
                                            doit = handleActionsLogEltInSynchroBoolingElt(r1.tvtr[j], r2.tvtrCopie[k], telrevexActionLog);
                                        }
                                    }
                                }
                            }
                            // This room 2 event has no identical room 1 event.
                            if (doit)
                            {
                                AjouteDebugSynchro("r2.tvtrCopie pas identique pour name=" + re.name + " re.synchro=" + re.synchro +  " start:" + re.startTime.ToString("dd/MM/yyyy HH:mm") + " end:" + re.endTime.ToString("dd/MM/yyyy HH:mm"));
                                // A nonzero synchro marks an event written by a sync pass. Since
                                // nothing in room 1 matches it any more, it is deleted from room 2
                                // by idEvent. An event with synchro 0 was made directly in room 2
                                // and is copied into room 1 instead.
                                if (re.synchro != 0)
                                {
                                    AjouteDebugSynchro("r2.tvtrCopie doit supprimer événement dans calendrier2 pour " + r2.name + " title=" + re.name);
                                    // The delete is awaited before moving on, so calendar calls
                                    // happen one at a time. Room 2 then becomes not ready.
                                    string res = await deleteEventASync(p.TELREVEXBookingElts[bt.Belt2 - 1], p.TELREVEXBookingElts[bt.Belt2 - 1].Batiments[bt.Bat2], r2, re.idEvent);
                                    r2.ready = false;

                                }
                                else
                                {
                                    TVTRoomEvent re2 = re.copie();
                                    // The new room 1 event takes every field of the room 2 event,
                                    // with an empty eventId and synchro = 1. A later pass
                                    // therefore treats it as sync-made, and removes it if its room
                                    // 2 source disappears. faitArgument is called once all fields
                                    // are set.
                                    TVTRoomEventBDD rev = new TVTRoomEventBDD();
                                    rev.roomId = r1.id;
                                    rev.eventId = "";
                                    rev.StartDate = re.startTime;
                                    rev.EndDate = re.endTime;
                                    rev.title = re.name;
                                    rev.description = re.description;

                                    rev.recurrence = re.recurrence;
                                    rev.exception = re.exception;
                                    rev.recurringEventId = re.recurringEventId;
                                    rev.colorID = re.colorID;
                                    rev.author = re.author;
                                    rev.authorEmail = re.authorMail;
                                    rev.authorId = re.authorId;
                                    rev.status = re.status;
                                    rev.doNotShow = re.doNotShow;
                                    rev.synchro = 1;

                                    rev.faitArgument();
                                    AjouteDebugSynchro("doit créer événement dans b1 " + re.start_time + " " + re.end_time + " " + re.name);
                                    // Before creating, room 1's events for the start day are
                                    // re-read into r. r is a copie() of r1 with r1's id, and dts
                                    // is midnight of the start date, so a 14:30 start queries that
                                    // whole day. An entry with the same start, the same end and an
                                    // exactly equal name cancels the creation.
                                    Room r = r1.copie();
                                    r.id = r1.id;
                                    bool doitjj = true;
                                    try
                                    {
                                        DateTime dts = new DateTime(re.startTime.Year, re.startTime.Month, re.startTime.Day);
                                        chercheEvenementsRoomJour(p.TELREVEXBookingElts[bt.Belt1 - 1], p.TELREVEXBookingElts[bt.Belt1 - 1].Batiments[bt.Bat1], r, true, 0, null, true, dts, 1,false);
                                        if (r.tvtr != null && r.tvtr.Count > 0)
                                        {
                                            for (int jj = 0; jj < r.tvtr.Count; jj++)
                                            {
                                                TVTRoomEvent ret = r.tvtr[jj];
                                                AjouteDebugSynchro("testSynchroBookingElt R[" + jj + "] name=" + ret.name + " synchro=" + ret.synchro + " start:" + ret.startTime.ToString("MM-dd HH:mm") + " end:" + ret.endTime.ToString("MM-dd HH:mm"));
                                                if (re.startTime == ret.startTime && re.endTime == ret.endTime)
                                                {
                                                    if (re.name == ret.name)
                                                    {
                                                        AjouteDebugSynchro("testSynchroBookingElt trouvé identique R");
                                                        doitjj = false;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failed day lookup is only logged. doitjj stays true,
                                        // so the event is still created.
                                        AjouteDebugSynchro("testSynchroBooking catch error1: " + ex.Message);
                                    }
                                    try
                                    {
                                        if (doitjj)
                                        {
                                            AjouteDebugSynchro("testSynchroBookingElt cree event description=" + rev.description);
                                            // creeEvent writes rev into room 1, and room 1 becomes
                                            // not ready. rev.reason is read afterwards: when it
                                            // starts with "conflitDetected" and bs.tse.canSendMail
                                            // is set, the conflict is turned into an error record.
                                            string res = await creeEvent(p.TELREVEXBookingElts[bt.Belt1 - 1], p.TELREVEXBookingElts[bt.Belt1 - 1].Batiments[bt.Bat1], r1, rev);
                                            r1.ready = false;
                                            if (rev.reason.StartsWith("conflitDetected") && bs.tse.canSendMail)
                                            {
                                                //ajouter un message
                                                string VALMEZAEventName = "";
                                                string VALMEZAEventAuthorMail = "";
                                                string VALMEZAEventAuthor = "";
                                                string VALMEZAEventStartTime = "";
                                                string VALMEZAEventEndTime = "";
                                                AjouteDebugSynchro("conflitDetected");
                                                // The reason is split on '¤'. Entries 1 to 5 are
                                                // read as the conflicting event's name, author mail,
                                                // author, start text and end text. When the split
                                                // gives three entries or fewer, all five stay empty.
                                                List<string> sl = rev.reason.Split('¤').ToList();
                                                if (sl != null && sl.Count > 3)
                                                {
                                                    VALMEZAEventName = sl[1];
                                                    VALMEZAEventAuthorMail = sl[2];
                                                    VALMEZAEventAuthor = sl[3];
                                                    VALMEZAEventStartTime = sl[4];
                                                    VALMEZAEventEndTime = sl[5];
                                                }
                                                // A calendar name may start with "mail:", which is
                                                // removed before comparing. "mail:abc" becomes
                                                // "abc".
                                                string mail1 = r1.calendarName;
                                                if (mail1.StartsWith("mail:")) mail1 = mail1.Replace("mail:", "");
                                                string mail2 = r2.calendarName;
                                                if (mail2.StartsWith("mail:")) mail2 = mail2.Replace("mail:", "");
                                                string evmailOBRELIA = "";
                                                string evmailVALMEZA = "";
                                                // An author mail is kept only when it differs,
                                                // ignoring case, from both rooms' calendar mails. A
                                                // conflict authored by a room's own calendar
                                                // therefore names no person for that side.
                                                if (rev.authorEmail.ToLower() != mail1.ToLower() && rev.authorEmail.ToLower() != mail2.ToLower())
                                                {
                                                    evmailOBRELIA = rev.authorEmail;
                                                }
                                                if (VALMEZAEventAuthorMail.ToLower() != mail1.ToLower() && VALMEZAEventAuthorMail.ToLower() != mail2.ToLower())
                                                {
                                                    evmailVALMEZA = VALMEZAEventAuthorMail;
                                                }
                                                // In this direction the new event rev fills side 1
                                                // of the record (OBRELIA fields) and the conflicting
                                                // event fills side 2 (VALMEZA fields). newItem marks
                                                // the record as new.
                                                TELREVEXBookingSynchroErrorsElt t = new TELREVEXBookingSynchroErrorsElt();      

                                                t.id = bt.id;
                                                t.roomID1 = bt.roomID1;
                                                t.roomID2 = bt.roomID2;
                                                t.roomName1 = r1.name;
                                                t.roomName2 = r2.name;
                                                t.mail1 = evmailOBRELIA;
                                                t.mail2 = evmailVALMEZA;
                                                t.title1 = rev.title;
                                                t.title2 = VALMEZAEventName;
                                                t.startDate1 = rev.StartDate;
                                                t.endDate1 = rev.EndDate;
                                                t.newItem = true;
                                                var provider = new System.Globalization.CultureInfo("fr-FR");
                                                try
                                                {
                                                    // The conflicting event's times are parsed with the
                                                    // pattern "dd/MM/yyyy HH:mm" in fr-FR culture. On
                                                    // success the start and end texts are cut to short
                                                    // time strings for the message. On failure the
                                                    // exception is swallowed, the side 2 dates keep
                                                    // their defaults, and the raw text is used.
                                                    t.startDate2 = DateTime.ParseExact(VALMEZAEventStartTime, "dd/MM/yyyy HH:mm", provider);
                                                    t.endDate2 = DateTime.ParseExact(VALMEZAEventEndTime, "dd/MM/yyyy HH:mm", provider);
                                                    VALMEZAEventStartTime = t.startDate2.ToShortTimeString();
                                                    VALMEZAEventEndTime = t.endDate2.ToShortTimeString();
                                                }
                                                catch
                                                {
                                                }
                                                // bs.tse.compare tells whether an equal conflict is
                                                // already recorded. Only a new conflict gets a
                                                // message, a lastSent time and a place in BElts, and
                                                // sets modifs. A repeat is only logged.
                                                if (!bs.tse.compare(t))
                                                {
                                                    // The message depends on which author mails survived
                                                    // the filter: only VALMEZA's, both, or only
                                                    // OBRELIA's. When neither survives, a general
                                                    // message lists both events with their raw author
                                                    // mails.
                                                    if (evmailOBRELIA != "" || evmailVALMEZA != "")
                                                    {

                                                        if (evmailOBRELIA == "")
                                                        {
                                                            //seule l'évt VALMEZA a envoyé un mail
                                                            string messageForMail = "message devant être envoyé à " + evmailVALMEZA + "<br />";
                                                            messageForMail += "la réservation du " + rev.StartDate.ToShortDateString() + " à " + VALMEZAEventStartTime + " pour la salle " + r2.name + " <br />";
                                                            messageForMail += "Titre VALMEZA: " + VALMEZAEventName + " <br />";
                                                            messageForMail += "est en conflit avec une autre réservation chez OBRELIA:<br />";
                                                            messageForMail += "Titre: OBRELIA: " + rev.title + ", débutant à " + rev.StartDate.ToShortTimeString() + "<br />";
                                                            t.messageForMail = messageForMail;
                                                        }
                                                        else
                                                        {
                                                            //les 2
                                                            if (evmailOBRELIA != "" && evmailVALMEZA != "")
                                                            {
                                                                //les 2
                                                                string messageForMail = "message devant être envoyé à " + evmailOBRELIA + " et à " + evmailVALMEZA + "<br />";
                                                                messageForMail += "Les réservations du " + rev.StartDate.ToShortDateString() + " pour la salle " + r1.name + " sont en conflit <br />";
                                                                messageForMail += "Calendrier OBRELIA, événement: " + rev.title + ", débutant à " + rev.StartDate.ToShortTimeString() + "<br />";
                                                                messageForMail += "Calendrier VALMEZA, événement: " + VALMEZAEventName + " débutant à " + VALMEZAEventStartTime + "<br />";
                                                                t.messageForMail = messageForMail;
                                                            }
                                                            else
                                                            {
                                                                //seule l'event OBRELIA a envoyé le mail
                                                                string messageForMail = "message devant être envoyé à " + evmailOBRELIA + "<br />";
                                                                messageForMail += "la réservation du " + rev.StartDate.ToShortDateString() + " à " + rev.StartDate.ToShortTimeString() + " pour la salle " + r1.name + " <br />";
                                                                messageForMail += "Titre: " + rev.title + " <br />";
                                                                messageForMail += "est en conflit avec une autre réservation chez VALMEZA:<br />";
                                                                messageForMail += "Titre : " + VALMEZAEventName + ", débutant à " + VALMEZAEventStartTime + "<br />";
                                                                t.messageForMail = messageForMail;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        t.messageForMail = "conflit VALMEZA & OBRELIA dans la salle:" + r1.name + " le " + rev.StartDate.ToShortDateString() + "<br />";
                                                        t.messageForMail += "événement OBRELIA: " + rev.title + " début:" + rev.StartDate.ToShortTimeString() + " fin:" + rev.EndDate.ToShortTimeString() + " auteur=" + rev.authorEmail + "<br />";
                                                        t.messageForMail += "évenement VALMEZA:  " + VALMEZAEventName + " début:" + VALMEZAEventStartTime + " auteur=" + VALMEZAEventAuthorMail + "<br />";
                                                    }
                                                    t.lastSent = DateTime.Now;
                                                    bs.tse.BElts.Add(t);
                                                    bs.tse.modifs = true;
                                                }
                                                else
                                                {
                                                    // A repeated conflict is logged as its serialized
                                                    // record and nothing is added.
                                                    AjouteDebugSynchro("testSynchroBookingElt trouvé même élément en erreur " + myTELREVEXHelper.SerializeObject(t));
                                                }

                                            }
                                        }
                                        else AjouteDebugSynchro("testSynchroBookingElt ne crée pas dans 1");
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure during creation or conflict handling is
                                        // logged, and the loop goes on with the next room 2 event.
                                        AjouteDebugSynchro("testSynchroBooking catch error2: " + ex.Message);
                                    }
                                }
                            }
                        }
                    }

                    // Room 1 to room 2: the action-log helper runs for every room 1 copy, matched
                    // or not, with no second event. Only copies still at flag 1 for which the
                    // helper returns true are handled.
                    if (r1.tvtrCopie != null && r1.tvtrCopie.Count > 0)
                    {
                        for (int j = 0; j < r1.tvtrCopie.Count; j++)
                        {
                            TVTRoomEvent re = r1.tvtrCopie[j];
                            bool doit = handleActionsLogEltInSynchroBoolingElt(re, null, telrevexActionLog);
                            if (re.flag == 1 & doit)
                            {
                                // As in the first direction, a sync-made room 1 event with no room
                                // 2 counterpart is deleted from room 1. Any other is copied into
                                // room 2, and room 1 becomes not ready after a delete.
                                if (re.synchro != 0)
                                {
                                    AjouteDebugSynchro("testSynchroBookingElt doit supprimer événement dans calendrier1 pour " + r1.name + " title=" + re.name);
                                    string res = await deleteEventASync(p.TELREVEXBookingElts[bt.Belt1 - 1], p.TELREVEXBookingElts[bt.Belt1 - 1].Batiments[bt.Bat1], r1, re.idEvent);
                                    r1.ready = false;

                                }
                                else
                                {
                                    TVTRoomEventBDD rev = new TVTRoomEventBDD();
                                    rev.roomId = r2.id;
                                    rev.eventId = "";
                                    rev.StartDate = re.startTime;
                                    rev.EndDate = re.endTime;
                                    // When bt.special is 1, the copy's title gets an
                                    // approval-request prefix before the original name. Otherwise
                                    // it keeps the name unchanged.
                                    if (bt.special == 1) rev.title = "Demande d'approbation de VALMEZA : " + re.name;
                                    else rev.title = re.name;
                                    rev.description = re.description;
                                    rev.recurrence = re.recurrence;
                                    rev.exception = re.exception;
                                    rev.recurringEventId = re.recurringEventId;
                                    rev.colorID = re.colorID;
                                    rev.author = re.author;
                                    rev.authorEmail = re.authorMail;
                                    rev.authorId = re.authorId;
                                    rev.status = re.status;
                                    // synchro = 1 marks the room 2 copy as sync-made, like the
                                    // room 1 copies made in the first direction.
                                    rev.synchro = 1;
                                    rev.doNotShow = re.doNotShow;
                                    rev.faitArgument();

                                    AjouteDebugSynchro("doit créer événement dans b2 " + re.start_time + " " + re.end_time + " " + re.name);
                                    // Same day check, now on room 2. Names are compared with
                                    // compareName rather than exact equality.
                                    Room r=r2.copie();
                                    r.id = r2.id;
                                    bool doitjj = true;
                                    try
                                    {
                                        DateTime dts = new DateTime(re.startTime.Year, re.startTime.Month, re.startTime.Day);
                                        chercheEvenementsRoomJour(p.TELREVEXBookingElts[bt.Belt2 - 1], p.TELREVEXBookingElts[bt.Belt2 - 1].Batiments[bt.Bat2], r, true, 0, null, true, dts, 1,false);
                                        if (r.tvtr != null && r.tvtr.Count > 0)
                                        {
                                            for (int jj = 0; jj < r.tvtr.Count; jj++)
                                            {
                                                TVTRoomEvent ret = r.tvtr[jj];
                                                AjouteDebugSynchro("testSynchroBookingElt R1[" + jj + "] name=" + ret.name + " synchro=" + ret.synchro + " start:" + ret.startTime.ToString("MM-dd HH:mm") + " end:" + ret.endTime.ToString("MM-dd HH:mm"));
                                                if (re.startTime == ret.startTime && re.endTime == ret.endTime)
                                                {
                                                    if (compareName(re.name, ret.name))
                                                    {
                                                        AjouteDebugSynchro("testSynchroBookingElt trouvé identique R2");
                                                        doitjj = false;
                                                    }
                                                }
                                            }
                                        }

                                    } catch (Exception ex) {
                                        // A failed lookup here is likewise only logged, and
                                        // creation is still attempted.
                                        AjouteDebugSynchro("testSynchroBooking catch error2: " + ex.Message);
                                    }
                                    try
                                    {
                                        if (doitjj)
                                        {
                                            AjouteDebugSynchro("testSynchroBookingElt doit créer événementne crée pas dans 2 description=" + rev.description);

                                            // creeEvent writes rev into room 2, and room 2 becomes
                                            // not ready. The same conflict test on rev.reason and
                                            // bs.tse.canSendMail follows.
                                            string res = await creeEvent(p.TELREVEXBookingElts[bt.Belt2 - 1], p.TELREVEXBookingElts[bt.Belt2 - 1].Batiments[bt.Bat2], r2, rev);
                                            r2.ready = false;
                                            if (rev.reason.StartsWith("conflitDetected") && bs.tse.canSendMail)
                                            {
                                                //ajouter un message
                                                string VALMEZAEventName = "";
                                                string VALMEZAEventAuthorMail = "";
                                                string VALMEZAEventAuthor = "";
                                                string VALMEZAEventStartTime = "";
                                                string VALMEZAEventEndTime = "";
                                                AjouteDebugSynchro("conflitDetected");
                                                List<string> sl = rev.reason.Split('¤').ToList();
                                                if (sl != null && sl.Count > 3)
                                                {
                                                    VALMEZAEventName = sl[1];
                                                    VALMEZAEventAuthorMail = sl[2];
                                                    VALMEZAEventAuthor = sl[3];
                                                    VALMEZAEventStartTime = sl[4];
                                                    VALMEZAEventEndTime = sl[5];
                                                }
                                                string mail1 = r1.calendarName;
                                                if (mail1.StartsWith("mail:")) mail1 = mail1.Replace("mail:", "");
                                                string mail2 = r2.calendarName;
                                                if (mail2.StartsWith("mail:")) mail2 = mail2.Replace("mail:", "");
                                                string evmailOBRELIA = "";
                                                string evmailVALMEZA = "";
                                                // As in the first direction, each author is named
                                                // only when that author is neither room calendar.
                                                if (rev.authorEmail.ToLower() != mail1.ToLower() && rev.authorEmail.ToLower() != mail2.ToLower())
                                                {
                                                    evmailOBRELIA = rev.authorEmail;
                                                }
                                                if (VALMEZAEventAuthorMail.ToLower() != mail1.ToLower() && VALMEZAEventAuthorMail.ToLower() != mail2.ToLower())
                                                {
                                                    evmailVALMEZA = VALMEZAEventAuthorMail;
                                                }
                                                // Mirror record: rev now belongs to room 2, so its
                                                // mail, title and dates go to the side 2 fields, and
                                                // the parsed conflicting event goes to side 1. The
                                                // time texts are not shortened here, so messages
                                                // show the raw start text.
                                                TELREVEXBookingSynchroErrorsElt t = new TELREVEXBookingSynchroErrorsElt();
                                                t.id = bt.id;
                                                t.roomID1 = bt.roomID1;
                                                t.roomID2 = bt.roomID2;
                                                t.roomName1 = r1.name;
                                                t.roomName2 = r2.name;
                                                t.mail2 = evmailOBRELIA;
                                                t.mail1 = evmailVALMEZA;
                                                t.title2 = rev.title;
                                                t.title1 = VALMEZAEventName;
                                                t.startDate2 = rev.StartDate;
                                                t.endDate2 = rev.EndDate;
                                                var provider = new System.Globalization.CultureInfo("fr-FR");
                                                try
                                                {
                                                    t.startDate1 = DateTime.ParseExact(VALMEZAEventStartTime, "dd/MM/yyyy HH:mm", provider);
                                                    t.endDate1 = DateTime.ParseExact(VALMEZAEventEndTime, "dd/MM/yyyy HH:mm", provider);
                                                }
                                                catch
                                                {

                                                }
                                                // Only a conflict not already held by bs.tse gets a
                                                // message and is added.
                                                if (!bs.tse.compare(t))
                                                {
                                                    if (evmailOBRELIA != "" || evmailVALMEZA != "")
                                                    {

                                                        if (evmailOBRELIA == "")
                                                        {
                                                            //seule l'évt VALMEZA a envoyé un mail
                                                            string messageForMail = "message devant être envoyé à " + evmailVALMEZA + "<br />";
                                                            messageForMail += "La réservation du " + rev.StartDate.ToShortDateString() + " à " + VALMEZAEventStartTime + " pour la salle " + r2.name + " <br />";
                                                            messageForMail += "Titre VALMEZA: " + VALMEZAEventName + " <br />";
                                                            messageForMail += "est en conflit avec une autre réservation chez OBRELIA:<br />";
                                                            messageForMail += "Titre OBRELIA " + rev.title + ", débutant à " + rev.StartDate.ToShortTimeString() + "<br />";
                                                            t.messageForMail = messageForMail;
                                                        }
                                                        else
                                                        {
                                                            //les 2
                                                            if (evmailOBRELIA != "" && evmailVALMEZA != "")
                                                            {
                                                                //les 2
                                                                string messageForMail = "message devant être envoyé à " + evmailOBRELIA + " et à " + evmailVALMEZA + "<br />";
                                                                messageForMail += "Les réservations du " + rev.StartDate.ToShortDateString() + " pour la salle " + r1.name + " sont en conflit <br />";
                                                                messageForMail += "Calendrier OBRELIA, événement: " + rev.title + ", débutant à " + rev.StartDate.ToShortTimeString() + "<br />";
                                                                messageForMail += "Calendrier VALMEZA, événement: " + VALMEZAEventName + " débutant à " + VALMEZAEventStartTime + "<br />";
                                                                t.messageForMail = messageForMail;
                                                            }
                                                            else
                                                            {
                                                                //seule l'event OBRELIA a envoyé le mail
                                                                string messageForMail = "message devant être envoyé à " + evmailOBRELIA + "<br />";
                                                                messageForMail += "La réservation du " + rev.StartDate.ToShortDateString() + " à " + rev.StartDate.ToShortTimeString() + " pour la salle " + r1.name + " <br />";
                                                                messageForMail += "Titre: " + rev.title + " <br />";
                                                                messageForMail += "est en conflit avec une autre réservation chez VALMEZA:<br />";
                                                                messageForMail += "Titre : " + VALMEZAEventName + ", débutant à " + VALMEZAEventStartTime + "<br />";
                                                                t.messageForMail = messageForMail;
                                                            }
                                                        }

                                                    }
                                                    else
                                                    {
                                                        t.messageForMail = "conflit VALMEZA & OBRELIA dans la salle:" + r1.name + " le " + rev.StartDate.ToShortDateString() + "<br />";
                                                        // In this direction rev is the VALMEZA side, so
                                                        // labels in this fallback message are swapped
                                                        // compared with the first direction.
                                                        t.messageForMail += "événement VALMEZA: " + rev.title + " début:" + rev.StartDate.ToShortTimeString() + " fin:" + rev.EndDate.ToShortTimeString() + " auteur=" + rev.authorEmail + "<br />";
                                                        t.messageForMail += "évenement OBRELIA:  " + VALMEZAEventName + " début:" + VALMEZAEventStartTime + " auteur=" + VALMEZAEventAuthorMail + "<br />";
                                                    }
                                                    // lastSent records when this record's message text
                                                    // was prepared.
                                                    t.lastSent = DateTime.Now;
                                                    bs.tse.BElts.Add(t);
                                                    bs.tse.modifs = true;
                                                }
                                                else
                                                {
                                                    AjouteDebugSynchro("testSynchroBookingElt trouvé même élément en erreur " + myTELREVEXHelper.SerializeObject(t));
                                                }

                                            }
                                        }
                                        else AjouteDebugSynchro("testSynchroBookingElt ne crée pas dans 2");
                                    }
                                    catch (Exception ex)
                                    {
                                        AjouteDebugSynchro("testSynchroBooking catch error2: " + ex.Message);
                                    }

                                }
                            }
                        }
                    }
                    // Both rooms get the current time as their last pass, which restarts the
                    // ten-minute window checked on room 1. The method reports true even if single
                    // creates or deletes failed and were only logged.
                    r1.lastDateSynchro = DateTime.Now;
                    r2.lastDateSynchro = DateTime.Now;
                    AjouteDebug("testSynchroBookingElt fin de procédure");
                    return true;
                }
                else return false;
            }
            else
            {
                // Reached when a room has no counted events or is not ready. No lastCount or date
                // is changed, so a later call is judged on the same saved state.
                AjouteDebugSynchro("testSynchroBookingElt not ready for " + bt.name);
                return false;
            }
        }
    }
}
