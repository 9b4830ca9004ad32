/*
 * Maps a LandXML Units element. Metric and Imperial are separate optional children, and each stays
 * null when its element is absent.
 */
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    [XmlRoot( ElementName = "Units" )]
    public class Units
    {
        private Metric metric;
        private Imperial imperial;

        [XmlElement( ElementName = "Metric" )]
        public Metric Metric
        {
            get => metric;
            set => metric = value;
        }

        [XmlElement( ElementName = "Imperial" )]
        public Imperial Imperial
        {
            get => imperial;
            set => imperial = value;
        }
    }
}
