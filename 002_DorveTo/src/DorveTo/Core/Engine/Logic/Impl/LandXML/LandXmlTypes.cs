/*
 * These classes map LandXML elements onto objects for XmlSerializer: each property is tied by an
 * attribute to an XML attribute, a child element or the element's text. All scalar values are kept
 * as raw strings, so no parsing, unit conversion or range checking happens here, and callers must
 * parse numbers themselves. Nested elements become objects, and repeated elements become lists.
 * Any attribute or child missing from the input leaves its property null, so readers must
 * null-check before use.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    /// <summary>
    /// The XmlRoot name only applies when a Line is the document root. When a Line is nested, the
    /// parent's XmlElement decides its element name. Both attributes stay as unparsed text, for
    /// example length="12.50" is stored as "12.50".
    /// </summary>
    [XmlRoot(ElementName = "Line")]
    public class Line
    {
        /// <summary>
        /// Holds the dir attribute exactly as written. It stays null when the attribute is absent.
        /// </summary>
        private string dir;

        private string length;

        private Start start;

        private End end;
        [XmlAttribute(AttributeName = "dir")]
        public string Dir
        {
            get
            {
                return dir;
            }
            set
            {
                dir = value;
            }
        }
        [XmlAttribute(AttributeName = "length")]
        public string Length
        {
            get
            {
                return length;
            }
            set
            {
                length = value;
            }
        }
        /// <summary>
        /// Filled from a &lt;Start&gt; child element. It stays null when the child is missing, so
        /// geometry code reading Start must handle a line without endpoints.
        /// </summary>
        [XmlElement(ElementName = "Start")]
        public Start Start
        {
            get
            {
                return start;
            }
            set
            {
                start = value;
            }
        }
        [XmlElement(ElementName = "End")]
        public End End
        {
            get
            {
                return end;
            }
            set
            {
                end = value;
            }
        }
    }
    /// <summary>
    /// All nine attributes are strings, so a value like symbolXScale="1.5" or a color value reaches
    /// callers verbatim. Nothing checks that index or the scales are numeric.
    /// </summary>
    [XmlRoot(ElementName = "Material")]
    public class Material
    {
        private string color;

        private string index;

        private string symbolRef;

        private string symbolRotation;

        private string symbolXScale;

        private string symbolYScale;

        private string symbolZScale;

        private string textureImageRef;

        private string textureImageScale;
        [XmlAttribute(AttributeName = "color")]
        public string Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }
        [XmlAttribute(AttributeName = "index")]
        public string Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
            }
        }
        [XmlAttribute(AttributeName = "symbolRef")]
        public string SymbolRef
        {
            get
            {
                return symbolRef;
            }
            set
            {
                symbolRef = value;
            }
        }
        [XmlAttribute(AttributeName = "symbolRotation")]
        public string SymbolRotation
        {
            get
            {
                return symbolRotation;
            }
            set
            {
                symbolRotation = value;
            }
        }
        [XmlAttribute(AttributeName = "symbolXScale")]
        public string SymbolXScale
        {
            get
            {
                return symbolXScale;
            }
            set
            {
                symbolXScale = value;
            }
        }
        [XmlAttribute(AttributeName = "symbolYScale")]
        public string SymbolYScale
        {
            get
            {
                return symbolYScale;
            }
            set
            {
                symbolYScale = value;
            }
        }
        [XmlAttribute(AttributeName = "symbolZScale")]
        public string SymbolZScale
        {
            get
            {
                return symbolZScale;
            }
            set
            {
                symbolZScale = value;
            }
        }
        [XmlAttribute(AttributeName = "textureImageRef")]
        public string TextureImageRef
        {
            get
            {
                return textureImageRef;
            }
            set
            {
                textureImageRef = value;
            }
        }
        [XmlAttribute(AttributeName = "textureImageScale")]
        public string TextureImageScale
        {
            get
            {
                return textureImageScale;
            }
            set
            {
                textureImageScale = value;
            }
        }
    }
    /// <summary>
    /// The XmlElement on the list property means Material elements sit directly inside
    /// MaterialTable with no wrapper element. Each occurrence is added to the list in document
    /// order.
    /// </summary>
    [XmlRoot(ElementName = "MaterialTable")]
    public class MaterialTable
    {
        /// <summary>
        /// It starts null. Code that reads it without deserialized input, or adds to it directly,
        /// must create the list first.
        /// </summary>
        private List<Material> material;
        [XmlElement(ElementName = "Material")]
        public List<Material> Material
        {
            get
            {
                return material;
            }
            set
            {
                material = value;
            }
        }
    }
    /// <summary>
    /// Unit names are plain strings and are not matched against any allowed set. A caller
    /// converting lengths must interpret linearUnit itself, and gets null when the attribute is
    /// omitted.
    /// </summary>
    [XmlRoot(ElementName = "Metric")]
    public class Metric
    {
        private string areaUnit;

        private string linearUnit;

        private string volumeUnit;

        private string pressureUnit;

        private string temperatureUnit;
        [XmlAttribute(AttributeName = "areaUnit")]
        public string AreaUnit
        {
            get
            {
                return areaUnit;
            }
            set
            {
                areaUnit = value;
            }
        }
        [XmlAttribute(AttributeName = "linearUnit")]
        public string LinearUnit
        {
            get
            {
                return linearUnit;
            }
            set
            {
                linearUnit = value;
            }
        }
        [XmlAttribute(AttributeName = "volumeUnit")]
        public string VolumeUnit
        {
            get
            {
                return volumeUnit;
            }
            set
            {
                volumeUnit = value;
            }
        }
        [XmlAttribute(AttributeName = "pressureUnit")]
        public string PressureUnit
        {
            get
            {
                return pressureUnit;
            }
            set
            {
                pressureUnit = value;
            }
        }
        [XmlAttribute(AttributeName = "temperatureUnit")]
        public string TemperatureUnit
        {
            get
            {
                return temperatureUnit;
            }
            set
            {
                temperatureUnit = value;
            }
        }
    }
    /// <summary>
    /// Groups one Backsight child, an id attribute and any number of RawObservation children read
    /// inline.
    /// </summary>
    [XmlRoot(ElementName = "ObservationGroup")]
    public class ObservationGroup
    {
        private Backsight backsight;

        private string id;

        private List<RawObservation> rawObservation;

        [XmlElement(ElementName = "Backsight")]
        public Backsight Backsight
        {
            get
            {
                return backsight;
            }
            set
            {
                backsight = value;
            }
        }
        [XmlAttribute(AttributeName = "id")]
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        /// <summary>
        /// The RawObservation elements repeat directly under ObservationGroup, so two such children
        /// yield a two-item list in their document order.
        /// </summary>
        [XmlElement(ElementName = "RawObservation")]
        public List<RawObservation> RawObservation
        {
            get
            {
                return rawObservation;
            }
            set
            {
                rawObservation = value;
            }
        }
    }
    /// <summary>
    /// Stored under the element name P with an id attribute. The element's content is kept as one
    /// string, not split into separate values.
    /// </summary>
    [XmlRoot(ElementName = "P")]
    public class Point
    {
        private string id;

        private string text;
        [XmlAttribute(AttributeName = "id")]
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        /// <summary>
        /// XmlText binds the element's character content here, so the whole body of a P element
        /// lands in this single string for callers to split and parse.
        /// </summary>
        [XmlText]
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }
    }
    /// <summary>
    /// Combines a length attribute with a text body, in the same way Point does. Both remain
    /// strings.
    /// </summary>
    [XmlRoot(ElementName = "ParaCurve")]
    public class ParaCurve
    {
        private string length;

        private string text;

        [XmlAttribute(AttributeName = "length")]
        public string Length
        {
            get
            {
                return length;
            }
            set
            {
                length = value;
            }
        }
        /// <summary>
        /// Receives the ParaCurve element's inner text unchanged. Any numbers in it must be parsed
        /// by the caller.
        /// </summary>
        [XmlText]
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }
    }
}
