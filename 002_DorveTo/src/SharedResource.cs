/// <summary>
/// The instance that ExpiringInstance hands out and replaces once it has lived its lifetime.
/// </summary>
internal sealed class SharedResource
{
}
