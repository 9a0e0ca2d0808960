// Stand-in for the Exchange Web Services managed API: items and appointments. The appointments
// saved are kept in memory for the process, a copy each, in the folder of the server they were
// saved to, with an id given on Save; Bind, FindAppointments, Update, Accept and Delete work on them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum Sensitivity
    {
        Normal,
        Personal,
        Private,
        Confidential,
    }

    public enum AppointmentType
    {
        Single,
        Occurrence,
        Exception,
        RecurringMaster,
    }

    public enum MeetingResponseType
    {
        Unknown,
        Organizer,
        Tentative,
        Accept,
        Decline,
        NoResponseReceived,
    }

    public enum SendInvitationsMode
    {
        SendToNone,
        SendOnlyToAll,
        SendToAllAndSaveCopy,
    }

    public enum SendInvitationsOrCancellationsMode
    {
        SendToNone,
        SendOnlyToAll,
        SendOnlyToChanged,
        SendToAllAndSaveCopy,
        SendToChangedAndSaveCopy,
    }

    public enum ConflictResolutionMode
    {
        NeverOverwrite,
        AutoResolve,
        AlwaysOverwrite,
    }

    public enum DeleteMode
    {
        HardDelete,
        SoftDelete,
        MoveToDeletedItems,
    }

    public class MessageBody
    {
        public MessageBody(BodyType bodyType, string text)
        {
            BodyType = bodyType;
            Text = text;
        }

        public BodyType BodyType { get; set; }
        public string Text { get; set; }

        public static implicit operator MessageBody(string textBody) => new MessageBody(BodyType.HTML, textBody);

        public override string ToString() => Text;
    }

    public class EmailAddress
    {
        public EmailAddress() { }

        public EmailAddress(string name, string address)
        {
            Name = name;
            Address = address;
        }

        public string Name { get; set; }
        public string Address { get; set; }
    }

    public class Attendee : EmailAddress
    {
        public MeetingResponseType? ResponseType { get; set; }
    }

    public class AttendeeCollection : List<Attendee>
    {
    }

    public class StringList : List<string>
    {
    }

    public abstract class Attachment
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class FileAttachment : Attachment
    {
        public string FileName { get; set; }

        public void Load(string fileName)
        {
            File.Copy(FileName, fileName, true);
        }
    }

    public class AttachmentCollection : List<Attachment>
    {
        public FileAttachment AddFileAttachment(string name, string fileName)
        {
            // The attachment gets its id at once here, while in EWS it gets one only when the item
            // is saved; Load later copies the local file named here.
            var a = new FileAttachment { Id = Guid.NewGuid().ToString("N"), Name = name, FileName = fileName };
            Add(a);
            return a;
        }
    }

    public class ExtendedProperty
    {
        public ExtendedPropertyDefinition PropertyDefinition { get; set; }
        public object Value { get; set; }
    }

    public class ExtendedPropertyCollection : List<ExtendedProperty>
    {
    }

    public abstract class Item
    {
        protected Item(ExchangeService service)
        {
            Service = service;
        }

        public ExchangeService Service { get; }
        public ItemId Id { get; protected set; }
        public string Subject { get; set; }
        public MessageBody Body { get; set; }
        public StringList Categories { get; set; } = new StringList();
        public Sensitivity Sensitivity { get; set; }
        public AttachmentCollection Attachments { get; } = new AttachmentCollection();
        public bool HasAttachments => Attachments.Count > 0;
        public ExtendedPropertyCollection ExtendedProperties { get; } = new ExtendedPropertyCollection();
        public DateTime LastModifiedTime { get; protected set; }

        public void SetExtendedProperty(ExtendedPropertyDefinition extendedPropertyDefinition, object value)
        {
            ExtendedProperty p = ExtendedProperties.FirstOrDefault(e => e.PropertyDefinition == extendedPropertyDefinition);
            if (p == null)
                ExtendedProperties.Add(p = new ExtendedProperty { PropertyDefinition = extendedPropertyDefinition });
            p.Value = value;
        }
    }

    public class Appointment : Item
    {
        public Appointment(ExchangeService service) : base(service) { }

        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Location { get; set; }
        public Recurrence Recurrence { get; set; }
        public EmailAddress Organizer { get; protected set; }
        public AttendeeCollection RequiredAttendees { get; } = new AttendeeCollection();
        public AttendeeCollection OptionalAttendees { get; } = new AttendeeCollection();
        public AttendeeCollection Resources { get; } = new AttendeeCollection();
        public bool IsMeeting => RequiredAttendees.Count + OptionalAttendees.Count + Resources.Count > 0;
        public AppointmentType AppointmentType => Recurrence != null ? AppointmentType.RecurringMaster : AppointmentType.Single;
        public int AppointmentState { get; protected set; }
        public MeetingResponseType MyResponseType { get; protected set; }

        // The calendars of the process: each item with the key of its folder (ExchangeService.FolderKey).
        static readonly List<Appointment> store = new List<Appointment>();
        string folder;

        Appointment Copy() => (Appointment)MemberwiseClone();

        // The appointments of a folder that overlap start..end, earliest first.
        internal static List<Appointment> Find(string folder, DateTime start, DateTime end)
        {
            lock (store) return store.Where(a => a.folder == folder && a.Start < end && a.End > start).OrderBy(a => a.Start).Select(a => a.Copy()).ToList();
        }

        // The item of that id on the service's server, or null.
        public static Appointment Bind(ExchangeService service, ItemId id, PropertySet propertySet)
        {
            // The property set is ignored, and an unknown id gives null, while EWS throws
            // ServiceResponseException.
            lock (store) return store.FirstOrDefault(a => a.Id.UniqueId == id.UniqueId && a.folder.StartsWith(service?.Url + "|"))?.Copy();
        }

        public void Save(FolderId destinationFolderId, SendInvitationsMode sendInvitationsMode)
        {
            // No invitations are sent, whatever the mode; saving an item a second time gives it a
            // new id and keeps a further copy, while EWS throws InvalidOperationException for an
            // item that already has an id.
            folder = ExchangeService.FolderKey(Service, destinationFolderId);
            Id = new ItemId(Guid.NewGuid().ToString("N"));
            Organizer = new EmailAddress(Service.User, Service.User);
            Keep(true);
        }

        public void Update(ConflictResolutionMode conflictResolutionMode, SendInvitationsOrCancellationsMode sendInvitationsOrCancellationsMode)
        {
            // Both modes are ignored: the kept copy is always replaced, with no conflict check,
            // and nothing is sent.
            Keep(false);
        }

        public void Delete(DeleteMode deleteMode)
        {
            // The delete mode is ignored: the item is always removed outright, never moved to
            // Deleted Items.
            lock (store) if (store.RemoveAll(a => a.Id.UniqueId == Id?.UniqueId) == 0) throw new ServiceRequestException("The item " + Id + " is not in the calendar.");
        }

        public void Accept(bool sendResponse)
        {
            // No meeting response is created or sent, whatever sendResponse is; only
            // MyResponseType changes on the kept copy.
            MyResponseType = MeetingResponseType.Accept;
            Keep(false);
        }

        // Keeps a copy of this item in place of the kept one of the same id, which must be there unless saved.
        void Keep(bool save)
        {
            LastModifiedTime = DateTime.Now;
            lock (store)
            {
                int i = store.FindIndex(a => a.Id.UniqueId == Id?.UniqueId);
                if (i < 0 && !save) throw new ServiceRequestException("The item " + Id + " is not in the calendar.");
                if (i >= 0) store.RemoveAt(i);
                store.Add(Copy());
            }
        }
    }
}
