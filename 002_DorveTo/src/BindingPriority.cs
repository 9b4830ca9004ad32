/// <summary>
/// How a bound value that equals its default is handled when written and read.
/// </summary>
internal enum BindingPriority
{
}
