using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    /// <summary>
    /// The points of a surface definition, each a P element with an id and its coordinates as text.
    /// </summary>
    [XmlRoot( ElementName = "Pnts" )]
    public class Pnts
    {
        [XmlElement( ElementName = "P" )]
        public List<Point> Points { get; set; } = new List<Point>();
    }
}
