/// <summary>
/// The class of a visual as the native display reports it in StateSnapshot (an int-sized value
/// that the code only shows).
/// </summary>
internal enum StatusCode
{
}
