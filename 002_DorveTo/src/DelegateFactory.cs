/*
 * Supplies reflection-backed delegates that construct objects, call methods or constructors, and
 * read or write fields and properties. One shared instance is created in the static constructor
 * and handed out by GetInstance. Each Create method first rejects a null argument, then captures
 * the reflection object in a closure, so every later call goes through Invoke, GetValue or
 * SetValue at call time.
 */
using System;
using System.Reflection;

/// <summary>
/// Builds reflection based delegates for creating objects, invoking methods and accessing members.
/// </summary>
internal sealed class DelegateFactory : MemberAccessorFactory
{
    private static readonly DelegateFactory Instance;

    static DelegateFactory()
    {
        Instance = new DelegateFactory();
    }

    internal static MemberAccessorFactory GetInstance()
    {
        return Instance;
    }

    public override ParamsHandler<object> CreateDelegateInvoker(MethodBase method)
    {
        ArgumentGuard.NotNull(method, StringResolver.ResolveString(-1973195356));
        ConstructorInfo constructor = method as ConstructorInfo;
        // A ConstructorInfo builds and returns a new object from args. Any other method is invoked
        // with a null target, so only static methods fit the second path.
        if (constructor != null)
        {
            return args => constructor.Invoke(args);
        }
        return args => method.Invoke(null, args);
    }

    public override BinderInvoker<T, object> CreateMethodInvoker<T>(MethodBase method)
    {
        ArgumentGuard.NotNull(method, StringResolver.ResolveString(-1973195356));
        ConstructorInfo constructor = method as ConstructorInfo;
        if (constructor != null)
        {
            // For constructors the target argument is ignored and a fresh instance is built from
            // args alone.
            return (target, args) => constructor.Invoke(args);
        }
        return (target, args) => method.Invoke(target, args);
    }

    public override Func<T> CreateFactory<T>(Type type)
    {
        ArgumentGuard.NotNull(type, StringResolver.ResolveString(-1973398784));
        // Activator.CreateInstance yields a default value type even without a declared
        // parameterless constructor. Reference types instead need a constructor found by
        // GetDefaultConstructor.
        if (ReflectionExtensions.IsValueTypeKind(type))
        {
            return () => (T)Activator.CreateInstance(type);
        }
        var constructor = JsonTypeHelper.GetDefaultConstructor(type, true);
        return () => (T)constructor.Invoke(null);
    }

    public override Func<T, object> CreateGetter<T>(PropertyInfo property)
    {
        ArgumentGuard.NotNull(property, StringResolver.ResolveString(-1973195332));
        // The null index array means only non-indexed properties are read this way.
        return target => property.GetValue(target, null);
    }

    public override Func<T, object> CreateGetter<T>(FieldInfo field)
    {
        ArgumentGuard.NotNull(field, StringResolver.ResolveString(-1973195430));
        return target => field.GetValue(target);
    }

    public override Action<T, object> CreateSetter<T>(FieldInfo field)
    {
        ArgumentGuard.NotNull(field, StringResolver.ResolveString(-1973195430));
        return (target, value) => field.SetValue(target, value);
    }

    public override Action<T, object> CreateSetter<T>(PropertyInfo property)
    {
        ArgumentGuard.NotNull(property, StringResolver.ResolveString(-1973195332));
        return (target, value) => property.SetValue(target, value, null);
    }
}
