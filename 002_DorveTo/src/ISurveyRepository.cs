/*
 * Persistence contract for five record kinds, each saved, loaded by its own key type and listed;
 * four of them can also be deleted, and a parameterless Reload is offered as well.
 */
using System.Collections.Generic;

internal interface ISurveyRepository
{
    void SaveSurvey(CacheEntry2 survey);
    void SaveSite(LayerRecord site);
    void SaveLayer(ProductLicense layer);
    void SavePoint(ServerProfile point);
    void SaveRoute(Route route);
    CacheEntry2 LoadSurvey(ResourceKey key);
    LayerRecord LoadSite(AuthorityCode code);
    ProductLicense LoadLayer(ResourceLocator locator);
    ServerProfile LoadPoint(UnitKey key);
    Route LoadRoute(CompositeKey key);
    void DeleteSurvey(ResourceKey key);
    void DeleteSite(AuthorityCode code);
    void DeleteLayer(ResourceLocator locator);
    void DeletePoint(UnitKey key);
    /// <summary>
    /// Only the survey list takes a filter string; the other list calls take no arguments.
    /// </summary>
    IReadOnlyList<CacheEntry2> ListSurveys(string filter);
    IReadOnlyList<LayerRecord> ListSites();
    IReadOnlyList<ProductLicense> ListLayers();
    IReadOnlyList<ServerProfile> ListPoints();
    IReadOnlyList<Route> ListRoutes();
    void Reload();
}
