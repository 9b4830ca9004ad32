/// <summary>
/// Disposable collection of MarkerViewModel items that exposes its count, capacity, first, last,
/// minimum and maximum indices, and a version number.
/// </summary>
internal interface IMarkerCollection : System.IDisposable
{
    int Count
    { get; }
    int GetCapacity();
    void AddItem(
        MarkerViewModel item);
    void RemoveItem(
        MarkerViewModel item);
    int GetFirstIndex();
    int GetLastIndex();
    int GetMinIndex();
    int GetMaxIndex();
    int GetVersion();
}
