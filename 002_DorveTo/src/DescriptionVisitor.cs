/*
 * Builds a localized text description for several kinds of visited item and keeps it for the
 * caller to read. Each Handle overload fills a resource format string with values read from the
 * item and stores the result. Callers invoke a Handle overload first and then GetDescription,
 * which returns null if no Handle has run yet.
 */
using DorveTo.Core.Resources.L10N.Common;

internal sealed class DescriptionVisitor : MessageHandlerBase2
{
    /// <summary>
    /// Holds the text from the most recent Handle call; each later call replaces it.
    /// </summary>
    private string description;

    public string GetDescription()
    {
        return this.description;
    }

    private void SetDescription(string result)
    {
        this.description = result;
    }

    public override void Handle(IVisibleItem2 vertex)
    {
        // Only the IsVisible flag is formatted in, so the text depends on how that boolean renders
        // as a string.
        this.SetDescription(string.Format(StringResources.HeightColor_Boundary_Format, vertex.IsVisible));
    }

    public override void Handle(IAcceptor vertex)
    {
        this.SetDescription(string.Format(StringResources.HeightColor_ContourLine_Format,
            vertex.GetVersion(),
            vertex.GetCode()));
    }

    public override void Handle(ILayerRemovePayload vertex)
    {
        this.SetDescription(string.Format(StringResources.HeightColor_DemTilePart_Format,
            vertex.GetVersion(),
            vertex.GetCode()));
    }

    public override void Handle(IDescribedPayload vertex)
    {
        // Unlike the overloads above, this one fills three placeholders, adding the item's own
        // description after version and code.
        this.SetDescription(string.Format(StringResources.HeightColor_DemTileVertex_Format,
            vertex.GetVersion(),
            vertex.GetCode(),
            vertex.GetDescription()));
    }

    public override void Handle(ILayerRenamePayload vertex)
    {
        this.SetDescription(string.Format(StringResources.HeightColor_TerrainModelPart_Format,
            vertex.GetVersion(),
            vertex.GetCode()));
    }

    public override void Handle(IProjectItemHandler vertex)
    {
        // This overload and the four after it share one format string and the same two arguments:
        // the index and the runtime type name of the item context. A null item context would throw
        // here.
        this.SetDescription(string.Format(StringResources.HeightColor_OrthophotoTilePart_Format, vertex.GetIndex(), vertex.GetItemContext().GetType()));
    }

    public override void Handle(IPropertyDescriptor vertex)
    {
        this.SetDescription(string.Format(StringResources.HeightColor_OrthophotoTilePart_Format, vertex.GetIndex(), vertex.GetItemContext().GetType()));
    }

    public override void Handle(IGroupItem vertex)
    {
        this.SetDescription(string.Format(StringResources.HeightColor_OrthophotoTilePart_Format, vertex.GetIndex(), vertex.GetItemContext().GetType()));
    }

    public override void Handle(ActiveItem vertex)
    {
        this.SetDescription(string.Format(StringResources.HeightColor_OrthophotoTilePart_Format, vertex.GetIndex(), vertex.GetItemContext().GetType()));
    }

    public override void Handle(IItemHandle vertex)
    {
        this.SetDescription(string.Format(StringResources.HeightColor_OrthophotoTilePart_Format, vertex.GetIndex(), vertex.GetItemContext().GetType()));
    }
}
