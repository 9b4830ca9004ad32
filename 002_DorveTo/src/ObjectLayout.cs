/*
 * Explicit-layout union in which every record view starts at byte 0, so all the fields share the
 * same memory. Writing one view changes the bytes every other view reads.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit)]
internal unsafe struct ObjectLayout
{
	/// <summary>
	/// Reading any view other than the one last written gives the same bytes reinterpreted as that
	/// view's type.
	/// </summary>
	[FieldOffset(0)]
	public MessageKind Primary;

	[FieldOffset(0)]
	public NativeSessionRecord Secondary;

	[FieldOffset(0)]
	public NativeSurfaceInfo2 Tertiary;

	[FieldOffset(0)]
	public ArcRecord Quaternary;

	[FieldOffset(0)]
	public StateBlock Fifth;

	[FieldOffset(0)]
	public PaddingInfo Sixth;

	[FieldOffset(0)]
	public RecordHeader2 Seventh;

	[FieldOffset(0)]
	public GridRecord Eighth;

	[FieldOffset(0)]
	public SurfaceRecord Ninth;

	[FieldOffset(0)]
	public PointRecord Tenth;

	[FieldOffset(0)]
	public SurfaceRecord2 Eleventh;

	[FieldOffset(0)]
	public ItemRecord Twelfth;

	[FieldOffset(0)]
	public Anchor Thirteenth;

	[FieldOffset(0)]
	public RecordHeader Fourteenth;

	[FieldOffset(0)]
	public NativeGlyphRecord Fifteenth;

	[FieldOffset(0)]
	public TinRecord Sixteenth;

	[FieldOffset(0)]
	public NativeRegion2 Seventeenth;

	/// <summary>
	/// The private 128-byte fixed buffer also sits at offset 0, so the struct is at least 128 bytes
	/// whatever the record views' sizes; fixed buffers need unsafe.
	/// </summary>
	[FieldOffset(0)]
	private fixed byte Buffer[128];
}
