/// <summary>
/// Returns an untyped payload object, which callers must cast to use.
/// </summary>
internal interface IObjectSource
{
    object GetPayload();
}
