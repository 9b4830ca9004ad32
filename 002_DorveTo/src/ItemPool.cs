/*
 * Pools DataInfo objects in fixed blocks of 1024 slots and never frees them, only marks them. Each
 * item's Priority holds its slot index when issued and the negative code -index-1 when returned,
 * so slot 5 flips between 5 and -6. Rent takes from the free stack first, then reuses slots below
 * the created count after Reset4, and only then allocates. Count, Contains, enumeration and
 * sampling all read liveness from the Priority sign.
 */
using System;
using System.Collections;
using System.Collections.Generic;

sealed class ItemPool : ICollection<DataInfo>
{
    private const int BlockSize = 1024;
    private const int InitialBlockCount = 64;

    private int _createdCount;
    private int _issuedCount;
    private DataInfo[][] _blocks;
    private Stack<DataInfo> _freeItems;

    public ItemPool()
    {
        _createdCount = 0;
        _blocks = new DataInfo[InitialBlockCount][];
        _blocks[0] = new DataInfo[BlockSize];
        _freeItems = new Stack<DataInfo>(BlockSize);
    }

    public DataInfo Rent()
    {
        DataInfo item;
        if (_freeItems.Count > 0)
        {
            item = _freeItems.Pop();
            // Flips the code back to the slot index; Id is left as set when the slot was first
            // issued.
            item.Priority = -item.Priority - 1;
            ResetItem(item);
        }
        else if (_issuedCount < _createdCount)
        {
            // Reached only after Reset4, which rewinds the issue counter so existing objects are
            // reissued in slot order.
            item = _blocks[_issuedCount / BlockSize][_issuedCount % BlockSize];
            item.Id = item.Priority;
            ResetItem(item);
            _issuedCount++;
        }
        else
        {
            item = new DataInfo();
            item.Priority = _createdCount;
            item.Id = item.Priority;
            int block = _createdCount / BlockSize;
            if (_blocks[block] == null)
            {
                _blocks[block] = new DataInfo[BlockSize];
                // Grows the block table before it fills: allocating block 63 of 64 doubles it to
                // 128.
                if (block + 1 == _blocks.Length)
                    Array.Resize(ref _blocks, 2 * _blocks.Length);
            }
            _blocks[block][_createdCount % BlockSize] = item;
            // This path runs only when issued equals created, so both advance together.
            _issuedCount = ++_createdCount;
        }
        return item;
    }

    public void Return(DataInfo item)
    {
        _freeItems.Push(item);
        item.Priority = -item.Priority - 1;
    }

    /// <summary>
    /// Revives every returned item's index and rewinds issuing to slot 0, making all created
    /// objects reusable without allocation.
    /// </summary>
    public ItemPool Reset4()
    {
        foreach (DataInfo item in _freeItems)
            item.Priority = -item.Priority - 1;
        _freeItems.Clear();
        _issuedCount = 0;
        return this;
    }

    /// <summary>
    /// Samples with replacement from issued slots, retrying on returned ones, so an item can
    /// repeat; at most Count items are yielded, none when Count is 0.
    /// </summary>
    internal IEnumerable<DataInfo> SampleRandom(int sampleCount, Random random)
    {
        int count = Count;
        int remaining = sampleCount > count ? count : sampleCount;
        while (remaining > 0)
        {
            int index = random.Next(0, _issuedCount);
            DataInfo item = _blocks[index / BlockSize][index % BlockSize];
            if (item.Priority < 0)
                continue;
            remaining--;
            yield return item;
        }
    }

    private void ResetItem(DataInfo item)
    {
        item.Rank = 0;
        item.Score = 0d;
        item.Visited = false;
        // Clears the first three slots of each per-item array.
        for (int i = 0; i < 3; i++)
        {
            item.Vertices[i] = null;
            item.Edges[i] = default;
            item.Neighbors[i] = default;
        }
    }

    /// <summary>
    /// Items enter only through Rent and leave only through Return.
    /// </summary>
    public void Add(DataInfo item) => throw new NotSupportedException();

    public void Clear()
    {
        _freeItems.Clear();
        // With exactly 1024 created, block 1 is unallocated but gets a used count of 0, so it is
        // never read.
        int blockCount = _createdCount / BlockSize + 1;
        for (int b = 0; b < blockCount; b++)
        {
            DataInfo[] block = _blocks[b];
            int used = Math.Min(_createdCount - b * BlockSize, BlockSize);
            for (int i = 0; i < used; i++)
                block[i] = null;
        }
        _createdCount = _issuedCount = 0;
    }

    /// <summary>
    /// Uses the item's own Priority as an index and tests only the liveness of that slot.
    /// </summary>
    public bool Contains(DataInfo item)
    {
        int index = item.Priority;
        if (index < 0 || index >= _createdCount)
            return false;
        return _blocks[index / BlockSize][index % BlockSize].Priority >= 0;
    }

    public void CopyTo(DataInfo[] array, int arrayIndex)
    {
        for (IEnumerator<DataInfo> enumerator = GetEnumerator(); enumerator.MoveNext(); arrayIndex++)
            array[arrayIndex] = enumerator.Current;
    }

    public int Count => _issuedCount - _freeItems.Count;

    public bool IsReadOnly => true;

    public bool Remove(DataInfo item) => throw new NotSupportedException();

    public IEnumerator<DataInfo> GetEnumerator() => new Enumerator2(this);

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    private sealed class Enumerator2 : IEnumerator<DataInfo>
    {
        private int _total;
        private DataInfo[][] _blocks;
        private DataInfo _current;
        private int _yielded;
        private int _position;

        public Enumerator2(ItemPool pool)
        {
            // The live count is captured once, so scanning stops after that many live slots rather
            // than at the end of the blocks.
            _total = pool.Count;
            _blocks = pool._blocks;
            _yielded = 0;
            _position = 0;
        }

        public DataInfo Current => _current;

        public void Dispose()
        {
        }

        object IEnumerator.Current => _current;

        public bool MoveNext()
        {
            while (_yielded < _total)
            {
                _current = _blocks[_position / BlockSize][_position % BlockSize];
                _position++;
                if (_current.Priority >= 0)
                {
                    _yielded++;
                    return true;
                }
            }
            return false;
        }

        public void Reset()
        {
            _position = 0;
            _yielded = 0;
        }
    }
}
