/*
 * Value holding an unsigned handle, left, top, width and a raw data pointer.
 */
using System;

internal struct Viewport2
{
	public uint Handle;
	public int Left;
	public int Top;
	public int Width;
	public IntPtr Data;
}
