/*
 * Carries an error message plus a source string and two integer codes. The Create overloads build
 * one from a JSON reader position or from a job status: ErrorMessageBuilder produces the message,
 * and the codes come from the status's progress and total only when the status reports completion;
 * otherwise both are zero.
 */
using System;
using Newtonsoft.Json;

[Serializable]
internal sealed class ApiException: ProcessingException2 {
  private readonly int code;
  private readonly int subcode;
  private readonly string source;

  public ApiException(string message)
    : this(message, null, 0, 0, null){
  }

  public ApiException(string message, Exception innerException)
    : this(message, null, 0, 0, innerException){
  }

  public ApiException(string message, string source, int code, int subcode, Exception? innerException)
    : base(message, innerException){
    this.source = source;
    this.code = code;
    this.subcode = subcode;
  }

  public int GetCode(){
    return code;
  }

  public int GetSubcode(){
    return subcode;
  }

  public string GetSource(){
    return source;
  }

  internal static ApiException Create(JsonReader reader, string message){
    return Create(reader, message, null);
  }

  internal static ApiException Create(JsonReader reader, string message, Exception? innerException){
    // The reader's Path becomes the source; a reader that doesn't implement IJobStatus gives a
    // null status, so both codes come out as 0.
    return Create(reader as IJobStatus, reader.Path, message, innerException);
  }

  internal static ApiException Create(IJobStatus? status, string source, string message, Exception? innerException){
    message = ErrorMessageBuilder.Build(status, source, message);

    (int jobCode, int jobSubcode) = status != null && status.IsComplete()
      ? (status.GetProgress(), status.GetTotal())
      : (0, 0);

    return new ApiException(message, source, jobCode, jobSubcode, innerException);
  }
}
