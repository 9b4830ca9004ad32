/// <summary>
/// Disposing ends the subscriptions made through Subscribe.
/// </summary>
internal interface IEventSubscriber : System.IDisposable {
    void Subscribe(ProjectionGrid grid);
}
