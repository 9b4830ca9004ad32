using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    [XmlRoot( ElementName = "Breaklines" )]
    public class Breaklines
    {
        [XmlElement( ElementName = "Breakline" )]
        public List<Breakline> Breakline { get; set; } = new List<Breakline>();
    }
}
