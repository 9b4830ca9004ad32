/// <summary>
/// Builds a Surface2 from an item sequence and a stroke style provider.
/// </summary>
interface IRendererFactory {
    Surface2 CreateRenderer(ItemSequence items, IStrokeStyleProvider strokeStyle);
}
