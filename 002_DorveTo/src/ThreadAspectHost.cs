/*
 * Static holder for a PostSharp Dispatched object aspect, a dispatched-method aspect, and the
 * MethodBase slot named as its target.
 */
using System.Reflection;
using PostSharp.Aspects.Internals;
using PostSharp.Patterns.Threading;

[DebuggerAspectGeneratedCode]
internal sealed class ThreadAspectHost
{
    internal static readonly DispatchedAttribute.DispatcherObjectAspect ObjectAspect;

    internal static readonly DispatchedAttribute.DispatchedMethodAspect MethodAspect;

    internal static MethodBase TargetMethod;
}
