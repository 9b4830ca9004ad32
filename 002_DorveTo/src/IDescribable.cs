/// <summary>
/// Marks an item that carries a description.
/// </summary>
internal interface IDescribable
{
}
