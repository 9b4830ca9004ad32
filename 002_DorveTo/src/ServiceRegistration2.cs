/// <summary>
/// Registers three default interface-to-type mappings on the given registry, one RegisterMapping
/// call each.
/// </summary>
internal static class ServiceRegistration2
{
	public static void RegisterDefaults(ITypeRegistry registry)
	{
		registry.RegisterMapping<ILinearSolver, LinearSystemSolver>();
		registry.RegisterMapping<IGeometryFactory, GridSurfaceBuilder>();
		registry.RegisterMapping<ISeriesCombiner, IContourService>();
	}
}
