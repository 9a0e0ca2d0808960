// Stand-in for the Exchange Web Services managed API: the service object, its credentials and
// tracing, and the folders it addresses. No Exchange server can be had here: the calendar items
// are kept in memory for the process (Items.cs), per server url and folder; name resolution and
// user configuration need the server and throw ServiceRequestException.
using System;
using System.Collections.Generic;

namespace Microsoft.Exchange.WebServices.Data
{
    public class ServiceRequestException : Exception
    {
        public ServiceRequestException(string message) : base(message) { }
    }

    public enum ExchangeVersion
    {
        Exchange2007_SP1,
        Exchange2010_SP1,
    }

    public abstract class ExchangeCredentials
    {
    }

    public class WebCredentials : ExchangeCredentials
    {
        public WebCredentials(string username, string password)
        {
            Username = username;
        }

        public string Username { get; }
    }

    public interface ITraceListener
    {
        void Trace(string traceType, string traceMessage);
    }

    public enum ResolveNameSearchLocation
    {
        DirectoryOnly,
        DirectoryThenContacts,
        ContactsOnly,
        ContactsThenDirectory,
    }

    public class ExchangeService
    {
        public ExchangeService() { }

        public ExchangeService(ExchangeVersion requestedServerVersion) { }

        public Uri Url { get; set; }
        public ExchangeCredentials Credentials { get; set; }
        public ITraceListener TraceListener { get; set; }
        public bool TraceEnabled { get; set; }

        // The kept items hold all their properties already.
        public void LoadPropertiesForItems(IEnumerable<Item> items, PropertySet propertySet)
        {
        }

        internal string User => (Credentials as WebCredentials)?.Username;

        // A folder as the code addresses it, on the service's server: no folder is the account's own calendar.
        internal static string FolderKey(ExchangeService service, FolderId id)
        {
            if (service?.Url == null) throw new ServiceRequestException("no Exchange server url");
            return service.Url + "|" + (id ?? new FolderId(WellKnownFolderName.Calendar, service.User));
        }

        public NameResolutionCollection ResolveName(string nameToResolve, ResolveNameSearchLocation searchScope, bool returnContactDetails)
        {
            Request("ResolveNames");
            return null;
        }

        // Every request to the server ends here: traced when tracing is on, then refused.
        internal void Request(string operation)
        {
            string message = operation + " failed: this stand-in for Exchange Web Services reaches no Exchange server"
                + (Url == null ? "" : " (" + Url + ")") + ".";
            if (TraceEnabled && TraceListener != null)
                TraceListener.Trace("EwsRequest", message + "\r\n");
            throw new ServiceRequestException(message);
        }

        internal static void Request(ExchangeService service, string operation)
        {
            (service ?? new ExchangeService()).Request(operation);
        }
    }

    public class NameResolution
    {
        public EmailAddress Mailbox { get; set; }
    }

    public class NameResolutionCollection : List<NameResolution>
    {
    }

    public enum UserConfigurationProperties
    {
        Id = 1,
        Dictionary = 2,
        XmlData = 4,
        BinaryData = 8,
        All = Id | Dictionary | XmlData | BinaryData,
    }

    public class UserConfiguration
    {
        public Dictionary<string, object> Dictionary { get; } = new Dictionary<string, object>();

        public static UserConfiguration Bind(ExchangeService service, string name, FolderId parentFolderId, UserConfigurationProperties properties)
        {
            ExchangeService.Request(service, "GetUserConfiguration");
            return null;
        }
    }
}
