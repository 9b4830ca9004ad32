/// <summary>
/// Callback taking a sender, a StreamingContext and an OperationOutcome, and returning nothing.
/// </summary>
internal delegate void SerializationCallback(
    object sender,
    System.Runtime.Serialization.StreamingContext context,
    OperationOutcome outcome);
