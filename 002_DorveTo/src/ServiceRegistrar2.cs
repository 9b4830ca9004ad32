internal static class ServiceRegistrar2
{
    /// <summary>
    /// Maps interfaces to their implementations; RemoteApiClient serves two interfaces.
    /// </summary>
    public static void RegisterAll(ITypeRegistry locator)
    {
        locator.RegisterMapping<IHttpApiClient, RemoteApiClient>();
        locator.RegisterMapping<IResettable, RemoteApiClient>();
        
        locator.RegisterMapping<IAsyncValidator, RemoteDownloader>();
        
        locator.RegisterMapping<IEntityLookup, SurveyGatewayClient>();
        
        locator.RegisterMapping<IAuditLog, LeaseService>();
        locator.RegisterMapping<IIdentitySettingsStore, IdentitySettingsStore>();
        locator.RegisterMapping<IGuidStore, CompanyLogoService>();
    }
}
