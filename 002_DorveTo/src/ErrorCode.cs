/// <summary>
/// The code that a ConfigurationException carries; the raw int it is built from is kept as is.
/// </summary>
internal enum ErrorCode
{
}
