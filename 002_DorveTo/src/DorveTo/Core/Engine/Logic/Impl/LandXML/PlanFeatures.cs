using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    [XmlRoot( ElementName = "PlanFeatures" )]
    public class PlanFeatures
    {
        [XmlElement( ElementName = "PlanFeature" )]
        public List<PlanFeature> PlanFeature { get; set; } = new List<PlanFeature>();
    }
}
