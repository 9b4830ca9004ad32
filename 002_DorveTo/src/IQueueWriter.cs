/// <summary>
/// Enqueues an IEntityCatalog, with or without an explicit integer priority.
/// </summary>
internal interface IQueueWriter
{
    void Enqueue(IEntityCatalog catalog);
    void Enqueue(IEntityCatalog catalog, int priority);
}
