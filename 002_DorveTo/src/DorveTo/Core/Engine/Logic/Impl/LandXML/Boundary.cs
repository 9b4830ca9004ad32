using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    /// <summary>
    /// A surface boundary, as a 3D or a 2D list of coordinates in one string.
    /// </summary>
    [XmlRoot( ElementName = "Boundary" )]
    public class Boundary
    {
        [XmlAttribute( AttributeName = "desc" )]
        public string Desc { get; set; }

        [XmlElement( ElementName = "PntList3D" )]
        public string PntList3D { get; set; }

        [XmlElement( ElementName = "PntList2D" )]
        public string PntList2D { get; set; }
    }
}
