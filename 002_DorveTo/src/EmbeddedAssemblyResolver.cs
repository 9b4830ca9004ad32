/*
 * Answers AppDomain resource-resolve requests raised by its own assembly by looking the requested
 * name up in a table that is built once, on first use. RegisterResourceResolver must run before
 * any request is handled. The table comes from a resolved string made of colon-separated groups,
 * each a resource name followed by pipe-separated keys that all share one EmbeddedAssemblyEntry.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

internal static partial class EmbeddedAssemblyResolver
{
  private static readonly Assembly OwnAssembly;
  private static volatile Dictionary<string, EmbeddedAssemblyEntry> entries;

  /// <summary>
  /// Per-thread guard: a request raised while this thread is inside Resolve returns null instead of
  /// recursing, and the finally block clears it even when the lookup throws.
  /// </summary>
  [ThreadStatic]
  private static bool resolving;

  static EmbeddedAssemblyResolver()
  {
    OwnAssembly = typeof(EmbeddedAssemblyResolver).Assembly;
  }

  internal static void RegisterResourceResolver()
  {
    AppDomain.CurrentDomain.ResourceResolve += OnResourceResolve;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private static Assembly OnResourceResolve(object sender, ResolveEventArgs args)
  {
    if (!ReferenceEquals(args.RequestingAssembly, OwnAssembly))
    {
      return null;
    }

    if (resolving)
    {
      return null;
    }

    return Resolve(args.Name);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private static Assembly Resolve(string name)
  {
    resolving = true;
    try
    {
      EnsureEntries();
      EmbeddedAssemblyEntry entry;
      if (!entries.TryGetValue(name, out entry))
      {
        return null;
      }

      return entry.bgtz();
    }
    finally
    {
      resolving = false;
    }
  }

  private static void EnsureEntries()
  {
    if (entries != null)
    {
      return;
    }

    // Double-checked locking: entries is volatile and is assigned only after the map is complete,
    // so no reader sees a partial table.
    lock (OwnAssembly)
    {
      if (entries != null)
      {
        return;
      }

      string table = StringResolver.ResolveString(-1973097443);
      string[] groups = table.Split(':');
      var map = new Dictionary<string, EmbeddedAssemblyEntry>(67, StringComparer.Ordinal);
      foreach (string group in groups)
      {
        string[] parts = group.Split('|');
        var entry = new EmbeddedAssemblyEntry(parts[0]);
        for (int i = 1; i < parts.Length; i++)
        {
          // Keys are compared ordinally, and a key repeated anywhere in the table makes Add throw,
          // so the table never loads.
          map.Add(parts[i], entry);
        }
      }

      entries = map;
    }
  }

  private sealed partial class EmbeddedAssemblyEntry
  {
    private readonly string resourceName;
    private volatile Assembly assembly;

    internal EmbeddedAssemblyEntry(string resourceName)
    {
      this.resourceName = resourceName;
    }

    private static Assembly LoadAssembly(string name)
    {
      Assembly found = AssemblyFinder.znk(name);
      if (found != null)
      {
        return found;
      }

      return Assembly.Load(name);
    }
  }
}
