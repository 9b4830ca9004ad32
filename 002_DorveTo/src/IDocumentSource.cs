using System.Collections.Generic;

/// <summary>
/// Hands out telemetry sessions by id: a new one, the ones claimed since the last sweep, and the
/// claim of one by its id.
/// </summary>
internal interface IDocumentSource
{
    NamedCount GetDocument();

    IEnumerable<IKeyValueStore> GetDocumentItems();

    void CloseDocument();

    void OpenDocumentByName(string name);
}
