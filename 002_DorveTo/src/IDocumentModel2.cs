/// <summary>
/// Document part that also supplies its point geometry and a tolerance value.
/// </summary>
internal interface IDocumentModel2 : IAttachable2, IDocumentPart, IVisibleItem, IPropertyProvider
{
	ReadOnlyPointList GetGeometry();

	double GetTolerance();
}
