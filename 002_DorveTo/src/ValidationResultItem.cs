/// <summary>
/// One item that a validation result lists.
/// </summary>
internal sealed class ValidationResultItem
{
}
