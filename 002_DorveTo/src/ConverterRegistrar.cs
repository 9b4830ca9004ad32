/// <summary>
/// Registers four interface-to-implementation mappings in the given type registry, one call per
/// interface.
/// </summary>
internal static class ConverterRegistrar
{

	public static void RegisterConverters(ITypeRegistry registry)
	{
		registry.RegisterMapping<IImageLoader, ImageLoader>();
		registry.RegisterMapping<IColorMatrixSink, ClipboardExporter>();
		registry.RegisterMapping<ICharMapper, FallbackGlyphProvider>();
		registry.RegisterMapping<INameProvider, WmiDeviceReader>();
	}
}
