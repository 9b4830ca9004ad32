using DorveTo.Core.Engine.Domain.Navigation;

/// <summary>
/// A stored camera position: a location and a rotation.
/// </summary>
internal interface PositionItem : IPropertyProvider
{
    Position Position { get; }
}
