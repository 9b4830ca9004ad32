/// <summary>
/// The aspect instances that the woven steps of InterceptedService3 await: each aspect proceeds to
/// the step's body.
/// </summary>
internal static class GridAspectCache
{
    internal static readonly ProceedingAspect FirstMetadata = new ProceedingAspect();
    internal static readonly ProceedingAspect SecondMetadata = new ProceedingAspect();
    internal static readonly ProceedingAspect ThirdMetadata = new ProceedingAspect();
    internal static readonly ProceedingAspect FourthMetadata = new ProceedingAspect();
}
