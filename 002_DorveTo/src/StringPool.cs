/*
 * Interns strings in a chained hash table so equal text maps to one shared instance. Atomize
 * returns the stored instance for a string and adds it if absent. Lookup searches with a slice of
 * a char array and returns null when nothing matches, so a buffer can be checked without
 * allocating. Both compute the same hash, so a slice finds a string stored by Atomize. The table
 * starts with 32 buckets and doubles as entries are added.
 */
using System;

internal sealed class StringPool : TextDecoder
{
    /// <summary>
    /// Seeded from Environment.TickCount when the class initializes, so hash values and bucket
    /// placement differ between runs.
    /// </summary>
    private static readonly int HashCodeRandomizer;

    private int count;
    private Entry[] entries;
    /// <summary>
    /// Always one less than the bucket count, a power of two, so hashCode &amp; mask gives a bucket
    /// index. The AND with a non-negative mask keeps the index in range even when the hash is
    /// negative.
    /// </summary>
    private int mask = 31;

    static StringPool()
    {
        HashCodeRandomizer = Environment.TickCount;
    }

    public StringPool()
    {
        entries = new Entry[mask + 1];
    }

    public override string Lookup(char[] key, int start, int length)
    {
        // Empty input returns string.Empty without reading the array.
        if (length == 0)
            return string.Empty;

        int hashCode = length + HashCodeRandomizer;
        // The first character is mixed in before the loop and the rest in the loop, giving the
        // same result as Atomize's single loop over the whole string.
        hashCode += (hashCode << 7) ^ key[start];

        int end = start + length;
        for (int i = start + 1; i < end; i++)
            hashCode += (hashCode << 7) ^ key[i];

        // These final shifts must match those in Atomize exactly, or Lookup will miss strings
        // stored by Atomize.
        hashCode -= hashCode >> 17;
        hashCode -= hashCode >> 11;
        hashCode -= hashCode >> 5;

        // An entry matches only if both the full hash and the text are equal; other entries in the
        // same bucket are skipped.
        for (Entry entry = entries[hashCode & mask]; entry != null; entry = entry.Next)
        {
            if (entry.HashCode == hashCode && TextEquals(entry.Value, key, start, length))
                return entry.Value;
        }

        return null;
    }

    public string Atomize(string key)
    {
        if (key == null)
            throw new ArgumentNullException(StringResolver.ResolveString(-1973368237));

        int length = key.Length;
        if (length == 0)
            return string.Empty;

        int hashCode = length + HashCodeRandomizer;
        for (int i = 0; i < key.Length; i++)
            hashCode += (hashCode << 7) ^ key[i];

        hashCode -= hashCode >> 17;
        hashCode -= hashCode >> 11;
        hashCode -= hashCode >> 5;

        for (Entry entry = entries[hashCode & mask]; entry != null; entry = entry.Next)
        {
            if (entry.HashCode == hashCode && entry.Value.Equals(key))
                return entry.Value;
        }

        // Reached only when no equal string is stored; the string passed in becomes the pooled
        // instance.
        return AddEntry(key, hashCode);
    }

    private string AddEntry(string key, int hashCode)
    {
        int index = hashCode & mask;
        // The new entry goes at the head of its bucket's chain.
        var entry = new Entry(key, hashCode, entries[index]);
        entries[index] = entry;

        // The table grows when the entry count reaches the bucket count: with mask 31, adding the
        // 32nd entry resizes to 64 buckets, and with 64 buckets the 64th entry triggers the next
        // resize.
        if (count++ == mask)
            Grow();

        return entry.Value;
    }

    /// <summary>
    /// Rehashes each entry by its stored hash into a table twice as large. Each entry is relinked
    /// onto the head of its new chain, which can change the order within a chain.
    /// </summary>
    private void Grow()
    {
        Entry[] oldEntries = entries;
        int newMask = mask * 2 + 1;
        var newEntries = new Entry[newMask + 1];

        for (int i = 0; i < oldEntries.Length; i++)
        {
            Entry entry = oldEntries[i];
            while (entry != null)
            {
                int index = entry.HashCode & newMask;
                Entry next = entry.Next;
                entry.Next = newEntries[index];
                newEntries[index] = entry;
                entry = next;
            }
        }

        entries = newEntries;
        mask = newMask;
    }

    /// <summary>
    /// Compares lengths first, then each character of the slice starting at start.
    /// </summary>
    private static bool TextEquals(string value, char[] key, int start, int length)
    {
        if (value.Length != length)
            return false;

        for (int i = 0; i < value.Length; i++)
        {
            if (value[i] != key[start + i])
                return false;
        }

        return true;
    }

    private sealed class Entry
    {
        internal readonly string Value;
        internal readonly int HashCode;
        internal Entry Next;

        internal Entry(string value, int hashCode, Entry next)
        {
            Value = value;
            HashCode = hashCode;
            Next = next;
        }
    }
}
