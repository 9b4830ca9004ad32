/*
 * Sorts tile priorities highest first; equal priorities compare as 1, never 0.
 */
using System.Collections.Generic;

internal sealed class PriorityComparer : IComparer<TilePriority> {
    int IComparer<TilePriority>.Compare(TilePriority a, TilePriority b) {
        if (a.GetPriority() > b.GetPriority()) {
            return -1;
        }
        return 1;
    }
}
