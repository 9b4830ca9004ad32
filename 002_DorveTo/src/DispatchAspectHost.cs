/*
 * Static holder for a PostSharp Dispatched object aspect, its per-method aspect, and the
 * MethodBase that the method aspect is named to target.
 */
using System.Reflection;
using PostSharp.Aspects.Internals;
using PostSharp.Patterns.Threading;

[DebuggerAspectGeneratedCode]
internal sealed class DispatchAspectHost
{
    internal static readonly DispatchedAttribute.DispatcherObjectAspect ObjectAspect;

    internal static readonly DispatchedAttribute.DispatchedMethodAspect MethodAspect;

    internal static MethodBase TargetMethod;
}
