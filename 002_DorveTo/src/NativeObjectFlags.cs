/// <summary>
/// The flags of a native object reported to an enumeration callback.
/// </summary>
internal enum NativeObjectFlags
{
}
