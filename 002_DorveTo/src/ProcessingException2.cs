/*
 * Exception for processing failures. Create builds the message through ErrorMessageBuilder from
 * the job and context, and the result has no inner exception.
 */
using System;

[Serializable]
internal partial class ProcessingException2 : Exception
{
    public ProcessingException2(string message)
        : base(message)
    {
    }

    public ProcessingException2(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    internal static ProcessingException2 Create(IJobStatus job, string context, string message)
    {
        message = ErrorMessageBuilder.Build(job, context, message);
        return new ProcessingException2(message);
    }
}
