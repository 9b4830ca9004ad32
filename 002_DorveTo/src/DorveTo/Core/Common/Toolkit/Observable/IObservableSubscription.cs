namespace DorveTo.Core.Common.Toolkit.Observable
{
    /// <summary>
    /// A subscription that can be attached and detached again.
    /// </summary>
    internal interface IObservableSubscription
    {
        void Subscribe();

        void Dispose();
    }
}
