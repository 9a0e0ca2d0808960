// Stand-in for the Exchange Web Services managed API: streaming notifications. Nothing here opens
// a connection, so a connection is never open; unsubscribing needs the server and throws
// ServiceRequestException.
using System;
using System.Collections.Generic;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum EventType
    {
        Status,
        NewMail,
        Deleted,
        Modified,
        Moved,
        Copied,
        Created,
        FreeBusyChanged,
    }

    public abstract class NotificationEvent
    {
        public EventType EventType { get; set; }
    }

    public class ItemEvent : NotificationEvent
    {
        public ItemId ItemId { get; set; }
    }

    public class FolderEvent : NotificationEvent
    {
        public FolderId FolderId { get; set; }
    }

    public class StreamingSubscription
    {
        public ExchangeService Service { get; set; }

        public void Unsubscribe()
        {
            ExchangeService.Request(Service, "Unsubscribe");
        }
    }

    /// <summary>
    /// The class has no Open, subscriptions or events, unlike the EWS class, so it never raises a
    /// notification.
    /// </summary>
    public class StreamingSubscriptionConnection
    {
        public bool IsOpen { get; private set; }

        public void Close()
        {
            if (!IsOpen) throw new ServiceRequestException("the streaming connection is not open");
            IsOpen = false;
        }
    }

    public class NotificationEventArgs : EventArgs
    {
        public StreamingSubscription Subscription { get; set; }
        public IEnumerable<NotificationEvent> Events { get; set; } = new List<NotificationEvent>();
    }

    public class SubscriptionErrorEventArgs : EventArgs
    {
        public StreamingSubscription Subscription { get; set; }
        public Exception Exception { get; set; }
    }
}
