/*
 * Ten consecutive IntPtr fields, laid out in order, that form a fixed-size inline group of
 * pointers.
 */
using System;

internal struct PointerBuffer10
{
	public IntPtr Pointer1;
	public IntPtr Pointer2;
	public IntPtr Pointer3;
	public IntPtr Pointer4;
	public IntPtr Pointer5;
	public IntPtr Pointer6;
	public IntPtr Pointer7;
	public IntPtr Pointer8;
	public IntPtr Pointer9;
	public IntPtr Pointer10;
}
