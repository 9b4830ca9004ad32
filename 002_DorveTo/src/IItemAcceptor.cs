/// <summary>
/// Contract with one Accept method that takes an IPropertyProvider item.
/// </summary>
internal interface IItemAcceptor
{
    void Accept(IPropertyProvider item);
}
