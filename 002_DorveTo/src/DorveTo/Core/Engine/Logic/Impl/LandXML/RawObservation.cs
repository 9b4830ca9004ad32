using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    /// <summary>
    /// One observation of a setup, aimed at its target point.
    /// </summary>
    [XmlRoot( ElementName = "RawObservation" )]
    public class RawObservation
    {
        [XmlElement( ElementName = "TargetPoint" )]
        public TargetPoint TargetPoint { get; set; }
    }
}
