using System;

namespace DorveTo.Core.Storable.Tcpx
{
    /// <summary>
    /// Serializable so the saved project can be written with its photo and control point
    /// references.
    /// </summary>
    [Serializable]
    internal class GcpMarkStorable
    {
        #region Public

        /// <summary>
        /// Refers to a GcpStorable.Id in the same project.
        /// </summary>
        public uint GcpId { get; set; }

        /// <summary>
        /// Refers to a PhotoStorable.PhotoId in the same project.
        /// </summary>
        public uint PhotoId { get; set; }

        public Point2D PixelCoordinates { get; set; }

        #endregion Public
    }
}
