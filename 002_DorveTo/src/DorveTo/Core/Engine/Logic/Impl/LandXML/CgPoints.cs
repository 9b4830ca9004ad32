using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    /// <summary>
    /// A named group of control points.
    /// </summary>
    [XmlRoot( ElementName = "CgPoints" )]
    public class CgPoints
    {
        [XmlAttribute( AttributeName = "name" )]
        public string Name { get; set; }

        [XmlElement( ElementName = "CgPoint" )]
        public List<CgPoint> CgPoint { get; set; } = new List<CgPoint>();
    }
}
