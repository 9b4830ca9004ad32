using System;

namespace DorveTo.Core.Storable.Tcpx
{
    /// <summary>
    /// Serializable photo entry with its position and optional accuracy.
    /// </summary>
    [Serializable]
    internal class PhotoStorable
    {
        #region Public

        public uint PhotoId { get; set; }

        public string PhotoFileFullName { get; set; }

        public Vector32 Location { get; set; }

        /// <summary>
        /// Null when no accuracy is stored for the photo.
        /// </summary>
        public Vector33? XYZAccuracy { get; set; }

        #endregion Public
    }
}
