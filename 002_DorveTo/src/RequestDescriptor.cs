/// <summary>
/// The details of the request that loaded a project's sign-in records.
/// </summary>
internal sealed class RequestDescriptor
{
}
