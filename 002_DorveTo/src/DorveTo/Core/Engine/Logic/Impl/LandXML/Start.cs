using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    /// <summary>
    /// The start of a line or curve: a reference to a named point or the point itself as
    /// "northing easting [elevation]" text.
    /// </summary>
    [XmlRoot( ElementName = "Start" )]
    public class Start
    {
        [XmlAttribute( AttributeName = "pntRef" )]
        public string PntRef { get; set; }

        [XmlText]
        public string Text { get; set; }
    }
}
