/// <summary>
/// The selection flags as observers read them.
/// </summary>
internal interface IObservableFlags2
{
}
