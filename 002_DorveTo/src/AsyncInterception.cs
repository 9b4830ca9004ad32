using System;
using PostSharp.Aspects;

/// <summary>
/// Marks the asynchronous entry points of the survey export. No weaver runs here, so the marked
/// methods run as written.
/// </summary>
[Serializable]
internal sealed class AsyncInterception : MethodInterceptionAspect
{
}
