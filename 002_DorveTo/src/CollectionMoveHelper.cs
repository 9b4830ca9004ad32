/*
 * Moves one item of an ObservableCollection to its ordered position, using a caller-supplied
 * comparison. It uses ObservableCollection.Move, so observers get a single move notification
 * rather than a remove and an insert. Both methods place the item before the first other element
 * that it compares less than or equal to, or at the end if there is none. The binary variant
 * relies on the other elements already being sorted, while the scan variant checks every element
 * from the front.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

public static class CollectionMoveHelper
{
    public static void MoveByBinarySearch<T>(ObservableCollection<T> collection, int index, Func<T, T, int> compare)
    {
        // With zero or one element there is nowhere to move to, so return before indexing.
        if (collection.Count <= 1)
        {
            return;
        }

        var currentIndex = index;
        var item = collection[index];

        var low = 0;
        var high = collection.Count - 1;

        var done = false;
        // Each pass either narrows [low, high] while skipping the item's own slot, or does a
        // linear scan once at most four positions remain.
        while (!done)
        {
            if (high <= low + 3)
            {
                for (var i = low; i <= high; i++)
                {
                    if (i != currentIndex)
                    {
                        var other = collection[i];
                        if (compare(item, other) <= 0)
                        {
                            if (currentIndex < i)
                            {
                                // Removing the item first shifts every later element down by one,
                                // so the slot just before i becomes i - 1.
                                collection.Move(currentIndex, i - 1);
                            }
                            else
                            {
                                collection.Move(currentIndex, i);
                            }

                            done = true;
                            break;
                        }
                    }
                }

                if (!done)
                {
                    // No element in range compared greater than or equal, so the item goes to
                    // high, the last slot of the range.
                    if (currentIndex != high)
                    {
                        collection.Move(currentIndex, high);
                    }

                    done = true;
                }
            }
            else
            {
                var middle = (low + high) / 2;
                // The item is never compared with itself, so middle steps to a neighbour that is
                // still inside the range.
                if (middle == currentIndex)
                {
                    if ((middle + 1) <= high)
                    {
                        middle++;
                    }
                    else
                    {
                        middle--;
                    }
                }

                var middleItem = collection[middle];

                var comparison = compare(item, middleItem);

                // The target is an index counted after the item is removed. Example: [1,3,5,7,9,4]
                // with 4 at index 5 gives middle 2 holding 5 and a comparison <= 0, so high
                // becomes 2. The next pass scans indices 0..2 and moves index 5 to 2, giving
                // [1,3,4,5,7,9].
                var target = currentIndex < middle ? middle - 1 : middle;
                if (comparison <= 0)
                {
                    high = target;
                }
                else
                {
                    low = target;
                }

                if (high == low)
                {
                    collection.Move(currentIndex, low);
                    done = true;
                }
            }
        }
    }

    public static void MoveBySequentialScan<T>(ObservableCollection<T> collection, T item, Func<T, T, int> compare)
    {
        // The item is found with IndexOf and the same placement rule as the binary variant is then
        // applied by scanning from the front.
        var currentIndex = collection.IndexOf(item);

        for (var i = 0; i < collection.Count; i++)
        {
            if (i != currentIndex)
            {
                var other = collection[i];
                if (compare(item, other) <= 0)
                {
                    if (currentIndex < i)
                    {
                        collection.Move(currentIndex, i - 1);
                        return;
                    }

                    collection.Move(currentIndex, i);
                    return;
                }
            }
        }

        var lastIndex = collection.Count - 1;

        if (currentIndex != lastIndex)
        {
            collection.Move(currentIndex, lastIndex);
        }
    }

}
