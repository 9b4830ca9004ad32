// Stand-in for PostSharp (PostSharp.Patterns.Threading), which no registry serves: the threading
// attributes. The dispatched-method aspect runs the intercepted body on the thread whose
// synchronization context (the WPF dispatcher's, on the UI thread) it was created on, or directly
// where there is none or the caller is already on that thread.
using System;
using System.Threading;
using System.Threading.Tasks;
using PostSharp.Aspects;

namespace PostSharp.Patterns.Threading
{
    /// <summary>Marks a class whose instances belong to the thread that made them.</summary>
    public interface IDispatcherObject
    {
    }

    /// <summary>Makes a class's instances belong to the thread (dispatcher) that made them.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class DispatcherObjectAttribute : Attribute
    {
    }

    /// <summary>Says that a member of a thread-affine object may be called from its own thread only.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class UseThreadAffinityAttribute : Attribute
    {
    }

    /// <summary>Says that a method may be re-entered while it awaits.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class ReentrantAttribute : Attribute
    {
    }

    /// <summary>Makes a method run on the dispatcher (UI) thread.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = true)]
    public sealed class DispatchedAttribute : MethodLevelAspect
    {
        /// <summary>The part of the aspect that stands on the class.</summary>
        public sealed class DispatcherObjectAspect : TypeLevelAspect
        {
        }

        /// <summary>The part of the aspect that stands on each dispatched method.</summary>
        public sealed class DispatchedMethodAspect : MethodInterceptionAspect
        {
            private readonly Thread thread = Thread.CurrentThread;

            private readonly SynchronizationContext context = SynchronizationContext.Current;

            public override Task OnInvokeAsync(MethodInterceptionArgs args)
            {
                if (context == null || Thread.CurrentThread == thread)
                {
                    return args.ProceedAsync();
                }

                var done = new TaskCompletionSource<bool>();
                context.Post(async _ =>
                {
                    try
                    {
                        await args.ProceedAsync();
                        done.SetResult(true);
                    }
                    catch (OperationCanceledException)
                    {
                        done.SetCanceled();
                    }
                    catch (Exception exception)
                    {
                        done.SetException(exception);
                    }
                }, null);
                return done.Task;
            }
        }
    }
}
