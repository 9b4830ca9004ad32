/// <summary>
/// The count of selected items.
/// </summary>
internal interface ISelectionCountProvider
{
}
