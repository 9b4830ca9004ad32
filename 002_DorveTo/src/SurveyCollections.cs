/*
 * Gathers three lists of survey items, each appended to through Add methods and exposed as
 * read-only views.
 */
using System.Collections.Generic;

internal sealed class SurveyCollections
{
    private readonly List<Vector32> firstItems = new List<Vector32>();
    private readonly List<LineSegment> secondItems = new List<LineSegment>();
    private readonly List<ItemSequence> thirdItems = new List<ItemSequence>();

    /// <summary>
    /// AsReadOnly wraps the live list, so items added later are visible through an earlier returned
    /// view.
    /// </summary>
    public IReadOnlyCollection<Vector32> GetFirstItems()
    {
        return firstItems.AsReadOnly();
    }

    public IReadOnlyCollection<LineSegment> GetSecondItems()
    {
        return secondItems.AsReadOnly();
    }

    public IReadOnlyCollection<ItemSequence> GetThirdItems()
    {
        return thirdItems.AsReadOnly();
    }

    public void AddFirstItem(Vector32 item)
    {
        firstItems.Add(item);
    }

    public void AddFirstItems(IEnumerable<Vector32> items)
    {
        // Items are appended in enumeration order; a null sequence makes AddRange throw.
        firstItems.AddRange(items);
    }

    public void AddSecondItem(LineSegment item)
    {
        secondItems.Add(item);
    }

    public void AddSecondItems(IEnumerable<LineSegment> items)
    {
        secondItems.AddRange(items);
    }

    /// <summary>
    /// The third list has no single-item add.
    /// </summary>
    public void AddThirdItems(IEnumerable<ItemSequence> items)
    {
        thirdItems.AddRange(items);
    }
}
