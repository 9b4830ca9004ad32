/*
 * Maps pieces of a LandXML document onto plain classes that XmlSerializer can read and write. Each
 * property is a get/set pair over a private field, and its XmlAttribute or XmlElement name decides
 * where the value sits in the XML. All values are kept as strings, so unit names, ids and heights
 * pass through exactly as written, and any parsing or checking is left to callers. InstrumentSetup
 * holds an InstrumentPoint as a child element; the other classes stand alone here. An attribute
 * missing from the input leaves its property null after deserialization.
 */
#region Using directives

using System.Xml.Serialization;

#endregion

namespace DorveTo.Core.Engine.Logic.Impl.LandXML {
    /// <summary>
    /// The XmlRoot name applies only when Imperial is serialized as the document root. When it is
    /// nested, the attribute on the containing property names the element instead.
    /// </summary>
    [XmlRoot(ElementName = "Imperial")]
    public class Imperial {
        private string angularUnit;
        private string areaUnit;
        private string diameterUnit;
        private string directionUnit;
        private string linearUnit;
        private string pressureUnit;
        private string temperatureUnit;
        private string volumeUnit;

        /// <summary>
        /// Attribute names match case-sensitively. An input attribute spelled as "AngularUnit" is
        /// ignored, and the property stays null.
        /// </summary>
        [XmlAttribute(AttributeName = "angularUnit")]
        public string AngularUnit {
            get {
                return this.angularUnit;
            }
            set {
                this.angularUnit = value;
            }
        }
        [XmlAttribute(AttributeName = "areaUnit")]
        public string AreaUnit {
            get {
                return this.areaUnit;
            }
            set {
                this.areaUnit = value;
            }
        }
        [XmlAttribute(AttributeName = "diameterUnit")]
        public string DiameterUnit {
            get {
                return this.diameterUnit;
            }
            set {
                this.diameterUnit = value;
            }
        }
        [XmlAttribute(AttributeName = "directionUnit")]
        public string DirectionUnit {
            get {
                return this.directionUnit;
            }
            set {
                this.directionUnit = value;
            }
        }
        [XmlAttribute(AttributeName = "linearUnit")]
        public string LinearUnit {
            get {
                return this.linearUnit;
            }
            set {
                this.linearUnit = value;
            }
        }
        [XmlAttribute(AttributeName = "pressureUnit")]
        public string PressureUnit {
            get {
                return this.pressureUnit;
            }
            set {
                this.pressureUnit = value;
            }
        }
        [XmlAttribute(AttributeName = "temperatureUnit")]
        public string TemperatureUnit {
            get {
                return this.temperatureUnit;
            }
            set {
                this.temperatureUnit = value;
            }
        }
        [XmlAttribute(AttributeName = "volumeUnit")]
        public string VolumeUnit {
            get {
                return this.volumeUnit;
            }
            set {
                this.volumeUnit = value;
            }
        }
    }

    [XmlRoot(ElementName = "InstrumentDetails")]
    public class InstrumentDetails {
        private string corrections;
        private string id;

        /// <summary>
        /// Unlike id, which is an attribute, Corrections is taken from the text of a child element.
        /// For example, `&lt;Corrections&gt;x&lt;/Corrections&gt;` yields "x".
        /// </summary>
        [XmlElement(ElementName = "Corrections")]
        public string Corrections {
            get {
                return this.corrections;
            }
            set {
                this.corrections = value;
            }
        }
        [XmlAttribute(AttributeName = "id")]
        public string Id {
            get {
                return this.id;
            }
            set {
                this.id = value;
            }
        }
    }

    [XmlRoot(ElementName = "InstrumentPoint")]
    public class InstrumentPoint {
        private string pntRef;

        /// <summary>
        /// pntRef holds only the text of a point reference. Nothing here resolves it to a point or
        /// checks that the point exists.
        /// </summary>
        [XmlAttribute(AttributeName = "pntRef")]
        public string PntRef {
            get {
                return this.pntRef;
            }
            set {
                this.pntRef = value;
            }
        }
    }

    [XmlRoot(ElementName = "InstrumentSetup")]
    public class InstrumentSetup {
        private string id;
        /// <summary>
        /// The height stays text, so "1.50" round-trips unchanged. Any conversion to a number
        /// happens in whatever code reads this property.
        /// </summary>
        private string instrumentHeight;
        private InstrumentPoint instrumentPoint;
        private string stationName;

        [XmlAttribute(AttributeName = "id")]
        public string Id {
            get {
                return this.id;
            }
            set {
                this.id = value;
            }
        }
        [XmlAttribute(AttributeName = "instrumentHeight")]
        public string InstrumentHeight {
            get {
                return this.instrumentHeight;
            }
            set {
                this.instrumentHeight = value;
            }
        }
        /// <summary>
        /// If the InstrumentPoint child element is absent, this property is null. When serializing,
        /// a null value writes no element, because XmlSerializer omits null elements by default.
        /// </summary>
        [XmlElement(ElementName = "InstrumentPoint")]
        public InstrumentPoint InstrumentPoint {
            get {
                return this.instrumentPoint;
            }
            set {
                this.instrumentPoint = value;
            }
        }
        [XmlAttribute(AttributeName = "stationName")]
        public string StationName {
            get {
                return this.stationName;
            }
            set {
                this.stationName = value;
            }
        }
    }

}
