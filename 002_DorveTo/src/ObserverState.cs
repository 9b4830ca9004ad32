/// <summary>
/// The start and the end of a run that an observer is told of.
/// </summary>
internal enum ObserverState
{
    Start,
    End
}
