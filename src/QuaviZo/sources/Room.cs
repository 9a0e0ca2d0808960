/*
 * Holds one room's configuration, which XmlSerializer writes out through its public fields not
 * marked [XmlIgnore], together with runtime state for a streaming Exchange Web Services
 * notification subscription. The EWS handlers OnEvent, OnError and OnDisconnect do not act on
 * notifications themselves: they record the outcome in the integer change and the timestamps
 * lastChange and lastChangeNotify, and closeConnection resets that state. Param1 packs numbered
 * arguments into one string: metArgument unpacks them into [XmlIgnore] floor, media and contact
 * fields through getArgument, and faitArgument rebuilds Param1 from those fields through
 * addArgument. Flags1 bits 0 to 5 drive the equipment booleans, and copie, update, compare and
 * copieRI copy or diff configuration against other objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Exchange.WebServices.Data;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Reflection;
using System.Globalization;
using Newtonsoft.Json;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using DorvoMex.Models;

namespace QuaviZo.sources
{
    [Obfuscation(Exclude =true)]
    public class Room
    {
        /// <summary>
        /// Excluded from XML serialization; no method of this class reads or writes it.
        /// </summary>
        [XmlIgnore]
        public roomStatsResult res;

        /// <summary>
        /// Private, so XmlSerializer skips it; every AjouteDebug call of an instance appends to
        /// this one fixed path.
        /// </summary>
        private string debugFileName = @"c:\tvtools\prive\dotnet\TELREVEXBooking\room.txt";

        /// <summary>
        /// Tears down in three stages: unsubscribe, close the connection if it is open, then reset
        /// the runtime state. The unsubscribe has its own try so that an exception there still lets
        /// the close and the reset run.
        /// </summary>
        public void closeConnection()
        {
            try
            {
                // The subscription is dropped before its connection is closed; each step is
                // guarded by a null check, so calling this on a room that never connected only
                // resets the state.
                if (streamingsubscription != null)
                {
                    streamingsubscription.Unsubscribe();
                }
            }
            catch (Exception e)
            {
                AjouteDebug("!!! room " + name + " closeConnection unsubscribe exception1:" + e.Message);
            }
            try
            {
                if (connection != null && connection.IsOpen)
                {
                    try
                    {
                        // A failing Close is logged and does not stop the state reset that
                        // follows.
                        connection.Close();
                    }
                    catch (Exception e1)
                    {
                        if (e1 != null)
                        {
                            AjouteDebug("!!! room " + name + " OnError( subscriptionCloseException:" + e1.Message + " )");
                        }
                        else

                        {
                            AjouteDebug("!!! room " + name + " OnError( subscriptionCloseException)");
                        }
                    }
                    // Logged whether or not Close threw.
                    AjouteDebug("!!! room " + name + " closed");
                }
                // change goes back to 0 (no change), notifications to false and stateNotify to
                // true, which per its field comment asks for the connection to be set up again;
                // the EWS objects are released by nulling them.
                change = 0;
                streamingsubscription = null;
                connection = null;
                myService = null;
                traceListener = null;
                notifications = false;
                stateNotify = true;
            }
            catch (Exception e2)
            {
                AjouteDebug("!!! room " + name + " closeConnection exception1:" + e2.Message);
            }

        }
        // Delegate that represents change event handler for StreamingSubscriptionConnection
        public void OnDisconnect(object sender, SubscriptionErrorEventArgs args)
        {
            
            try
            {
                // Value 4 means the connection was lost, per the change field comment;
                // lastChangeNotify records when it happened.
                change = 4; 
                lastChangeNotify = DateTime.Now;
            }
            catch (Exception ex)
            {
                AjouteDebug("!!! room " + name + " OnDisconnect exception:" + ex.Message);
                // Value 3 asks for monitoring of the room to be reset.
                change = 3;
                lastChangeNotify = DateTime.Now;
            }

        }


        // Delegate that represents change event handler for NotificationEventArgs
        public void OnEvent(object sender, NotificationEventArgs args)
        {
            try
            {
                // The subscription is read but not used further; all decisions come from the event
                // types.
                StreamingSubscription subscription = args.Subscription;

                // Loop through all item-related events.
                foreach (NotificationEvent notificationEvent in args.Events)
                {

                    //
                    // Display the appropriate event information.
                    //
                    if (notificationEvent is ItemEvent)
                    {
                        // Every item event, whatever its type, sets change to 2 and stamps
                        // lastChange, overwriting any earlier value of change, including 3 or 4.
                        ItemEvent itemEvent = (ItemEvent)notificationEvent;
                        AjouteDebug("room=" + name + " ItemId: " + itemEvent.ItemId.UniqueId + " type:"+ notificationEvent.EventType.ToString() );
                        change = 2;
                        lastChange = DateTime.Now;
                    }
                    else // It's a FolderEvent.
                    {
                        // Any event that is not an ItemEvent is cast to FolderEvent; folder events
                        // are only logged and leave change unchanged. A failed cast lands in the
                        // catch below.
                        FolderEvent folderEvent = (FolderEvent)notificationEvent;
                        AjouteDebug("room=" + name + " folder=" + folderEvent.FolderId.UniqueId );
                    }
                }
            }
            catch ( Exception ex)
            {
                // Any exception while reading the events is logged to both the debug file and the
                // error store and marks the room for a monitoring reset (3).
                AjouteDebug("!!! room " + name + " OnEvent( exception:" + ex.Message );
                AjouteError("Notify OnEvent exception for room:" + name + " exception=" + ex.Message);
                change = 3; 
                lastChangeNotify = DateTime.Now;
            }
        }


        // Delegate that represents change event handler for SubscriptionErrorEventArgs.
        public void OnError(object sender, SubscriptionErrorEventArgs args)
        {
            // The error text is included only when EWS supplied an exception; in both branches the
            // room is marked with 3 afterwards.
            if ( args != null && args.Exception != null )
            {
                Exception ex = args.Exception;
                AjouteDebug("room=" + name + " OnError received=" + ex.Message);
                AjouteError("Notify Error received for room=" + name + " error = " + ex.Message);
            }
            else
            {
                AjouteError("Notify Error received for room=" + name + " OnError received");
            }
            // OnError always ends with change set to 3, whatever args held.
            change = 3;
            lastChangeNotify = DateTime.Now;

        }

        /// <summary>
        /// Appends one line made of the current local time, ':' and the message to debugFileName,
        /// creating the file if needed. Every failure, such as a missing directory or a locked
        /// file, is swallowed, so logging never interrupts a caller.
        /// </summary>
        public void AjouteDebug(String mes)
        {
            try
            {
                StreamWriter w;
                if (File.Exists(debugFileName))
                {
                    w = File.AppendText(debugFileName);
                }
                else
                {
                    w = File.CreateText(debugFileName);
                }

                // DateTime.Now.ToString() uses the current culture, so the timestamp format
                // depends on the machine settings.
                w.WriteLine(DateTime.Now.ToString() + ":" + mes);
                w.Flush();
                w.Close();
            }
            catch
            {

            }
        }


        /// <summary>
        /// Forwards the message together with the room's identifiers (idBElt, site, id, name,
        /// nomBelt, nomBat) and the constant 1; any exception from the store is swallowed.
        /// </summary>
        public void AjouteError( string mess)
        {
            try
            {
                TELREVEXBookingErrors.ajouteErreur(idBElt, site, id, name, mess, 1, nomBelt, nomBat);
            }
            catch { }
        }

        /// <summary>
        /// Builds a new Room carrying the configuration fields only. id is set to 0 and modifs to
        /// false; the subscription, event lists, ressources, appointments and the fields derived
        /// from Param1 keep the defaults of a fresh instance.
        /// </summary>
        public Room copie()
        {
            Room r = new Room();
            try
            {
                // The copy starts without an id.
                r.id = 0;
                r.idBElt = idBElt;
                r.calendarId = this.calendarId;
                r.calendarName = this.calendarName;
                r.signageName = this.signageName;
                r.name = this.name;
                r.user = this.user;
                r.password = this.password;
                r.cryptedPassword = this.cryptedPassword;
                r.capacity = this.capacity;
                r.visio = this.visio;
                r.projector = this.projector;
                r.IWhiteboard = this.IWhiteboard;
                r.Screen = this.Screen;
                r.Computer = this.Computer;
                r.codeConfirmation = this.codeConfirmation;
                r.nearRooms = this.nearRooms;
                r.parfs = this.parfs;
                r.parfsNot = this.parfsNot;
                r.description = this.description;
                r.logoID = this.logoID;
                r.logo = this.logo;
                r.flags = this.flags;
                r.mustDetect = this.mustDetect;
                r.nomCleode = this.nomCleode;
                r.site = this.site;
                r.type = this.type;
                r.Flags1 = this.Flags1;
                r.Flags2 = this.Flags2;
                r.mid = this.mid;
                r.order = this.order;
                r.Param1 = this.Param1;
                r.Param2 = this.Param2;
                r.Param3 = this.Param3;
                r.Param4 = this.Param4;
                r.Param5 = this.Param5;
                r.Param6 = this.Param6;
                r.modifs = false;
            }
            catch
            {

            }
            return r;
        }

        /// <summary>
        /// Copies seven fields from source (calendarId, signageName, capacity, Flags1, description,
        /// logoID, logo) and sets modifs to true when at least one differed. modifs is never
        /// cleared here. Example: with only capacity going from 8 to 10, capacity becomes 10 and
        /// modifs becomes true; identical rooms leave everything untouched.
        /// </summary>
        public void update( Room source)
        {
            if( this.calendarId != source.calendarId)
            {
                this.calendarId = source.calendarId;
                modifs = true;
            }
            if(this.signageName != source.signageName)
            {
                this.signageName = source.signageName;
                modifs = true;
            }
            if(capacity != source.capacity)
            {
                capacity = source.capacity;
                modifs = true;
            }
            if( Flags1 != source.Flags1)
            {
                Flags1 = source.Flags1;
                modifs = true;
            }
            if (description != source.description)
            {
                description = source.description;
                modifs = true;
            }
            if (logoID != source.logoID)
            {
                logoID = source.logoID;
                modifs = true;
            }
            if (logo != source.logo)
            {
                logo = source.logo;
                modifs = true;
            }
        }

        public int id = 0;
        public string calendarId = "";
        public string signageName = "";
        public string name = "";
        public string user = "";
        public string password = "";
        /// <summary>
        /// Copied by copie and checked by compare separately from password.
        /// </summary>
        public string cryptedPassword = "";
        public int capacity = 0;
        public bool visio = false;  // true = room has a visio device available
        public bool projector = false;    // true = room has a projector device available
        public bool IWhiteboard = false;    // true = room has a IWhiteboard device available
        public bool Screen = false;    // true = room has a ecran device available
        public bool Computer = false;    // true = room has a computer device available
        public string nearRooms = "";
        public bool parfs = false;   // true if room is scanned by parfs
        public bool parfsNot = false;   // true if room is NOT scanned by parfs
        public string description = "";
        public int logoID = 0;
        public string logo = "";   // base 64 rep of the image
        public int flags = 0;   // 1 si capteur de présence implanté dans la salle
        public bool mustDetect = false;   // true si la salle doit être declenchée par les capteurs
        public string nomCleode = "";   // nom de l'équipement sur IPX800
        public int site = 0;
        public int type = 0;
        /// <summary>
        /// Bit field read by getBitFromValue: bit 0 visio, 1 projector, 2 IWhiteboard, 3 Screen, 4
        /// Computer, 5 codeConfirmation. Example: 9 (binary 1001) gives visio and Screen.
        /// </summary>
        public int Flags1 = 0;
        public int Flags2 = 0;
        public int mid = 0;
        public int order = 0;
        /// <summary>
        /// Packed numbered arguments "num,value" joined by '¤', with numbers in ascending order,
        /// e.g. "1,3¤7,abc"; metArgument reads it and faitArgument rewrites it.
        /// </summary>
        public string Param1 = "";
        public string Param2 = "";
        public string Param3 = "";
        public string Param4 = "";
        public string Param5 = "";
        public string Param6 = "";
        /// <summary>
        /// Serialized; 1900-01-01 is the "never" value used throughout the class.
        /// </summary>
        public DateTime lastStat = new DateTime(1900, 1, 1);
        /// <summary>
        /// idBElt, nomBat and nomBelt are passed to the error store by AjouteError but are not
        /// serialized.
        /// </summary>
        [XmlIgnore]
        public int idBElt = 0;
        [XmlIgnore]
        public string nomBat = "";
        [XmlIgnore]
        public string nomBelt = "";
        /// <summary>
        /// Set to true by update when a field changes, and to false on instances made by copie.
        /// </summary>
        public bool modifs = false; // change à l'interieur de la classe, pas sauvegarder

        // données spécifiques par Typee
        public DateTime? lastMoveDt = null;
        public DateTime? lastNoMoveDt = null;
        public DateTime? lastVoltage = null;
        /// <summary>
        /// The fields from here to floorPlanMediaName are [XmlIgnore]; metArgument rebuilds them
        /// from Param1 (floorID is argument 1, floorOrder 2, floorPlanMediaId 3, floorPlanMediaName
        /// 4, IPX800 7, personInCharge 8, defaultDescription 9), so they persist only after
        /// faitArgument packs them back.
        /// </summary>
        [XmlIgnore]
        public int floorID = 0;
        [XmlIgnore]
        public int floorOrder = 0;
        /// <summary>
        /// Argument 10 in "id-order;id-order" form; faitArgument regenerates it from floorIDrf, so
        /// floorIDrf is the value that counts when saving.
        /// </summary>
        [XmlIgnore]
        public string floorIDs = "";
        [XmlIgnore]
        public List<RoomFloor> floorIDrf = new List<RoomFloor>();
        [XmlIgnore]
        public string IPX800 = "";
        [XmlIgnore]
        public string personInCharge = "";
        [XmlIgnore]
        public string defaultDescription = "";
        [XmlIgnore]
        public int floorPlanMediaId = 0;
        [XmlIgnore]
        public string floorPlanMediaName = "";
        [XmlIgnore]
        public bool occupancy = false;
        [XmlIgnore]
        public bool batteryTooOldMessage = false;
        [XmlIgnore]
        public int googleWatchEvent = 0; // 0 google watch non active, 1 = active
        /// <summary>
        /// Argument 6 in yyyy-MM-dd; the 1900-01-01 default means unset and is left out of Param1.
        /// </summary>
        [XmlIgnore]
        public DateTime googleWatchEventDate = new DateTime(1900, 1, 1);
        // gestion des signaux pour LSalle
        [XmlIgnore]
        public bool googleWatchSignal = false;
        [XmlIgnore]
        public DateTime googleWatchSignalDate = new DateTime(1900, 1, 1);
        [XmlIgnore]
        public DateTime googleWatchSignalDate1 = new DateTime(1900, 1, 1);


        // données temporaires
        public bool occupied = false;    // room is occupied, temparory data
        /// <summary>
        /// The temporary fields below have no [XmlIgnore], so they are still written by
        /// XmlSerializer.
        /// </summary>
        public bool clign = false;      // premier clignotant
        public bool clign1 = false;   // second clignotant
        public string idResa = "";      // id de la resa en cours
        public int idCapteur = 0;  // id du capteur de présence affecté à cette salle
        public int idCapteurLum = 0;  // id du capteur de présence affecté à cette salle

        [XmlIgnore]
        public DateTime lastDateSynchro = new DateTime(1900, 1, 1);  // date de dernier checking sur Exchange


        public string calendarName = "";
        public List<ressource> ressources = new List<ressource>();


        /// <summary>
        /// Within this class, OnEvent sets 2, OnError and handler failures set 3, OnDisconnect sets
        /// 4 and closeConnection sets 0.
        /// </summary>
        [XmlIgnore]
        public int change = 0;  // 0 = pas de changes, 1 =change dans exchange (reservation enlevée ou ajoutée)
                                 // 2 = autre change , 3 = raz de la surveillance de la room, 4 = perte connection
        [XmlIgnore]
        public DateTime lastChange = new DateTime(1900, 1, 1); // date du dernier Change
        /// <summary>
        /// Stamped by OnError, OnDisconnect and the OnEvent failure path, not by normal item
        /// events, which use lastChange.
        /// </summary>
        [XmlIgnore]
        public DateTime lastChangeNotify = new DateTime(1900, 1, 1); // date du dernier Change envoyé au serveur
        [XmlIgnore]
        public DateTime lastConnectionNotify = new DateTime(1900, 1, 1); // date du dernier setup de la connection
        /// <summary>
        /// closeConnection sets it back to true after a teardown.
        /// </summary>
        [XmlIgnore]
        public bool stateNotify = true; // true indique qu'il faut refaire la connection
        /// <summary>
        /// The connection, subscription, service and trace listener belong to this room;
        /// closeConnection releases all four by setting them to null.
        /// </summary>
        [XmlIgnore]
        public StreamingSubscriptionConnection connection = null;
        [XmlIgnore]
        public StreamingSubscription streamingsubscription = null;
        [XmlIgnore]
        public string debugMessage = "";
        [XmlIgnore]
        public bool error = false;
        [XmlIgnore]
        public int count = 0;
        [XmlIgnore]
        public DateTime lastEWSDate = new DateTime(1900, 1, 1);
        [XmlIgnore]
        public int lastCount = 0;
        [XmlIgnore]
        public bool ready = false;
        [XmlIgnore]
        public DateTime lastSaved = new DateTime(1900, 1, 1); // si <> DateTime1900, indique qu'il faut sauvegarder en HS
        [XmlIgnore]
        public DateTime lastError = new DateTime(1900, 1, 1); // si <> DateTime1900, indique qu'il faut sauvegarder en HS
        [XmlIgnore]
        public ExchangeService myService = null;
        [XmlIgnore]
        public EWSTraceListener traceListener = null;
        [XmlIgnore]
        public addEventClass addEv = null;
        [XmlIgnore]
        public addEventClass addEv1 = null;
        [XmlIgnore]
        public bool notifications = false;  // true indique qu'une surveillance avec Exchange doit etre lancée
        [XmlIgnore]
        public roomStatsDemand d = new roomStatsDemand();  // dernière demande de stats pour détecter des changements
        [XmlIgnore]
        public List<TVTRoomEvent> tvtr = new List<TVTRoomEvent>();
        /// <summary>
        /// Kept separate from tvtr; copyTvtr produces element-wise copies suitable for such a
        /// snapshot.
        /// </summary>
        [XmlIgnore]
        public List<TVTRoomEvent> tvtrCopie = new List<TVTRoomEvent>(); // copie de tvtr utilisé pour coompare dans le tableau de bord
        [XmlIgnore]
        public List<TVTRoomEvent> old_tvtr = null; // tvtr avant le dernier changement
        [XmlIgnore]
        public string url = "";
        [XmlIgnore]
        public bool exchange2007Mode = false;
        [XmlIgnore]
        public int nbreJour = 2;    // 1 = 1 jour + 7 jours unbuf
        [XmlIgnore]
        public int nbreJour2 = 0;
        [XmlIgnore]
        public bool trouve = false; // temporairement à true si la salle apparait dans la liste TELREVEXBooking mouvante
        [XmlIgnore]
        public roomBookinPolicy bp = null;
        [XmlIgnore]
        public bool bookinPolicy = false;  // true les resas doivent être validées, séquenceBooking
        [XmlIgnore]
        public bool parfsMonCul = false;  // true forcage parfs lors de la création d'un évènement
        [XmlIgnore]
        public int nbreJour1 = 0; // index du client web appelant
        [XmlIgnore]
        public DateTime lastModified = new DateTime(1900, 1, 1); // Date de dernière modification
        [XmlIgnore]
        public string informations = "";

        /// <summary>
        /// Public and not [XmlIgnore], so the appointment list is part of the serialized form.
        /// </summary>
        public List<Appointment> appointments = new List<Appointment>();


        public bool codeConfirmation = false; // true le booking doit etre confirmé par un code dans le slide


        public DateTime lastModifiedEvent = new DateTime(1900, 1, 1); // date de dernière modification ddune resservation

        /// <summary>
        /// Calls metArgument first, which discards unsaved edits to the Param1-derived fields and
        /// re-derives the equipment booleans from Flags1; after editing those fields, run
        /// faitArgument before this. An empty signageName falls back to name.
        /// </summary>
        public TVTRoomInfo copieRI(int mode)
        {

            metArgument();
            TVTRoomInfo r = new TVTRoomInfo();
            r.calendarId = this.calendarId;
            r.id = this.id;
            r.idBElt = idBElt;
            r.name = this.name;
            r.signage_name = this.signageName;
            if (r.signage_name == "")
                r.signage_name = r.name;

            r.capacity = this.capacity;
            r.nearRooms = this.nearRooms;
            r.IWhiteboard = this.IWhiteboard;
            r.projector = this.projector;
            r.Screen = this.Screen;
            r.visio = this.visio;
            r.Computer = this.Computer;
            r.codeConfirmation = this.codeConfirmation;
            r.parfs = this.parfs;
            r.parfsNot = this.parfsNot;
            r.description = this.description;
            r.logoID = this.logoID;
            r.logo = this.logo;
            r.flags = this.flags;

            // A set bit in Flags1 forces the matching output flag on; a clear bit keeps the value
            // copied above.
            bool b = getBitFromValue(Flags1, 0);
            if( b == true)
                r.visio = true;
            b = getBitFromValue(Flags1, 1);
            if (b == true)
                r.projector = true;
            b = getBitFromValue(Flags1, 2);
            if (b == true)
                r.IWhiteboard = true;
            b = getBitFromValue(Flags1, 3);
            if (b == true)
                r.Screen = true;
            b = getBitFromValue(Flags1, 4);
            if (b == true)
                r.Computer = true;
            b = getBitFromValue(Flags1, 5);
            if (b == true)
                r.codeConfirmation = true;

            r.occupancy = occupancy;

            if( floorPlanMediaName != "")
            {
                // Example: a media name "plan a.png" gives
                // "TELREVEXCloud:/Medias/videos/plan%20a.png". Backslashes become '/' and only
                // spaces are escaped.
                r.floorPlanMask = "TELREVEXCloud:\\Medias\\videos\\" + floorPlanMediaName;
                r.floorPlanMask = r.floorPlanMask.Replace('\\', '/');
                r.floorPlanMask = r.floorPlanMask.Replace(" ", "%20");
            }

            // A "mail:" prefix is stripped, so "mail:abc" gives "abc"; any other calendarName is
            // used as is.
            if (calendarName.StartsWith("mail:"))
            {
                r.roomEmail = calendarName.Substring(5);
            }
            else
            {
                r.roomEmail = calendarName;
            }
            r.IPX800 = IPX800;
            // The policy groups are joined with commas, e.g. groups A and B give "A,B"; with no
            // policy or no groups the field keeps its default.
            if( bp != null && bp.groups != null && bp.groups.Count > 0)
            {
                r.bookinPolicyGroupList = String.Join(",", bp.groups.ToArray());
            }
            return r;


        }

        /// <summary>
        /// numByte is a bit index, not a byte index. Example: val 5, numByte 2 gives mask 4, and 5
        /// &amp; 4 = 4, so true. C# masks the shift count to its low five bits, so index 32 tests
        /// bit 0 again.
        /// </summary>
        public bool getBitFromValue(int val, int numByte)
        {
            int mask = 1 << numByte;
            if ((val & mask) != 0)
                return true;
            else
                return false;

        }

        /// <summary>
        /// Each event is copied through its own copie method, so edits to the result do not touch
        /// tvtr entries. A null tvtr gives null and an empty one gives an empty list.
        /// </summary>
        public List<TVTRoomEvent> copyTvtr()
        {
            if (tvtr == null)
                return null;
            List<TVTRoomEvent> rt = new List<TVTRoomEvent>();
            if (tvtr.Count > 0)
            {
                for (int i = 0; i < tvtr.Count; i++)
                {
                    rt.Add(tvtr[i].copie());
                }
            }
            return rt;
        }


        /// <summary>
        /// Every derived field is reset before parsing, so an argument missing from Param1 ends at
        /// its default instead of keeping a stale value. A number that fails to parse stays 0
        /// because its exception is caught.
        /// </summary>
        public void metArgument()
        {
            floorID = 0;
            floorIDs = "";
            floorIDrf = new List<RoomFloor>();
            floorOrder = 0;
            IPX800 = "";
            floorPlanMediaId = 0;
            floorPlanMediaName = "";
            informations = "";
            googleWatchEventDate = new DateTime(1900, 1, 1);
            personInCharge = "";
            defaultDescription = "";
            string s;
            bool b;
            if (Param1 != null && Param1 != "")
            {
                s = getArgument(Param1, 1);
                if (s != "")
                {
                    try
                    {
                        floorID = Int32.Parse(s);
                    }
                    catch 
                    {
                    }
                }
                // Arguments are fetched one by one, so Param1 is scanned from its start for each
                // number.
                s = getArgument(Param1, 2);
                if (s != "")
                {
                    try
                    {
                        floorOrder = Int32.Parse(s);
                    }
                    catch 
                    {
                    }
                }
                s = getArgument(Param1, 3);
                if (s != "")
                {
                    try
                    {
                        floorPlanMediaId = Int32.Parse(s);
                    }
                    catch 
                    {
                    }
                }
                floorPlanMediaName = getArgument(Param1, 4);
                informations = getArgument(Param1, 5);
                s = getArgument(Param1, 6);
                if( s != "")
                {
                    // DateTime.ParseExact is not inside a try: a malformed date throws out of
                    // metArgument, leaving arguments 7 to 10 and the Flags1 booleans at their
                    // reset values.
                    CultureInfo provider = new CultureInfo("fr-FR");
                    googleWatchEventDate = DateTime.ParseExact(s, "yyyy-MM-dd", provider);
                }
                IPX800 = getArgument(Param1, 7);
                personInCharge = getArgument(Param1, 8);
                defaultDescription = getArgument(Param1, 9);

                // Example: "3-1;5-2" gives two RoomFloor entries, id 3 order 1 and id 5 order 2.
                // Entries without '-' are skipped; a non-numeric part ends the loop, keeping the
                // entries already added.
                floorIDs = getArgument(Param1, 10);
                if (floorIDs != "")
                {
                    try
                    {
                        List<String> ff = floorIDs.Split(';').ToList();
                        if (ff != null && ff.Count > 0) 
                        {
                            for(int j = 0; j < ff.Count; j++)
                            {
                                List<String> fff = ff[j].Split('-').ToList();
                                if( fff != null && fff.Count > 1)
                                {
                                    RoomFloor rf = new RoomFloor();
                                    rf.id = Int32.Parse(fff[0]);
                                    rf.order = Int32.Parse(fff[1]);
                                    floorIDrf.Add(rf);
                                }
                            }
                        }
                    }
                    catch { }
                }


            }
            // Unlike copieRI, clear bits here set the booleans back to false, so they always
            // mirror Flags1 bits 0 to 5 after this call.
            b = getBitFromValue(Flags1, 0);
            if ( b == true)
                visio = true;
            else
                visio=false; ;
            b = getBitFromValue(Flags1, 1);
            if (b == true)
                projector = true;
            else
                projector = false;
            b = getBitFromValue(Flags1, 2);
            if (b == true)
                IWhiteboard = true;
            else
                IWhiteboard = false;
            b = getBitFromValue(Flags1, 3);
            if (b == true)
                Screen = true;
            else
                Screen = false;
            b = getBitFromValue(Flags1, 4);
            if (b == true)
                Computer = true;
            else
                Computer = false;
            b = getBitFromValue(Flags1, 5);
            if (b == true)
                codeConfirmation = true;
            else
                codeConfirmation = false;

        }

        /// <summary>
        /// Looks up argument num in the "num,value¤num,value" format. index points at the previous
        /// '¤' (or -1); the text up to the next ',' is parsed as a number. A larger number stops
        /// the search, because arguments are stored in ascending order; an equal one returns the
        /// text up to the next '¤' or to the end. A value may contain ',' but not '¤'.
        /// </summary>
        public string getArgument(string source, int num)
        {
            int index = -1;  // index courant
            int cindex = -1; // currentIndex
            int cnum = -1; // numéro de l'argument trouvé

            try
            {
                // attention, les numéros d'arguments ont des vaeurs superieures ou égales à 1
                if (source == null || source == "")
                    return "";
                do
                {
                    cindex = source.IndexOf(',', index + 1);  // repere la fin de numéro et des début de la valeur
                    if (cindex == -1)
                        return ""; // numéro non trouvé
                    // Example: for "1,12¤4,plan a.png¤5,info" and num 4, the first pass reads 1
                    // (comma at 1) and jumps to '¤' at 4; the second reads 4 (comma at 6) and
                    // returns the text from 7 up to the '¤' at 17, "plan a.png". A non-numeric
                    // number throws and ends with "".
                    cnum = Int32.Parse(source.Substring(index + 1, cindex - index - 1));
                    if (cnum > num)
                        return ""; // numéro non trouvé
                    if (cnum == num)
                    {
                        // valeur trouvée
                        index = source.IndexOf('¤', cindex + 1);
                        if (index == -1)
                        {
                            // fin de tous les arguments 
                            return source.Substring(cindex + 1);
                        }
                        else
                            return source.Substring(cindex + 1, index - cindex - 1);
                    }
                    // Skips to the separator after the current value before reading the next
                    // number.
                    index = source.IndexOf('¤', cindex + 1);
                    if (index == -1)
                    {
                        // fin de tous les arguments 
                        return "";
                    }
                }
                while (true);
            }
            catch { }
            return "";
        }

        /// <summary>
        /// Rebuilds Param1 from scratch in ascending argument order, which getArgument's early stop
        /// relies on. Zero, empty and 1900-01-01 values are omitted, so they read back as defaults.
        /// Example: floorID 3 and IPX800 "x" with everything else default give "1,3¤7,x".
        /// </summary>
        public void faitArgument()
        {
            Param1 = "";
            if (floorID != 0)
            {
                Param1 = addArgument(Param1, 1, floorID.ToString());
            }
            if (floorOrder != 0)
            {
                Param1 = addArgument(Param1, 2, floorOrder.ToString());
            }
            if (floorPlanMediaId != 0)
            {
                Param1 = addArgument(Param1, 3, floorPlanMediaId.ToString());
            }
            if (floorPlanMediaName != "")
            {
                Param1 = addArgument(Param1, 4, floorPlanMediaName);
            }
            if (informations != "")
            {
                Param1 = addArgument(Param1, 5, informations);
            }
            // The date is written in the same yyyy-MM-dd form that metArgument parses.
            if( googleWatchEventDate != new DateTime(1900, 1, 1))
            {
                CultureInfo provider = new CultureInfo("fr-FR");
                String sDate = googleWatchEventDate.ToString("yyyy-MM-dd", provider);
                Param1 = addArgument(Param1, 6, sDate);
            }
            if( IPX800 != "")
            {
                Param1 = addArgument(Param1, 7, IPX800);
            }
            if( personInCharge != "")
            {
                Param1 = addArgument(Param1, 8, personInCharge);
            }
            if( defaultDescription != "")
            {
                Param1 = addArgument(Param1, 9, defaultDescription);
            }
            // floorIDs is regenerated here from floorIDrf, so a direct edit of the floorIDs string
            // is overwritten.
            floorIDs = "";
            if( floorIDrf != null && floorIDrf.Count > 0)
            {
                for (int i = 0; i < floorIDrf.Count; i++)
                {
                    if (floorIDs != "") floorIDs += ";";
                    floorIDs += floorIDrf[i].id + "-" + floorIDrf[i].order;
                }
            }
            if (floorIDs != "")
            {
                Param1 = addArgument(Param1, 10, floorIDs);
            }
        }

        /// <summary>
        /// Appends "num,arg", putting '¤' before it unless source is empty; a null or empty arg
        /// leaves source unchanged, so it is not stored. It does not sort: callers must add numbers
        /// in ascending order.
        /// </summary>
        public string addArgument(string source, int num, string arg)
        {
            if (source == null)
                source = "";
            if (arg == null || arg == "")
                return source;
            if (source == "")
                return source + (num.ToString()) + "," + (arg);
            else
                return source + "¤" + (num.ToString()) + "," + (arg);
        }
        // compare deux salles, renvoie la cause si elles sont différentes
        public bool compare(Room r, ref string cause)
        {
            // Fields are checked in a fixed order and the first difference decides; its code goes
            // into cause, which is left untouched when true is returned. calendarId and
            // signageName both report R1.
            if (this.calendarId != r.calendarId)
            {
                cause = "R1";
                return false;
            }
            if (this.signageName != r.signageName)
            {
                cause = "R1";
                return false;
            }
            if (this.name != r.name)
            {
                cause = "R2";
                return false;
            }
            if (this.user != r.user)
            {
                cause = "R3";
                return false;
            }
            if (this.password != r.password)
            {
                cause = "R4";
                return false;
            }
            if (this.cryptedPassword != r.cryptedPassword)
            {
                cause = "R5";
                return false;
            }
            if (this.capacity != r.capacity)
            {
                cause = "R6";
                return false;
            }
            if (this.nearRooms != r.nearRooms)
            {
                cause = "R13";
                return false;
            }
            if (this.parfs != r.parfs)
            {
                cause = "R14";
                return false;
            }
            if (this.parfsNot != r.parfsNot)
            {
                cause = "R15";
                return false;
            }
            if (this.description != r.description)
            {
                cause = "R16";
                return false;
            }
            if (this.logoID != r.logoID)
            {
                cause = "R17";
                return false;
            }
            if (this.logo != r.logo)
            {
                cause = "R18";
                return false;
            }
            if (this.flags != r.flags)
            {
                cause = "R19";
                return false;
            }
            if (this.mustDetect != r.mustDetect)
            {
                cause = "R20";
                return false;
            }
            if (this.nomCleode != r.nomCleode)
            {
                cause = "R21";
                return false;
            }
            if (this.site != r.site)
            {
                cause = "R22";
                return false;
            }
            if (this.type != r.type)
            {
                cause = "R23";
                return false;
            }
            if (this.Flags1 != r.Flags1)
            {
                cause = "R24";
                return false;
            }
            if (this.Flags2 != r.Flags2)
            {
                cause = "R25";
                return false;
            }
            if (this.mid != r.mid)
            {
                cause = "R26";
                return false;
            }
            if (this.order != r.order)
            {
                cause = "R27";
                return false;
            }
            if (this.Param1 != r.Param1)
            {
                cause = "R28";
                return false;
            }
            if (this.Param2 != r.Param2)
            {
                cause = "R29";
                return false;
            }
            if (this.Param3 != r.Param3)
            {
                cause = "R30";
                return false;
            }
            if (this.Param4 != r.Param4)
            {
                cause = "R31";
                return false;
            }
            if (this.Param5 != r.Param5)
            {
                cause = "R32";
                return false;
            }
            if (this.calendarName != r.calendarName)
            {
                cause = "R33";
                return false;
            }

            // Reached only when every compared field matches.
            return true;
        }
    }


}
