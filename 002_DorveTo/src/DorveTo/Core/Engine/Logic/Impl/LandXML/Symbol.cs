/*
 * Maps one Symbol entry: name and type come from attributes, and the symbol data comes from a
 * child element's text.
 */
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    [XmlRoot( ElementName = "Symbol" )]
    public class Symbol
    {
        private string name;
        private string symbolHexString;
        private string type;

        [XmlAttribute( AttributeName = "name" )]
        public string Name
        {
            get => name;
            set => name = value;
        }

        /// <summary>
        /// This is a child element rather than an attribute, and its text is kept as an unparsed
        /// string.
        /// </summary>
        [XmlElement( ElementName = "SymbolHexString" )]
        public string SymbolHexString
        {
            get => symbolHexString;
            set => symbolHexString = value;
        }

        [XmlAttribute( AttributeName = "type" )]
        public string Type
        {
            get => type;
            set => type = value;
        }
    }
}
