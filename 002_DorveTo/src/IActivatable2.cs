/// <summary>
/// Declares one parameterless Activate method that returns nothing to the caller.
/// </summary>
internal interface IActivatable2
{
    void Activate();
}
