/// <summary>
/// Maps an IFlagProvider2 item to the IPropertyProvider resolved for it.
/// </summary>
internal interface IItemResolver
{
    IPropertyProvider ResolveItem(IFlagProvider2 item);
}
