namespace DorveTo.Core.Common.Toolkit.Dependency
{
    using System;
    using DorveTo.Core.Common.Toolkit.Observable;

    /// <summary>
    /// A PropertyChanged subscription that ends on Dispose and tells when it has ended.
    /// </summary>
    internal interface IPropertyChangedEventHandlerDisposable : IDisposable
    {
        IObservable<ObservableBoolean> OnDisposedObservable { get; }
    }
}
