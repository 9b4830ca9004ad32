/// <summary>
/// Resolves each name lookup by returning a new NativeRecordReader for that name.
/// </summary>
internal sealed class TextValueFactory : IItemLookup2
{
	IDataReader IItemLookup2.FindByName(string name)
	{
		return new NativeRecordReader(name);
	}
}
