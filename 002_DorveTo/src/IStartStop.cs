/// <summary>
/// Synchronous start and stop of the implementing object.
/// </summary>
internal interface IStartStop
{
    void Start();
    void Stop();
}
