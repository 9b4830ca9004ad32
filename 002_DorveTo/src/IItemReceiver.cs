/// <summary>
/// Contract with one Receive method that takes an IPropertyProvider item.
/// </summary>
internal interface IItemReceiver
{
    void Receive(IPropertyProvider item);
}
