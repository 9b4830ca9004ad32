/*
 * Keeps typed settings values (strings, ints, longs and flags) in the four dictionaries of a
 * LookupCache under normalized keys, and every write runs under one lock. The plain setters only
 * create a key that no dictionary holds yet. SetCounter only overwrites an int that already
 * exists. The increment and min/max methods accept either an existing key of their own type or a
 * key that is unused everywhere. A failed check is not thrown; it goes to Log, which sends it to
 * the step runner at a level chosen from the settings at construction.
 */
using System.Collections.Concurrent;
using System.Globalization;

internal class SettingsStore : IKeyValueStore
{
    /// <summary>
    /// GetBackingStore returns this same reference, so a caller can reach these dictionaries
    /// without taking syncRoot.
    /// </summary>
    private readonly LookupCache cache;
    /// <summary>
    /// Set once by InitializeLogLevel in the constructor, and used by every Log call.
    /// </summary>
    private LogLevel2 logLevel;
    private int version;
    private readonly IStepRunner2 stepRunner;
    /// <summary>
    /// Guards the cache writes and the version counter. Log is only called while this lock is held,
    /// so the lock order is syncRoot and then logLock.
    /// </summary>
    private readonly object syncRoot = new object();
    private readonly object logLock = new object();

    public SettingsStore(AppSettings settings, IStepRunner2 runner)
    {
        stepRunner = runner;
        cache = new LookupCache(settings);
        InitializeLogLevel(settings);
        version = 1;
    }

    public void SetValue(string key, string value)
    {
        lock (syncRoot)
        {
            string error;
            // Rejects a key that is invalid or present in any of the four dictionaries, so an
            // existing key is never overwritten here. For example, after SetValue("a", "x"), both
            // SetValue("a", "y") and SetValue("a", 5) are logged and ignored.
            if (!ValidateNewKey(key, cache, out error))
            {
                Log(error);
                return;
            }
            // The write and the unused check both use the normalized key.
            cache.StringValues[KeyHelper.NormalizeKey(key, out error)] = value;
        }
    }

    public void SetValue(string key, int value)
    {
        lock (syncRoot)
        {
            string error;
            if (!ValidateNewKey(key, cache, out error))
            {
                Log(error);
                return;
            }
            cache.IntValues[KeyHelper.NormalizeKey(key, out error)] = value;
        }
    }

    public void SetValue(string key, long value)
    {
        lock (syncRoot)
        {
            string error;
            if (!ValidateNewKey(key, cache, out error))
            {
                Log(error);
                return;
            }
            cache.LongValues[KeyHelper.NormalizeKey(key, out error)] = value;
        }
    }

    public void SetBool(string key, bool value)
    {
        lock (syncRoot)
        {
            string error;
            if (!ValidateNewKey(key, cache, out error))
            {
                Log(error);
                return;
            }
            cache.FlagValues[KeyHelper.NormalizeKey(key, out error)] = value;
        }
    }

    /// <summary>
    /// Returns the live cache instance itself, not a snapshot.
    /// </summary>
    public LookupCache GetBackingStore()
    {
        return cache;
    }

    public void SetCounter(string key, int value)
    {
        lock (syncRoot)
        {
            string error;
            // Unlike SetValue(int), this only overwrites an int key that already exists and never
            // creates one.
            if (!ValidateExistingKey(cache.IntValues, key, out error))
            {
                Log(error);
                return;
            }
            cache.IntValues[KeyHelper.NormalizeKey(key, out error)] = value;
        }
    }

    public void IncrementInt(string key, int amount)
    {
        lock (syncRoot)
        {
            string error;
            // Passes if the key already holds an int, or if no dictionary holds it; a key stored
            // as a string, long or flag fails both checks. The logged text is the resolved message
            // plus the raw key, not the validation error.
            if (!ValidateExistingKey(cache.IntValues, key, out error) && !ValidateNewKey(key, cache, out error))
            {
                Log(StringResolver.ResolveString(-1973418799) + key);
                return;
            }
            string normalizedKey = KeyHelper.NormalizeKey(key, out error);
            // A new key starts from the amount itself. For example, IncrementInt("n", 3) on an
            // unused key stores 3, and a second call makes it 6.
            if (cache.IntValues.ContainsKey(normalizedKey))
            {
                cache.IntValues[normalizedKey] += amount;
                return;
            }
            cache.IntValues[normalizedKey] = amount;
        }
    }

    public void SetMinimumInt(string key, int value)
    {
        lock (syncRoot)
        {
            string error;
            bool exists = ValidateExistingKey(cache.IntValues, key, out error);
            if (!exists && !ValidateNewKey(key, cache, out error))
            {
                Log(StringResolver.ResolveString(-1973418873) + key);
                return;
            }
            // Because && binds tighter than ||, a new key is always written, and an existing value
            // is replaced only when it is smaller. With a stored 5, value 8 stores 8 and value 3
            // leaves 5.
            if (exists && cache.IntValues[KeyHelper.NormalizeKey(key, out error)] < value || !exists)
            {
                cache.IntValues[KeyHelper.NormalizeKey(key, out error)] = value;
            }
        }
    }

    public void SetMaximumInt(string key, int value)
    {
        lock (syncRoot)
        {
            string error;
            bool exists = ValidateExistingKey(cache.IntValues, key, out error);
            if (!exists && !ValidateNewKey(key, cache, out error))
            {
                Log(StringResolver.ResolveString(-1973418835) + key);
                return;
            }
            // Mirror of SetMinimumInt: an existing value is replaced only when it is larger. With
            // a stored 5, value 3 stores 3 and value 8 leaves 5.
            if (exists && cache.IntValues[KeyHelper.NormalizeKey(key, out error)] > value || !exists)
            {
                cache.IntValues[KeyHelper.NormalizeKey(key, out error)] = value;
            }
        }
    }

    public void IncrementLong(string key, long amount)
    {
        lock (syncRoot)
        {
            string error;
            // Works like IncrementInt but on LongValues; a key held only as an int counts as used,
            // so it is rejected here.
            if (!ValidateExistingKey(cache.LongValues, key, out error) && !ValidateNewKey(key, cache, out error))
            {
                Log(StringResolver.ResolveString(-1973418799) + key);
                return;
            }
            string normalizedKey = KeyHelper.NormalizeKey(key, out error);
            if (cache.LongValues.ContainsKey(normalizedKey))
            {
                cache.LongValues[normalizedKey] += amount;
                return;
            }
            cache.LongValues[normalizedKey] = amount;
        }
    }

    public void SetMinimumLong(string key, long value)
    {
        lock (syncRoot)
        {
            string error;
            bool exists = ValidateExistingKey(cache.LongValues, key, out error);
            if (!exists && !ValidateNewKey(key, cache, out error))
            {
                Log(StringResolver.ResolveString(-1973418873) + key);
                return;
            }
            // Same rule as SetMinimumInt: a new key is written, and a stored long is replaced only
            // by a larger value.
            if (exists && cache.LongValues[KeyHelper.NormalizeKey(key, out error)] < value || !exists)
            {
                cache.LongValues[KeyHelper.NormalizeKey(key, out error)] = value;
            }
        }
    }

    public void SetMaximumLong(string key, long value)
    {
        lock (syncRoot)
        {
            string error;
            bool exists = ValidateExistingKey(cache.LongValues, key, out error);
            if (!exists && !ValidateNewKey(key, cache, out error))
            {
                Log(StringResolver.ResolveString(-1973418835) + key);
                return;
            }
            // Same rule as SetMaximumInt: a new key is written, and a stored long is replaced only
            // by a smaller value.
            if (exists && cache.LongValues[KeyHelper.NormalizeKey(key, out error)] > value || !exists)
            {
                cache.LongValues[KeyHelper.NormalizeKey(key, out error)] = value;
            }
        }
    }

    /// <summary>
    /// The counter starts at 1 in the constructor and changes only through this method; no setter
    /// touches it.
    /// </summary>
    public void IncrementVersion()
    {
        lock (syncRoot)
        {
            version++;
        }
    }

    public int GetVersion()
    {
        lock (syncRoot)
        {
            return version;
        }
    }

    private void Log(string message)
    {
        // With no step runner the message is dropped, and the failed write is still skipped
        // silently.
        if (stepRunner != null)
        {
            lock (logLock)
            {
                stepRunner.RunStep(message, logLevel, LogCategory.General);
            }
        }
    }

    /// <summary>
    /// Looks only in the given dictionary, so a key held under another type counts as missing. The
    /// error comes from KeyHelper for an invalid key, or is a formatted message containing the raw
    /// key.
    /// </summary>
    private bool ValidateExistingKey<T>(ConcurrentDictionary<string, T> values, string key, out string error)
    {
        error = string.Empty;
        if (!KeyHelper.IsValidKey(key, out error))
        {
            return false;
        }
        if (!values.ContainsKey(KeyHelper.NormalizeKey(key, out error)))
        {
            error = string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973418925), key);
            return false;
        }
        return true;
    }

    private bool ValidateNewKey(string key, LookupCache lookupCache, out string error)
    {
        error = string.Empty;
        if (!KeyHelper.IsValidKey(key, out error))
        {
            return false;
        }
        if (!IsKeyUnused(key, lookupCache))
        {
            error = string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973418997), key);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Checks the normalized form of the key, as the writes store it.
    /// </summary>
    private bool IsKeyUnused(string key, LookupCache lookupCache)
    {
        string error;
        key = KeyHelper.NormalizeKey(key, out error);
        // All four dictionaries are checked, so a normalized name can belong to only one value
        // type.
        if (lookupCache.FlagValues.ContainsKey(key) || lookupCache.StringValues.ContainsKey(key))
        {
            return false;
        }
        return !lookupCache.IntValues.ContainsKey(key) && !lookupCache.LongValues.ContainsKey(key);
    }

    private void InitializeLogLevel(AppSettings settings)
    {
        lock (logLock)
        {
            // Development maps to Debug and Testing to Info; any other settings value falls
            // through to Warning.
            switch (settings)
            {
                case AppSettings.Development:
                    logLevel = LogLevel2.Debug;
                    return;
                case AppSettings.Testing:
                    logLevel = LogLevel2.Info;
                    return;
            }
            logLevel = LogLevel2.Warning;
        }
    }
}
