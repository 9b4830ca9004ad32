/// <summary>
/// Two float coordinates, X and Y, stored as internal fields.
/// </summary>
internal struct FloatPair {
    internal float X;
    internal float Y;
}
