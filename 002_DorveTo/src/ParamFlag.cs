/// <summary>
/// How query parameters are combined.
/// </summary>
internal enum ParamFlag
{
    None,
    Union
}
