/*
 * Defines data records for room events, recurring-event occurrences, playlist and media
 * statistics, message items and computer state, mostly public fields with default values. The
 * three classes derived from basicParametersClass pack extra fields into the Param1 string
 * (TVTMessageItem also uses Param3) as numbered positional arguments. In each of those classes,
 * faitArgument writes the fields into Param1 with addArgument, and putArgument reads them back
 * with getArgument at the same position numbers. Callers therefore run faitArgument after changing
 * those fields and before Param1 is stored or serialized, and putArgument after Param1 is loaded.
 * Dates inside Param1 use the pattern yyyy/MM/dd HH:mm:ss under the fr-FR culture, and a date
 * equal to the field-initializer default counts as unset. The event and state classes implement
 * IComparable so lists of them sort by date; message items sort by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using System.Data;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    /// <summary>
    /// Event record holding room, author, timing, consent and recurrence data. At run time the
    /// recurrence settings live in myRecurBooking; when stored they live in Param1, and putArgument
    /// and faitArgument convert between the two forms. Sorting a list of these orders them by
    /// StartDate.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTRoomTVToolsEventBDD : basicParametersClass, IComparable
    {
        // Id automatique 
        public int compteur = 0;

        // Id de la room (= checkintv)
        public int roomId = 0;

        // Id de l'event = tvtadvanced.id
        public string eventId = "";

        // Id de la room Sol
        public int solId = 0;

        // =0 si affiche
        public int doNotShow = 0;

        // Status de l'événement = state tvtadvanced.state
        public int status = 0;

        // Nom de l'auteur du message
        public string author = "";

        // Email de l'auteur du message
        public string authorMail = "";

        // Id de l'auteur
        public int authorId = 0;

        // Date du début
        public System.DateTime StartDate = new System.DateTime(1900, 1, 1);

        // Date de fin
        public System.DateTime EndDate = new System.DateTime(1900, 1, 1);

        // Date de création
        public System.DateTime CreatedDate = new System.DateTime(1900, 1, 1);

        // Date de la dernière mise à jour
        public System.DateTime lastModifiedDate = new System.DateTime(1900, 1, 1);

        // Nom de la dernière mise à jour
        public string lastModifiedBy = "";

        // Id de l'auteur de la dernière mise à jour
        public int lastModifiedId = 0;

        // Paramêtres
        public string Param1 = "";
        public string Param2 = "";
        public string Param3 = "";
        public string Param4 = "";
        public string Param5 = "";

        // Titre de l'événement
        public string title = "";

        // Description de l'événement
        public string description = "";

        // Participants
        public string participants = "";

        // Fichiers associées : ne pas utiliser
        public string attachment1 = "";
        public string attachment2 = "";
        public string attachment3 = "";

        // Id de la couleur de l'événement
        public string colorID = "";

        // Catégories
        public string categories = "";

        // Localisation
        public string location = "";

        // Alter name
        public string alterName = "";

        // Type de réccurence.
        public int recurrenceType = 0;

        /// <summary>
        /// Null means the event has no recurrence settings. putArgument sets it to null first and
        /// creates it only when one of positions 1 to 15 of Param1 holds a non-empty value.
        /// </summary>
        public recurBooking myRecurBooking = null;

        // Modèle de réccurence.
        public string recurrence = "";

        // exception
        public string exception = "";

        // Id de l'événement initial
        public int recurringEventId = 0;

        // Notion de pays de réunion
        public string placeN = "";

        // Notion de type de lieu (formation, congrés, etc)
        public string placeT = "";

        // Ne pas utliser
        public int linked = 0;

        // Synchro avec source extérueur 
        public int synchro = 0;

        // Code de la conférence
        public int confCode = 0;

        // Validé ou pas
        public int confirmed = 0;

        // Id du groupe situé dans tvtrooms
        public int batId = 0;

        /// <summary>
        /// Consent data is carried in Param1 at positions 18 (date), 19 (name) and 20 (id).
        /// </summary>
        public string consentName = "";
        public int consentId = 0;
        public DateTime consentDate = new System.DateTime(1900, 1, 1);

        // Constructor
        public TVTRoomTVToolsEventBDD()
        {

        }

        /// <summary>
        /// Rebuilds myRecurBooking and the consent fields from Param1. It reads position by
        /// position, and every numeric parse is wrapped in an empty catch, so malformed text never
        /// throws out of this method; the affected field just keeps its default.
        /// </summary>
        public void putArgument()
        {
            string pstrTemp1 = "";
            // Supplies the '/' and ':' separators for the custom date pattern, so the parse
            // matches the text faitArgument produces with the same culture.
            System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("fr-FR");

            // Cleared before reading so that a Param1 without recurrence data leaves no booking
            // behind from an earlier call or from a copy.
            myRecurBooking = null;

            // An empty or null Param1 skips all recurrence positions, and myRecurBooking stays
            // null.
            if (Param1 != null && Param1 != "")
            {
                // 1 : recurrenceType

                pstrTemp1 = getArgument(Param1, 1);
                if (pstrTemp1 != "")
                {
                    // The booking is created before parsing. A value like "x" therefore still
                    // produces a booking object, but its field stays at its default because the
                    // catch swallows the FormatException or OverflowException.
                    if (myRecurBooking == null) myRecurBooking = new recurBooking();
                    try { myRecurBooking.recurrenceType = System.Int32.Parse(pstrTemp1); }
                    catch
                    {
                    }
                }

                // 2 : dailyEveryMode
                pstrTemp1 = getArgument(Param1, 2);
                if (pstrTemp1 != "")
                {
                    if (myRecurBooking == null) myRecurBooking = new recurBooking();
                    try { myRecurBooking.dailyEveryMode = System.Int32.Parse(pstrTemp1); }
                    catch
                    {
                    }
                }

                // 3 : weeklyEvery
                pstrTemp1 = getArgument(Param1, 3);
                if (pstrTemp1 != "")
                {
                    if (myRecurBooking == null) myRecurBooking = new recurBooking();
                    try { myRecurBooking.weeklyEvery = System.Int32.Parse(pstrTemp1); }
                    catch
                    {
                    }
                }

                // 4 : monthlyMode
                pstrTemp1 = getArgument(Param1, 4);
                if (pstrTemp1 != "")
                {
                    if (myRecurBooking == null) myRecurBooking = new recurBooking();
                    try { myRecurBooking.monthlyMode = System.Int32.Parse(pstrTemp1); }
                    catch
                    {
                    }
                }

                // 5 : monthlyDay
                pstrTemp1 = getArgument(Param1, 5);
                if (pstrTemp1 != "")
                {
                    if (myRecurBooking == null) myRecurBooking = new recurBooking();
                    try { myRecurBooking.monthlyDay = System.Int32.Parse(pstrTemp1); }
                    catch
                    {
                    }
                }

                // 6 : monthlyThe
                pstrTemp1 = getArgument(Param1, 6);
                if (pstrTemp1 != "")
                {
                    if (myRecurBooking == null) myRecurBooking = new recurBooking();
                    try { myRecurBooking.monthlyThe = System.Int32.Parse(pstrTemp1); }
                    catch
                    {
                    }
                }

                // 7 : monthlyTheDay
                pstrTemp1 = getArgument(Param1, 7);
                if (pstrTemp1 != "")
                {
                    if (myRecurBooking == null) myRecurBooking = new recurBooking();
                    try { myRecurBooking.monthlyTheDay = System.Int32.Parse(pstrTemp1); }
                    catch
                    {
                    }
                }

                // 8 : yearlyMode
                pstrTemp1 = getArgument(Param1, 8);
                if (pstrTemp1 != "")
                {
                    if (myRecurBooking == null) myRecurBooking = new recurBooking();
                    try { myRecurBooking.yearlyMode = System.Int32.Parse(pstrTemp1); }
                    catch
                    {
                    }
                }

                // 9 : yearlyEvery
                pstrTemp1 = getArgument(Param1, 9);
                if (pstrTemp1 != "")
                {
                    if (myRecurBooking == null) myRecurBooking = new recurBooking();
                    try { myRecurBooking.yearlyEvery = System.Int32.Parse(pstrTemp1); }
                    catch
                    {
                    }
                }

                // 10 : yearlyMonth
                pstrTemp1 = getArgument(Param1, 10);
                if (pstrTemp1 != "")
                {
                    if (myRecurBooking == null) myRecurBooking = new recurBooking();
                    try { myRecurBooking.yearlyMonth = System.Int32.Parse(pstrTemp1); }
                    catch
                    {
                    }
                }

                // 11 : yearlyDay
                pstrTemp1 = getArgument(Param1, 11);
                if (pstrTemp1 != "")
                {
                    if (myRecurBooking == null) myRecurBooking = new recurBooking();
                    try { myRecurBooking.yearlyDay = System.Int32.Parse(pstrTemp1); }
                    catch
                    {
                    }
                }

                // 12 : yearlyWeekDay
                pstrTemp1 = getArgument(Param1, 12);
                if (pstrTemp1 != "")
                {
                    if (myRecurBooking == null) myRecurBooking = new recurBooking();
                    try { myRecurBooking.yearlyWeekDay = System.Int32.Parse(pstrTemp1); }
                    catch
                    {
                    }
                }

                // 14 : endMode
                pstrTemp1 = getArgument(Param1, 14);
                if (pstrTemp1 != "")
                {
                    // Position 13 is not read here, and faitArgument does not write it either.
                    if (myRecurBooking == null) myRecurBooking = new recurBooking();
                    try { myRecurBooking.endMode = System.Int32.Parse(pstrTemp1); }
                    catch
                    {
                    }
                }

                // 15 : endAfter
                pstrTemp1 = getArgument(Param1, 15);
                if (pstrTemp1 != "")
                {
                    if (myRecurBooking == null) myRecurBooking = new recurBooking();
                    try { myRecurBooking.endAfter = System.Int32.Parse(pstrTemp1); }
                    catch
                    {
                    }
                }

                // Start and end dates are copied only when a numeric position already created the
                // booking. A Param1 holding only positions 16 and 17 leaves myRecurBooking null,
                // and those two values are dropped.
                if (myRecurBooking != null)
                {
                    // 16 : startDate
                    myRecurBooking.startDate = getArgument(Param1, 16);

                    // 17 : endDate
                    myRecurBooking.endDate = getArgument(Param1, 17);
                }
            }

            // 18 : consent date
            pstrTemp1 = getArgument(Param1, 18);
            // The consent positions are read even when Param1 was empty. consentDate and consentId
            // keep their previous values when their position is empty or cannot be parsed, whereas
            // consentName is overwritten on every call.
            if (pstrTemp1 != "")
            {
                // ParseExact requires the exact pattern. A value missing its seconds, or using '-'
                // as the separator, fails and leaves consentDate unchanged.
                try { this.consentDate = System.DateTime.ParseExact(pstrTemp1, "yyyy/MM/dd HH:mm:ss", provider); }
                catch
                {
                }
            }

            // 19 : consent name
            consentName = getArgument(Param1, 19);

            // 20 : consent id
            pstrTemp1 = getArgument(Param1, 20);
            if (pstrTemp1 != "")
            {
                try { this.consentId = System.Int32.Parse(pstrTemp1); }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Rebuilds Param1 from scratch out of myRecurBooking and the consent fields, so any other
        /// content Param1 held before is lost. Zero numbers, empty strings and the default consent
        /// date are skipped. For example, with recurrenceType 2, weeklyEvery 1 and everything else
        /// zero, only positions 1 and 3 are written; putArgument later finds the other positions
        /// empty and leaves those fields at zero.
        /// </summary>
        public void faitArgument()
        {
            System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("fr-FR");

            // Reset before appending, because each addArgument call builds on the current Param1.
            Param1 = "";

            // 1 : recurrenceType
            if (myRecurBooking != null && myRecurBooking.recurrenceType != 0)
            {
                Param1 = addArgument(Param1, 1, myRecurBooking.recurrenceType.ToString());
            }

            // 2 : dailyEveryMode
            if (myRecurBooking != null && myRecurBooking.dailyEveryMode != 0)
            {
                Param1 = addArgument(Param1, 2, myRecurBooking.dailyEveryMode.ToString());
            }

            // 3 : weeklyEvery
            if (myRecurBooking != null && myRecurBooking.weeklyEvery != 0)
            {
                Param1 = addArgument(Param1, 3, myRecurBooking.weeklyEvery.ToString());
            }

            // 4 : monthlyMode
            if (myRecurBooking != null && myRecurBooking.monthlyMode != 0)
            {
                Param1 = addArgument(Param1, 4, myRecurBooking.monthlyMode.ToString());
            }

            // 5 : monthlyDay
            if (myRecurBooking != null && myRecurBooking.monthlyDay != 0)
            {
                Param1 = addArgument(Param1, 5, myRecurBooking.monthlyDay.ToString());
            }

            // 6 : monthlyThe
            if (myRecurBooking != null && myRecurBooking.monthlyThe != 0)
            {
                Param1 = addArgument(Param1, 6, myRecurBooking.monthlyThe.ToString());
            }

            // 7 : monthlyTheDay
            if (myRecurBooking != null && myRecurBooking.monthlyTheDay != 0)
            {
                Param1 = addArgument(Param1, 7, myRecurBooking.monthlyTheDay.ToString());
            }

            // 8 : yearlyMode
            if (myRecurBooking != null && myRecurBooking.yearlyMode != 0)
            {
                Param1 = addArgument(Param1, 8, myRecurBooking.yearlyMode.ToString());
            }

            // 9 : yearlyEvery
            if (myRecurBooking != null && myRecurBooking.yearlyEvery != 0)
            {
                Param1 = addArgument(Param1, 9, myRecurBooking.yearlyEvery.ToString());
            }

            // 10 : yearlyMonth
            if (myRecurBooking != null && myRecurBooking.yearlyMonth != 0)
            {
                Param1 = addArgument(Param1, 10, myRecurBooking.yearlyMonth.ToString());
            }

            // 11 : yearlyDay
            if (myRecurBooking != null && myRecurBooking.yearlyDay != 0)
            {
                Param1 = addArgument(Param1, 11, myRecurBooking.yearlyDay.ToString());
            }

            // 12 : yearlyWeekDay
            if (myRecurBooking != null && myRecurBooking.yearlyWeekDay != 0)
            {
                Param1 = addArgument(Param1, 12, myRecurBooking.yearlyWeekDay.ToString());
            }

            // 14 : endMode
            if (myRecurBooking != null && myRecurBooking.endMode != 0)
            {
                Param1 = addArgument(Param1, 14, myRecurBooking.endMode.ToString());
            }

            // 15 : endAfter
            if (myRecurBooking != null && myRecurBooking.endAfter != 0)
            {
                Param1 = addArgument(Param1, 15, myRecurBooking.endAfter.ToString());
            }

            // 16 : startDate
            if (myRecurBooking != null && myRecurBooking.startDate != "")
            {
                // startDate and endDate are strings in the booking and are stored as they are,
                // without reformatting.
                Param1 = addArgument(Param1, 16, myRecurBooking.startDate.ToString());
            }

            // 17 : endDate
            if (myRecurBooking != null && myRecurBooking.endDate != "")
            {
                Param1 = addArgument(Param1, 17, myRecurBooking.endDate.ToString());
            }

            // 18 : consent date
            if (consentDate != new System.DateTime(1900, 1, 1))
            {
                // Uses the same pattern and culture that putArgument parses with, so the value
                // survives a round trip. The seconds are kept, but fractions of a second are lost.
                String newDate = consentDate.ToString("yyyy/MM/dd HH:mm:ss", provider);
                Param1 = addArgument(Param1, 18, newDate);
            }

            // 19 : consent name
            if (consentName != "")
            {
                Param1 = addArgument(Param1, 19, consentName);
            }

            // 20 : consent id
            if (consentId != 0)
            {
                // A consentId of zero is never written, so it cannot be told apart from a missing
                // id.
                Param1 = addArgument(Param1, 20, consentId.ToString());
            }
        }

        /// <summary>
        /// Returns a new event with every field of this class copied. Strings and DateTimes are
        /// immutable, so sharing them is harmless.
        /// </summary>
        public TVTRoomTVToolsEventBDD copie()
        {
            TVTRoomTVToolsEventBDD myTempEvent = new TVTRoomTVToolsEventBDD();
            myTempEvent.compteur = this.compteur;
            myTempEvent.roomId = this.roomId;
            myTempEvent.eventId = this.eventId;
            myTempEvent.solId = this.solId;
            myTempEvent.doNotShow = this.doNotShow;
            myTempEvent.status = this.status;
            myTempEvent.author = this.author;
            myTempEvent.authorMail = this.authorMail;
            myTempEvent.authorId = this.authorId;
            myTempEvent.StartDate = this.StartDate;
            myTempEvent.EndDate = this.EndDate;
            myTempEvent.CreatedDate = this.CreatedDate;
            myTempEvent.lastModifiedDate = this.lastModifiedDate;
            myTempEvent.lastModifiedBy = this.lastModifiedBy;
            myTempEvent.lastModifiedId = this.lastModifiedId;
            myTempEvent.Param1 = this.Param1;
            myTempEvent.Param2 = this.Param2;
            myTempEvent.Param3 = this.Param3;
            myTempEvent.Param4 = this.Param4;
            myTempEvent.Param5 = this.Param5;
            myTempEvent.title = this.title;
            myTempEvent.description = this.description;
            myTempEvent.participants = this.participants;
            myTempEvent.attachment1 = this.attachment1;
            myTempEvent.attachment2 = this.attachment2;
            myTempEvent.attachment3 = this.attachment3;
            myTempEvent.colorID = this.colorID;
            myTempEvent.categories = this.categories;
            myTempEvent.location = this.location;
            myTempEvent.alterName = this.alterName;
            myTempEvent.recurrenceType = this.recurrenceType;
            myTempEvent.recurrence = this.recurrence;
            myTempEvent.exception = this.exception;
            myTempEvent.recurringEventId = this.recurringEventId;
            myTempEvent.placeN = this.placeN;
            myTempEvent.placeT = this.placeT;
            myTempEvent.linked = this.linked;
            myTempEvent.synchro = this.synchro;
            myTempEvent.confCode = this.confCode;
            myTempEvent.confirmed = this.confirmed;
            myTempEvent.batId = this.batId;
            myTempEvent.consentName = this.consentName;
            myTempEvent.consentId = this.consentId;
            myTempEvent.consentDate = this.consentDate;

            // The copy gets its own recurBooking instance, so later changes to its booking's
            // assigned members do not affect the original. Only the members assigned below are
            // carried over; any other member keeps the value a new recurBooking starts with.
            if (this.myRecurBooking != null)
            {
                myTempEvent.myRecurBooking = new recurBooking();

                myTempEvent.myRecurBooking.dailyEveryMode = this.myRecurBooking.dailyEveryMode;
                myTempEvent.myRecurBooking.weeklyEvery = this.myRecurBooking.weeklyEvery;
                myTempEvent.myRecurBooking.weeklyDays = this.myRecurBooking.weeklyDays;
                myTempEvent.myRecurBooking.monthlyMode = this.myRecurBooking.monthlyMode;
                myTempEvent.myRecurBooking.monthlyEveryMonth = this.myRecurBooking.monthlyEveryMonth;
                myTempEvent.myRecurBooking.monthlyDay = this.myRecurBooking.monthlyDay;
                myTempEvent.myRecurBooking.monthlyThe = this.myRecurBooking.monthlyThe;
                myTempEvent.myRecurBooking.monthlyTheDay = this.myRecurBooking.monthlyTheDay;
                myTempEvent.myRecurBooking.yearlyMode = this.myRecurBooking.yearlyMode;
                myTempEvent.myRecurBooking.yearlyEvery = this.myRecurBooking.yearlyEvery;
                myTempEvent.myRecurBooking.yearlyMonth = this.myRecurBooking.yearlyMonth;
                myTempEvent.myRecurBooking.yearlyDay = this.myRecurBooking.yearlyDay;
                myTempEvent.myRecurBooking.yearlyWeekDay = this.myRecurBooking.yearlyWeekDay;
                myTempEvent.myRecurBooking.endMode = this.myRecurBooking.endMode;
                myTempEvent.myRecurBooking.endAfter = this.myRecurBooking.endAfter;
                myTempEvent.myRecurBooking.startDate = this.myRecurBooking.startDate;
                myTempEvent.myRecurBooking.endDate = this.myRecurBooking.endDate;
                myTempEvent.myRecurBooking.recurrenceType = this.myRecurBooking.recurrenceType;
            }

            return myTempEvent;
        }

        /// <summary>
        /// Orders events by StartDate, ascending when used by List.Sort or Array.Sort. An argument
        /// of another type throws InvalidCastException, and a null argument throws
        /// NullReferenceException when its StartDate is read.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            TVTRoomTVToolsEventBDD myTVTRoomEventBDD = (TVTRoomTVToolsEventBDD)obj;
            return System.DateTime.Compare(this.StartDate, myTVTRoomEventBDD.StartDate);
        }
    }

    /// <summary>
    /// Plain record with no conversion logic. It pairs a room, group and event id with one
    /// start/end span. Unlike the event classes, eventId here is an int.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTRoomTVToolsEventRecurBDD
    {
        // Id automatique 
        public int compteur = 0;

        // Id de la room Sol
        public int solId = 0;

        // Id du batID
        public int batId = 0;

        // Id de la room (= checkintv)
        public int roomId = 0;

        // Id de l'event
        public int eventId = 0;

        // Date du début
        public System.DateTime StartDate = new System.DateTime(1900, 1, 1);

        // Date de fin
        public System.DateTime EndDate = new System.DateTime(1900, 1, 1);

        public TVTRoomTVToolsEventRecurBDD()
        {

        }
    }

    /// <summary>
    /// Event record for serialization. Fields without XmlIgnore go through XmlSerializer directly.
    /// The status, author, audit, consent, confCode and synchro values reach serialized output only
    /// as positions inside Param1, written by faitArgument. Lists of these sort by StartDate.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTRoomEventBDD : basicParametersClass, IComparable
    {
        // Id automatique 
        public int compteur = 0;

        // Id de la room
        public int roomId = 0;

        // Id de l'event
        public string eventId = "";

        // Date du début
        public System.DateTime StartDate = new System.DateTime(1900, 1, 1);

        // Date de fin
        public System.DateTime EndDate = new System.DateTime(1900, 1, 1);

        public string Param1 = "";
        public string Param2 = "";
        public string Param3 = "";
        public string Param4 = "";
        public string Param5 = "";

        // Titre de l'événement
        public string title = "";

        // Description de l'événement
        public string description = "";

        // Fichiers associées
        public string attachment1 = "";
        public string attachment2 = "";
        public string attachment3 = "";
        public string attName1 = "";
        public string attName2 = "";
        public string attName3 = "";

        // Id de la couleur de l'événement
        public string colorID = "";

        // Catégories
        public string categories = "";

        // Localisation
        public string location = "";

        // Alter name
        public string alterName = "";

        // Modèle de réccurence.
        public string recurrence = "";

        // exception
        public string exception = "";

        // Conf code
        public string confCode = "";

        // Id de l'événement initial
        public string recurringEventId = "";

        // if the event must be processed
        public bool mustDoIt = false;

        // Type de réccurrence.
        public int recurrenceType = 0;

        /// <summary>
        /// This field has no XmlIgnore, so it is serialized directly and is not encoded in Param1.
        /// </summary>
        public int doNotShow = 0;

        /// <summary>
        /// bookingId, siteId, siteName, roomName, state, limitedUpdate, myRecurBooking and reason
        /// are XmlIgnore and are not encoded into Param1 by this class. They therefore exist only
        /// in memory.
        /// </summary>
        [XmlIgnore]
        public int bookingId = 0;

        [XmlIgnore]
        // Id du site
        public int siteId = 0;

        [XmlIgnore]
        // Nom du site
        public string siteName = "";

        [XmlIgnore]
        // Nom de la salle
        public string roomName = "";

        [XmlIgnore]
        // Status de l'événement
        public int status = 0;

        [XmlIgnore]
        // Ne pas utiliser
        public int linked = 0;

        [XmlIgnore]
        // Synchro avec source extérueur 
        public int synchro = 0;

        [XmlIgnore]
        // Nom de l'auteur du message
        public string author = "";

        [XmlIgnore]
        // Email de l'auteur du message
        public string authorEmail = "";

        [XmlIgnore]
        // Id de l'auteur
        public int authorId = 0;

        [XmlIgnore]
        // Date de création
        public System.DateTime CreatedDate = new System.DateTime(1900, 1, 1);

        [XmlIgnore]
        // Date de la dernière mise à jour
        public System.DateTime lastModifiedDate = new System.DateTime(1900, 1, 1);

        [XmlIgnore]
        // Nom de la dernière mise à jour
        public string lastModifiedBy = "";

        [XmlIgnore]
        // Id de l'auteur de la dernière mise à jour
        public int lastModifiedId = 0;

        [XmlIgnore]
        // utile dpour les RDV
        public int state = 0;

        [XmlIgnore]
        public string consentName = "";
        [XmlIgnore]
        public int consentId = 0;
        [XmlIgnore]
        public System.DateTime consentDate = new System.DateTime(1900, 1, 1);

        [XmlIgnore]
        public int limitedUpdate = 0;

        [XmlIgnore]
        public recurBooking myRecurBooking = null;

        [XmlIgnore]
        public string reason = "";

        // Constructor
        public TVTRoomEventBDD()
        {

        }

        /// <summary>
        /// Lighter reader that takes only status (1), author (2), linked (8), confCode (12),
        /// authorEmail (14) and synchro (15) from Param1. Dates, ids, lastModifiedBy and consent
        /// data are left exactly as they were.
        /// </summary>
        public void putArgument1()
        {
            string pstrTemp1 = "";

            // Reset first so that positions absent from Param1 yield defaults rather than
            // leftovers from an earlier read.
            this.status = 0;
            this.author = "";
            this.authorEmail = "";
            this.linked = 0;
            this.synchro = 0;
            this.confCode = "";

            if (Param1 != null && Param1 != "")
            {
                pstrTemp1 = getArgument(Param1, 1);
                if (pstrTemp1 != "")
                {
                    // Int32.Parse has no catch here. A non-numeric value throws out of the method
                    // after the fields before it have already been assigned.
                    this.status = System.Int32.Parse(pstrTemp1);
                }

                this.author = getArgument(Param1, 2);

                pstrTemp1 = getArgument(Param1, 8);
                if (pstrTemp1 != "")
                {
                    this.linked = System.Int32.Parse(pstrTemp1);
                }

                this.confCode = getArgument(Param1, 12);
                this.authorEmail = getArgument(Param1, 14);

                pstrTemp1 = getArgument(Param1, 15);
                if (pstrTemp1 != "")
                {
                    this.synchro = System.Int32.Parse(pstrTemp1);
                }
            }
        }

        /// <summary>
        /// Full reader matching faitArgument position for position. Every field it covers is reset
        /// first, so a missing position gives the field its default. Dates are parsed tolerantly,
        /// while the integer positions 1, 6, 7, 8, 10 and 15 throw on malformed text.
        /// </summary>
        public void putArgument()
        {
            string pstrTemp1 = "";
            // Same culture and pattern as faitArgument, so '/' and ':' in the pattern resolve to
            // the separators faitArgument wrote.
            System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("fr-FR");

            // state is reset here but never read from Param1, so after this call it is always
            // zero.
            this.state = 0;
            this.status = 0;
            this.linked = 0;
            this.synchro = 0;
            this.author = "";
            this.authorEmail = "";
            this.authorId = 0;
            this.CreatedDate = new System.DateTime(1900, 1, 1);
            this.lastModifiedDate = new System.DateTime(1900, 1, 1);
            this.lastModifiedBy = "";
            this.lastModifiedId = 0;
            this.consentName = "";
            this.consentId = 0;
            this.consentDate = new System.DateTime(1900, 1, 1);
            this.confCode = "";

            if (Param1 != null && Param1 != "")
            {
                // 1
                pstrTemp1 = getArgument(Param1, 1);
                if (pstrTemp1 != "")
                {
                    // Not wrapped in try, so a non-numeric status throws FormatException and
                    // leaves every later position unread.
                    this.status = System.Int32.Parse(pstrTemp1);
                }

                // 2
                this.author = getArgument(Param1, 2);

                // 3
                this.lastModifiedBy = getArgument(Param1, 3);

                // 4
                pstrTemp1 = getArgument(Param1, 4);
                if (pstrTemp1 != "")
                {
                    // A failed parse keeps the default date that was set at the top of the method,
                    // so the field is treated as unset.
                    try { this.CreatedDate = System.DateTime.ParseExact(pstrTemp1, "yyyy/MM/dd HH:mm:ss", provider); }
                    catch
                    {
                    }
                }

                // 5
                pstrTemp1 = getArgument(Param1, 5);
                if (pstrTemp1 != "")
                {
                    try { this.lastModifiedDate = System.DateTime.ParseExact(pstrTemp1, "yyyy/MM/dd HH:mm:ss", provider); }
                    catch
                    {
                    }
                }

                // 6
                pstrTemp1 = getArgument(Param1, 6);
                if (pstrTemp1 != "")
                {
                    // Like the other integer positions, a malformed value throws rather than being
                    // ignored.
                    this.authorId = System.Int32.Parse(pstrTemp1);
                }

                // 7
                pstrTemp1 = getArgument(Param1, 7);
                if (pstrTemp1 != "")
                {
                    this.lastModifiedId = System.Int32.Parse(pstrTemp1);
                }

                // 8
                pstrTemp1 = getArgument(Param1, 8);
                if (pstrTemp1 != "")
                {
                    this.linked = System.Int32.Parse(pstrTemp1);
                }

                // 9 : consent name
                this.consentName = getArgument(Param1, 9);

                // 10 : consent id
                pstrTemp1 = getArgument(Param1, 10);
                if (pstrTemp1 != "")
                {
                    this.consentId = System.Int32.Parse(pstrTemp1);
                }

                // 11 : consent date
                pstrTemp1 = getArgument(Param1, 11);
                if (pstrTemp1 != "")
                {
                    try { this.consentDate = System.DateTime.ParseExact(pstrTemp1, "yyyy/MM/dd HH:mm:ss", provider); }
                    catch
                    {
                    }
                }

                // 12 : confCode
                this.confCode = getArgument(Param1, 12);

                // 14 : author Email
                this.authorEmail = getArgument(Param1, 14);

                // 15 : synchro
                pstrTemp1 = getArgument(Param1, 15);
                if (pstrTemp1 != "")
                {
                    this.synchro = System.Int32.Parse(pstrTemp1);
                }
            }
        }

        /// <summary>
        /// Writes status, author, audit, consent, confCode, authorEmail and synchro into a fresh
        /// Param1, skipping zero numbers, empty strings and default dates. For example, status 2
        /// and author "A" with everything else at default give a Param1 with only positions 1 and
        /// 2; putArgument then restores every other field to its default.
        /// </summary>
        public void faitArgument()
        {
            this.Param1 = "";
            // Shared by the three date positions; each one formats into it just before appending.
            String newDate;
            System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("fr-FR");

            // 1
            if (this.status != 0)
            {
                this.Param1 = addArgument(this.Param1, 1, this.status.ToString());
            }

            // 2
            if (this.author != "")
            {
                this.Param1 = addArgument(this.Param1, 2, this.author);
            }

            // 3
            if (this.lastModifiedBy != "")
            {
                this.Param1 = addArgument(this.Param1, 3, this.lastModifiedBy);
            }

            // 4
            if (this.CreatedDate != new System.DateTime(1900, 1, 1))
            {
                // Formatted with the fr-FR culture so the separators match what putArgument's
                // ParseExact expects.
                newDate = this.CreatedDate.ToString("yyyy/MM/dd HH:mm:ss", provider);
                this.Param1 = addArgument(this.Param1, 4, newDate);
            }

            // 5
            if (this.lastModifiedDate != new System.DateTime(1900, 1, 1))
            {
                newDate = this.lastModifiedDate.ToString("yyyy/MM/dd HH:mm:ss", provider);
                this.Param1 = addArgument(this.Param1, 5, newDate);
            }

            // 6
            if (this.authorId != 0)
            {
                this.Param1 = addArgument(this.Param1, 6, this.authorId.ToString());
            }

            // 7
            if (this.lastModifiedId != 0)
            {
                this.Param1 = addArgument(this.Param1, 7, this.lastModifiedId.ToString());
            }

            // 8
            if (this.linked != 0)
            {
                this.Param1 = addArgument(this.Param1, 8, this.linked.ToString());
            }

            // 9 : consent name
            if (this.consentName != "")
            {
                this.Param1 = addArgument(this.Param1, 9, this.consentName);
            }

            // 10 : consent id
            if (this.consentId != 0)
            {
                this.Param1 = addArgument(this.Param1, 10, this.consentId.ToString());
            }

            // 11 : consent date
            if (this.consentDate != new System.DateTime(1900, 1, 1))
            {
                newDate = this.consentDate.ToString("yyyy/MM/dd HH:mm:ss", provider);
                this.Param1 = addArgument(this.Param1, 11, newDate);
            }

            // 12 : confCode
            if (this.confCode != "")
            {
                this.Param1 = addArgument(this.Param1, 12, this.confCode);
            }

            // 14 : author Email
            if (this.authorEmail != "")
            {
                this.Param1 = addArgument(this.Param1, 14, this.authorEmail);
            }

            // 15 : synchro
            if (this.synchro != 0)
            {
                this.Param1 = addArgument(this.Param1, 15, this.synchro.ToString());
            }
        }

        /// <summary>
        /// Sorts events by StartDate. As in the class above, passing a non-event throws
        /// InvalidCastException, and passing null throws NullReferenceException.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            TVTRoomEventBDD myTVTRoomEventBDD = (TVTRoomEventBDD)obj;
            return System.DateTime.Compare(this.StartDate, myTVTRoomEventBDD.StartDate);
        }
    }

    /// <summary>
    /// One named entry with a numeric level. It has no behaviour of its own.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class playlistResults
    {
        public int level = 0;
        public string name = "";

        public playlistResults()
        {

        }
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public class playlistResultsHead
    {
        /// <summary>
        /// Starts as an empty list, so callers can add entries without a null check. otherCount is
        /// a separate counter and is not derived from the list.
        /// </summary>
        public List<playlistResults> items = new List<playlistResults>();
        public int otherCount = 0;

        public playlistResultsHead()
        {

        }
    }

    /// <summary>
    /// Unlike most records here, the two dates have no initializer and so start at
    /// DateTime.MinValue. smdl starts null until a caller assigns a list.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class MediaStatsResults
    {
        public System.DateTime dtStart;
        public System.DateTime dtEnd;

        public List<statsMediaDiff> smdl;

        public int level = 0;
        public string name = "";
        public int type = 0;

        public MediaStatsResults()
        {
        }
    }

    /// <summary>
    /// Link record tying a media id to a database id and a record id. It has no logic.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTMediasDatabase
    {
        public int compteur = 0;

        public int mediaId = 0;
        public int dataBaseId = 0;
        public int recordId = 0;

        public TVTMediasDatabase()
        {
        }
    }

    /// <summary>
    /// Holder for one integer id next to its row counter.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class UniqueID
    {
        public int compteur = 0;
        public int uniqueId = 0;

        public UniqueID()
        {
        }
    }

    /// <summary>
    /// Problem record whose Param1 and Param2 are plain strings. This class does not derive from
    /// basicParametersClass and has no methods to encode or decode them.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTComputerProblem
    {
        public int compteur = 0;
        public int compteurEVW = 0;
        public int state = 0;
        public System.DateTime dt = new System.DateTime(1900, 1, 1);
        public string mails = "";
        public int type = 0;
        public System.DateTime stateDate = new System.DateTime(1900, 1, 1);
        public string infos = "";
        public string Param1 = "";
        public string Param2 = "";

        public TVTComputerProblem()
        {

        }
    }

    /// <summary>
    /// State record that sorts chronologically by stateDate.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTComputerState : IComparable
    {
        public int compteur = 0;
        public int compteurC = 0;
        public int compteurEVW = 0;
        public int state = 0;
        public System.DateTime stateDate = new System.DateTime(1900, 1, 1);

        public TVTComputerState()
        {

        }

        /// <summary>
        /// Compares only stateDate, so two states with equal dates are treated as equal whatever
        /// their other fields hold.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            TVTComputerState myTmp = (TVTComputerState)obj;
            return System.DateTime.Compare(this.stateDate, myTmp.stateDate);
        }
    }

    /// <summary>
    /// Message record whose template, image and secondary text settings live in Param1 positions 1
    /// to 8, and whose session id list lives in Param3 as comma-separated integers. Lists of these
    /// sort by name.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTMessageItem : basicParametersClass, IComparable
    {
        public int compteur = 0;

        // 0 : email, 1 : screen
        public int dashboard = 0;

        // 1 : smsPublic, 2 : smsCommite, 3 : emailPublic, 4 : emailCommite
        public int type = 0;

        public int mid = 0;

        public int order = 0;

        public string name = "";

        public string Param1 = "";
        public string Param2 = "";
        public string Param3 = "";
        public string Param4 = "";
        public string Param5 = "";

        public DateTime dt;

        /// <summary>
        /// Encoded at Param1 position 1; the next XmlIgnore settings down to texte2 follow at
        /// positions 2 to 8.
        /// </summary>
        [XmlIgnore]
        public int typeEnvoi;

        [XmlIgnore]
        public int typeMessage;  // 0 : simple;  1 : template 

        /// <summary>
        /// Null means no sessions. putArgument sets it from Param3, and faitArgument writes it back
        /// to Param3.
        /// </summary>
        [XmlIgnore]
        public List<int> sessionIDs = null;

        [XmlIgnore]
        public int idTemplate;
        [XmlIgnore]
        public int idImage;
        [XmlIgnore]
        public int idTemplate2;
        [XmlIgnore]
        public int idImage2;

        [XmlIgnore]
        public string titre2;
        [XmlIgnore]
        public string texte2;

        /// <summary>
        /// IsExpanded, IsSelected, _param2, imageID and Title are neither serialized nor encoded
        /// into Param1, so they exist only in memory.
        /// </summary>
        [XmlIgnore]
        public bool IsExpanded;
        [XmlIgnore]
        public bool IsSelected;
        [XmlIgnore]
        public string _param2 = "";

        [XmlIgnore]
        public int imageID = 0;

        [XmlIgnore]
        public string Title = "";

        public TVTMessageItem()
        {
        }

        /// <summary>
        /// Restores the XmlIgnore settings from Param1 and the session list from Param3. Every
        /// target is reset first, so missing positions yield zero, an empty string or a null list.
        /// The integer positions throw on malformed text.
        /// </summary>
        public void putArgument()
        {
            string pstrTemp = "";

            typeEnvoi = 0;
            typeMessage = 0;
            sessionIDs = null;
            idTemplate = 0;
            idImage = 0;
            idTemplate2 = 0;
            idImage2 = 0;
            titre2 = "";
            texte2 = "";

            if (Param1 != null && Param1 != "")
            {
                // 1 : typeEnvoi
                pstrTemp = getArgument(Param1, 1);
                if (pstrTemp != "")
                {
                    // Int32.Parse has no catch here. A non-numeric value throws, leaving the later
                    // positions and sessionIDs at their reset values.
                    typeEnvoi = System.Int32.Parse(pstrTemp);
                }

                pstrTemp = getArgument(Param1, 2);
                if (pstrTemp != "")
                {
                    typeMessage = System.Int32.Parse(pstrTemp);
                }

                pstrTemp = getArgument(Param1, 3);
                if (pstrTemp != "")
                {
                    idTemplate = System.Int32.Parse(pstrTemp);
                }

                pstrTemp = getArgument(Param1, 4);
                if (pstrTemp != "")
                {
                    idImage = System.Int32.Parse(pstrTemp);
                }

                pstrTemp = getArgument(Param1, 5);
                if (pstrTemp != "")
                {
                    idTemplate2 = System.Int32.Parse(pstrTemp);
                }

                pstrTemp = getArgument(Param1, 6);
                if (pstrTemp != "")
                {
                    idImage2 = System.Int32.Parse(pstrTemp);
                }

                titre2 = getArgument(Param1, 7);
                texte2 = getArgument(Param1, 8);
            }

            if (Param3 != null && Param3 != "")
            {
                // Splits on commas and parses each piece. For example, "12, 7,30" becomes [12, 7,
                // 30], because int.Parse accepts surrounding spaces by default. However, "12,,7"
                // or a trailing comma throws FormatException, because an empty piece cannot be
                // parsed.
                sessionIDs = Param3.Split(',').Select(int.Parse).ToList();
            }
        }

        /// <summary>
        /// Clears both Param1 and Param3, then writes the non-zero ids, the non-empty texts and the
        /// session list.
        /// </summary>
        public void faitArgument()
        {
            Param1 = "";
            Param3 = "";

            // 1
            if (typeEnvoi != 0)
            {
                Param1 = addArgument(Param1, 1, typeEnvoi.ToString());
            }

            // 2
            if (typeMessage != 0)
            {
                Param1 = addArgument(Param1, 2, typeMessage.ToString());
            }

            // 3
            if (idTemplate != 0)
            {
                Param1 = addArgument(Param1, 3, idTemplate.ToString());
            }

            // 4
            if (idImage != 0)
            {
                Param1 = addArgument(Param1, 4, idImage.ToString());
            }

            // 5
            if (idTemplate2 != 0)
            {
                Param1 = addArgument(Param1, 5, idTemplate2.ToString());
            }

            // 6
            if (idImage2 != 0)
            {
                Param1 = addArgument(Param1, 6, idImage2.ToString());
            }

            // 7
            if (titre2 != "")
            {
                Param1 = addArgument(Param1, 7, titre2);
            }

            // 8
            if (texte2 != "")
            {
                Param1 = addArgument(Param1, 8, texte2);
            }

            // param 3
            if (sessionIDs != null && sessionIDs.Count > 0)
            {
                // Joins the ids with commas and no spaces, so [12, 7, 30] becomes "12,7,30". An
                // empty list leaves Param3 empty, which putArgument reads back as null rather than
                // an empty list.
                for (int i = 0; i < sessionIDs.Count; i++)
                {
                    if (Param3 == "") Param3 = sessionIDs[i].ToString();
                    else Param3 = Param3 + "," + sessionIDs[i].ToString();
                }
            }
        }

        /// <summary>
        /// Culture-sensitive string comparison on name using the current culture. A null name sorts
        /// before any string. A null argument throws NullReferenceException when its name is read.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            TVTMessageItem myTVTEvent = (TVTMessageItem)obj;
            return String.Compare(this.name, myTVTEvent.name);
        }
    }
}
