using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    /// <summary>
    /// A control point: its coordinates as text, or a reference to a point named earlier.
    /// </summary>
    [XmlRoot( ElementName = "CgPoint" )]
    public class CgPoint
    {
        [XmlAttribute( AttributeName = "name" )]
        public string Name { get; set; }

        [XmlAttribute( AttributeName = "code" )]
        public string Code { get; set; }

        [XmlAttribute( AttributeName = "desc" )]
        public string Desc { get; set; }

        [XmlAttribute( AttributeName = "pntRef" )]
        public string PntRef { get; set; }

        [XmlText]
        public string Text { get; set; }
    }
}
