/// <summary>
/// Reports whether a single boolean flag is currently set.
/// </summary>
internal interface IFlagProvider
{
	bool IsFlagSet();
}
