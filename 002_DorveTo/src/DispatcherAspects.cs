/*
 * Static holder for a DispatcherObservableAspect, two AspectBinding instances, and MethodBase
 * slots named for method entry and exit.
 */
using System.Reflection;
using PostSharp.Aspects.Internals;

[DebuggerAspectGeneratedCode]
internal sealed class DispatcherAspects
{
    internal static readonly DispatcherObservableAspect Dispatcher;

    internal static readonly AspectBinding EntryAspect;

    internal static readonly AspectBinding ExitAspect;

    internal static MethodBase EntryMethod;

    internal static MethodBase ExitMethod;
}
