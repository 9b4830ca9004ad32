using DorveTo.Core.Common.Facade;

namespace DorveTo.Core.WPF.Common.Image
{
    /// <summary>
    /// The styling menu's show/hide icons under Images/ (blank placeholders until they are drawn).
    /// </summary>
    internal static class ImageRes
    {
        public static string hide_min => ResourceFacade.GetImageSourceUri("hide_min.png");

        public static string show_mini => ResourceFacade.GetImageSourceUri("show_mini.png");
    }
}
