using System;

/// <summary>
/// A timed scope that can be tagged and disposed.
/// </summary>
internal sealed class ILogger3 : ProjectLock, IDisposable
{
	private readonly DateTime started;
	private readonly string name;
	private string tag = string.Empty;

	protected ILogger3(string name)
	{
		started = DateTime.Now;
		this.name = name;
	}

	/// <summary>
	/// Start and StartWithDefaults behave the same. Neither creates an ILogger3.
	/// </summary>
	public static ProjectLock Start(string name)
	{
		return CreateScope(name);
	}

	public static ProjectLock StartWithDefaults(string name)
	{
		return CreateScope(name);
	}

	public IDisposable WithTag(string tag)
	{
		this.tag = tag;
		return this;
	}

	public void Dispose()
	{
		if (!string.IsNullOrEmpty(tag))
		{
			StringResolver.ResolveString(-1973388477);
		}
	}

	/// <summary>
	/// The name is ignored. The returned scope's Dispose and WithTag do nothing.
	/// </summary>
	private static ProjectLock CreateScope(string name)
	{
		return new NullTimedScope();
	}

	/// <summary>
	/// A scope that does nothing.
	/// </summary>
	private sealed class NullTimedScope : ProjectLock, IDisposable
	{
		public void Dispose()
		{
		}

		public IDisposable WithTag(string tag)
		{
			return this;
		}
	}
}
