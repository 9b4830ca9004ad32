/// <summary>
/// Attaches and detaches MarkerViewModel instances and exposes Start, Stop and Reset calls.
/// </summary>
internal interface IControlBindings
{
    void Attach(MarkerViewModel marker);

    void Detach(MarkerViewModel marker);

    void Start();

    void Stop();

    void Reset();
}
