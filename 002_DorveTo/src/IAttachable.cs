/// <summary>
/// Accepts an IPropertyProvider item to attach to the implementing object.
/// </summary>
internal interface IAttachable
{
    void Attach(IPropertyProvider item);
}
