/// <summary>
/// A title with a subtitle.
/// </summary>
internal sealed class LabelPair
{
	/// <summary>
	/// Both values stay null until set.
	/// </summary>
	private string title;
	private string subtitle;

	public string GetTitle()
	{
		return title;
	}

	public void SetTitle(string value)
	{
		title = value;
	}

	public string GetSubtitle()
	{
		return subtitle;
	}

	public void SetSubtitle(string value)
	{
		subtitle = value;
	}
}
