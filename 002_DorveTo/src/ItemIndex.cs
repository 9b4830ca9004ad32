/// <summary>
/// The number of a screen (display); -1 stands for the primary one.
/// </summary>
internal enum ItemIndex
{
}
