/*
 * Struct of a kind, two ScreenRects and an extra int, where NativeSize caches its marshalled byte
 * size.
 */
using System.Runtime.InteropServices;

internal struct NativeHeader3
{
	public int Kind;
	public ScreenRect Primary;
	public ScreenRect Secondary;
	public int Extra;

	public static readonly int NativeSize = Marshal.SizeOf((object)default(NativeHeader3));
}
