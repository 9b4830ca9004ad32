/*
 * Reads and replaces one navigation Position value through a getter and setter pair.
 */
using DorveTo.Core.Engine.Domain.Navigation;

internal interface IPositionProvider
{
    Position GetPosition();

    void SetPosition(Position position);
}
