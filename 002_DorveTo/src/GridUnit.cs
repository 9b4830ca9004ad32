/// <summary>
/// The unit in which a grid's spacing is given.
/// </summary>
internal enum GridUnit
{
}
