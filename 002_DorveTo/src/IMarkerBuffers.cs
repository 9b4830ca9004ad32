/// <summary>
/// The GPU buffers of the visible markers: markers are added and removed, and the buffers report
/// their size, index range and version.
/// </summary>
internal interface IMarkerBuffers
{
    int GetCapacity();
    void AddItem(MarkerViewModel marker);
    void RemoveItem(MarkerViewModel marker);
    int GetFirstIndex();
    int GetLastIndex();
    int GetMinIndex();
    int GetMaxIndex();
    int GetVersion();
}
