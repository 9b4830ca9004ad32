using System.Runtime.InteropServices;

/// <summary>
/// Contains a fixed-layout native header record.
/// </summary>
internal struct NativeHeader5
{
    /// <summary>
    /// The size of the record.
    /// </summary>
    internal static readonly short RecordLength =
        (short)Marshal.SizeOf(typeof(NativeHeader5));

    /// <summary>
    /// The format version.
    /// </summary>
    internal short FormatVersion;

    internal int RecordLength2;

    /// <summary>
    /// The record kind.
    /// </summary>
    internal byte Kind;

    /// <summary>
    /// Sequential layout: the field order fixes the native byte offsets, so fields must not be
    /// reordered or resized.
    /// </summary>
    internal byte Value00;

    internal byte Value01;

    internal byte Value02;

    internal byte Value03;

    internal byte Value04;

    internal byte Value05;

    internal byte Value06;

    internal byte Value07;

    internal byte Value08;

    internal byte Value09;

    internal byte Value10;

    internal byte Value11;

    internal byte Value12;

    internal byte Value13;

    internal byte Value14;

    internal byte Value15;

    internal byte Value16;

    internal byte Value17;

    /// <summary>
    /// Keeps FillPad at offset 28, giving a 32-byte record: 2 + 2 padding + 4 + 1 + 18 + 1 + 4.
    /// </summary>
    private byte InternalPadding;

    internal int FillPad;
}
