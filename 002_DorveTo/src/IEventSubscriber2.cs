/// <summary>
/// Takes the shapes to follow and the scene's three update events.
/// </summary>
internal interface IEventSubscriber2
{
    void Subscribe(GwmArgs streamInfo);

    void Unsubscribe(GwmArgs streamInfo);

    void RaiseFirstEvent();

    void RaiseSecondEvent();

    void RaiseThirdEvent();
}
