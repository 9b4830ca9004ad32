/// <summary>
/// Gives the number under which an item is known to the observers of the change stream.
/// </summary>
internal interface IOrderResolver
{
    int GetOrder(IPropertyProvider item);
}
