/// <summary>
/// Index arithmetic on closed (circular) lists: an index past either end comes round to the other.
/// </summary>
internal static class IndexWrap
{
	/// <summary>
	/// The index taken round a list of count items, from 0 to count - 1; -1 gives count - 1 and
	/// count gives 0.
	/// </summary>
	public static int Wrap(int index, int count)
	{
		int wrapped = index % count;
		return wrapped < 0 ? wrapped + count : wrapped;
	}
}
