/// <summary>
/// Immutable descriptive data about a file.
/// </summary>
internal sealed class HeldValue
{
	/// <summary>
	/// All fields are readonly and set only by the constructor, so an instance never changes after
	/// creation.
	/// </summary>
	private readonly string fileName;
	private readonly string folder;
	private readonly string contentType;
	private readonly string mimeType;
	private readonly string title;
	private readonly string author;
	private readonly string language;
	private readonly string category;
	private readonly double score;
	private readonly string note;

	/// <summary>
	/// No argument is checked. Null strings and any double score, including NaN, are stored and
	/// returned as given.
	/// </summary>
	public HeldValue(string fileName, string folder, string contentType, string mimeType, string title, string author, string language, string category, double score, string note)
	{
		this.fileName = fileName;
		this.folder = folder;
		this.contentType = contentType;
		this.mimeType = mimeType;
		this.title = title;
		this.author = author;
		this.language = language;
		this.category = category;
		this.score = score;
		this.note = note;
	}

	public string GetFileName()
	{
		return fileName;
	}

	public string GetFolder()
	{
		return folder;
	}

	public string GetContentType()
	{
		return contentType;
	}

	public string GetMimeType()
	{
		return mimeType;
	}

	public string GetTitle()
	{
		return title;
	}

	public string GetAuthor()
	{
		return author;
	}

	public string GetLanguage()
	{
		return language;
	}

	public string GetCategory()
	{
		return category;
	}

	public double GetScore()
	{
		return score;
	}

	public string GetNote()
	{
		return note;
	}
}
