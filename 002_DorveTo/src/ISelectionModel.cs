/// <summary>
/// Selection holder that can test, set from a TemplateItemsHolder, read as a ChangeSet, and clear.
/// </summary>
internal interface ISelectionModel
{
	bool HasSelection();

	void Select(TemplateItemsHolder holder);

	ChangeSet GetSelection();

	ChangeSet GetSelectionFor(TemplateItemsHolder holder);

	void ClearSelection();
}
