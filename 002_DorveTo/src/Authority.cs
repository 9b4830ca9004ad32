/// <summary>
/// Whose telemetry a session collects; the default accepts every unit.
/// </summary>
public enum Authority
{
    Default
}
