/// <summary>
/// A part of the document that is drawn in its read order.
/// </summary>
internal interface IDocumentPart
{
    int GetReadOrder();
}
