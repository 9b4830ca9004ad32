/// <summary>
/// Passes each title it receives, unchanged, to CorrelationContext.SetCorrelationId.
/// </summary>
internal sealed class MessageForwarder : ITitleSetter
{
    void ITitleSetter.SetTitle(string title)
    {
        CorrelationContext.SetCorrelationId(title);
    }
}
