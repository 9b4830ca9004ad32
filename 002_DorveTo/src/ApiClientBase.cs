/// <summary>
/// The base of the sign-in client's web request manager (ApiClient), as the client's services
/// hand it on; none of its members are called through the base.
/// </summary>
internal abstract class ApiClientBase
{
}
