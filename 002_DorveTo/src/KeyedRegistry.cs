using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Caches the elevation profiles of profile-line items, one per item id and layer index (a null
/// index stands for the combined layer). Each item's profile line is kept as registered, so that a
/// change to a layer drops only the profiles whose line runs through the changed region.
/// </summary>
internal sealed class KeyedRegistry
{
    private readonly Dictionary<(int Id, int? Index), Entry> entries = new Dictionary<(int Id, int? Index), Entry>();
    private readonly Dictionary<int, ReadOnlyFrameList> lines = new Dictionary<int, ReadOnlyFrameList>();

    /// <summary>
    /// Returns null when no profile is cached for the item id and index.
    /// </summary>
    public Entry Lookup(int id, int? index)
    {
        return entries.TryGetValue((id, index), out var entry) ? entry : null;
    }

    public void Assign(int id, int? index, ReadOnlyFrameList profile)
    {
        entries[(id, index)] = new Entry(profile);
    }

    /// <summary>
    /// Records the item's new profile line and drops the profiles cached for its old one.
    /// </summary>
    public void Register(int id, ReadOnlyFrameList profileLine)
    {
        lines[id] = profileLine;
        foreach (var key in entries.Keys.Where(key => key.Id == id).ToList())
        {
            entries.Remove(key);
        }
    }

    /// <summary>
    /// Drops the profiles of the layer index whose line touches the region; a profile whose line
    /// was never registered is dropped as well, since nothing shows where it runs.
    /// </summary>
    public void RemoveMatching(int? index, Rectangle2 region)
    {
        foreach (var key in entries.Keys.Where(key => key.Index == index).ToList())
        {
            if (!lines.TryGetValue(key.Id, out var line) || line == null || line.Count == 0
                || GeometryExtensions.BoundsOf(line).Overlaps(region))
            {
                entries.Remove(key);
            }
        }
    }

    public void Clear2()
    {
        entries.Clear();
    }

    internal sealed class Entry
    {
        private readonly ReadOnlyFrameList points;

        public Entry(ReadOnlyFrameList points)
        {
            this.points = points;
        }

        public ReadOnlyFrameList GetPoints()
        {
            return points;
        }
    }
}
