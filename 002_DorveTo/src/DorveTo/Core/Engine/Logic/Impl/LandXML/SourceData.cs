using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    /// <summary>
    /// The source data of a surface: its break lines and boundaries; either may be absent.
    /// </summary>
    [XmlRoot( ElementName = "SourceData" )]
    public class SourceData
    {
        [XmlElement( ElementName = "Breaklines" )]
        public Breaklines Breaklines { get; set; }

        [XmlElement( ElementName = "Boundaries" )]
        public Boundaries Boundaries { get; set; }
    }
}
