/// <summary>
/// A document part that can be attached to a RenderBase renderer; Attach returns nothing.
/// </summary>
internal interface IAttachable2 : IDocumentPart
{
    void Attach(RenderBase renderer);
}
