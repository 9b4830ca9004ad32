/// <summary>
/// The object id of a drawing event as native code passes it to a callback: a 32-bit code that is
/// handed on as it comes.
/// </summary>
internal enum NativeDrawObjectId
{
}
