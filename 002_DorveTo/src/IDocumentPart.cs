/// <summary>
/// A part of the document drawn in order: a lower read order is drawn first.
/// </summary>
internal interface IDocumentPart
{
    int GetReadOrder();
}
