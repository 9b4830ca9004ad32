/*
 * Provides a hash set for concurrent use, built from chained buckets guarded by an array of lock
 * stripes. Buckets, locks and per-stripe counts live together in one Tables object that is
 * replaced whole on growth or Clear. Every operation therefore snapshots it first. Add and remove
 * lock only the stripe owning the bucket and retry if the table was swapped before the lock was
 * taken. Contains and enumeration read bucket heads with volatile reads and take no lock. Count,
 * IsEmpty, Clear and CopyTo take every lock, always starting with lock 0, which is also the first
 * lock GrowTable takes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

internal sealed partial class ConcurrentSet<T0> : IReadOnlyCollection<T0>, IEnumerable<T0>, System.Collections.IEnumerable, ICollection<T0>
{
    private readonly IEqualityComparer<T0> comparer;

    /// <summary>
    /// When true, GrowTable doubles the lock array, up to 1024 stripes. Only the comparer-only
    /// constructor passes true.
    /// </summary>
    private readonly bool isLocking;

    /// <summary>
    /// Per-stripe item limit; an add that pushes its stripe's count above it triggers GrowTable.
    /// With 31 buckets and 4 stripes this is 31/4 = 7.
    /// </summary>
    private int resizeThreshold;

    /// <summary>
    /// Volatile so lock-free readers see a fully built Tables object after a swap.
    /// </summary>
    private volatile ConcurrentSet<T0>.Tables array;
    public ConcurrentSet(IEnumerable<T0> enumerable, IEqualityComparer<T0> comparer) : this(comparer)
    {
        if (enumerable == null)
            throw new ArgumentNullException(StringResolver.ResolveString(-1973357007));
        // Init adds without locking because the instance has not been handed to any other thread
        // yet.
        Init(enumerable);
    }

    /// <summary>
    /// Passes false for isLocking, so the stripe count given here stays fixed as the table grows.
    /// </summary>
    public ConcurrentSet(int numStripes, IEnumerable<T0> enumerable, IEqualityComparer<T0> comparer) : this(numStripes, 31, false, comparer)
    {
        if (enumerable == null)
            throw new ArgumentNullException(StringResolver.ResolveString(-1973356604));
        Init(enumerable);
    }

    /// <summary>
    /// One lock stripe per processor and 31 buckets; the lock array grows with the table.
    /// </summary>
    public ConcurrentSet(IEqualityComparer<T0> comparer) : this(Environment.ProcessorCount, 31, true, comparer)
    {
    }

    private ConcurrentSet(int numStripes, int capacity, bool isLocking, IEqualityComparer<T0> comparer)
    {
        if (numStripes < 1)
            throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973356597));
        if (capacity < 0)
            throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973356578));
        // Every stripe owns at least one bucket. For example, 64 stripes with capacity 31 give 64
        // buckets.
        if (capacity < numStripes)
            capacity = numStripes;
        object[] locks = new object[numStripes];
        for (int i = 0; i < locks.Length; i++)
            locks[i] = new object();
        int[] counts = new int[locks.Length];
        ConcurrentSet<T0>.Node[] buckets = new ConcurrentSet<T0>.Node[capacity];
        array = new ConcurrentSet<T0>.Tables(buckets, locks, counts);
        this.isLocking = isLocking;
        // Integer division, for example 31 buckets over 8 stripes gives 3.
        resizeThreshold = (buckets.Length / locks.Length);
        if (comparer == null)
            comparer = EqualityComparer<T0>.Default;
        this.comparer = comparer;
    }

    public int Count
    {
        get
        {
            int num1 = 0;
            int locksAcquired = 0;
            try
            {
                // Holding every stripe makes the sum a consistent snapshot; writers block until
                // the locks are released.
                AcquireAllLocks(ref locksAcquired);
                int index = 0;
                do
                {
                    // A do-while is safe here because the constructor requires at least one
                    // stripe, so counts is never empty.
                    num1 += array.counts[index];
                    ++index;
                }
                while (index < array.counts.Length);
            }
            finally
            {
                ReleaseLocks(0, locksAcquired);
            }
            return num1;
        }
    }

    public bool IsEmpty()
    {
        int locksAcquired = 0;
        try
        {
            // The early return inside the loop still passes through finally, so all taken locks
            // are released.
            AcquireAllLocks(ref locksAcquired);
            int index = 0;
            while (index < array.counts.Length)
            {
                if (array.counts[index] != 0)
                    return false;
                ++index;
            }
        }
        finally
        {
            ReleaseLocks(0, locksAcquired);
        }
        return true;
    }

    public bool TryAdd(T0 value)
    {
        return TryAddInternal(value, this.comparer.GetHashCode(value), true);
    }

    public void Clear()
    {
        int locksAcquired = 0;
        try
        {
            AcquireAllLocks(ref locksAcquired);
            // Resets to 31 buckets but keeps the current, possibly grown, lock array; only the
            // counts are reset.
            this.array = new ConcurrentSet<T0>.Tables(new ConcurrentSet<T0>.Node[31], this.array.locks, new int[this.array.counts.Length]);
            // Math.Max keeps the threshold at least 1 when stripes outnumber buckets, for example
            // 64 locks over 31 buckets gives 0, raised to 1.
            this.resizeThreshold = Math.Max(1, this.array.buckets.Length / this.array.locks.Length);
        }
        finally
        {
            this.ReleaseLocks(0, locksAcquired);
        }
    }

    public bool Contains(T0 item)
    {
        int hashCode = this.comparer.GetHashCode(item);
        // Works on one snapshot with no lock, so an add or remove running at the same moment may
        // or may not be observed.
        ConcurrentSet<T0>.Tables array = this.array;
        int index = ConcurrentSet<T0>.GetBucket(hashCode, array.buckets.Length);
        for (ConcurrentSet<T0>.Node node = Volatile.Read<ConcurrentSet<T0>.Node>(ref array.buckets[index]); node != null; node = node.Next)
        {
            if (hashCode == node.Hashcode && this.comparer.Equals(node.Item, item))
                return true;
        }
        return false;
    }

    public bool TryRemove(T0 item)
    {
        int hashCode = this.comparer.GetHashCode(item);
        while (true)
        {
            ConcurrentSet<T0>.Tables array = this.array;
            int index1;
            int index2;
            ConcurrentSet<T0>.GetBucketAndLock(hashCode, out index1, out index2, array.buckets.Length, array.locks.Length);
            lock (array.locks[index2])
            {
                // If a resize or Clear replaced the table between the snapshot and the lock, the
                // bucket and lock indexes are stale. The loop retries against the new table.
                if (array != this.array)
                    continue;
                ConcurrentSet<T0>.Node node1 = null;
                for (ConcurrentSet<T0>.Node node2 = array.buckets[index1]; node2 != null; node2 = node2.Next)
                {
                    if (hashCode == node2.Hashcode && this.comparer.Equals(node2.Item, item))
                    {
                        ConcurrentSet<T0>.Node next = node2.Next;
                        if (node1 == null)
                            Volatile.Write<ConcurrentSet<T0>.Node>(ref array.buckets[index1], next);
                        else
                            node1.Next = next;
                        // Counts are kept per stripe, and the lock for this stripe is held, so the
                        // decrement does not race.
                        --array.counts[index2];
                        return true;
                    }
                    node1 = node2;
                }
            }
            break;
        }
        return false;
    }

    /// <summary>
    /// Duplicates in the input are skipped silently because TryAddInternal returns false for them.
    /// A zero threshold afterwards is replaced by buckets per stripe.
    /// </summary>
    private void Init(IEnumerable<T0> items)
    {
        T0 obj = default;
        foreach (T0 obj1 in items)
        {
            obj = obj1;
            this.TryAddInternal(obj, this.comparer.GetHashCode(obj), false);
        }
        if (this.resizeThreshold == 0)
            this.resizeThreshold = this.array.buckets.Length / this.array.locks.Length;
    }

    /// <summary>
    /// Snapshots the table, maps the hash to a bucket and stripe, locks the stripe (unless called
    /// from Init), and checks the table was not swapped. It then scans the chain for an equal item.
    /// A new node is prepended to the chain, and the stripe count is incremented. Growth runs only
    /// after the stripe lock is released, so GrowTable can take lock 0 first without already
    /// holding another lock.
    /// </summary>
    private bool TryAddInternal(T0 key, int hashcode, bool acquireLock)
    {
        ConcurrentSet<T0>.Tables array;
        int bucketNumber;
        int lockNumber;
        bool flag;
        while (true)
        {
            array = this.array;
            ConcurrentSet<T0>.GetBucketAndLock(hashcode, out bucketNumber, out lockNumber, array.buckets.Length, array.locks.Length);
            flag = false;
            bool lockTaken = false;
            try
            {
                if (acquireLock)
                    Monitor.Enter(array.locks[lockNumber], ref lockTaken);
                // A swapped table means the indexes belong to old arrays; continue leaves through
                // finally, releasing the lock, and retries.
                if (array != this.array)
                    continue;
                ConcurrentSet<T0>.Node bucket = array.buckets[bucketNumber];
                while (bucket != null)
                {
                    if (hashcode == bucket.Hashcode && this.comparer.Equals(bucket.Item, key))
                        return false;
                    bucket = bucket.Next;
                }
                // The node is fully built before the volatile write publishes it, so lock-free
                // readers never see a partial node.
                Volatile.Write<ConcurrentSet<T0>.Node>(ref array.buckets[bucketNumber], new ConcurrentSet<T0>.Node(key, hashcode, array.buckets[bucketNumber]));
                // Checked arithmetic throws OverflowException instead of wrapping the stripe
                // count.
                checked { ++array.counts[lockNumber]; }
                if (array.counts[lockNumber] > this.resizeThreshold)
                    flag = true;
            }
            finally
            {
                // lockTaken stays false when acquireLock is false or Enter failed, so only a lock
                // actually held is exited.
                if (lockTaken)
                    Monitor.Exit(array.locks[lockNumber]);
            }
            break;
        }
        if (flag)
            GrowTable(array);
        return true;
    }

    private static int GetBucket(int hashcode, int bucketCount)
    {
        // Masking clears the sign bit so the modulo is never negative. For example, hash -5 masks
        // to 2147483643, and 2147483643 % 31 = 28.
        int num = (hashcode & int.MaxValue) % bucketCount;
        return num;
    }

    private static void GetBucketAndLock(int hashcode, out int bucketNumber, out int lockNumber, int bucketCount, int stripeCount)
    {
        int num = (hashcode & int.MaxValue) % bucketCount;
        bucketNumber = num;
        // The stripe is derived from the bucket, so a bucket always maps to one stripe within a
        // table; bucket 28 with 8 stripes uses lock 4.
        lockNumber = num % stripeCount;
    }

    private void GrowTable(ConcurrentSet<T0>.Tables array)
    {
        long num = 0;
        bool flag = false;
        int locksAcquired = 0;
        try
        {
            // Lock 0 serialises resizers; the snapshot check below drops this call if another
            // thread already grew or cleared the table.
            AcquireLocks(0, 1, ref locksAcquired);
            if (array != this.array)
                return;
            int index = 0;
            while (index < array.counts.Length)
            {
                num += (long)array.counts[index];
                ++index;
            }
            // Fewer than a quarter of the buckets' worth of items means one stripe is crowded
            // rather than the table. The threshold is doubled instead of resizing, capped at
            // int.MaxValue on overflow.
            if (num < array.buckets.Length / 4)
            {
                this.resizeThreshold = 2 * this.resizeThreshold;
                if (this.resizeThreshold < 0)
                    this.resizeThreshold = int.MaxValue;
                return;
            }
            int num2 = 0;
            try
            {
                // Starts at 2n+1 and steps by 2 until the size has no factor 3, 5 or 7. From 31:
                // 63 (factors 3 and 7), then 65 (factor 5), then 67.
                for (num2 = checked(array.buckets.Length * 2 + 1); num2 % 3 == 0 || num2 % 5 == 0 || num2 % 7 == 0; num2 = checked(num2 + 2))
                {
                }
                if (num2 > 2146435071)
                    flag = true;
            }
            catch (OverflowException)
            {
                flag = true;
            }
            // On overflow or past the cap, the size is fixed at 2146435071. The threshold goes to
            // int.MaxValue so further adds no longer trigger growth.
            if (flag)
            {
                num2 = 2146435071;
                this.resizeThreshold = int.MaxValue;
            }
            // With every stripe held, no add or remove can run while nodes are copied.
            AcquireLocks(1, array.locks.Length, ref locksAcquired);
            object[] locks = array.locks;
            if (this.isLocking && array.locks.Length < 1024)
            {
                locks = new object[array.locks.Length * 2];
                // Old lock objects fill the first slots. ReleaseLocks reads the new table's lock
                // array after the swap, so it exits exactly the objects that were entered.
                Array.Copy((Array)array.locks, 0, (Array)locks, 0, array.locks.Length);
                int index1 = array.locks.Length;
                while (index1 < locks.Length)
                {
                    locks[index1] = new object();
                    ++index1;
                }
            }
            ConcurrentSet<T0>.Node[] buckets = new ConcurrentSet<T0>.Node[num2];
            int[] counts = new int[locks.Length];
            for (int index1 = 0; index1 < array.buckets.Length; ++index1)
            {
                for (ConcurrentSet<T0>.Node node1 = array.buckets[index1]; node1 != null; node1 = node1.Next)
                {
                    int bucket;
                    int index2;
                    ConcurrentSet<T0>.GetBucketAndLock(node1.Hashcode, out bucket, out index2, buckets.Length, locks.Length);
                    // New nodes are created instead of relinking old ones, so lock-free readers
                    // still walking the old table see intact chains.
                    ConcurrentSet<T0>.Node node2 = new ConcurrentSet<T0>.Node(node1.Item, node1.Hashcode, buckets[bucket]);
                    checked { ++counts[index2]; }
                    buckets[bucket] = node2;
                }
            }
            // For example, 67 buckets over 16 stripes gives a threshold of 4.
            this.resizeThreshold = Math.Max(1, buckets.Length / locks.Length);
            this.array = new ConcurrentSet<T0>.Tables(buckets, locks, counts);
        }
        finally
        {
            ReleaseLocks(0, locksAcquired);
        }
    }

    private void AcquireAllLocks(ref int locksAcquired)
    {
        this.AcquireLocks(0, 1, ref locksAcquired);
        // The second call re-reads the lock array only while lock 0 is held, and growth needs lock
        // 0. So that array cannot be swapped in between.
        this.AcquireLocks(1, this.array.locks.Length, ref locksAcquired);
    }

    /// <summary>
    /// locksAcquired counts only locks actually entered. The caller's finally then exits exactly
    /// that many, from index 0 upward.
    /// </summary>
    private void AcquireLocks(int fromInclusive, int toExclusive, ref int locksAcquired)
    {
        object[] locks = this.array.locks;
        for (int index = fromInclusive; index < toExclusive; ++index)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(locks[index], ref lockTaken);
            }
            finally
            {
                if (lockTaken)
                    ++locksAcquired;
            }
        }
    }

    private void ReleaseLocks(int fromInclusive, int toExclusive)
    {
        for (int index = fromInclusive; index < toExclusive; ++index)
            Monitor.Exit(this.array.locks[index]);
    }

    /// <summary>
    /// The caller must hold every lock and have checked the space. Items are written in bucket
    /// order, then chain order.
    /// </summary>
    private void CopyPosition(T0[] array, int index)
    {
        foreach (ConcurrentSet<T0>.Node node1 in this.array.buckets)
        {
            for (ConcurrentSet<T0>.Node node2 = node1; node2 != null; node2 = node2.Next)
            {
                array[index] = node2.Item;
                ++index;
            }
        }
    }

    void ICollection<T0>.Add(T0 item)
    {
        this.TryAdd(item);
    }

    bool ICollection<T0>.IsReadOnly => false;

    void ICollection<T0>.CopyTo(T0[] array, int index)
    {
        if (array == null)
            throw new ArgumentNullException(StringResolver.ResolveString(-1973356571));
        if (index < 0)
            throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973356568));
        int locksAcquired = 0;
        try
        {
            AcquireAllLocks(ref locksAcquired);
            int num1 = 0;
            int index1 = 0;
            // Summing stops once the total goes negative from overflow; a negative total is then
            // rejected below.
            while (index1 < this.array.locks.Length && num1 >= 0)
            {
                num1 += this.array.counts[index1];
                ++index1;
            }
            // Requires array.Length - index to be at least the item count. For example, a 10-slot
            // array with 4 items accepts index 6 but not 7.
            if (array.Length - num1 < index || num1 < 0)
                throw new ArgumentException(StringResolver.ResolveString(-1973356545));
            CopyPosition(array, index);
        }
        finally
        {
            ReleaseLocks(0, locksAcquired);
        }
    }

    bool ICollection<T0>.Remove(T0 item)
    {
        return this.TryRemove(item);
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    public IEnumerator<T0> GetEnumerator()
    {
        return new ConcurrentSet<T0>.Enumerator2(0)
        {
            owner = this
        };
    }

    /// <summary>
    /// Groups the three arrays so one reference write swaps them together. Readers never mix
    /// buckets from one size with locks or counts from another.
    /// </summary>
    private sealed class Tables
    {
        public readonly ConcurrentSet<T0>.Node[] buckets;
        public readonly object[] locks;
        public volatile int[] counts;

        public Tables(ConcurrentSet<T0>.Node[] buckets, object[] locks, int[] counts)
        {
            this.buckets = buckets;
            this.locks = locks;
            this.counts = counts;
        }
    }

    /// <summary>
    /// The hash is stored with the item so lookups and rehashing skip the comparer. Only Next can
    /// change, and it is volatile for lock-free readers.
    /// </summary>
    private sealed class Node
    {
        public readonly T0 Item;
        public readonly int Hashcode;
        public volatile ConcurrentSet<T0>.Node Next;

        public Node(T0 item, int hashcode, ConcurrentSet<T0>.Node next)
        {
            this.Item = item;
            this.Hashcode = hashcode;
            this.Next = next;
        }
    }

    /// <summary>
    /// Enumerates without locking over the bucket array captured on the first MoveNext. After
    /// growth, it keeps walking the old array, and concurrent adds or removes may or may not
    /// appear.
    /// </summary>
    private sealed class Enumerator2 : IEnumerator<T0>, IDisposable, System.Collections.IEnumerator
    {
        private int state;
        private T0 current;
        public ConcurrentSet<T0> owner;
        private ConcurrentSet<T0>.Node[] bucketsFromLocal;
        private int index;
        private ConcurrentSet<T0>.Node node;

        [DebuggerHidden]
        public Enumerator2(int state) => this.state = state;

        [DebuggerHidden]
        void IDisposable.Dispose()
        {
            // This method intentionally left blank
        }

        bool System.Collections.IEnumerator.MoveNext()
        {
            // State 0 marks the first call, 1 means positioned inside a chain, and -1 means
            // exhausted. Any other state returns false, so calls after the end keep returning
            // false.
            if (this.state == 0)
            {
                this.state = -1;
                this.bucketsFromLocal = this.owner.array.buckets;
                this.index = 0;
            }
            else if (this.state == 1)
            {
                this.state = -1;
                this.node = this.node.Next;
                if (this.node != null)
                {
                    this.current = this.node.Item;
                    this.state = 1;
                    return true;
                }
                this.node = null;
                // The chain ended, so the scan resumes at the next bucket.
                this.index++;
            }
            else
            {
                return false;
            }

            while (this.index < this.bucketsFromLocal.Length)
            {
                this.node = Volatile.Read<ConcurrentSet<T0>.Node>(ref this.bucketsFromLocal[this.index]);
                if (this.node != null)
                {
                    this.current = this.node.Item;
                    this.state = 1;
                    return true;
                }
                this.index++;
            }
            return false;
        }

        T0 IEnumerator<T0>.Current
        {
            [DebuggerHidden]
            get
            {
                return this.current;
            }
        }

        [DebuggerHidden]
        void System.Collections.IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        object System.Collections.IEnumerator.Current
        {
            [DebuggerHidden]
            get
            {
                return this.current;
            }
        }
    }
}
