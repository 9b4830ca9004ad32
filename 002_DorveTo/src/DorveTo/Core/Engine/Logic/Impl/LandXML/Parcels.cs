using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    /// <summary>
    /// A named group of parcels; Parcel stays null when the group has none.
    /// </summary>
    [XmlRoot( ElementName = "Parcels" )]
    public class Parcels
    {
        [XmlAttribute( AttributeName = "name" )]
        public string Name { get; set; }

        [XmlElement( ElementName = "Parcel" )]
        public List<Parcel> Parcel { get; set; }
    }
}
