using System.Reflection;

/// <summary>
/// The intercepted methods and the aspect instances that InterceptedService2's woven IAsyncCounter
/// methods name, as AspectHolder holds them for InterceptedSurveyService: each aspect proceeds to
/// the method's body.
/// </summary>
internal static class ComponentAspectHolder
{
    internal static readonly MethodBase MethodA = typeof(IAsyncCounter).GetMethod(nameof(IAsyncCounter.IncrementAsync));
    internal static readonly MethodBase MethodB = typeof(IAsyncCounter).GetMethod(nameof(IAsyncCounter.DecrementAsync));
    internal static readonly MethodBase MethodC = typeof(IAsyncCounter).GetMethod(nameof(IAsyncCounter.SetAsync));

    internal static readonly ProceedingAspect LocationA = new ProceedingAspect();
    internal static readonly ProceedingAspect LocationB = new ProceedingAspect();
    internal static readonly ProceedingAspect LocationC = new ProceedingAspect();
}
