/// <summary>
/// The result of a completed request to the sign-in service. Callers pass it on; none reads into
/// it.
/// </summary>
public sealed class ApiResponse
{
}
