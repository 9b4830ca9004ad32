/// <summary>
/// A region record that pairs an int id with start and end MessageFlags values.
/// </summary>
internal struct NativeRegionInfo
{
    public int Id;
    public MessageFlags StartPoint;
    public MessageFlags EndPoint;
}
