/*
 * Lists TextureImage entries that appear as repeated TextureImage children of a TextureImageTable
 * element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    [XmlRoot( ElementName = "TextureImageTable" )]
    public class TextureImageTable
    {
        private List<TextureImage> textureImage;

        [XmlElement( ElementName = "TextureImage" )]
        public List<TextureImage> TextureImage
        {
            get => textureImage;
            set => textureImage = value;
        }
    }
}
