namespace DorveTo.Core.Resources
{
    /// <summary>
    /// Colours kept as hex text (#AARRGGBB), as the resources assembly that first held them did.
    /// </summary>
    internal static class ColorStrings
    {
        /// <summary>The program's accent colour.</summary>
        public static string DefaultThemeColor => "#FF0078D7";
    }
}
