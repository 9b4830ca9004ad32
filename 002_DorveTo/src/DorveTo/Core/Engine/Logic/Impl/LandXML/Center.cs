using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    /// <summary>
    /// A curve centre: a reference to a named point or the point itself as "northing easting
    /// [elevation]" text.
    /// </summary>
    [XmlRoot( ElementName = "Center" )]
    public class Center
    {
        [XmlAttribute( AttributeName = "pntRef" )]
        public string PntRef { get; set; }

        [XmlText]
        public string Text { get; set; }
    }
}
