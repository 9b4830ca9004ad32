using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    [XmlRoot( ElementName = "Boundaries" )]
    public class Boundaries
    {
        [XmlElement( ElementName = "Boundary" )]
        public List<Boundary> Boundary { get; set; } = new List<Boundary>();
    }
}
