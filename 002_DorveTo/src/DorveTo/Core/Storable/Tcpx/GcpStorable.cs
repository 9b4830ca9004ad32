using System;

namespace DorveTo.Core.Storable.Tcpx
{
    /// <summary>
    /// Serializable ground control point as stored in a saved project.
    /// </summary>
    [Serializable]
    internal class GcpStorable
    {
        #region Public

        /// <summary>
        /// Marks on photos point to this value through GcpMarkStorable.GcpId.
        /// </summary>
        public uint Id { get; set; }

        public string Label { get; set; }

        public Vector32 Location { get; set; }

        #endregion Public
    }
}
