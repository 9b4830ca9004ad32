/*
 * Static holder for three PostSharp AspectBinding instances and three MethodBase slots, named for
 * the enter, exit and error points of a method.
 */
using System.Reflection;
using PostSharp.Aspects.Internals;

[DebuggerAspectGeneratedCode]
internal sealed class AspectBindings
{
    internal static readonly AspectBinding OnEnterAspect;

    internal static readonly AspectBinding OnExitAspect;

    internal static readonly AspectBinding OnErrorAspect;

    internal static MethodBase EnterMethod;

    internal static MethodBase ExitMethod;

    internal static MethodBase ErrorMethod;
}
