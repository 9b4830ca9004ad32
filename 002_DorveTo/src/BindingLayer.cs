/// <summary>
/// Whether a bound value is required to be present, or to be non-null.
/// </summary>
internal enum BindingLayer
{
}
