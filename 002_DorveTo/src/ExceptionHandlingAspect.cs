/*
 * Base class for a PostSharp method-boundary aspect. Subclasses supply validation messages through
 * CollectValidationMessages and can keep an exception callback with SetExceptionHandler and
 * GetExceptionHandler. RuntimeInitialize, OnEntry, the PendingHandler property and the ReportError
 * and ReportUnauthorized overloads do no work inline. Each one packs the aspect instance and its
 * own parameters into an object array. It then hands that array, a key string and the resource
 * stream to a reader obtained from ResourceLoader.
 */
#pragma warning disable 108 // new keyword hiding
#pragma warning disable CS1591
[global::System.Serializable()]
public abstract class ExceptionHandlingAspect : global::PostSharp.Aspects.OnMethodBoundaryAspect {
   /// <summary>
   /// NonSerialized keeps this field out of the serialized aspect state, so after deserialization
   /// it holds null until something assigns it.
   /// </summary>
   [global::System.NonSerialized()]
   private string aspectName;
   /// <summary>
   /// Within this class, this field is read and written only through GetExceptionHandler and
   /// SetExceptionHandler.
   /// </summary>
   private global::System.Action<global::System.Exception> exceptionHandler;
   private global::System.Action<global::System.Exception> pendingHandler;
   /// <summary>
   /// Subclasses build the validation messages for the intercepted call that args describes.
   /// </summary>
   protected abstract global::DorveTo.Core.Common.Toolkit.Validation.ValidationMessageList CollectValidationMessages(global::PostSharp.Aspects.MethodExecutionArgs args);
   public override void RuntimeInitialize(global::System.Reflection.MethodBase method) {
      // The aspect instance always goes at index 0, and the method's own parameters follow in
      // declaration order; every delegating member below uses this layout.
      object[] arguments = new object[2];
      arguments[0] = this;
      arguments[1] = method;
      ResourceLoader.CreateReader().Execute(ResourceLoader.GetResourceStream(), ",9e<$-RPH4", arguments);
   }
   protected global::System.Action<global::System.Exception> GetExceptionHandler() {
      return this.exceptionHandler;
   }
   protected void SetExceptionHandler(global::System.Action<global::System.Exception> handler) {
      this.exceptionHandler = handler;
   }
   private global::System.Action<global::System.Exception> PendingHandler {
      get {
         object[] arguments = new object[1];
         arguments[0] = this;
         // Evaluate returns object, so the result is cast back to the handler delegate type, and
         // any other type raises InvalidCastException here.
         return (global::System.Action<global::System.Exception>) ResourceLoader.CreateReader().Evaluate(ResourceLoader.GetResourceStream(), "", arguments);
      }
      set {
         object[] arguments = new object[2];
         arguments[0] = this;
         arguments[1] = value;
         ResourceLoader.CreateReader().Execute(ResourceLoader.GetResourceStream(), ",9e9u-RP6.", arguments);
      }
   }
   public override void OnEntry(global::PostSharp.Aspects.MethodExecutionArgs args) {
      object[] arguments = new object[2];
      arguments[0] = this;
      arguments[1] = args;
      ResourceLoader.CreateReader().Execute(ResourceLoader.GetResourceStream(), ",9e<%-RP<0", arguments);
   }
   /// <summary>
   /// This overload reports a caught exception; the overload below carries a plain message string
   /// instead.
   /// </summary>
   private void ReportError(global::PostSharp.Aspects.MethodExecutionArgs args, global::System.Exception exception) {
      object[] arguments = new object[3];
      arguments[0] = this;
      arguments[1] = args;
      arguments[2] = exception;
      ResourceLoader.CreateReader().Execute(ResourceLoader.GetResourceStream(), ",9e;#-RP9/", arguments);
   }
   private void ReportError(global::PostSharp.Aspects.MethodExecutionArgs args, string message) {
      object[] arguments = new object[3];
      arguments[0] = this;
      arguments[1] = args;
      arguments[2] = message;
      ResourceLoader.CreateReader().Execute(ResourceLoader.GetResourceStream(), ",9e97-RRq%", arguments);
   }
   /// <summary>
   /// This overload is for the domain's MethodNotAuthorizedException, so that case can be reported
   /// apart from general errors.
   /// </summary>
   private void ReportUnauthorized(global::PostSharp.Aspects.MethodExecutionArgs args, global::DorveTo.Core.Common.Domain.ApplicationMode.MethodNotAuthorizedException exception) {
      object[] arguments = new object[3];
      arguments[0] = this;
      arguments[1] = args;
      arguments[2] = exception;
      ResourceLoader.CreateReader().Execute(ResourceLoader.GetResourceStream(), ",9e:\"-RRn$", arguments);
   }
   /// <summary>
   /// Handler is static, so one value is shared by every HandlerHolder, and Instance is a single
   /// shared object.
   /// </summary>
   [global::System.Serializable()]
   private sealed class HandlerHolder {
      public static global::System.Action<global::System.Exception> Handler;
      public static readonly HandlerHolder Instance = new HandlerHolder();
      internal void Rethrow(global::System.Exception exception) {
         // Throwing the exception object with `throw exception` restarts its stack trace at this
         // line.
         throw exception;
      }
   }
}
#pragma warning restore 108
#pragma warning restore CS1591
