/*
 * Supplies a fixed mapping from integer codes to the codes each one lists, along with its
 * inversion. BuildForwardTable holds the literal table, and BuildReverseTable calls it and turns
 * every key-to-target pair around, so the two tables always agree. Neither method caches its
 * result. Each call allocates fresh dictionaries and lists that the caller owns and may change
 * freely.
 */
using System.Collections.Generic;

internal static class DependencyTable
{
    /// <summary>
    /// The collection initializer calls Add for each entry, so a repeated key would throw
    /// ArgumentException when this method runs. Each key lists one to four targets, and many keys
    /// share a target such as 4937.
    /// </summary>
    public static Dictionary<int, List<int>> BuildForwardTable()
    {
        return new Dictionary<int, List<int>>
        {
            { 9274, new List<int> { 9267, 4937 } },
            { 5778, new List<int> { 4937 } },
            { 9458, new List<int> { 7843 } },
            { 5711, new List<int> { 4939, 7843 } },
            { 5710, new List<int> { 4937 } },
            { 9245, new List<int> { 7911, 8251 } },
            { 6647, new List<int> { 7911, 8251, 4466 } },
            { 5713, new List<int> { 4955 } },
            { 5729, new List<int> { 4937 } },
            { 5728, new List<int> { 4937 } },
            { 5733, new List<int> { 4937 } },
            { 5799, new List<int> { 4937 } },
            { 5317, new List<int> { 4937 } },
            { 8266, new List<int> { 4909 } },
            { 8267, new List<int> { 4909 } },
            { 9397, new List<int> { 4080 } },
            { 5782, new List<int> { 4937 } },
            { 5721, new List<int> { 4965 } },
            { 5720, new List<int> { 4965 } },
            { 5757, new List<int> { 5488, 4557 } },
            { 9130, new List<int> { 5488, 4557 } },
            { 5616, new List<int> { 5488, 4557 } },
            { 5756, new List<int> { 5488, 4557 } },
            { 5617, new List<int> { 5488, 4557 } },
            { 5758, new List<int> { 4971 } },
            { 5792, new List<int> { 4466 } },
            { 5619, new List<int> { 5488, 4557 } },
            { 5620, new List<int> { 5488, 4557 } },
            { 5755, new List<int> { 4967 } },
            { 5607, new List<int> { 4999 } },
            { 5605, new List<int> { 4999 } },
            { 5604, new List<int> { 4999 } },
            { 5603, new List<int> { 4999 } },
            { 5606, new List<int> { 4999 } },
            { 5601, new List<int> { 4999 } },
            { 5602, new List<int> { 4999 } },
            { 8089, new List<int> { 5323, 8085, 4945 } },
            { 6695, new List<int> { 6667 } },
            { 9351, new List<int> { 4907 } },
            { 5709, new List<int> { 7931 } },
            { 5941, new List<int> { 4937 } },
            { 5776, new List<int> { 4937 } },
            { 4440, new List<int> { 4959 } },
            { 7839, new List<int> { 4959 } },
            { 5759, new List<int> { 4959 } },
            { 5760, new List<int> { 4959 } },
            { 4458, new List<int> { 4959 } },
            { 5761, new List<int> { 4959 } },
            { 5762, new List<int> { 4959 } },
            { 5763, new List<int> { 4959 } },
            { 5764, new List<int> { 4959 } },
            { 5765, new List<int> { 4959 } },
            { 5766, new List<int> { 4959 } },
            { 5769, new List<int> { 4959 } },
            { 5770, new List<int> { 4959 } },
            { 5613, new List<int> { 4977 } },
            { 5732, new List<int> { 4937 } },
            { 5701, new List<int> { 4937 } },
            { 5731, new List<int> { 4937 } },
            { 3855, new List<int> { 4979 } },
            { 5773, new List<int> { 4979 } },
            { 5703, new List<int> { 4269, 6319, 6321, 6364 } },
            { 7968, new List<int> { 4269, 6319, 6321 } },
            { 6644, new List<int> { 4269, 6321 } },
            { 6641, new List<int> { 4269, 6319 } },
            { 6643, new List<int> { 4269, 6321 } },
            { 9279, new List<int> { 7910 } }
        };
    }

    /// <summary>
    /// For each key and each of its targets, the key is appended to that target's list. Example:
    /// 9274 lists 9267 and 4937, and 5778 lists 4937, which gives 9267 -&gt; [9274] and 4937 -&gt;
    /// [9274, 5778, ...]. Codes that appear only as keys get no entry here.
    /// </summary>
    public static Dictionary<int, List<int>> BuildReverseTable()
    {
        var feetMap = BuildForwardTable();
        var meterMap = new Dictionary<int, List<int>>();

        foreach (var kvp in feetMap)
        {
            var largeCode = kvp.Key;

            // Within each reversed list, keys appear in the order the forward dictionary
            // enumerates them.
            foreach (var smallCode in kvp.Value)
            {
                // A target's list is created the first time that target is met, so every key in
                // the result has at least one entry.
                if (!meterMap.ContainsKey(smallCode))
                    meterMap.Add(smallCode, new List<int>());

                meterMap[smallCode].Add(largeCode);
            }
        }

        return meterMap;
    }
}
