/// <summary>
/// A text label on the map: a handle to the drawn text box, seen through its flags.
/// </summary>
internal interface ChildItem : IFlagProvider2
{
}
