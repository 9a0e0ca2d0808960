// Stand-in for the Exchange Web Services managed API: property sets and the property definitions
// the booking code asks for. They only name properties; nothing here loads them.
using System;
using System.Collections.Generic;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum BasePropertySet
    {
        IdOnly,
        FirstClassProperties,
    }

    public enum BodyType
    {
        HTML,
        Text,
    }

    public abstract class PropertyDefinitionBase
    {
    }

    public class PropertyDefinition : PropertyDefinitionBase
    {
        internal PropertyDefinition(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }

    public enum MapiPropertyType
    {
        String,
        Integer,
        Boolean,
        SystemTime,
        Binary,
    }

    public class ExtendedPropertyDefinition : PropertyDefinitionBase
    {
        public ExtendedPropertyDefinition(Guid propertySetId, string name, MapiPropertyType mapiType)
        {
            // The name and MAPI type are dropped, while EWS keeps them as the definition's Name
            // and MapiType.
            PropertySetId = propertySetId;
        }

        public Guid? PropertySetId { get; }
    }

    public class PropertySet
    {
        readonly List<PropertyDefinitionBase> properties = new List<PropertyDefinitionBase>();

        public PropertySet(BasePropertySet basePropertySet, params PropertyDefinitionBase[] additionalProperties)
        {
            BasePropertySet = basePropertySet;
            properties.AddRange(additionalProperties);
        }

        public PropertySet(BasePropertySet basePropertySet) : this(basePropertySet, new PropertyDefinitionBase[0]) { }

        public PropertySet(params PropertyDefinitionBase[] additionalProperties) : this(BasePropertySet.IdOnly, additionalProperties) { }

        public BasePropertySet BasePropertySet { get; set; }
        public BodyType? RequestedBodyType { get; set; }
        public int Count => properties.Count;

        public void Add(PropertyDefinitionBase property)
        {
            if (!properties.Contains(property)) properties.Add(property);
        }
    }

    public static class ItemSchema
    {
        public static readonly PropertyDefinition Subject = new PropertyDefinition("Subject");
        public static readonly PropertyDefinition Id = new PropertyDefinition("Id");
        public static readonly PropertyDefinition Attachments = new PropertyDefinition("Attachments");
        public static readonly PropertyDefinition Body = new PropertyDefinition("Body");
        public static readonly PropertyDefinition Categories = new PropertyDefinition("Categories");
        public static readonly PropertyDefinition LastModifiedTime = new PropertyDefinition("LastModifiedTime");
        public static readonly PropertyDefinition Sensitivity = new PropertyDefinition("Sensitivity");
    }

    public static class AppointmentSchema
    {
        public static readonly PropertyDefinition Start = new PropertyDefinition("Start");
        public static readonly PropertyDefinition End = new PropertyDefinition("End");
        public static readonly PropertyDefinition IsMeeting = new PropertyDefinition("IsMeeting");
        public static readonly PropertyDefinition Organizer = new PropertyDefinition("Organizer");
        public static readonly PropertyDefinition ConflictingMeetings = new PropertyDefinition("ConflictingMeetings");
        public static readonly PropertyDefinition Location = new PropertyDefinition("Location");
        public static readonly PropertyDefinition AppointmentState = new PropertyDefinition("AppointmentState");
        public static readonly PropertyDefinition AppointmentType = new PropertyDefinition("AppointmentType");
        public static readonly PropertyDefinition IsRecurring = new PropertyDefinition("IsRecurring");
        public static readonly PropertyDefinition MyResponseType = new PropertyDefinition("MyResponseType");
        public static readonly PropertyDefinition OptionalAttendees = new PropertyDefinition("OptionalAttendees");
        public static readonly PropertyDefinition Recurrence = new PropertyDefinition("Recurrence");
        public static readonly PropertyDefinition RequiredAttendees = new PropertyDefinition("RequiredAttendees");
        public static readonly PropertyDefinition Resources = new PropertyDefinition("Resources");
    }
}
