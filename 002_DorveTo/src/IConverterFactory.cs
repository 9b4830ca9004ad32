/// <summary>
/// Makes project items, in the default styles, from geometry that a drawing tool has made: a
/// surface, a polyline, a polygon or a point.
/// </summary>
internal interface IConverterFactory
{
    IMarkerStyle CreateFromFpv(Surface2 surface);

    IStyledItem CreateFromHpu(ItemList polyline);

    IStrokeStyleProvider CreateFromMde(ItemSequence polygon);

    PointElement CreatePoint(Vector32 point);
}
