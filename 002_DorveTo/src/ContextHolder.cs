/// <summary>
/// An EglException that also carries the EglError it was created with, which GetContext returns.
/// </summary>
internal sealed class ContextHolder : EglException
{
    private EglError error;

    internal ContextHolder(string message, EglError error) : base(message)
    {
        this.error = error;
    }

    public EglError GetContext()
    {
        return error;
    }
}
