/// <summary>
/// Resets several shared stores through IResettable3.Reset, in a fixed order: it clears the
/// collection store, refreshes the refreshable, resets the event hub, clears the observable list
/// and resets the observable source. Reset is implemented explicitly, so callers must hold an
/// IResettable3 reference to invoke it.
/// </summary>
internal sealed class ShutdownSequence : IResettable3
{
    private readonly IObservableList _observableList;

    private readonly IRefreshable7 _refreshable;

    private readonly ICollectionStore _collectionStore;

    private readonly EventSourceHub _eventSourceHub;

    private readonly IObservableSource _observableSource;

    public ShutdownSequence(
        ICollectionStore collectionStore
        , IObservableList observableList
        , IRefreshable7 refreshable
        , EventSourceHub eventSourceHub
        , IObservableSource observableSource
    )
    {
        this._collectionStore = collectionStore;
        this._observableList = observableList;
        this._refreshable = refreshable;
        this._eventSourceHub = eventSourceHub;
        this._observableSource = observableSource;
    }

    void IResettable3.Reset()
    {
        this._collectionStore.Clear();
        this._refreshable.Refresh();
        this._eventSourceHub.Reset();
        this._observableList.Clear();
        this._observableSource.Reset();
    }
}
