/*
 * Maps one LandXML Surface element. Its name and description are read as attributes, and its
 * Definition and SourceData are read as child elements into types defined elsewhere. Each child is
 * null when its element is absent.
 */
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    [XmlRoot( ElementName = "Surface" )]
    public class Surface
    {
        /// <summary>
        /// Filled from the child Definition element; it stays null when the XML lacks one.
        /// </summary>
        private Definition definition;
        private string desc;
        private string name;
        /// <summary>
        /// Filled from the child SourceData element, with the same null rule as Definition.
        /// </summary>
        private SourceData sourceData;

        [XmlElement( ElementName = "Definition" )]
        public Definition Definition
        {
            get => definition;
            set => definition = value;
        }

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

        [XmlElement( ElementName = "SourceData" )]
        public SourceData SourceData
        {
            get => sourceData;
            set => sourceData = value;
        }
    }
}
