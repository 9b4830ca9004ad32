/// <summary>
/// Registers the coordinate transform and drawing importer implementations with the given registry.
/// </summary>
internal static class InterfaceRegistry
{
    public static void RegisterMappings(ITypeRegistry that)
    {
        that.RegisterMapping<ICoordinateTransform, CoordinateSystemConverter>();
        that.RegisterMapping<IDrawingImporter, KmlFileImporter>();
    }
}
