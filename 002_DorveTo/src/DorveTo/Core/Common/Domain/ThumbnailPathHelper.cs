using System.IO;

namespace DorveTo.Core.Common.Domain
{
    /// <summary>
    /// Helper for generating the full path to a photo thumbnail asset.
    /// </summary>
    internal static class ThumbnailPathHelper
    {
        /// <summary>
        /// The file name is the photo id plus ".png". For example, id 42 gives "42.png" inside the
        /// folder.
        /// </summary>
        public static string GetThumbnailPath(string thumbnailFolder, uint photoId)
        {
            return Path.Combine(thumbnailFolder, photoId + ".png");
        }
    }
}
