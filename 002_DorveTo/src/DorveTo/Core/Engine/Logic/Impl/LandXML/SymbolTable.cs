/*
 * Holds exactly one Symbol child of a SymbolTable element.
 */
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    [XmlRoot( ElementName = "SymbolTable" )]
    public class SymbolTable
    {
        private Symbol symbol;

        [XmlElement( ElementName = "Symbol" )]
        public Symbol Symbol
        {
            get => symbol;
            set => symbol = value;
        }
    }
}
