/*
 * Stores values under long keys in a list of slots, with a dictionary that maps each key to its
 * slot index. Removing a key sets its slot to default instead of shrinking the list, and a new key
 * reuses the first slot that holds null. This keeps slot indexes stable while keys are added and
 * removed. Enumeration walks the slots in index order and skips null ones.
 */
using System.Collections;
using System.Collections.Generic;

internal sealed class SlotMap<T> : IEnumerable<T>, IEnumerable
{
    /// <summary>
    /// Count reports the size of this dictionary, so it counts keys, not slots.
    /// </summary>
    private readonly Dictionary<long, int> slotByKey = new Dictionary<long, int>();
    private readonly List<T> slots = new List<T>();

    IEnumerator<T> IEnumerable<T>.GetEnumerator() => (IEnumerator<T>)new SlotEnumerator(this);

    IEnumerator IEnumerable.GetEnumerator() => (IEnumerator)new SlotEnumerator(this);

    public SlotEnumerator CreateEnumerator() => new SlotEnumerator(this);

    public T this[int index] => this.GetAt(index);

    /// <summary>
    /// Example: SetItem(10,a) and SetItem(20,b) fill slots 0 and 1. RemoveKey(10) leaves [null, b],
    /// and SetItem(30,c) then reuses slot 0. Setting an existing key overwrites its slot in place.
    /// </summary>
    public void SetItem(long key, T value)
    {
        if (!this.slotByKey.ContainsKey(key))
        {
            int slot = this.FindFreeSlot();
            this.slotByKey.Add(key, slot);
        }
        this.slots[this.slotByKey[key]] = value;
    }

    public void RemoveKey(long key)
    {
        this.TryRemoveKey(key);
    }

    public bool TryRemoveKey(long key)
    {
        if (!this.slotByKey.ContainsKey(key))
            return false;
        this.slots[this.slotByKey[key]] = default(T);
        this.slotByKey.Remove(key);
        return true;
    }

    /// <summary>
    /// The index is a slot position, not a key. An out-of-range index gives default, and so does a
    /// cleared slot.
    /// </summary>
    public T GetAt(int index)
    {
        if (index < 0 || index >= this.slots.Count)
            return default(T);
        return this.slots[index];
    }

    public bool TryGetAt(int index, out T value)
    {
        if (index < 0 || index >= this.slots.Count)
        {
            value = default(T);
            return false;
        }
        value = this.slots[index];
        return true;
    }

    public T Get(long key)
    {
        if (!this.slotByKey.ContainsKey(key))
            return default(T);
        return this.GetAt(this.slotByKey[key]);
    }

    public bool TryGet(long key, out T value)
    {
        if (!this.slotByKey.ContainsKey(key))
        {
            value = default(T);
            return false;
        }
        value = this.GetAt(this.slotByKey[key]);
        return true;
    }

    public int Count => this.slotByKey.Count;

    /// <summary>
    /// Scans from slot 0 for the first slot that holds null and appends a new slot when none is
    /// found; the list never shrinks.
    /// </summary>
    private int FindFreeSlot()
    {
        for (int i = 0; i < this.slots.Count; i++)
        {
            if ((object)this.slots[i] == null)
                return i;
        }
        this.slots.Add(default(T));
        return this.slots.Count - 1;
    }

    /// <summary>
    /// This struct enumerator holds a reference to the map and reads its slots live, so changes
    /// made during enumeration are seen, not detected.
    /// </summary>
    internal struct SlotEnumerator : IEnumerator<T>, System.IDisposable, IEnumerator
    {
        private int index;
        private SlotMap<T> map;
        private T current;

        internal SlotEnumerator(SlotMap<T> map)
        {
            this.map = map;
            this.index = -1;
            this.current = default(T);
            this.SetCurrent(default(T));
        }

        public T Current => this.current;

        private void SetCurrent(T value)
        {
            this.current = value;
        }

        object IEnumerator.Current => (object)this.Current;

        public void Dispose()
        {
        }

        /// <summary>
        /// Each call moves at least one slot and keeps going past null slots. Once the index passes
        /// the end it returns false, and Current keeps the last slot read, which may be a skipped
        /// null.
        /// </summary>
        public bool MoveNext()
        {
            do
            {
                this.index++;
                if (this.index < this.map.slots.Count)
                    this.SetCurrent(this.map.slots[this.index]);
            }
            while (this.index < this.map.slots.Count && (object)this.map.slots[this.index] == null);
            return this.index < this.map.slots.Count;
        }

        public void Reset()
        {
            this.index = -1;
            this.SetCurrent(default(T));
        }
    }
}
