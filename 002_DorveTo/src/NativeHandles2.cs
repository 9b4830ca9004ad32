using System;

/// <summary>
/// Native handle constants.
/// </summary>
internal static class NativeHandles2
{
  public static readonly IntPtr NullHandle = IntPtr.Zero;
  /// <summary>
  /// Both names hold IntPtr.Zero and compare equal.
  /// </summary>
  public static readonly IntPtr EmptyHandle = IntPtr.Zero;
}
