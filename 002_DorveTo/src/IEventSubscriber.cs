/// <summary>
/// A terrain layer that writes its heights into a projection grid when it accepts one; disposing
/// releases what it holds.
/// </summary>
internal interface IEventSubscriber : System.IDisposable {
    void Accept(ProjectionGrid grid);
}
