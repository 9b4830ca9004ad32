/// <summary>
/// Single parameterless Refresh action with no result.
/// </summary>
internal interface IRefreshable6
{
	void Refresh();
}
