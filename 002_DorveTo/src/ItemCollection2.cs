using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Read-only view over a list that nothing here fills, so Count is zero and enumeration is empty.
/// </summary>
internal sealed class ItemCollection2 : IReadOnlyCollection<OperationHandler>, IEnumerable<OperationHandler>, IEnumerable
{
	private List<OperationHandler> _list = new List<OperationHandler>();

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public IEnumerator<OperationHandler> GetEnumerator()
	{
		return _list.GetEnumerator();
	}

	public int Count
	{
		get
		{
			return _list.Count;
		}
	}
}
