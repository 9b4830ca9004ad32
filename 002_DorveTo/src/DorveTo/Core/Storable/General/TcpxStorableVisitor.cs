using DorveTo.Core.Storable.Tcpx;

namespace DorveTo.Core.Storable.General
{
    /// <summary>
    /// Visits the stored TCPX objects, one method per kind.
    /// </summary>
    internal abstract class TcpxStorableVisitor
    {
        public abstract void VisitTcpxStorable_0(TcpxStorable storable);
    }
}
