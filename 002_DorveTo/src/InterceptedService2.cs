/*
 * Implements IAsyncCounter by sending three of its four calls through PostSharp async method
 * interception. IncrementAsync, DecrementAsync and SetAsync each wrap their int in Arguments<int>
 * and build AsyncMethodInterceptionArgsImpl with a declaration identifier, method info and a
 * binding. They then await the matching aspect's OnInvokeAsync from ComponentAspectHolder. If the
 * aspect proceeds, the binding casts the instance back and calls a private core method on
 * stepController. ResetAsync skips interception and calls LoadPageAsync directly.
 */
#pragma warning disable 108 // new keyword hiding
#pragma warning disable CS1591
internal sealed class InterceptedService2 : IAsyncCounter {
   /// <summary>
   /// stringProcessor is stored by the constructor, while every call path below goes to
   /// stepController.
   /// </summary>
   private readonly IStringBatchProcessor stringProcessor;
   private readonly IStepController stepController;
   public InterceptedService2(IStringBatchProcessor stringProcessor, IStepController stepController) {
      this.stringProcessor = stringProcessor;
      this.stepController = stepController;
   }
   /// <summary>
   /// The int is boxed into typed Arguments so the aspect can read or change it before proceeding.
   /// </summary>
   async global::System.Threading.Tasks.Task IAsyncCounter.IncrementAsync(int value) {
      global::PostSharp.Aspects.Internals.Arguments<int> arguments = new global::PostSharp.Aspects.Internals.Arguments<int>();
      arguments.Arg0 = value;
      global::PostSharp.Aspects.Internals.AsyncMethodInterceptionArgsImpl interceptionArgs = new global::PostSharp.Aspects.Internals.AsyncMethodInterceptionArgsImpl(this, arguments);
      // Each intercepted method passes its own identifier value, so the aspect can tell the call
      // sites apart.
      interceptionArgs.DeclarationIdentifier = new global::PostSharp.Reflection.DeclarationIdentifier(2892243694535442433L);
      interceptionArgs.Method = ComponentAspectHolder.MethodA;
      // This binding routes proceed to SetPageCoreAsync, so an increment that goes ahead calls
      // SetPage with the given value.
      interceptionArgs.TypedBinding = ProcessBinding.Instance;
      // The core method runs only if the aspect proceeds through the binding; exceptions from the
      // aspect or the core surface from this await.
      await ComponentAspectHolder.LocationA.OnInvokeAsync(interceptionArgs);
   }
   async global::System.Threading.Tasks.Task IAsyncCounter.DecrementAsync(int value) {
      global::PostSharp.Aspects.Internals.Arguments<int> arguments = new global::PostSharp.Aspects.Internals.Arguments<int>();
      arguments.Arg0 = value;
      global::PostSharp.Aspects.Internals.AsyncMethodInterceptionArgsImpl interceptionArgs = new global::PostSharp.Aspects.Internals.AsyncMethodInterceptionArgsImpl(this, arguments);
      interceptionArgs.DeclarationIdentifier = new global::PostSharp.Reflection.DeclarationIdentifier(2892243694535442434L);
      interceptionArgs.Method = ComponentAspectHolder.MethodB;
      // This binding leads to SetPriorityCoreAsync, so a decrement that goes ahead calls
      // SetPriority with the value.
      interceptionArgs.TypedBinding = NotifyBinding.Instance;
      await ComponentAspectHolder.LocationB.OnInvokeAsync(interceptionArgs);
   }
   /// <summary>
   /// Not async, so the controller's task is returned as is, with no interception and no extra
   /// state machine.
   /// </summary>
   global::System.Threading.Tasks.Task IAsyncCounter.ResetAsync(int value) {
      return this.stepController.LoadPageAsync(value);
   }
   async global::System.Threading.Tasks.Task IAsyncCounter.SetAsync(int value) {
      global::PostSharp.Aspects.Internals.Arguments<int> arguments = new global::PostSharp.Aspects.Internals.Arguments<int>();
      arguments.Arg0 = value;
      global::PostSharp.Aspects.Internals.AsyncMethodInterceptionArgsImpl interceptionArgs = new global::PostSharp.Aspects.Internals.AsyncMethodInterceptionArgsImpl(this, arguments);
      interceptionArgs.DeclarationIdentifier = new global::PostSharp.Reflection.DeclarationIdentifier(2892243694535442436L);
      interceptionArgs.Method = ComponentAspectHolder.MethodC;
      // This binding leads to SaveCoreAsync, so SetAsync ends in stepController.SaveAsync.
      interceptionArgs.TypedBinding = ValidateBinding.Instance;
      await ComponentAspectHolder.LocationC.OnInvokeAsync(interceptionArgs);
   }
   /// <summary>
   /// SetPage runs synchronously before a completed task is returned, so any exception it raises is
   /// thrown straight out of the call rather than stored in the task.
   /// </summary>
   private global::System.Threading.Tasks.Task SetPageCoreAsync(int value) {
      this.stepController.SetPage(value);
      return global::System.Threading.Tasks.Task.CompletedTask;
   }
   private global::System.Threading.Tasks.Task SetPriorityCoreAsync(int value) {
      this.stepController.SetPriority(value);
      return global::System.Threading.Tasks.Task.CompletedTask;
   }
   private global::System.Threading.Tasks.Task SaveCoreAsync(int value) {
      return this.stepController.SaveAsync(value);
   }
   private sealed class ValidateBinding : global::PostSharp.Aspects.Internals.AsyncMethodBinding {
      public static ValidateBinding Instance = new ValidateBinding();
      /// <summary>
      /// The instance must be an InterceptedService2 and the arguments an Arguments&lt;int&gt;,
      /// otherwise the casts throw InvalidCastException.
      /// </summary>
      public override global::System.Threading.Tasks.Task InvokeAsync(ref object instance, global::PostSharp.Aspects.Arguments arguments, object aspectArgs) {
         InterceptedService2 service = (InterceptedService2) instance;
         global::PostSharp.Aspects.Internals.Arguments<int> typedArguments = (global::PostSharp.Aspects.Internals.Arguments<int>) arguments;
         return service.SaveCoreAsync(typedArguments.Arg0);
      }
   }
   private sealed class ProcessBinding : global::PostSharp.Aspects.Internals.AsyncMethodBinding {
      public static ProcessBinding Instance = new ProcessBinding();
      /// <summary>
      /// ProcessBinding sits behind IncrementAsync and forwards Arg0 to SetPageCoreAsync.
      /// </summary>
      public override global::System.Threading.Tasks.Task InvokeAsync(ref object instance, global::PostSharp.Aspects.Arguments arguments, object aspectArgs) {
         InterceptedService2 service = (InterceptedService2) instance;
         global::PostSharp.Aspects.Internals.Arguments<int> typedArguments = (global::PostSharp.Aspects.Internals.Arguments<int>) arguments;
         return service.SetPageCoreAsync(typedArguments.Arg0);
      }
   }
   private sealed class NotifyBinding : global::PostSharp.Aspects.Internals.AsyncMethodBinding {
      public static NotifyBinding Instance = new NotifyBinding();
      /// <summary>
      /// NotifyBinding sits behind DecrementAsync and forwards Arg0 to SetPriorityCoreAsync.
      /// </summary>
      public override global::System.Threading.Tasks.Task InvokeAsync(ref object instance, global::PostSharp.Aspects.Arguments arguments, object aspectArgs) {
         InterceptedService2 service = (InterceptedService2) instance;
         global::PostSharp.Aspects.Internals.Arguments<int> typedArguments = (global::PostSharp.Aspects.Internals.Arguments<int>) arguments;
         return service.SetPriorityCoreAsync(typedArguments.Arg0);
      }
   }
}
#pragma warning restore 108
#pragma warning restore CS1591
