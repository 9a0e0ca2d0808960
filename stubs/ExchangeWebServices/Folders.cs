// Stand-in for the Exchange Web Services managed API: folder and item ids, folders and calendar
// views. Any folder the code addresses on a server binds; a calendar finds the appointments kept
// in it (Items.cs). No named sub-folders are kept, so FindFolders finds none.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum WellKnownFolderName
    {
        Calendar,
        MsgFolderRoot,
        PublicFoldersRoot,
    }

    public class FolderId
    {
        public FolderId(string uniqueId)
        {
            UniqueId = uniqueId;
        }

        public FolderId(WellKnownFolderName folderName, string mailbox)
        {
            FolderName = folderName;
            Mailbox = mailbox;
        }

        public string UniqueId { get; }
        public WellKnownFolderName? FolderName { get; }
        public string Mailbox { get; }

        public static implicit operator FolderId(string uniqueId) => new FolderId(uniqueId);

        public override string ToString() => UniqueId ?? (FolderName + (string.IsNullOrEmpty(Mailbox) ? "" : " (" + Mailbox + ")"));
    }

    public class ItemId
    {
        public ItemId(string uniqueId)
        {
            UniqueId = uniqueId;
        }

        public string UniqueId { get; }

        public override string ToString() => UniqueId;
    }

    public class Folder
    {
        public FolderId Id { get; protected set; }
        public string DisplayName { get; set; }
        internal ExchangeService Service;

        public static Folder Bind(ExchangeService service, WellKnownFolderName name)
        {
            return Bind(service, new FolderId(name, service?.User));
        }

        public static Folder Bind(ExchangeService service, FolderId id)
        {
            ExchangeService.FolderKey(service, id);
            // DisplayName stays null here, while an EWS Bind loads the folder's properties, its
            // display name among them, from the server.
            return new Folder { Service = service, Id = id };
        }

        public FindFoldersResults FindFolders(FolderView view)
        {
            return new FindFoldersResults();
        }
    }

    public class FolderView
    {
        /// <summary>
        /// The page size is ignored, while in EWS it limits how many folders one call returns.
        /// </summary>
        public FolderView(int pageSize) { }
    }

    public class FindFoldersResults : IEnumerable<Folder>
    {
        public List<Folder> Folders { get; } = new List<Folder>();

        public IEnumerator<Folder> GetEnumerator() => Folders.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CalendarFolder : Folder
    {
        public static new CalendarFolder Bind(ExchangeService service, FolderId id)
        {
            ExchangeService.FolderKey(service, id);
            return new CalendarFolder { Service = service, Id = id };
        }

        public static CalendarFolder Bind(ExchangeService service, WellKnownFolderName name, PropertySet propertySet)
        {
            // The property set is ignored, while EWS loads only the properties it names.
            return Bind(service, new FolderId(name, service?.User));
        }

        public FindItemsResults<Appointment> FindAppointments(CalendarView view)
        {
            FindItemsResults<Appointment> res = new FindItemsResults<Appointment>();
            // A saved series is matched by its own Start and End and comes back as its one kept
            // item, while an EWS calendar view expands it into occurrences; the view's PropertySet
            // is not applied.
            res.Items.AddRange(Appointment.Find(ExchangeService.FolderKey(Service, Id), view.StartDate, view.EndDate).Take(view.MaxItemsReturned));
            return res;
        }
    }

    public class CalendarView
    {
        public CalendarView(DateTime startDate, DateTime endDate, int maxItemsReturned)
        {
            StartDate = startDate;
            EndDate = endDate;
            MaxItemsReturned = maxItemsReturned;
        }

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int MaxItemsReturned { get; set; }
        public PropertySet PropertySet { get; set; }
    }

    public class FindItemsResults<T> : IEnumerable<T> where T : Item
    {
        public List<T> Items { get; } = new List<T>();

        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
