/*
 * Caches the factory's result per key, so later lookups reuse it.
 */
using System;
using System.Collections.Concurrent;

internal sealed class
Memoizer<TKey, TValue>
{
  private readonly ConcurrentDictionary<TKey, TValue>
  cache;

  private readonly Func<TKey, TValue>
  factory;

  public
  Memoizer(
    Func<TKey, TValue> factory)
  {
    ArgumentGuard.NotNull(
      factory,
      StringResolver.ResolveString(-1973192206));

    this.factory =
    factory;

    cache =
    new ConcurrentDictionary<TKey, TValue>();
  }

  /// <summary>
  /// Under racing first calls the factory may run twice; one value is kept.
  /// </summary>
  public TValue
  GetValue(TKey key) =>
  cache.GetOrAdd(key, factory);
}
