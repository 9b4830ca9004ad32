/// <summary>
/// Overlays three views on the same memory at offset zero, so writing one field changes what the
/// others read. SizeInBytes caches the native size of the union.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
internal struct OverlayUnion
{
	[System.Runtime.InteropServices.FieldOffset(0)]
	internal UnionRecord firstView;

	[System.Runtime.InteropServices.FieldOffset(0)]
	internal LayoutCell secondView;

	[System.Runtime.InteropServices.FieldOffset(0)]
	internal RawHid thirdView;
	public static readonly int SizeInBytes = BlittableCache<OverlayUnion>.GetNativeSize();
}
