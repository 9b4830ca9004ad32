using System.Collections.Concurrent;
using System.Collections.Generic;

internal static class CounterExporter
{
	/// <summary>
	/// Clears target and writes a marker value of 1 before copying counters from source; each
	/// counter name is tried with three suffixes.
	/// </summary>
	public static void WriteCounters(CacheEntry target, CacheEntry source)
	{
		target.Clear();
		target.SetValue(StringResolver.ResolveString(-1973414247), 1);
		LookupCache cache = source.GetLookupCache();

		// Each suffix has its own write: add, merge or set. A key missing from the cache is
		// skipped, not written as zero.
		foreach (string name in GetIntCounterNames())
		{
			WriteAddValue(name, target, cache.IntValues);
			WriteMergeValue(name, target, cache.IntValues);
			WriteSetValue(name, target, cache.IntValues);
		}

		// Same three writes for counters held as long values.
		foreach (string name in GetLongCounterNames())
		{
			WriteAddValue(name, target, cache.LongValues);
			WriteMergeValue(name, target, cache.LongValues);
			WriteSetValue(name, target, cache.LongValues);
		}
	}

	private static void WriteAddValue(string name, CacheEntry target, ConcurrentDictionary<string, int> values)
	{
		string key = name + StringResolver.ResolveString(-1973414227);
		int value;
		if (TryGetCounter(key, values, out value))
		{
			target.AddValue(key, value);
		}
	}

	private static void WriteMergeValue(string name, CacheEntry target, ConcurrentDictionary<string, int> values)
	{
		string key = name + StringResolver.ResolveString(-1973414224);
		int value;
		if (TryGetCounter(key, values, out value))
		{
			target.MergeValue(key, value);
		}
	}

	private static void WriteSetValue(string name, CacheEntry target, ConcurrentDictionary<string, int> values)
	{
		string key = name + StringResolver.ResolveString(-1973414329);
		int value;
		if (TryGetCounter(key, values, out value))
		{
			target.SetValue(key, value);
		}
	}

	private static void WriteAddValue(string name, CacheEntry target, ConcurrentDictionary<string, long> values)
	{
		string key = name + StringResolver.ResolveString(-1973414227);
		long value;
		if (TryGetCounter(key, values, out value))
		{
			target.AddValue(key, value);
		}
	}

	private static void WriteMergeValue(string name, CacheEntry target, ConcurrentDictionary<string, long> values)
	{
		string key = name + StringResolver.ResolveString(-1973414224);
		long value;
		if (TryGetCounter(key, values, out value))
		{
			target.MergeValue(key, value);
		}
	}

	private static void WriteSetValue(string name, CacheEntry target, ConcurrentDictionary<string, long> values)
	{
		string key = name + StringResolver.ResolveString(-1973414329);
		long value;
		if (TryGetCounter(key, values, out value))
		{
			target.SetValue(key, value);
		}
	}

	/// <summary>
	/// Missing keys return false with value left at default(T).
	/// </summary>
	private static bool TryGetCounter<T>(string key, ConcurrentDictionary<string, T> values, out T value)
	{
		return values.TryGetValue(key, out value);
	}

	private static List<string> GetIntCounterNames()
	{
		return new List<string>
		{
			StringResolver.ResolveString(-1973414326),
			StringResolver.ResolveString(-1973414283),
			StringResolver.ResolveString(-1973414369)
		};
	}

	private static List<string> GetLongCounterNames()
	{
		return new List<string>
		{
			StringResolver.ResolveString(-1973414342)
		};
	}
}
