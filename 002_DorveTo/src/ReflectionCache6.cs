/*
 * Static store for reflection objects and delegates. Each cached invoker or Func has a public
 * getter and a private setter. The factory methods build ParamsHandler delegates from a generic
 * method or a dictionary type held in static fields. CreateSingleArgInvoker and
 * CreateDictionaryFactory read genericMethod and dictionaryType, so those fields must be set
 * before either is called. Nested helpers adapt arguments: one turns key/value pairs into tuples
 * for a dictionary constructor, and another pairs an invocation's value with a context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

internal static class ReflectionCache6
{
    //statics
    private static bool initialized;
    private static MethodInfo genericMethod;
    private static Type dictionaryType;
    private static Assembly assembly;
    private static BinderInvoker<object, object> invokerCache1;
    private static BinderInvoker<object, object> invokerCache2;
    private static BinderInvoker<object, object> invokerCache3;
    private static BinderInvoker<object, object> invokerCache4;
    private static BinderInvoker<object, object> invokerCache5;
    private static Func<object, object> funcCache1;
    private static Func<object, object> funcCache2;
    private static Func<object, object> funcCache3;
    private static BinderInvoker<object, object> invokerCache6;
    private static readonly object syncRoot = new object();

    public static Assembly GetAssembly() => assembly;

    private static void SetAssembly(Assembly value)
    {
        assembly = value;
    }

    public static BinderInvoker<object, object> GetInvokerCache1() => invokerCache1;

    private static void SetInvokerCache1(BinderInvoker<object, object> value)
    {
        invokerCache1 = value;
    }

    public static BinderInvoker<object, object> GetInvokerCache2() => invokerCache2;

    private static void SetInvokerCache2(BinderInvoker<object, object> value)
    {
        invokerCache2 = value;
    }

    public static BinderInvoker<object, object> GetInvokerCache3() => invokerCache3;

    private static void SetInvokerCache3(BinderInvoker<object, object> value)
    {
        invokerCache3 = value;
    }

    public static BinderInvoker<object, object> GetInvokerCache4() => invokerCache4;

    private static void SetInvokerCache4(BinderInvoker<object, object> value)
    {
        invokerCache4 = value;
    }

    public static BinderInvoker<object, object> GetInvokerCache5() => invokerCache5;

    private static void SetInvokerCache5(BinderInvoker<object, object> value)
    {
        invokerCache5 = value;
    }

    public static Func<object, object> GetFuncCache1() => funcCache1;

    private static void SetFuncCache1(Func<object, object> value)
    {
        funcCache1 = value;
    }

    public static Func<object, object> GetFuncCache2() => funcCache2;

    private static void SetFuncCache2(Func<object, object> value)
    {
        funcCache2 = value;
    }

    public static Func<object, object> GetFuncCache3() => funcCache3;

    private static void SetFuncCache3(Func<object, object> value)
    {
        funcCache3 = value;
    }

    public static BinderInvoker<object, object> GetInvokerCache6() => invokerCache6;

    private static void SetInvokerCache6(BinderInvoker<object, object> value)
    {
        invokerCache6 = value;
    }

    private static MethodInfo FindMethod(Type instanceType, string name, BindingFlags aritity)
    {
        // Tries the given flags first. If nothing matches and NonPublic was not among them, it
        // retries with NonPublic added, and returns null when that also fails. As with
        // Type.GetMethod, several overloads with the same name throw AmbiguousMatchException.
        MethodInfo methodInfo = instanceType.GetMethod(name, aritity);
        if (methodInfo == (MethodInfo)null)
        {
            if ((aritity & BindingFlags.NonPublic) != BindingFlags.NonPublic)
            {
                methodInfo = instanceType.GetMethod(name, aritity | BindingFlags.NonPublic);
            }
        }

        return methodInfo;
    }

    public static ParamsHandler<object> CreateSingleArgInvoker(Type type)
    {
        // genericMethod must be a generic method definition with one type parameter;
        // MakeGenericMethod throws otherwise, or when type breaks its constraints.
        var genericMethodInfo = genericMethod.MakeGenericMethod(type);
        var invoker = ConverterFactory.CreatePlatformAdapter().CreateDelegateInvoker(genericMethodInfo);

        return invoker;
    }

    public static ParamsHandler<object> CreateDictionaryFactory<TKey, TValue>()
    {
        var converter = new KeyValueTupleConverter<TKey, TValue>();
        var keyType = typeof(TKey);
        var valueType = typeof(TValue);
        // Example: TKey string and TValue int close dictionaryType as <string, int> and look for
        // its constructor taking IEnumerable<Tuple<string, int>>; GetConstructor gives null if
        // none exists.
        var constructedType = dictionaryType.MakeGenericType(keyType, valueType);
        var constructorArgumentTypes = new[] { typeof(IEnumerable<Tuple<TKey, TValue>>) };
        var constructorInfo = constructedType.GetConstructor(constructorArgumentTypes);
        converter.factory = ConverterFactory.CreatePlatformAdapter().CreateDelegateInvoker(constructorInfo);

        // The returned handler takes key/value pairs, not tuples; the converter adapts them before
        // calling the constructor delegate.
        return new ParamsHandler<object>(converter.Convert);
    }

    private sealed class KeyValueTupleConverter<T0, T1>
    {
        //fields
        public ParamsHandler<object> factory;

        internal object Convert(object[] args)
        {
            // args[0] must be an IEnumerable of KeyValuePair<T0, T1>, or the cast throws. Select
            // is lazy, so the pairs are read only as the constructor enumerates the tuples.
            IEnumerable<KeyValuePair<T0, T1>> pairs = (IEnumerable<KeyValuePair<T0, T1>>)args[0];
            IEnumerable<Tuple<T0, T1>> tuples = pairs.Select(d => new Tuple<T0, T1>(d.Key, d.Value));
            object instance = this.factory(new object[] { tuples });
            return instance;
        }
    }

    private sealed class BoundInvoker
    {
        //fields
        public BinderInvoker<object, object> target;
        public BinderInvoker<object, object> context;

        internal object Invoke(object instance, object[] arguments)
        {
            // The target's return value is paired with context in a new InvocationResult rather
            // than returned directly.
            var invocationValue = target(instance, arguments);
            var result = new InvocationResult(invocationValue, context);
            return result;
        }
    }

    [Serializable]
    private sealed class TupleSelectorCache<T0, T1>
    {
        //statics
        public static readonly ReflectionCache6.TupleSelectorCache<T0, T1> Instance = new ReflectionCache6.TupleSelectorCache<T0, T1>();
        public static Func<KeyValuePair<T0, T1>, Tuple<T0, T1>> cachedSelector;

        internal Tuple<T0, T1> CreateTuple(KeyValuePair<T0, T1> oger)
        {
            // Copies Key and Value into a new tuple, the same mapping KeyValueTupleConverter
            // performs inline.
            Tuple<T0, T1> tuple = new Tuple<T0, T1>(oger.Key, oger.Value);
            return tuple;
        }
    }
}
