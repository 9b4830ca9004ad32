using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.ViewMode;
using DorveTo.Core.Storable.General;

namespace DorveTo.Core.Storable.Tcpx
{
    /// <summary>
    /// Root of a saved project, reached by visitors through DoAccept.
    /// </summary>
    [Serializable]
    internal class TcpxStorable : TcpxStorableBase
    {
        #region Public

        public string DataHorizontalWkt { get; set; }

        public string DataVerticalWkt { get; set; }

        /// <summary>
        /// Counter used when handing out ids, stored so new ids carry on after reload.
        /// </summary>
        public uint IdCounter { get; set; }

        public List<PhotoStorable> Photos { get; set; }

        public List<GcpStorable> Gcps { get; set; }

        public List<GcpMarkStorable> GcpMarks { get; set; }

        public TcViewMode ViewMode { get; set; }

        public bool CamerasNeedAlignment { get; set; }

        public string ProcessedDemFileFullName { get; set; }

        public string ProcessedOrthoFileFullName { get; set; }

        /// <summary>
        /// Null when no processing time has been recorded.
        /// </summary>
        public double? ProcessingTimeMs { get; set; }

        public int GcpCountOnLastOptimize { get; set; }

        #endregion Public

        #region Protected

        protected override void DoAccept(TcpxStorableVisitor visitor)
        {
            // The suffixed visit method ties this storable to one specific visitor entry point.
            visitor.VisitTcpxStorable_0(this);
        }

        #endregion Protected
    }
}
