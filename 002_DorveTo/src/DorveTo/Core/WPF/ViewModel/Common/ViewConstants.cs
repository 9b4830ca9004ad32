namespace DorveTo.Core.WPF.ViewModel.Common
{
    /// <summary>
    /// Names that the view models share with the views.
    /// </summary>
    internal static class ViewConstants
    {
        /// <summary>The file names of the icons under the image root.</summary>
        internal static class IconNames
        {
            public const string Clip = "Clip.png";

            public const string UnClip = "UnClip.png";
        }
    }
}
