/// <summary>
/// An approximate min-priority queue of NodeEntry items: Enqueue maps each weight to one of 4096
/// buckets by its base-√2 logarithm, with smaller weights in higher buckets, so weight 8 gives
/// exponent 5 and bucket 2042, weight 1 gives bucket 2047 and weight 0.5 gives bucket 2049. Each
/// bucket is a FIFO list chained through NodeEntry.next, using heads and tails. Non-empty buckets
/// form a descending chain through nextBucket that starts at topBucket, which is the bucket Dequeue
/// takes from. Weights in the same √2 band come out in insertion order, and Dequeue returns null
/// when the queue is empty.
/// </summary>
internal sealed class PriorityQueue
{
    private NodeEntry[] heads;

    private NodeEntry[] tails;

    private int[] nextBucket;

    private int topBucket;

    private int count;

    public PriorityQueue()
    {
        this.heads = new NodeEntry[4096];
        this.tails = new NodeEntry[4096];
        this.nextBucket = new int[4096];
        this.topBucket = -1;
        this.count = 0;
    }

    public int Count
    {
        get
        {
            return this.count;
        }
    }

    public void Enqueue(NodeEntry entry)
    {
        this.count++;

        double ratio;
        bool isAtLeastOne;
        if (entry.weight >= 1d)
        {
            ratio = entry.weight;
            isAtLeastOne = true;
        }
        else
        {
            ratio = 1d / entry.weight;
            isAtLeastOne = false;
        }

        var exponent = 0;
        while (ratio > 2d)
        {
            var step = 1;
            var factor = 0.5;
            for (; ratio * factor * factor > 1d; factor *= factor)
            {
                step *= 2;
            }

            exponent += step;
            ratio *= factor;
        }

        exponent = 2 * exponent + (ratio > 1.4142135623730951 ? 1 : 0);

        int bucket;
        if (isAtLeastOne)
        {
            bucket = 2047 - exponent;
        }
        else
        {
            bucket = 2048 + exponent;
        }

        if (this.heads[bucket] == null)
        {
            if (bucket > this.topBucket)
            {
                this.nextBucket[bucket] = this.topBucket;
                this.topBucket = bucket;
            }
            else
            {
                var above = bucket + 1;
                while (this.heads[above] == null)
                {
                    above++;
                }

                this.nextBucket[bucket] = this.nextBucket[above];
                this.nextBucket[above] = bucket;
            }

            this.heads[bucket] = entry;
        }
        else
        {
            this.tails[bucket].next = entry;
        }

        this.tails[bucket] = entry;
        entry.next = null;
    }

    public void Enqueue(ref Cursor2 cursor, double weight,
        ScaledPoint tertiary, ScaledPoint primary,
        ScaledPoint secondary)
    {
        var entry = new NodeEntry();
        entry.Source = cursor;
        entry.weight = weight;
        entry.tertiary = tertiary;
        entry.primary = primary;
        entry.secondary = secondary;
        this.Enqueue(entry);
    }

    public NodeEntry Dequeue()
    {
        if (this.topBucket < 0)
        {
            return null;
        }

        this.count--;
        var entry = this.heads[this.topBucket];
        this.heads[this.topBucket] = entry.next;
        if (entry == this.tails[this.topBucket])
        {
            this.topBucket = this.nextBucket[this.topBucket];
        }

        return entry;
    }
}
