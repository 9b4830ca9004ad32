/*
 * Maps a LandXML Survey section. It gathers the survey header, equipment, control points, and
 * repeated instrument setups and observation groups into one object graph during XML
 * deserialization. Single children are plain references. Repeated children are lists that
 * XmlSerializer fills from sibling elements of the same name, in document order.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    [XmlRoot( ElementName = "Survey" )]
    public class Survey
    {
        private CgPoints cgPoints;
        private Equipment equipment;
        /// <summary>
        /// Each InstrumentSetup element appears directly under Survey, with no wrapper element, and
        /// is added to this list in the order it is read.
        /// </summary>
        private List<InstrumentSetup> instrumentSetup;
        /// <summary>
        /// Follows the same unwrapped, ordered list rule as InstrumentSetup.
        /// </summary>
        private List<ObservationGroup> observationGroup;
        private SurveyHeader surveyHeader;

        [XmlElement( ElementName = "CgPoints" )]
        public CgPoints CgPoints
        {
            get => cgPoints;
            set => cgPoints = value;
        }

        [XmlElement( ElementName = "Equipment" )]
        public Equipment Equipment
        {
            get => equipment;
            set => equipment = value;
        }

        [XmlElement( ElementName = "InstrumentSetup" )]
        public List<InstrumentSetup> InstrumentSetup
        {
            get => instrumentSetup;
            set => instrumentSetup = value;
        }

        [XmlElement( ElementName = "ObservationGroup" )]
        public List<ObservationGroup> ObservationGroup
        {
            get => observationGroup;
            set => observationGroup = value;
        }

        [XmlElement( ElementName = "SurveyHeader" )]
        public SurveyHeader SurveyHeader
        {
            get => surveyHeader;
            set => surveyHeader = value;
        }
    }
}
