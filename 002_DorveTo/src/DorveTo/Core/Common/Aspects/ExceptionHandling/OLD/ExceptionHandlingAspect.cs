using DorveTo.Core.Common.Toolkit.Validation;
using PostSharp.Aspects;

namespace DorveTo.Core.Common.Aspects.ExceptionHandling.OLD
{
    /// <summary>
    /// The exception handling aspect that service entry points are marked with: the messages it
    /// hands on are the error of the exception the method threw.
    /// </summary>
    [System.Serializable]
    public sealed class ExceptionHandlingAspect : global::ExceptionHandlingAspect
    {
        protected override ValidationMessageList CollectValidationMessages(MethodExecutionArgs args)
        {
            var messages = new ValidationMessageList();
            if (args.Exception != null)
            {
                messages.AddError(args.Exception);
            }
            return messages;
        }
    }
}
