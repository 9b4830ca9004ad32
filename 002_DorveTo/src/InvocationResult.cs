/// <summary>
/// Pairs a target object with an invoker delegate; Invoke passes that target and the given
/// arguments to the delegate and returns its result.
/// </summary>
internal sealed class InvocationResult
{
    private readonly object target;
    private readonly BinderInvoker<object, object> invoker;

    public InvocationResult(object target, BinderInvoker<object, object> continuation)
    {
        this.target = target;
        invoker = continuation;
    }

    public object Invoke(object[] args) => invoker(target, args);
}
