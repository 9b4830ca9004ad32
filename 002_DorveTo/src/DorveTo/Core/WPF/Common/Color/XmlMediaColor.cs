namespace DorveTo.Core.WPF.Common.Color
{
    using System.Xml.Serialization;

    /// <summary>
    /// Wraps a WPF Color so XmlSerializer writes it as hex element text. Black is the default.
    /// </summary>
    public class XmlMediaColor
    {
        private System.Windows.Media.Color _color = System.Windows.Media.Colors.Black;

        public XmlMediaColor()
        {
        }

        public XmlMediaColor(System.Windows.Media.Color mediaColor)
        {
            _color = mediaColor;
        }

        /// <summary>
        /// XmlSerializer will bind this to an Element for Serialization and Deserialization
        /// </summary>
        [XmlText]
        public string Default
        {
            get
            {
                return ToHex(_color);
            }
            set
            {
                // Text that cannot be parsed becomes Black and never throws, so a damaged file
                // still loads.
                _color = FromHex(value);
            }
        }

        /// <summary>
        /// Convert Back the Media.Color we are storing.
        /// </summary>
        public static implicit operator System.Windows.Media.Color(XmlMediaColor xmlMediaColor)
        {
            // Throws NullReferenceException when converting a null wrapper.
            return xmlMediaColor._color;
        }

        /// <summary>
        /// Return the MediaColor as an XmlColor
        /// </summary>
        public static implicit operator XmlMediaColor(System.Windows.Media.Color mediaColor)
        {
            return new XmlMediaColor(mediaColor);
        }

        /// <summary>
        /// Convert Media.Color to a Hex String
        /// </summary>
        public static string ToHex(System.Windows.Media.Color mediaColor)
        {
            return WpfColorFacade.ToHex(mediaColor);
        }

        /// <summary>
        /// Convert a Hex value to a Media Color returns Colors.Black if no match
        /// </summary>
        private static System.Windows.Media.Color FromHex(string hex)
        {
            try
            {
                return WpfColorFacade.ToMediaColorFromHex(hex);
            }
            catch
            {
            }
            return System.Windows.Media.Colors.Black;
        }
    }
}
