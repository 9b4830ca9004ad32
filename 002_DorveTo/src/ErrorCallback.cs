using System.Runtime.Serialization;

/// <summary>
/// Called when serializing or deserializing an object fails: the object, the streaming context and
/// the outcome of the failed operation.
/// </summary>
internal delegate void ErrorCallback(object o, StreamingContext context, OperationOutcome outcome);
