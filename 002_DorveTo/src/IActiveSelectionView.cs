/// <summary>
/// A selectable item on the map: whether its selection shows and whether it is locked against
/// selection.
/// </summary>
internal interface IActiveSelectionView : IFlagProvider2
{
	bool IsSelectionVisible();

	bool IsSelectionLocked();
}
