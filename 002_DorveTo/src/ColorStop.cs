using DorveTo.Core.Common.Toolkit.Color;

internal struct ColorStop
{
    private readonly float position;
    private readonly Color color;

    public ColorStop(float elevationChange, Color color)
    {
        position = elevationChange;
        this.color = color;
    }

    public float GetPosition()
    {
        return position;
    }

    public Color Color => color;
}
