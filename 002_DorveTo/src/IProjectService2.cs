/*
 * A project service that is also a session event source and an IBinaryStore. It exposes project
 * settings, session state and a document store. It saves, updates and loads IEntityInfo items, and
 * loads cache entries, maps, layer records and status by CacheContext and name. Snapshot, report
 * and archive exports each take a TokenCacheNotificationArgs event from Microsoft.Identity.Client.
 * Four bool queries report whether the project is online, loaded, dirty, and has changes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

internal interface IProjectService2 : ISessionEventSource, IBinaryStore
{
    ProjectSettings GetProjectSettings();
    IByteStore GetSessionState();
    ISurveyRepository GetDocumentStore();
    Task SaveItem(IEntityInfo item, RenderSession session);
    Task<IEnumerable<IEntityInfo>> LoadItems(CacheContext context);
    /// <summary>
    /// Returns three results at once as a tuple: a cache entry, a license and a request descriptor.
    /// </summary>
    Task<Tuple<CacheEntry2, ProductLicense, RequestDescriptor>> LoadWithOptions(CacheContext context, AuthResult2 authentication);
    Task<CacheEntry2> LoadCache(CacheContext context);
    ProductLicense BuildReport(ResourceLocator locator);
    Task<LayerRecord> FindByName(CacheContext context, string name);
    Task<IDictionary<string, EntryInfo>> LoadMap(CacheContext context, string name);
    void UpdateItem(IEntityInfo item, RenderSession session);
    /// <summary>
    /// Returns a nullable bool, which gives a third state beside true and false.
    /// </summary>
    Task<bool?> CheckStatus(CacheContext context, string name);
    void SetActive(string name);
    /// <summary>
    /// The Microsoft.Identity.Client type is fully qualified here instead of being brought in with
    /// a using directive.
    /// </summary>
    Task ExportSnapshot(Microsoft.Identity.Client.TokenCacheNotificationArgs sessionEvent);
    Task ExportReport(Microsoft.Identity.Client.TokenCacheNotificationArgs sessionEvent);
    Task ExportArchive(Microsoft.Identity.Client.TokenCacheNotificationArgs sessionEvent);
    bool IsOnline();
    bool IsLoaded();
    bool IsDirty();
    bool HasChanges();
}
