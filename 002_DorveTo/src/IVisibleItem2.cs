/// <summary>
/// Joins IVisibility2 and IPayloadReceiver and adds a read-only IsVisible property.
/// </summary>
internal interface IVisibleItem2 : IVisibility2, IPayloadReceiver
{
    bool IsVisible { get; }
}
