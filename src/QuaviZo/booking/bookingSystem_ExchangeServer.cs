/*
 * Reads an Exchange room's calendar settings into the room's booking-policy object, and records
 * booking actions in an XML log on disk. ShowCalendarConfig binds the "Calendar" user
 * configuration of the room's calendar folder. It resolves each allowed-group entry to an SMTP
 * address, then copies the duration, window, delegate and processing settings onto r.bp.
 * handleActionsLogElt loads the log file if it exists, refreshes the timestamp of entries with a
 * matching event id or appends a new entry, then writes the whole log back. Both methods catch
 * every exception and only report its message through AjouteDebug.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using QuaviZo.sources;
using Microsoft.Exchange.WebServices.Data;
using System.IO;
using QuaviZo.Helper;
using System.Xml.Serialization;


namespace QuaviZo.booking
{
    
    partial class bookingSystem
    {
        // reads the room's calendar settings (booking policy etc.)
        public void ShowCalendarConfig(ExchangeService service, Room r)
        {
            try
            {
                string calendarName = r.calendarName;
                // A "mail:" prefix is dropped so the rest is used as the mailbox whose calendar is
                // bound; for example "mail:room1" becomes "room1".
                if (calendarName.StartsWith("mail:"))
                    calendarName = calendarName.Substring(5);
                AjouteDebug("ShowCalendarConfig calendar Name=" + calendarName);
                // Bind to the Calendar folder of the room.
                FolderId folderId = new FolderId(WellKnownFolderName.Calendar, calendarName);
                UserConfiguration Config = UserConfiguration.Bind(service, "Calendar", folderId,
                    UserConfigurationProperties.All);

                // Stop if no calendar configuration was returned.
                if (Config == null)
                {
                    return;
                }
                object BookInPolicy = null;
                // Check if the BookInPolicyLegDN key exists.
                if (Config.Dictionary.TryGetValue("BookInPolicyLegDN", out BookInPolicy))
                {
                    // The cast expects a string array; any other stored type throws, and the catch
                    // then skips every setting read after this point.
                    string[] l = (string[])BookInPolicy;
                    
                    // For each item in the BookInPolicyLegDN key, resolve and store the associated SMTP address.
                    for (int i = l.Count(), j = 0; j < i; j++)
                    {
                        // Only the directory is searched. Only the first match's address is kept,
                        // and entries that resolve to nothing are skipped.
                        NameResolutionCollection ncol = service.ResolveName(l[j], ResolveNameSearchLocation.DirectoryOnly, false);
                        if(ncol != null && ncol.Count > 0)
                        {
                            // r.bp is created on the first resolved group if it does not exist yet.
                            if (r.bp == null)
                                r.bp = new roomBookinPolicy();
                            r.bp.groups.Add(ncol[0].Mailbox.Address.ToString());
                         }
                    }
                }
                // The duration, window, delegate and automatic-processing settings are read even
                // when no allowed group was stored.
                if (r.bp == null)
                    r.bp = new roomBookinPolicy();
                // Always true after the lines above, so the settings below are read for every room
                // whose configuration was returned.
                if (r.bp != null)
                {
                    object ForwardRequestsToDelegates = null;
                    object BookingWindowInDays = null;
                    object MaximumDurationInMinutes = null;

                    if (Config.Dictionary.TryGetValue("MaximumDurationInMinutes", out MaximumDurationInMinutes))
                    {
                        // Unboxing needs a value stored exactly as int; a mismatch jumps to the
                        // catch, so the keys after this one stay unread.
                        r.bp.MaximumDurationInMinutes = (int)MaximumDurationInMinutes;
                    }

                    if (Config.Dictionary.TryGetValue("BookingWindowInDays", out BookingWindowInDays))
                    {
                        r.bp.BookingWindowInDays = (int)BookingWindowInDays;
                    }
                    if (Config.Dictionary.TryGetValue("ForwardRequestsToDelegates", out ForwardRequestsToDelegates))
                    {
                        r.bp.ForwardRequestsToDelegates = (Boolean)ForwardRequestsToDelegates;
                    }
                    object AutomateProcessing = null;
                    if (Config.Dictionary.TryGetValue("AutomateProcessing", out AutomateProcessing))
                    {
                        r.bp.AutomateProcessing = (int)AutomateProcessing;
                    }
                    object AllBookInPolicy = null;
                    if (Config.Dictionary.TryGetValue("AllBookInPolicy", out AllBookInPolicy))
                    {
                        r.bp.AllBookInPolicy = (Boolean)AllBookInPolicy;
                    }
                }
            }
            catch(Exception ex)
            {
                AjouteDebug("ShowCalendarConfig catch error=" + ex.Message);
            }
        }

        public void handleActionsLogElt(Room r, Batiment bat, TVTBookingElt Be, string eventId)
        {
            try
            {
                TELREVEXActionLog al = new TELREVEXActionLog();
                // The log lives at a fixed path under the tools' local directory and is shared by
                // every room and building.
                string fn = myTELREVEXHelper.TVT.TVToolsLocalDirectory + "\\prive\\dotnet\\TELREVEXBooking\\actionsLog.xml";
                if (File.Exists(fn))
                {
                    // A null result from load is replaced by an empty log, so the write below
                    // replaces the unreadable file with only the current entry.
                    al = al.load(fn);
                    if(al == null)
                    {
                        AjouteDebug("handleActionsLogElt cannot load actionsLog");
                        al = new TELREVEXActionLog();
                    }
                    else
                    {
                        AjouteDebug("handleActionsLogElt actionsLog loaded count=" + al.BElts.Count);
                    }
                }
                bool found = false;
                if (al.BElts.Count > 0)
                {
                    // The loop does not stop at the first hit, so every entry with this eventId
                    // gets its timestamp refreshed.
                    for(int i = 0; i < al.BElts.Count; i++)
                    {
                        if(al.BElts[i].eventId == eventId)
                        {
                            al.BElts[i].modified = DateTime.Now;
                            found = true;
                        }
                    }
                }
                if (!found)
                {
                    // The room name and id and the booking element id are stored only when the
                    // event id is new; matching entries keep their original values.
                    TELREVEXActionLogElt ale = new TELREVEXActionLogElt();
                    ale.roomName = r.name;
                    ale.roomID = r.id;
                    ale.bookingID = Be.idBElt;
                    ale.eventId = eventId;
                    ale.modified = DateTime.Now;
                    al.BElts.Add(ale);
                }
                // The full log is rewritten on every call, even when only a timestamp changed.
                al.write(fn);
            }
            catch (Exception e)
            {
                // Failures, including an unwritable file, are only logged, and the caller gets no
                // signal.
                AjouteDebug("handleActionsLogElt exception: " + e.Message);
            }
        }
    }
}
