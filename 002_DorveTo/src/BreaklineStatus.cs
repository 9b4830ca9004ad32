/// <summary>
/// The state of a drawing tool's line input.
/// </summary>
internal enum BreaklineStatus
{
    None,
    Idle,
    NotStarted,
    Active,
    Inactive,
    Drawing,
    InProgress,
    Nominal,
    Suspended,
    Locked
}
