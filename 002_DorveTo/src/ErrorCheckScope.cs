/*
 * Holds a nonzero native handle and checks its error state on Dispose, turning some error codes
 * into exceptions; in a using block, errors surface when the block ends.
 */
using System;

/// <summary>
/// Checks the error state of a handle when disposed.
/// </summary>
internal readonly struct ErrorCheckScope: IDisposable {
  private readonly nint handle;

  /// <summary>
  /// Takes an existing handle.
  /// </summary>
  public ErrorCheckScope(IntPtr handle){
    // A zero handle is rejected here, so Dispose never asks NativeApi3 about IntPtr.Zero.
    if(handle == IntPtr.Zero)
      throw new DeviceOpenException();

    this.handle = handle;
  }

  private readonly static string errorFormat = StringResolver.ResolveString(-1973199209);

  public void Dispose(){
    ApiErrorCode errorCode = NativeApi3.GetError(handle);
    if(errorCode != ApiErrorCode.NoError) {
      // NoError, InvalidEnum and any unlisted code end quietly; the four listed codes throw, with
      // a message formatted from the handle and the code.
      switch(errorCode) {
        case ApiErrorCode.InvalidEnum: break;
        case ApiErrorCode.OutOfMemory: throw new OutOfMemoryException(string.Format(errorFormat, handle, errorCode));
        case ApiErrorCode.InvalidValue: throw new InvalidValueException(string.Format(errorFormat, handle, errorCode));
        case ApiErrorCode.InvalidDevice: throw new DeviceOpenException(string.Format(errorFormat, handle, errorCode));
        case ApiErrorCode.InvalidContext: throw new InvalidContextException(string.Format(errorFormat, handle, errorCode));
        default: return;
      }
    }
  }
}
