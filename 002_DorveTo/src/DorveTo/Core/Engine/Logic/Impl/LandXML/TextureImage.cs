/*
 * Maps one TextureImage element, pairing its name attribute with the texture data carried as
 * child-element text.
 */
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    [XmlRoot( ElementName = "TextureImage" )]
    public class TextureImage
    {
        private string name;
        private string textureHexString;

        [XmlAttribute( AttributeName = "name" )]
        public string Name
        {
            get => name;
            set => name = value;
        }

        /// <summary>
        /// Stored as an unconverted string; no decoding happens in this type.
        /// </summary>
        [XmlElement( ElementName = "TextureHexString" )]
        public string TextureHexString
        {
            get => textureHexString;
            set => textureHexString = value;
        }
    }
}
