/// <summary>
/// Returns an IRenderSettings2 snapshot and sets an integer start-to-end range.
/// </summary>
internal interface ISnapshotSource
{
    IRenderSettings2 GetSnapshot();
    void SetRange(int start, int end);
}
