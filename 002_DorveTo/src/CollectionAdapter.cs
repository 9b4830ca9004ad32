/*
 * Adapts either a non-generic IList or a generic ICollection<T0> so it can be used through both
 * kinds of collection interface. Only one of the two fields is set. Each member tries
 * genericCollection first and falls back to list. Members that take object check the value with
 * IsCompatibleObject before casting it to T0. The index-based IList members work only on the list
 * path and throw InvalidOperationException when a generic collection is wrapped, because
 * ICollection<T0> has no positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

internal sealed class CollectionAdapter<T0> : ICollection<T0>, IEnumerable<T0>, IEnumerable, IItemCollection4, IList, ICollection
{
    /// <summary>
    /// Set only when the wrapped object is not an ICollection&lt;T0&gt;; null otherwise.
    /// </summary>
    private readonly IList list;
    private readonly ICollection<T0> genericCollection;
    /// <summary>
    /// Created on first use by ICollection.SyncRoot and stays null until then.
    /// </summary>
    private object syncRoot;

    public CollectionAdapter(IList list)
    {
        ICollection<T0> collection;

        ArgumentGuard.NotNull(list, "list");

        // An IList that also implements ICollection<T0> is stored only in genericCollection, so
        // every member takes the typed path and list stays null.
        if ((collection = list as ICollection<T0>) != null)
        {
            this.genericCollection = collection;

            return;
        }

        this.list = list;
    }

    public CollectionAdapter(ICollection<T0> list)
    {
        ArgumentGuard.NotNull(list, "list");
        this.genericCollection = list;
    }

    public void Add(T0 value)
    {
        if (this.genericCollection != null)
        {
            this.genericCollection.Add(value);

            return;
        }

        this.list.Add((object)value);
    }

    public void Clear()
    {
        if (this.genericCollection != null)
        {
            this.genericCollection.Clear();

            return;
        }

        this.list.Clear();
    }

    public bool Contains(T0 value)
    {
        if (this.genericCollection != null)
            return this.genericCollection.Contains(value);

        return this.list.Contains((object)value);
    }

    public void CopyTo(T0[] array, int index)
    {
        if (this.genericCollection != null)
        {
            this.genericCollection.CopyTo(array, index);

            return;
        }

        this.list.CopyTo((Array)array, index);
    }

    public int Count
    {
        get
        {
            if (this.genericCollection != null)
                return this.genericCollection.Count;

            return this.list.Count;
        }
    }

    public bool IsReadOnly
    {
        get
        {
            if (this.genericCollection != null)
                return this.genericCollection.IsReadOnly;

            return this.list.IsReadOnly;
        }
    }

    public bool Remove(T0 value)
    {
        if (this.genericCollection != null)
            return this.genericCollection.Remove(value);

        // IList.Remove returns nothing, so Contains is checked first to give the result: for a
        // list holding 5 once, Remove(5) returns true and a second call returns false.
        bool contains = this.list.Contains((object)value);

        if (contains)
            this.list.Remove((object)value);

        return contains;
    }

    public IEnumerator<T0> GetEnumerator()
    {
        // Cast<T0> converts elements lazily, so an element that is not a T0 raises
        // InvalidCastException only when the enumeration reaches it.
        return (this.genericCollection ?? this.list.Cast<T0>()).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        IEnumerable enumerable;

        // Yields the elements as stored, with no cast to T0.
        return ((enumerable = this.genericCollection) ?? this.list).GetEnumerator();
    }

    int IList.Add(object value)
    {
        CollectionAdapter<T0>.VerifyValueType(value);
        this.Add((T0)value);

        // The returned index assumes Add appended the item at the end: with 3 items before the
        // call, it returns 3.
        return this.Count - 1;
    }

    bool IList.Contains(object value)
    {
        if (CollectionAdapter<T0>.IsCompatibleObject(value))
            return this.Contains((T0)value);

        return false;
    }

    int IList.IndexOf(object value)
    {
        // ICollection<T0> has no positions, so this member and the other index-based ones need the
        // list path.
        if (this.genericCollection != null)
            throw new InvalidOperationException("Cannot call IndexOf on a ReadOnly collection");

        if (CollectionAdapter<T0>.IsCompatibleObject(value))
            return this.list.IndexOf((T0)value);

        return -1;
    }

    void IList.RemoveAt(int index)
    {
        if (this.genericCollection != null)
            throw new InvalidOperationException("Cannot call RemoveAt on a ReadOnly collection");

        this.list.RemoveAt(index);
    }

    void IList.Insert(int index, object value)
    {
        if (this.genericCollection != null)
            throw new InvalidOperationException("Cannot call Insert on a ReadOnly collection");

        CollectionAdapter<T0>.VerifyValueType(value);
        this.list.Insert(index, (T0)value);
    }

    bool IList.IsFixedSize
    {
        get
        {
            // With a generic collection, fixed size is reported from IsReadOnly.
            if (this.genericCollection != null)
                return this.genericCollection.IsReadOnly;

            return this.list.IsFixedSize;
        }
    }

    void IList.Remove(object value)
    {
        if (CollectionAdapter<T0>.IsCompatibleObject(value))
            this.Remove((T0)value);
    }

    object IList.this[int index]
    {
        get
        {
            if (this.genericCollection != null)
                throw new InvalidOperationException("Cannot call set on a ReadOnly collection");

            return this.list[index];
        }

        set
        {
            if (this.genericCollection != null)
                throw new InvalidOperationException("Cannot call set on a ReadOnly collection");

            CollectionAdapter<T0>.VerifyValueType(value);
            this.list[index] = (T0)value;
        }
    }

    void ICollection.CopyTo(Array array, int index)
    {
        // The cast needs a T0[]; an Array of any other element type raises InvalidCastException
        // before anything is copied.
        this.CopyTo((T0[])array, index);
    }

    bool ICollection.IsSynchronized
    {
        get { return false; }
    }

    object ICollection.SyncRoot
    {
        get
        {
            if (this.syncRoot == null)
            {
                // CompareExchange stores the new object only if the field is still null, so racing
                // threads all return the same instance and any extra objects are dropped.
                System.Threading.Interlocked.CompareExchange(ref this.syncRoot, new object(), null);
            }

            return this.syncRoot;
        }
    }

    private static void VerifyValueType(object value)
    {
        if (CollectionAdapter<T0>.IsCompatibleObject(value))
            return;

        throw new ArgumentException(MessageFormatter.FormatWith(StringResolver.ResolveString(-1973193634), CultureInfo.InvariantCulture, value, typeof(T0)),
            "value");
    }

    private static bool IsCompatibleObject(object value)
    {
        // For T0 = int?, a null value fails this test but passes the next one; for T0 = int, null
        // fails both and is rejected.
        if (value is T0)
            return true;

        // Null counts as compatible when T0 is no value type, or is Nullable<>.
        if (value == null && (!ReflectionExtensions.IsValueTypeKind(typeof(T0)) || JsonTypeHelper.IsNullableType(typeof(T0))))
            return true;

        return false;
    }

    public object GetCurrentItem()
    {
        return genericCollection ?? (object)list;
    }
}
