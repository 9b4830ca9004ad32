/*
 * Contract for a data source that gives its display item, metadata and names, lists items
 * asynchronously with or without a filter, builds report pages for chosen columns, and deletes or
 * exports items. It also holds editable description, path and owner text beside a change flag and
 * a key. Layers can be listed, found by name or added.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

public interface IDataSource
{
    IDisplayItem GetDisplayItem();
    SourceMetadata GetMetadata();
    string GetDisplayName();
    Task<IEnumerable<IEntityInfo>> GetItemsAsync();
    Task<IEnumerable<IEntityInfo>> GetItemsAsync(string filter);
    /// <summary>
    /// Two overloads pick the item either by an IEntityInfo or by a string key.
    /// </summary>
    ReportPage BuildReport(IEnumerable<string> columns, IEntityInfo item);
    ReportPage BuildReport(IEnumerable<string> columns, string itemKey);
    Task DeleteItemAsync(IEntityInfo item);
    IEnumerable<SourceLayer> GetLayers();

    /// <summary>
    /// EditorBrowsable(Never) hides this member from IntelliSense, but any code holding the
    /// interface can still call it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    SourceLayer FindLayer(string name);

    [EditorBrowsable(EditorBrowsableState.Never)]
    void AddLayer(SourceLayer layer);

    string GetDescription();
    void SetDescription(string description);
    string GetPath();
    void SetPath(string path);
    bool HasChanges();
    string GetOwner();
    void SetOwner(string owner);

    [EditorBrowsable(EditorBrowsableState.Never)]
    Task<ApiResponse> ExportAsync(IEnumerable<string> columns, IEntityInfo item);

    [EditorBrowsable(EditorBrowsableState.Never)]
    Task<ApiResponse> ExportAsync(IEnumerable<string> columns, IEntityInfo item, string target, bool overwrite);

    string GetKey();
}
