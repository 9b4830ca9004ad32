using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    /// <summary>
    /// A named parcel drawn by the lines and curves of its CoordGeom.
    /// </summary>
    [XmlRoot( ElementName = "Parcel" )]
    public class Parcel
    {
        [XmlAttribute( AttributeName = "name" )]
        public string Name { get; set; }

        [XmlElement( ElementName = "CoordGeom" )]
        public CoordGeom CoordGeom { get; set; }
    }
}
