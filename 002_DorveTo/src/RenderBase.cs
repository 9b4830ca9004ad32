/// <summary>
/// Abstract base requiring style, layout and input application from three source types.
/// </summary>
internal abstract class RenderBase
{
    public abstract void ApplyStyle(ITerrainSource source);

    public abstract void ApplyLayout(IDocumentModel2 model);

    public abstract void ApplyInput(IScalableItem item);
}
