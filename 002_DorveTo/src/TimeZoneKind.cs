/// <summary>
/// The zone that a parsed date-time names: none, UTC ('Z'), or an offset east ('+') or west ('-')
/// of UTC.
/// </summary>
internal enum TimeZoneKind
{
    Unspecified,
    Utc,
    EastOfUtc,
    WestOfUtc
}
