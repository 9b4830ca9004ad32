/*
 * Maps one surface-volume comparison in the LandXML 1.1 schema to and from XML through
 * XmlSerializer. It holds the names of a base and a comparison surface together with cut, fill and
 * total volume figures. Every value is a string attribute, so no number is parsed, checked or
 * rounded on the way in or out. Attributes absent from the XML leave their property null.
 */
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    /// <summary>
    /// The namespace here takes effect only when this type is the document root; nested under
    /// SurfVolumes, the XmlElement on that property governs the element instead.
    /// </summary>
    [XmlRoot( ElementName = "SurfVolume", Namespace = "http://www.landxml.org/schema/LandXML-1.1" )]
    public class SurfVolume
    {
        private string desc;
        private string name;
        /// <summary>
        /// Holds the base surface as plain text; nothing here links it to a Surface object.
        /// </summary>
        private string surfBase;
        private string surfCompare;
        /// <summary>
        /// Volumes stay strings, so "12.5" and "12.50" round-trip unchanged, and callers must parse
        /// them themselves.
        /// </summary>
        private string volCut;
        private string volFill;
        private string volTotal;

        [XmlAttribute( AttributeName = "desc" )]
        public string Desc
        {
            get => desc;
            set => desc = value;
        }

        [XmlAttribute( AttributeName = "name" )]
        public string Name
        {
            get => name;
            set => name = value;
        }

        [XmlAttribute( AttributeName = "surfBase" )]
        public string SurfBase
        {
            get => surfBase;
            set => surfBase = value;
        }

        [XmlAttribute( AttributeName = "surfCompare" )]
        public string SurfCompare
        {
            get => surfCompare;
            set => surfCompare = value;
        }

        [XmlAttribute( AttributeName = "volCut" )]
        public string VolCut
        {
            get => volCut;
            set => volCut = value;
        }

        [XmlAttribute( AttributeName = "volFill" )]
        public string VolFill
        {
            get => volFill;
            set => volFill = value;
        }

        [XmlAttribute( AttributeName = "volTotal" )]
        public string VolTotal
        {
            get => volTotal;
            set => volTotal = value;
        }
    }
}
