/// <summary>
/// The options that a sign-in request was given (a filter, a forced refresh, a skipped cache, a
/// named entry, ...): the connection settings record each one it is told of under its label.
/// </summary>
internal enum ErrorKind
{
    Custom,
    FlagRequested,
    Filtered,
    ForceRefresh,
    InvalidUri,
    Key,
    SkipCache
}
