/*
 * Factory contract keyed by coordinate system name. Its creation methods return different
 * interfaces, its two Try methods report success as a bool with the result in an out parameter,
 * and RegisterAlias links an alias to a name.
 */
using DorveTo.Core.Common.Domain.CoordinateSystem;

interface ICoordinateSystemFactory2
{
    IElevationGrid CreateCoordinateSystem(string name, CompoundCoordinateSystem system, float offsetZ);

    IRasterSource CreateCompoundCoordinateSystem(string name, HorizontalCoordinateSystem system);

    IPropertyBag CreateHorizontalSystem(string name, HorizontalCoordinateSystem system);

    bool TryGetDisplayName(string name, out string displayName);

    bool TryGetCode(string name, out string code);

    bool IsKnownName(string name);

    /// <summary>
    /// Shares width, height, area and the overwrite flag with CreateGeographicSystem, which has no
    /// resolution argument.
    /// </summary>
    IProjectSession CreateProjection(int width, int height, HorizontalCoordinateSystem system, double resolution, string name, Rectangle2 area, bool overwrite);

    IImageWriter CreateGeographicSystem(int width, int height, HorizontalCoordinateSystem system, string name, Rectangle2 area, bool overwrite);

    void RegisterAlias(string name, string alias);
}
