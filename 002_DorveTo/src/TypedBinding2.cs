/*
 * Holds per-type metadata and hooks for serialization: type flags worked out once at construction,
 * a reader and writer, a value factory, and lists of callbacks run around serializing,
 * deserializing and errors. The constructor unwraps the type, decides nullability and the
 * underlying type, then sets the active type, which recomputes two flags. SetActiveType keeps
 * those flags matched whenever the type changes later. Callback lists are created on first
 * request, so types that never register callbacks carry none, and the Invoke methods then do
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

internal abstract class TypedBinding2
{

    /// <summary>
    /// Set only through SetActiveType, which recomputes IsNullableTarget and IsComplex from it.
    /// </summary>
    private Type activeType;

    internal bool IsNullable;
    internal bool IsSimple;
    internal bool IsEnumerable;
    internal Type UnderlyingType;
    internal TokenKind Kind;
    internal InitPhase Category;
    internal bool IsReference;
    internal bool IsNullableTarget;
    internal bool IsComplex;

    internal TypedBinding2(Type type)
    {
        ArgumentGuard.NotNull(type, StringResolver.ResolveString(-1973381915));

        // Kept before unwrapping, so GetOriginalType returns the type exactly as passed in.
        originalType = type;
        type = JsonTypeHelper.Unwrap(type);
        IsNullable = JsonTypeHelper.AllowsNull(type);
        // When both checks hold, as for int?, the underlying type is int; otherwise the unwrapped
        // type itself is used.
        UnderlyingType = IsNullable && JsonTypeHelper.IsNullableType(type) ? Nullable.GetUnderlyingType(type) : type;
        // The active type starts as the underlying type, with its two flags already set.
        SetActiveType(UnderlyingType);
        IsSimple = TypeClassifier.IsSimpleType(UnderlyingType);
        IsEnumerable = ReflectionExtensions.IsEnumType(UnderlyingType);
        Kind = default(TokenKind);
    }

    private readonly Type originalType;
    public Type GetOriginalType() => originalType;

    public Type GetActiveType() => activeType;

    public void SetActiveType(Type value)
    {
        activeType = value;
        // IsNullableTarget is true for sealed types, and IsComplex is false for interfaces and
        // abstract types.
        IsNullableTarget = ReflectionExtensions.IsSealedType(activeType);
        IsComplex = !ReflectionExtensions.IsInterfaceType(activeType) && !ReflectionExtensions.IsAbstractType(activeType);
    }

    private bool? optionalFlag;
    public bool? GetOptionalFlag() => optionalFlag;

    public void SetOptionalFlag(bool? value)
    {
        optionalFlag = value;
    }

    private ValueSerializer reader;
    public ValueSerializer GetReader() => reader;

    public void SetReader(ValueSerializer value)
    {
        reader = value;
    }

    private ValueSerializer writer;
    internal ValueSerializer GetWriter() => writer;

    internal void SetWriter(ValueSerializer value)
    {
        writer = value;
    }


    private List<StreamingContextCallback> serializingCallbacks;

    public IList<StreamingContextCallback> GetSerializingCallbacks()
    {
        // Created on first request; callers add to the returned list directly.
        if (serializingCallbacks == null)
        {
            serializingCallbacks = new List<StreamingContextCallback>();
        }
        return serializingCallbacks;
    }

    private IList<StreamingContextCallback> serializedCallbacks;

    public IList<StreamingContextCallback> GetSerializedCallbacks()
    {
        if (serializedCallbacks == null)
        {
            serializedCallbacks = new List<StreamingContextCallback>();
        }
        return serializedCallbacks;
    }

    private IList<StreamingContextCallback> deserializingCallbacks;

    public IList<StreamingContextCallback> GetDeserializingCallbacks()
    {
        if (deserializingCallbacks == null)
        {
            deserializingCallbacks = new List<StreamingContextCallback>();
        }
        return deserializingCallbacks;
    }

    private IList<StreamingContextCallback> deserializedCallbacks;

    public IList<StreamingContextCallback> GetDeserializedCallbacks()
    {
        if (deserializedCallbacks == null)
        {
            deserializedCallbacks = new List<StreamingContextCallback>();
        }
        return deserializedCallbacks;
    }

    private IList<ErrorCallback> errorCallbacks;

    public IList<ErrorCallback> GetErrorCallbacks()
    {
        if (errorCallbacks == null)
        {
            errorCallbacks = new List<ErrorCallback>();
        }
        return errorCallbacks;
    }

    private Func<object> valueFactory;

    public Func<object> GetValueFactory() => valueFactory;

    public void SetValueFactory(Func<object> value)
    {
        valueFactory = value;
    }

    private bool tracked;

    public bool GetTracked() => tracked;

    public void SetTracked(bool value)
    {
        tracked = value;
    }

    internal void InvokeDeserializedCallbacks(object o, StreamingContext context)
    {
        // A list never requested stays null, so nothing runs; callbacks run in the order they were
        // added, and an exception from one stops the rest.
        if (deserializedCallbacks != null)
        {
            foreach (StreamingContextCallback callback in deserializedCallbacks)
            {
                callback(o, context);
            }
        }
    }

    internal void InvokeDeserializingCallbacks(object o, StreamingContext context)
    {
        if (deserializingCallbacks != null)
        {
            foreach (StreamingContextCallback callback in deserializingCallbacks)
            {
                callback(o, context);
            }
        }
    }

    internal void InvokeSerializedCallbacks(object o, StreamingContext context)
    {
        if (serializedCallbacks != null)
        {
            foreach (StreamingContextCallback callback in serializedCallbacks)
            {
                callback(o, context);
            }
        }
    }

    internal void InvokeSerializingCallbacks(object o, StreamingContext context)
    {
        if (serializingCallbacks != null)
        {
            foreach (StreamingContextCallback callback in serializingCallbacks)
            {
                callback(o, context);
            }
        }
    }

    internal void InvokeErrorCallbacks(object o, StreamingContext context, OperationOutcome converter)
    {
        if (errorCallbacks != null)
        {
            foreach (ErrorCallback callback in errorCallbacks)
            {
                callback(o, context, converter);
            }
        }
    }

    internal static StreamingContextCallback CreateStreamingCallback(MethodInfo methodInfo)
    {
        // Invokes the method on the object with the context as its only argument, discarding any
        // return value; exceptions arrive wrapped in TargetInvocationException.
        var execute = new StreamingContextCallback((_, __) => methodInfo.Invoke(_, new object[] {__}));
        return execute;
    }

    internal static ErrorCallback CreateErrorCallback(MethodInfo methodInfo)
    {
        // Works like the streaming callback, with the context and the outcome passed as the two
        // arguments.
        var execute = new ErrorCallback((_, __, ___) => methodInfo.Invoke(_, new object[] {__, ___}));
        return execute;
    }
}
