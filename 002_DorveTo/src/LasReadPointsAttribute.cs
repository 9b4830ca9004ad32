using System;
using PostSharp.Aspects;

/// <summary>
/// Marks one of the help items that InterceptedService forwards. No weaver runs here, so the
/// marked method runs as written.
/// </summary>
[Serializable]
internal sealed class LasReadPointsAttribute : MethodInterceptionAspect
{
}
