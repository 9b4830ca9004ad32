using System.Reflection;
using PostSharp.Aspects;

/// <summary>
/// The aspect instance and intercepted method that the woven ExecuteWithResultAsync of
/// InterceptedSurveyService names: the aspect proceeds to the method's body.
/// </summary>
internal static class AspectHolder
{
    internal static readonly MethodBase CurrentMethod = typeof(ITaskRunner).GetMethod(nameof(ITaskRunner.ExecuteWithResultAsync));

    internal static readonly ResultAspect PropertyAspect = new ResultAspect();

    internal sealed class ResultAspect : MethodInterceptionAspect
    {
    }
}
