/// <summary>
/// Named only by its registration line (ServiceRegistrar3); nothing calls it, so it has no members.
/// </summary>
internal interface IBackgroundService
{
}
