using System.Reflection;

/// <summary>
/// The aspect instance and intercepted method that the woven ExecuteWithResultAsync of
/// InterceptedSurveyService names: the aspect proceeds to the method's body.
/// </summary>
internal static class AspectHolder
{
    internal static readonly MethodBase CurrentMethod = typeof(ITaskRunner).GetMethod(nameof(ITaskRunner.ExecuteWithResultAsync));

    internal static readonly ProceedingAspect PropertyAspect = new ProceedingAspect();
}
