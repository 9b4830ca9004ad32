/*
 * Disposable cache keyed by CacheKey, with a declared capacity, lookup, insertion and Clear.
 */
using System;

internal interface ICache<T> : IDisposable
{
    int MaxNumberOfItems { get; }

    T GetCachedValue(CacheKey key);

    void AddCachedValue(CacheKey key, T value);

    void Clear();
}
