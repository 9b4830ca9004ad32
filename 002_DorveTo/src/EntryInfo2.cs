/// <summary>
/// Record of an index, length, title and code, set once in the constructor through private setters
/// and afterwards only readable. Title and code start as empty strings, but a null argument
/// overwrites that default.
/// </summary>
internal sealed class EntryInfo2
{
	private int index;
	private int length;
	private string title = string.Empty;
	private string code = string.Empty;

	internal EntryInfo2(int index, int length, string title, string code)
	{
		SetIndex(index);
		SetLength(length);
		SetTitle(title);
		SetCode(code);
	}

	public int GetIndex()
	{
		return index;
	}

	private void SetIndex(int value)
	{
		index = value;
	}

	public int GetLength()
	{
		return length;
	}

	private void SetLength(int value)
	{
		length = value;
	}

	public string GetTitle()
	{
		return title;
	}

	private void SetTitle(string value)
	{
		title = value;
	}

	public string GetCode()
	{
		return code;
	}

	private void SetCode(string value)
	{
		code = value;
	}
}
