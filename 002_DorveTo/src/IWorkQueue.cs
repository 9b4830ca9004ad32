/// <summary>
/// Work queue contract to attach or detach notifiers, start, stop and clear.
/// </summary>
internal interface IWorkQueue
{
    void Attach(ColorStateNotifier notifier);
    void Detach(ColorStateNotifier notifier);
    void Start();
    void Stop();
    void Clear();
}
