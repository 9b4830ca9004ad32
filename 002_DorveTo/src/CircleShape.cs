/// <summary>
/// A circle drawn on the map, seen through its flags.
/// </summary>
internal interface CircleShape : IFlagProvider2
{
}
