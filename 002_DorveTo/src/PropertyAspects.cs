/*
 * Static holder for two DispatcherObservableAspect instances and five AspectBinding instances,
 * each binding named to match one of five MethodBase slots.
 */
using System.Reflection;
using PostSharp.Aspects.Internals;

[DebuggerAspectGeneratedCode]
internal sealed class PropertyAspects
{
    internal static readonly DispatcherObservableAspect ObjectAspect;

    internal static readonly DispatcherObservableAspect SecondObjectAspect;

    internal static readonly AspectBinding FirstAspect;

    internal static readonly AspectBinding SecondAspect;

    internal static readonly AspectBinding ThirdAspect;

    internal static readonly AspectBinding FourthAspect;

    internal static readonly AspectBinding FifthAspect;

    /// <summary>
    /// Unlike the readonly aspect fields above, the MethodBase slots are not readonly, so they can
    /// be assigned after type initialization.
    /// </summary>
    internal static MethodBase FirstMethod;

    internal static MethodBase SecondMethod;

    internal static MethodBase ThirdMethod;

    internal static MethodBase FourthMethod;

    internal static MethodBase FifthMethod;
}
