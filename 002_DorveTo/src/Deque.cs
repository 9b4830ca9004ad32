using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A double-ended queue on a ring buffer: items are added and removed at either end, and read by
/// position from the front.
/// </summary>
internal sealed class Deque<T> : IEnumerable<T>
{
    private T[] items;
    private int head;
    private int count;

    public Deque(int capacity)
    {
        items = new T[Math.Max(1, capacity)];
    }

    public int Count => count;

    /// <summary>The item at the position counted from the front; throws outside 0..Count-1.</summary>
    public T this[int index]
    {
        get
        {
            if (index < 0 || index >= count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            return items[(head + index) % items.Length];
        }
    }

    public void AddFirst(T item)
    {
        Grow();
        head = (head - 1 + items.Length) % items.Length;
        items[head] = item;
        count++;
    }

    public void AddLast(T item)
    {
        Grow();
        items[(head + count) % items.Length] = item;
        count++;
    }

    /// <summary>Throws InvalidOperationException when empty.</summary>
    public T PeekFirst()
    {
        ThrowIfEmpty();
        return items[head];
    }

    /// <summary>Throws InvalidOperationException when empty.</summary>
    public T PeekLast()
    {
        ThrowIfEmpty();
        return items[(head + count - 1) % items.Length];
    }

    public T RemoveFirst()
    {
        T item = PeekFirst();
        items[head] = default(T);
        head = (head + 1) % items.Length;
        count--;
        return item;
    }

    public T RemoveLast()
    {
        T item = PeekLast();
        items[(head + count - 1) % items.Length] = default(T);
        count--;
        return item;
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < count; i++)
        {
            yield return items[(head + i) % items.Length];
        }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    private void ThrowIfEmpty()
    {
        if (count == 0)
        {
            throw new InvalidOperationException("The deque is empty.");
        }
    }

    private void Grow()
    {
        if (count < items.Length)
        {
            return;
        }
        var larger = new T[items.Length * 2];
        for (int i = 0; i < count; i++)
        {
            larger[i] = items[(head + i) % items.Length];
        }
        items = larger;
        head = 0;
    }
}
