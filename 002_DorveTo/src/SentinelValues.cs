/// <summary>
/// The value a dynamic member site gives back when the target has no such member, so that a
/// member whose value is null can be told from a missing one.
/// </summary>
internal static class SentinelValues
{
    public static readonly object NoResult = new object();
}
