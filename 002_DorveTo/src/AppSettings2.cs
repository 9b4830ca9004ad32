/// <summary>
/// The settings that the host context carries for the platform layer; none is set until a caller
/// gives one, and nothing reads any member of them.
/// </summary>
internal sealed class AppSettings2
{
}
