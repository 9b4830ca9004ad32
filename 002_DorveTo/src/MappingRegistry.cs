/// <summary>
/// Registers service implementations with the type registry.
/// </summary>
internal static class MappingRegistry
{
    /// <summary>
    /// Each call registers the first type argument as a service and the second as its
    /// implementation; RasterCache is registered for three services.
    /// </summary>
    public static void RegisterMappings(ITypeRegistry registry)
    {
        registry.RegisterMapping<IValidationRules, RasterValidator>();
        registry.RegisterMapping<ITextSetting, RasterCache>();
        // CoordinateSystemCatalog2 is registered both for the coordinate-system service and for
        // IRefreshable2.
        registry.RegisterMapping<ICoordinateSystemService, CoordinateSystemCatalog2>();
        registry.RegisterMapping<IRefreshable2, CoordinateSystemCatalog2>();
        registry.RegisterMapping<HeaderView, GdalBootstrapper>();
        registry.RegisterMapping<ICoordinateSystemFactory2, RasterCache>();
        registry.RegisterMapping<ILifecycle, RasterCache>();
        registry.RegisterMapping<FileTask, ResultFactory>();
        registry.RegisterMapping<FileLoaderBase, FileSourceLoader>();
        registry.RegisterMapping<DataSourceBase, SourceImporter>();
    }
}
