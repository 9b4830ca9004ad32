/*
 * Region enums with explicit values: RegionAutodetectionSource records where a region came from (0
 * to 4), and RegionOutcome records the region result (0 to 5).
 */
namespace Microsoft.Identity.Client.Region
{
    internal enum RegionAutodetectionSource
    {
        None = 0,
        FailedAutoDiscovery = 1,
        Cache = 2,
        EnvVariable = 3,
        Imds = 4
    }

    internal enum RegionOutcome
    {
        None = 0,
        UserProvidedValid = 1,
        UserProvidedAutodetectionFailed = 2,
        UserProvidedInvalid = 3,
        AutodetectSuccess = 4,
        FallbackToGlobal = 5
    }
}
