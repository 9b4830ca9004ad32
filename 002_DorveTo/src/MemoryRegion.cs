/// <summary>
/// Groups a native block with flags, start address and length; NativeSize caches the marshalled
/// size.
/// </summary>
internal struct MemoryRegion
{
	internal NativeBlock Block;

	internal int Flags;

	internal System.IntPtr Start;

	internal System.IntPtr Length;

	public static readonly int NativeSize = BlittableCache<MemoryRegion>.GetNativeSize();
}
