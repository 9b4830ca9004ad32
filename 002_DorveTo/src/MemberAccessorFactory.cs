/// <summary>
/// Abstract factory that turns reflection members into delegates. It makes invokers for methods, a
/// parameterless creation delegate for a type, and getters and setters for fields and properties.
/// The getters and setters take the target as T and pass values as object.
/// </summary>
abstract class MemberAccessorFactory {
    public abstract BinderInvoker<T, object> CreateMethodInvoker<T>(System.Reflection.MethodBase method);
    public abstract ParamsHandler<object> CreateDelegateInvoker(System.Reflection.MethodBase method);
    public abstract System.Func<T> CreateFactory<T>(System.Type type);
    public abstract System.Func<T, object> CreateGetter<T>(System.Reflection.PropertyInfo property);
    /// <summary>
    /// This has the same shape as the property getter, so callers can treat fields and properties
    /// alike.
    /// </summary>
    public abstract System.Func<T, object> CreateGetter<T>(System.Reflection.FieldInfo field);
    /// <summary>
    /// The field setter matches the property setter below, using T for the target and object for
    /// the value.
    /// </summary>
    public abstract System.Action<T, object> CreateSetter<T>(System.Reflection.FieldInfo field);
    public abstract System.Action<T, object> CreateSetter<T>(System.Reflection.PropertyInfo property);
}
