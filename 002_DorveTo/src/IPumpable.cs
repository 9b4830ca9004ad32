/// <summary>
/// Exposes one parameterless Pump operation on the implementing object.
/// </summary>
internal interface IPumpable
{
    void Pump();
}
