using PostSharp.Aspects;

/// <summary>
/// The aspect instances that the woven steps of InterceptedService3 await: each aspect proceeds to
/// the step's body.
/// </summary>
internal static class GridAspectCache
{
    internal static readonly StepAspect FirstMetadata = new StepAspect();
    internal static readonly StepAspect SecondMetadata = new StepAspect();
    internal static readonly StepAspect ThirdMetadata = new StepAspect();
    internal static readonly StepAspect FourthMetadata = new StepAspect();

    internal sealed class StepAspect : MethodInterceptionAspect
    {
    }
}
