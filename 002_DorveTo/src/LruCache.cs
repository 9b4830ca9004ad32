/*
 * Keeps up to a fixed number of values by CacheKey and evicts the least recently used one when a
 * new key is added at capacity. Each dictionary entry stores its value plus the keys of its
 * neighbours, so entries form a doubly linked list through keys. The head is the newest or most
 * recently read entry, and the tail is the oldest. Next points toward the head and Previous toward
 * the tail.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class LruCache<T> : ICache<T>, IDisposable
{
    private readonly int maxNumberOfItems;

    private IDictionary<CacheKey, ValueHolder2<T>> cache;

    private CacheKey? head;
    private CacheKey? tail;

    public LruCache(int maxNumItems)
    {
        this.maxNumberOfItems = maxNumItems;

        this.cache = new Dictionary<CacheKey, ValueHolder2<T>>();
    }

    int ICache<T>.MaxNumberOfItems => maxNumberOfItems;

    T ICache<T>.GetCachedValue(CacheKey key)
    {
        // A miss returns default(T), so a stored default value cannot be told apart from an absent
        // key.
        if (cache.ContainsKey(key))
        {
            var item = cache[key];

            MoveToHead(key);

            return item.Value;
        }

        return default;
    }

    void ICache<T>.AddCachedValue(CacheKey key, T val)
    {
        if (cache.Count == 0)
        {
            head = key;
            tail = key;

            cache.Add(key, new ValueHolder2<T>(val, null, null));

            return;
        }

        // With capacity 2 holding A (tail) and B (head), adding C evicts A, makes B the tail, then
        // links C after B.
        TrimCollection();

        var oldHead = head;
        head = key;

        // head is null here only when trimming just removed the sole entry (capacity 1), which
        // also cleared tail, so the new key becomes both ends.
        if (oldHead != null)
        {
            cache[oldHead.Value].Next = key;
        }
        else
        {
            tail = key;
        }

        // The key must not already be cached, because Dictionary.Add throws on a duplicate.
        cache.Add(key, new ValueHolder2<T>(val, null, oldHead));
    }

    void ICache<T>.Clear()
    {
        this.cache.Clear();

        this.head = null;
        this.tail = null;
    }

    void IDisposable.Dispose()
    {
        this.cache?.Clear();
        this.cache = null;

        head = null;
        tail = null;
    }

    private void MoveToHead(CacheKey key)
    {
        var item = this.cache[key];

        var next = item.Next;
        var prev = item.Previous;

        // An entry with no Next is already the head, so nothing moves.
        if (next != null)
        {
            var oldHead = this.head;

            this.head = key;

            item.Next = null;
            item.Previous = oldHead;

            this.cache[oldHead.Value].Next = key;

            UpdateLinks(next, prev);
        }
    }

    /// <summary>
    /// Joins two former neighbours; a null on either side means that end of the list now falls to
    /// the other key.
    /// </summary>
    private void UpdateLinks(CacheKey? next, CacheKey? prev)
    {
        if (next != null)
        {
            this.cache[next.Value].Previous = prev;
        }
        else
        {
            this.head = prev;
        }

        if (prev != null)
        {
            this.cache[prev.Value].Next = next;
        }
        else
        {
            this.tail = next;
        }
    }

    private void TrimCollection()
    {
        if (cache.Count >= maxNumberOfItems)
        {
            // Only reached with a non-empty cache, so tail has a value.
            var newTail = cache[tail.Value].Next;

            this.cache.Remove(tail.Value);

            UpdateLinks(newTail, null);
        }
    }
}
