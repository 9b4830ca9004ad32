/*
 * Rewrites reads of annotated properties so the observable they hold is passed through a
 * one-argument generic method of DispatcherObservable before the caller sees it. At build time
 * CompileTimeValidate rejects any property whose type is not a constructed IObservable<T>.
 * CompileTimeInitialize then closes the matching method over T and keeps it in ObserveMethod,
 * which is serialized with the aspect for OnGetValue to use at run time.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using PostSharp.Aspects;
using PostSharp.Extensibility;
using PostSharp.Reflection;
using PostSharp.Serialization;

[Serializable]
[PSerializable]
[AttributeUsage(AttributeTargets.Property)]
public sealed class DispatcherObservableAspect : LocationInterceptionAspect
{
    private MethodInfo ObserveMethod { get; set; }

    public override void OnGetValue(LocationInterceptionArgs args)
    {
        base.OnGetValue(args);
        // The base call fills args.Value with the property's own getter result; the static method
        // is invoked with a null target and its result replaces what the getter returns.
        args.Value = ObserveMethod.Invoke(null, new object[] { args.Value });
    }

    public override bool CompileTimeValidate(LocationInfo locationInfo)
    {
        Type locationType = locationInfo.LocationType;
        if (!(locationType.IsGenericType && locationType.GetGenericTypeDefinition() == typeof(IObservable<>)))
        {
            throw new InvalidAnnotationException(StringResolver.ResolveString(-1973050174) + typeof(IObservable<>).Name + StringResolver.ResolveString(-1973050232) + locationInfo.Name + StringResolver.ResolveString(-1973050202));
        }
        if (locationType.GetGenericArguments().FirstOrDefault() == null)
        {
            throw new InvalidAnnotationException(StringResolver.ResolveString(-1973050174) + typeof(IObservable<>).Name + StringResolver.ResolveString(-1973050232) + locationInfo.Name + StringResolver.ResolveString(-1973050292));
        }
        return true;
    }

    public override void CompileTimeInitialize(LocationInfo targetLocation, AspectInfo aspectInfo)
    {
        Type elementType = targetLocation.LocationType.GetGenericArguments().FirstOrDefault();
        MethodInfo method = typeof(DispatcherObservable).GetMethods()
            .Where(m => m.Name == StringResolver.ResolveString(-1973050468))
            .FirstOrDefault(m => m.GetParameters().Length == 1)
            .MakeGenericMethod(elementType);
        ObserveMethod = method;
    }
}
