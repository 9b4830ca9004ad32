/// <summary>
/// One classification class found in a point cloud: its code, its name and how many points
/// carry it.
/// </summary>
internal sealed class PointCloudClass
{
    private byte code;
    private string name;

    public long PointsCount { get; set; }

    public void SetCode(byte value) => code = value;

    public byte GetPointCloudClassificationIndex() => code;

    public void SetName(string value) => name = value;

    public string GetClassName() => name;
}
