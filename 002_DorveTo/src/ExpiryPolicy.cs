using System;
using System.Collections.Generic;

/// <summary>
/// Keeps pending sessions and hands them out once they are claimed, dropping those that expire.
/// </summary>
internal sealed class ExpiryPolicy : IDocumentSource
{
	private readonly Dictionary<string, TimestampedHolder> sessions;
	private readonly IStepRunner2 stepRunner;
	private readonly int expiryMilliseconds;
	private readonly object syncRoot = new object();

	public ExpiryPolicy(int expiryMilliseconds, IStepRunner2 stepRunner)
	{
		sessions = new Dictionary<string, TimestampedHolder>();
		this.expiryMilliseconds = expiryMilliseconds;
		this.stepRunner = stepRunner;
	}

	public NamedCount GetDocument()
	{
		string id = GuidFactory.awor();
		SettingsStore settings = new SettingsStore(default(AppSettings), stepRunner);
		settings.SetValue(StringResolver.ResolveString(-1973417929), GuidFactory.awor());
		settings.SetValue(StringResolver.ResolveString(-1973417530), id);
		// The lock stops a sweep in GetDocumentItems from enumerating the dictionary while a new
		// session is added.
		lock (syncRoot)
		{
			sessions[id] = new TimestampedHolder(settings);
		}
		return new NamedCount(id, 0);
	}

	public IEnumerable<IKeyValueStore> GetDocumentItems()
	{
		lock (syncRoot)
		{
			List<IKeyValueStore> claimed = new List<IKeyValueStore>();
			List<string> toRemove = new List<string>();
			foreach (KeyValuePair<string, TimestampedHolder> entry in sessions)
			{
				TimestampedHolder holder = entry.Value;
				// A claimed session is handed out and removed even when it is past its expiry
				// time. Expiry only drops sessions that were never claimed.
				if (holder.IsBusy())
				{
					claimed.Add(holder.Handle());
					toRemove.Add(entry.Key);
				}
				else if ((DateTime.UtcNow - holder.CreatedUtc()).TotalMilliseconds > expiryMilliseconds)
				{
					toRemove.Add(entry.Key);
				}
			}
			// Keys are removed after the loop because a Dictionary cannot change while it is being
			// enumerated.
			foreach (string key in toRemove)
			{
				sessions.Remove(key);
			}
			return claimed;
		}
	}

	/// <summary>
	/// Closing runs a sweep and discards the claimed sessions it returns.
	/// </summary>
	public void CloseDocument()
	{
		GetDocumentItems();
	}

	public void OpenDocumentByName(string name)
	{
		lock (syncRoot)
		{
			// Null or empty names and unknown ids are ignored, so claiming a removed session does
			// nothing.
			if (string.IsNullOrEmpty(name))
			{
				return;
			}
			TimestampedHolder holder;
			if (sessions.TryGetValue(name, out holder))
			{
				holder.SetBusy(true);
			}
		}
	}
}
