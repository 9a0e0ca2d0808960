using System;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    /// <summary>
    /// The element names of TVTXMLXMLChange.Items, in the order of its XmlElement attributes; the
    /// serializer reads and writes ItemsElementName with these values.
    /// </summary>
    [XmlType(IncludeInSchema = false)]
    public enum ItemsChoiceType
    {
        addMediaObjectbase64,
        back,
        dx,
        dy,
        fontFamilyType,
        isDeleted,
        isback,
        isdx,
        isdy,
        isfontFamilyType,
        isisDeleted,
        ismediaUrl,
        isopacity,
        istx,
        isty,
        istype,
        iszIndex,
        opacity,
        rtfData,
        rtfData1,
        tx,
        ty,
        type,
        uniqueID,
        zIndex,
    }
}
