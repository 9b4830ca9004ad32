/*
 * Runs a survey task behind the ITaskRunner interface. ExecuteAsync only calls the actionable's
 * Initialize synchronously and returns an already completed task. ExecuteWithResultAsync goes
 * through a PostSharp async method interception: it fills interception arguments, awaits the
 * aspect's OnInvokeAsync, and reads the bool from TypedReturnValue. The binding set as
 * TypedBinding is the path to the real work: it calls InvokeCoreAsync, which asks the notifier's
 * RunWhen with a null argument.
 */
using System;
using System.Threading.Tasks;

using PostSharp.Aspects;

internal sealed class InterceptedSurveyService : ITaskRunner
{
    //fields
    private readonly IActionable actionable;
    private readonly IObservableNotifier notifier;

    //ctors
    public InterceptedSurveyService(IActionable actionable, IObservableNotifier notifier)
    {
        this.actionable = actionable;
        this.notifier = notifier;
    }

    System.Threading.Tasks.Task ITaskRunner.ExecuteAsync()
    {
        this.actionable.Initialize();
        Task completedTask = Task.CompletedTask;
        return completedTask;
    }

    async System.Threading.Tasks.Task<bool> ITaskRunner.ExecuteWithResultAsync()
    {
        var interceptionArgs = new PostSharp.Aspects.Internals.AsyncMethodInterceptionArgsImpl<bool>(this, Arguments.Empty);
        interceptionArgs.DeclarationIdentifier = new PostSharp.Reflection.DeclarationIdentifier(2892243694536228866L);
        interceptionArgs.Method = AspectHolder.CurrentMethod;
        interceptionArgs.TypedBinding = AsyncInterceptorBinding.Instance;
        await AspectHolder.PropertyAspect.OnInvokeAsync(interceptionArgs);
        return interceptionArgs.TypedReturnValue;
    }

    //method
    private Task<bool> InvokeCoreAsync()
    {
        var result = this.notifier.RunWhen(null);
        return result;
    }

    [PostSharp.Aspects.Internals.DebuggerAspectGeneratedCode]
    private sealed class AsyncInterceptorBinding : PostSharp.Aspects.Internals.AsyncMethodBinding<bool>
    {
        public static AsyncInterceptorBinding Instance = new AsyncInterceptorBinding();

        public override Task<bool> InvokeAsync(ref object instance, Arguments args, object state)
        {
            // The instance comes from interception arguments built with this, so the cast holds
            // for calls made through ExecuteWithResultAsync.
            var service = (InterceptedSurveyService)instance;
            var task = service.InvokeCoreAsync();
            return task;
        }
    }
}
