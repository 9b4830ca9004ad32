/// <summary>
/// Where the error that ended an activity came from.
/// </summary>
internal enum ErrorCategory
{
    Server,
    Client,
    Other
}
