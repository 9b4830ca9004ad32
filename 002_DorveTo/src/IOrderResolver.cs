/// <summary>
/// Gives the number under which an item is known to the observers of the change stream.
/// </summary>
internal interface IOrderResolver
{
    int GetOrder(IPropertyProvider item);

    /// <summary>
    /// The number that the next new item takes.
    /// </summary>
    int NextOrder();

    /// <summary>
    /// Gives the item this number again (an undone removal, or a new item under NextOrder).
    /// </summary>
    void SetOrder(IPropertyProvider item, int order);
}
