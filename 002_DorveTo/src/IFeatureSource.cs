/// <summary>
/// Extends IValueSource with index-based lookup of ScaledPoint features and IScalarSettings layers.
/// </summary>
internal interface IFeatureSource : IValueSource
{
    ScaledPoint GetFeature(int index);
    IScalarSettings GetLayer(int index);
}
