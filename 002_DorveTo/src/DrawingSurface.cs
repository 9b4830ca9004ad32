using System;

/// <summary>
/// Value record of position, size, a 16-bit flag set and a connected mark. Equality and hashing use
/// the flags, the rounded location and the size, and ignore the connected mark.
/// </summary>
internal struct DrawingSurface : IEquatable<DrawingSurface>
{
    private Point22 location;

    private Point2D2 size;

    /// <summary>
    /// Bits 0 to 15, indexed by the integer value of GamepadButton; ValidateBit rejects any other
    /// index.
    /// </summary>
    private ushort flags;
    private bool connected;

    public bool this[GamepadButton key]
    {
        get => this.IsSet(key);
        internal set
        {
            if (value)
            {
                this.SetFlag((int) key);
            }
            else
            {
                this.ClearFlag((int) key);
            }
        }
    }

    public bool IsSet(GamepadButton key) =>
        this.TestFlag((int) key);

    public bool IsClear(GamepadButton key) =>
        !this.TestFlag((int) key);

    /// <summary>
    /// Rounds halves away from zero: 2.5 gives 3 and -2.5 gives -3.
    /// </summary>
    public int RoundedHeight() =>
        (int) Math.Round(this.size.GetY(), MidpointRounding.AwayFromZero);

    public float Height() =>
        this.size.GetY();

    public Point2D2 GetSize() =>
        this.size;

    /// <summary>
    /// Math.Round without a mode rounds halves to even (2.5 gives 2, 3.5 gives 4), unlike
    /// RoundedHeight.
    /// </summary>
    public int LocationX() =>
        (int) Math.Round(this.location.X);

    internal void SetLocationX(int value) =>
        this.location.X = value;

    public int LocationY() =>
        (int) Math.Round(this.location.Y);

    internal void SetLocationY(int value) =>
        this.location.Y = value;

    public ToggleKind TopWallFlag() =>
        this.IsSet(GamepadButton.Top) ? ToggleKind.On : ToggleKind.Off;

    public ToggleKind RightWallFlag() =>
        this.IsSet(GamepadButton.Right) ? ToggleKind.On : ToggleKind.Off;

    public ToggleKind BottomWallFlag() =>
        this.IsSet(GamepadButton.Bottom) ? ToggleKind.On : ToggleKind.Off;

    public ToggleKind LeftWallFlag() =>
        this.IsSet(GamepadButton.Left) ? ToggleKind.On : ToggleKind.Off;

    public ToggleKind CornerFlag() =>
        this.IsSet(GamepadButton.Corner) ? ToggleKind.On : ToggleKind.Off;

    public bool HasAnyFlag() =>
        this.flags != 0;

    public int GetRoundedHeight() =>
        this.RoundedHeight();

    public bool IsConnected() =>
        this.connected;

    internal void SetConnected(bool value) =>
        this.connected = value;

    public static bool operator ==(DrawingSurface left, DrawingSurface right) =>
        left.Equals(right);

    public static bool operator !=(DrawingSurface left, DrawingSurface right) =>
        !left.Equals(right);

    public override bool Equals(object obj)
    {
        if (obj is DrawingSurface surface)
        {
            // This calls operator ==, which calls the typed Equals overload, so it does not loop
            // back here.
            return this == surface;
        }

        return false;
    }

    /// <summary>
    /// Uses the same rounded coordinates as Equals, so two surfaces that compare equal also hash
    /// equal.
    /// </summary>
    public override int GetHashCode() =>
        this.flags.GetHashCode() ^
        this.LocationX().GetHashCode() ^
        this.LocationY().GetHashCode() ^
        this.size.GetHashCode();

    public override string ToString()
    {
        // Pads to 10 digits (flags 5 gives "0000000101"); if a bit above 9 is set, the string
        // grows wider.
        string bin =
            Convert.ToString(this.flags, 2).
                PadLeft(10, '0');

        return
            $"(MinX={this.LocationX()}, MinY={this.LocationY()}, {this.GetSize()}, Bin={bin}, Sqm={this.IsConnected()})";
    }

    internal Point22 GetLocation()
    {
        return this.location;
    }

    internal void SetLocation(Point22 value) =>
        this.location = value;

    /// <summary>
    /// Combines field by field: flags are ORed, sizes and locations are added, and connected is
    /// ORed.
    /// </summary>
    internal void Merge(DrawingSurface other)
    {
        flags |= other.flags;
        this.Grow(other.size.GetX(), other.size.GetY());
        // Both locations are rounded before they are added: 1.4 + 1.4 becomes 1 + 1 = 2.
        this.SetLocationX(this.LocationX() + other.LocationX());
        this.SetLocationY(this.LocationY() + other.LocationY());
        this.SetConnected(this.IsConnected() || other.IsConnected());
    }

    internal void SetIsConnected(bool value) =>
        this.SetConnected(value);

    internal void SetSize(float x, float y)
    {
        this.size.SetX(x);
        this.size.SetY(y);
    }

    internal void Grow(float x, float y)
    {
        float width = this.size.GetX() + x;
        float height = this.size.GetY() + y;
        this.size.SetX(width);
        this.size.SetY(height);
    }

    internal void SetFlag(int bitIndex)
    {
        ValidateBit(bitIndex);

        // ValidateBit keeps the shift below 16, so the ushort cast loses no bit.
        this.flags |= (ushort)(1 << bitIndex);
    }

    internal void ClearFlag(int bitIndex)
    {
        ValidateBit(bitIndex);

        // ~(1 << n) is an int with its high bits set; the cast drops them, so only bit n clears.
        this.flags &= (ushort)~(1 << bitIndex);
    }

    internal bool TestFlag(int bitIndex)
    {
        ValidateBit(bitIndex);

        return (this.flags & (1 << bitIndex)) != 0;
    }

    private static void ValidateBit(int bitIndex)
    {
        // The range 0 to 15 matches the width of the ushort field.
        if (bitIndex < 0 || bitIndex >= 16)
        {
            throw new ArgumentOutOfRangeException("Invalid flag");
        }
    }

    public bool Equals(DrawingSurface x)
    {
        return
            this.flags == x.flags &&
            this.LocationX() == x.LocationX() &&
            this.LocationY() == x.LocationY() &&
            this.GetSize() == x.GetSize();
    }
}
