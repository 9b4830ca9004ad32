namespace DorveTo.Core.Common.Facade
{
    /// <summary>
    /// The names of icons under Images/, as ResourceFacade.GetImageSourceUri takes them.
    /// </summary>
    internal static class FileIconResourceKeys
    {
        /// <summary>A blank placeholder until the icon is drawn.</summary>
        public const string User16 = "user-16.png";

        public const string Team16 = "tempiconteam.png";
    }
}
