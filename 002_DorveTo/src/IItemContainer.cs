/// <summary>
/// A named container of IScopeTarget items that returns its selection as a RowsCallback.
/// </summary>
internal interface IItemContainer
{
    RowsCallback GetSelection();
    void AddItem(IScopeTarget item);
    void RemoveItem(IScopeTarget item);
    void SetName(string name);
}
