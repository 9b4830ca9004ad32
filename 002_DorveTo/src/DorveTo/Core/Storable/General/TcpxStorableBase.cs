namespace DorveTo.Core.Storable.General
{
    internal abstract class TcpxStorableBase
    {
        #region Public

        /// <summary>
        /// Public entry for visitors; each concrete storable picks its own visit method in
        /// DoAccept.
        /// </summary>
        public void Accept(TcpxStorableVisitor visitor)
        {
            DoAccept(visitor);
        }

        #endregion Public

        #region Protected

        protected abstract void DoAccept(TcpxStorableVisitor visitor);

        #endregion Protected
    }
}
