/// <summary>
/// The kind of a message passed to a native window callback.
/// </summary>
internal enum NativeMessageKind
{
}
