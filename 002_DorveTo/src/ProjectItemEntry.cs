/// <summary>
/// Holder of a name, a NamedCount source and a path, all fixed by the constructor and exposed only
/// through getters.
/// </summary>
internal sealed class ProjectItemEntry
{
	private readonly string name;
	private readonly NamedCount source;
	private readonly string path;

	public ProjectItemEntry(string name, NamedCount source, string path)
	{
		this.name = name;
		this.source = source;
		this.path = path;
	}

	public string GetName()
	{
		return name;
	}

	public NamedCount GetSource()
	{
		return source;
	}

	public string GetPath()
	{
		return path;
	}
}
