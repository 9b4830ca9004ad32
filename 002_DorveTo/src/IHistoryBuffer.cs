/// <summary>
/// History buffer of AlternateBatch items, with a change check, add, remove, selection move, undo,
/// redo and resize.
/// </summary>
interface IHistoryBuffer
{
    bool HasChanges();

    void AddItem(AlternateBatch item);

    void RemoveItem(AlternateBatch item);

    void MoveSelection(int from, int to);

    void Undo();

    void Redo();

    void ResizeTo(int width, int height);
}
