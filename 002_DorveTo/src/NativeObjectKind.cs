/// <summary>
/// The kind of a native object reported to an enumeration callback.
/// </summary>
internal enum NativeObjectKind
{
}
