/// <summary>
/// Converts geometry values: doubles become a float per axis, and points, vectors, directions,
/// measurements, facets and collections convert to the same type. Paired Back methods exist for
/// vectors, items, sequences and surfaces.
/// </summary>
internal interface IValueConverter2 {
    float ToFloatX(double value);
    float ToFloatY(double value);
    float ToFloatZ(double value);
    Point2D Convert(Point2D value);
    Vector32 Convert(Vector32 value);
    Vector32 ConvertBack(Vector32 value);
    Vector33 ConvertVector(Vector33 value);
    Direction3D ConvertDirection(Direction3D value);
    Measurement2 ConvertMeasurement(Measurement2 value);
    TetraFacets ConvertFacets(TetraFacets value);
    ReadOnlyFrameList ConvertFrames(ReadOnlyFrameList value);
    ReadOnlyPointList ConvertPoints(ReadOnlyPointList value);
    /// <summary>
    /// ConvertPoints is overloaded for ReadOnlyPointList and ItemGroup, and each overload returns
    /// its input type.
    /// </summary>
    ItemGroup ConvertPoints(ItemGroup value);
    ItemList ConvertItems(ItemList value);
    ItemList ConvertItemsBack(ItemList value);
    ItemSequence ConvertSequence(ItemSequence value);
    ItemSequence ConvertSequenceBack(ItemSequence value);
    Surface2 ConvertSurface(Surface2 value);
    Surface2 ConvertSurfaceBack(Surface2 value);
}
