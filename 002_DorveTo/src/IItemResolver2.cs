/// <summary>
/// Resolves a measurement source from a surface, or merges two sources over points.
/// </summary>
internal interface IItemResolver2
{
    IMeasurementSource Resolve(Surface2 surface);
    IMeasurementSource Merge(IMeasurementSource first, IMeasurementSource second, ReadOnlyPointList points);
}
