namespace DorveTo.Core.Common.Domain
{
    /// <summary>
    /// Shared literal values; NoLayerId is negative so it cannot collide with a real non-negative
    /// layer id.
    /// </summary>
    static class Constants
    {
        public const int NoLayerId = -1;
        public const string ThemeColorHex = "#FFCC992B";
        public const string DownloadRootUrl = "https://download.vendor.example";
        public const string HelpRootUrl     = "http://help.vendor.example";
        public const string WwwRootUrl      = "https://www.vendor.example";
        public const string SupportEmail    = "hello@vendor.example";
        /// <summary>
        /// Cells holding this value are treated as empty rather than as an elevation of minus
        /// 99999.
        /// </summary>
        public const float  DefaultNoDataValue = -99999f;
        /// <summary>
        /// The styling panel's point symbol labels: embedded images named after the shape and the
        /// suffix ("Crosshair-point.png"), drawn in black and recoloured per symbol colour.
        /// </summary>
        public const string RESOURCE_DRAWING_IMAGE_LABEL_PREFIX = "Drawing.Image.Label.";
        public const string RESOURCE_DRAWING_IMAGE_LABEL_POINT_SYMBOL = "point";
        public const string RESOURCE_DRAWING_IMAGE_LABEL_POINT_SYMBOL_SUFFIX_TEMPLATE = "{0}-{1}.png";
    }
}
