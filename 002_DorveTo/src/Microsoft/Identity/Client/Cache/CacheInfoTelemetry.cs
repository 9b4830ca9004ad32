/*
 * Cache telemetry codes with explicit values 0 to 4, so their numbers stay fixed.
 */
namespace Microsoft.Identity.Client.Cache
{
    internal enum CacheInfoTelemetry
    {
        None = 0,
        ForceRefresh = 1,
        NoCachedAT = 2,
        Expired = 3,
        RefreshIn = 4
    }
}
