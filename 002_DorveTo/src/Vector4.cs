using System;

/// <summary>
/// Four doubles, readable by name or by index 0 to 3 in the order left, top, right, bottom.
/// </summary>
internal struct Vector4
{
    private readonly double left;
    private readonly double top;
    private readonly double right;
    private readonly double bottom;

    public Vector4(double left, double top, double right, double bottom)
    {
        this.left = left;
        this.top = top;
        this.right = right;
        this.bottom = bottom;
    }

    public readonly double GetLeft() =>
        this.left;

    public readonly double GetTop() =>
        this.top;

    public readonly double GetRight() =>
        this.right;

    public readonly double GetBottom() =>
        this.bottom;

    /// <summary>
    /// Read-only indexer; any index outside 0 to 3 throws.
    /// </summary>
    public double this[int index]
    {
        get
        {
            switch(index)
            {
                case 0:
                    return this.GetLeft();
                case 1:
                    return this.GetTop();
                case 2:
                    return this.GetRight();
                case 3:
                    return this.GetBottom();
            }

            // A single string argument is taken as the parameter name, so the offending index
            // appears there and not in the message.
            throw new ArgumentOutOfRangeException($"{index}");
        }
    }
}
