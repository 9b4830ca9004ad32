/// <summary>
/// The state of a drawing tool's line input. The tools name the same three states in their own
/// words: SurveyMapViewModelBase handles None (nothing drawn), Drawing and Locked.
/// </summary>
internal enum BreaklineStatus
{
    None,
    Idle = None,
    NotStarted = None,
    Active = Drawing,
    Inactive = None,
    Drawing = 1,
    InProgress = Drawing,
    Nominal = Drawing,
    Suspended = Locked,
    Locked = 2
}
