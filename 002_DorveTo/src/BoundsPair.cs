/// <summary>
/// Holds two half-precision values, Min and Max, and converts them to and from floats, Point22 and
/// Vector22 pairs, a 4-byte array, a binary stream and ISerializable data. Every constructor from a
/// point or vector maps X to Min and Y to Max. The explicit casts map them back the same way, so a
/// round trip keeps the order. The flag overloads pass their flag unchanged to each Half16
/// constructor. The binary forms always put Min before Max, two bytes each.
/// </summary>
[System.Serializable]
internal struct BoundsPair : System.Runtime.Serialization.ISerializable, System.IEquatable<BoundsPair> {
    public Half16 Min;
    public Half16 Max;
    public BoundsPair(Half16 value) {
        Min = value;
        Max = value;
    }
    public BoundsPair(float value) {
        Min = new Half16(value);
        Max = new Half16(value);
    }
    public BoundsPair(Half16 min, Half16 max) {
        Min = min;
        Max = max;
    }
    public BoundsPair(float min, float max) {
        Min = new Half16(min);
        Max = new Half16(max);
    }
    public BoundsPair(float min, float max, bool flag) {
        Min = new Half16(min, flag);
        Max = new Half16(max, flag);
    }
    [System.CLSCompliantAttribute(false)]
    public BoundsPair(Point22 point) {
        Min = new Half16(point.X);
        Max = new Half16(point.Y);
    }
    [System.CLSCompliantAttribute(false)]
    public BoundsPair(Point22 point, bool flag) {
        Min = new Half16(point.X, flag);
        Max = new Half16(point.Y, flag);
    }
    public BoundsPair(ref Point22 point) {
        Min = new Half16(point.X);
        Max = new Half16(point.Y);
    }
    public BoundsPair(ref Point22 point, bool flag) {
        Min = new Half16(point.X, flag);
        Max = new Half16(point.Y, flag);
    }
    [System.CLSCompliantAttribute(false)]
    public BoundsPair(Vector22 vector) {
        Min = new Half16(vector.X);
        Max = new Half16(vector.Y);
    }
    [System.CLSCompliantAttribute(false)]
    public BoundsPair(Vector22 vector, bool flag) {
        Min = new Half16(vector.X, flag);
        Max = new Half16(vector.Y, flag);
    }
    [System.CLSCompliantAttribute(false)]
    public BoundsPair(ref Vector22 vector) {
        Min = new Half16(vector.X);
        Max = new Half16(vector.Y);
    }
    [System.CLSCompliantAttribute(false)]
    public BoundsPair(ref Vector22 vector, bool flag) {
        Min = new Half16(vector.X, flag);
        Max = new Half16(vector.Y, flag);
    }
    /// <summary>
    /// Reads the same two keys that GetObjectData writes. Each is stored as a float and narrowed
    /// back to Half16, so a value survives a round trip only as far as Half16 can hold the float.
    /// </summary>
    public BoundsPair(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
        Min = new Half16(info.GetSingle(StringResolver.ResolveString(-1973331365)));
        Max = new Half16(info.GetSingle(StringResolver.ResolveString(-1973204360)));
    }
    /// <summary>
    /// Two bytes for Min plus two for Max, matching the layout that ToBytes builds and FromBytes
    /// reads.
    /// </summary>
    public static readonly int ByteCount = 4;
    /// <summary>
    /// Read once, when the type is first used, so a later change of the current culture does not
    /// change what ToString prints.
    /// </summary>
    private static string listSeparator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
    public BoundsPair Swapped() {
        return new BoundsPair(Max, Min);
    }
    /// <summary>
    /// Because other is passed by value, calling this with the pair itself still swaps correctly:
    /// Max takes the old Min and Min takes the old Max from the copy.
    /// </summary>
    public void AssignSwapped(BoundsPair other) {
        Max = other.Min;
        Min = other.Max;
    }
    public Point22 ToSingle() {
        return new Point22((float)Min, (float)Max);
    }
    public Vector22 ToDouble() {
        return new Vector22((double)Min, (double)Max);
    }
    public static explicit operator BoundsPair(Point22 point) {
        return new BoundsPair(point);
    }
    public static explicit operator BoundsPair(Vector22 vector) {
        return new BoundsPair(vector);
    }
    public static explicit operator Point22(BoundsPair pair) {
        return new Point22((float)pair.Min, (float)pair.Max);
    }
    public static explicit operator Vector22(BoundsPair pair) {
        return new Vector22((double)pair.Min, (double)pair.Max);
    }
    public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
        info.AddValue(StringResolver.ResolveString(-1973331365), (float)Min);
        info.AddValue(StringResolver.ResolveString(-1973204360), (float)Max);
    }
    public void ReadFrom(System.IO.BinaryReader reader) {
        Min.Read(reader);
        Max.Read(reader);
    }
    public void WriteTo(System.IO.BinaryWriter writer) {
        Min.Write(writer);
        Max.Write(writer);
    }
    /// <summary>
    /// Compares Min first and checks Max only when Min matches.
    /// </summary>
    public bool Equals(BoundsPair other) {
        if (!Min.Equals(other.Min)) {
            return false;
        }
        return Max.Equals(other.Max);
    }
    public override string ToString() {
        return string.Format(StringResolver.ResolveString(-1973091971), Min, Max, listSeparator);
    }
    /// <summary>
    /// Min's first two bytes go to positions 0 and 1 and Max's to positions 2 and 3; any further
    /// bytes from Half16.GetBytes are not copied.
    /// </summary>
    public static byte[] ToBytes(BoundsPair value) {
        byte[] result = new byte[ByteCount];
        byte[] part = Half16.GetBytes(value.Min);
        result[0] = part[0];
        result[1] = part[1];
        part = Half16.GetBytes(value.Max);
        result[2] = part[0];
        result[3] = part[1];
        return result;
    }
    /// <summary>
    /// Inverse of ToBytes: Min is read at offset and Max at offset + 2, the same layout that
    /// ToBytes writes.
    /// </summary>
    public static BoundsPair FromBytes(byte[] bytes, int offset) {
        return new BoundsPair(Half16.FromBytes(bytes, offset), Half16.FromBytes(bytes, offset + 2));
    }
}
