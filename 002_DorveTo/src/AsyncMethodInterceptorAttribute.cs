using System;

/// <summary>
/// Names the interceptor that wraps an asynchronous method. The program runs the marked method as
/// it is written.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
internal sealed class AsyncMethodInterceptorAttribute : Attribute
{
    public AsyncMethodInterceptorAttribute(Type interceptorType)
    {
        InterceptorType = interceptorType;
    }

    public Type InterceptorType { get; }
}
