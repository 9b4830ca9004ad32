/*
 * Maps a TargetPoint element. The pntRef and desc attributes go to their own properties, and the
 * element's character content goes to Text.
 */
using System.Xml.Serialization;

namespace DorveTo.Core.Engine.Logic.Impl.LandXML
{
    [XmlRoot( ElementName = "TargetPoint" )]
    public class TargetPoint
    {
        private string desc;
        private string pntRef;
        private string text;

        [XmlAttribute( AttributeName = "desc" )]
        public string Desc
        {
            get => desc;
            set => desc = value;
        }

        [XmlAttribute( AttributeName = "pntRef" )]
        public string PntRef
        {
            get => pntRef;
            set => pntRef = value;
        }

        /// <summary>
        /// XmlText routes the element's inner text here, so a TargetPoint that carries only text
        /// still yields a value.
        /// </summary>
        [XmlText]
        public string Text
        {
            get => text;
            set => text = value;
        }
    }
}
