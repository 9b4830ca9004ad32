/// <summary>
/// How a sign-in in the browser ended: None is success, the others say why it failed.
/// </summary>
internal enum ResultCode2
{
    None,
    MissingParameters,
    ErrorWhileFormating,
    UserCancel,
    Cancelled,
    NoCamera
}
