using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// One record of a point cloud: its position, its classification code and its colour when the
/// file carries one.
/// </summary>
internal sealed class CloudPoint
{
    private readonly Vector32 position;
    private readonly byte classification;

    public CloudPoint(Vector32 position, byte classification, Color? color)
    {
        this.position = position;
        this.classification = classification;
        Color = color;
    }

    public Color? Color { get; }

    public Vector32 GetPosition()
    {
        return position;
    }

    public byte GetClassification()
    {
        return classification;
    }
}
