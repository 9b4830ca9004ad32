/// <summary>
/// Makes the 3D scene's pieces (terrain tiles, lines, areas, points, texts, markers, circles,
/// rectangles, arrows and dimension shapes) and registers each with the scene's display services;
/// GeometryFactory is the scene's own factory.
/// </summary>
internal interface GizmoFactory
{
	IdleMessage CreateTerrainTile(Vector32 origin, Vector33 extent, int frameId, ElevationResult elevation, BlobContentBase content);

	IPolygonShape CreateLine(ItemList pointList, bool addFace, DorveTo.Core.Common.Toolkit.Color.Color tint, DorveTo.Core.Common.Domain.Drawing.LineThickness lineThickness);

	IRenderable CreateArea(ReadOnlyFrameList pointBounds, float labelAngle, DorveTo.Core.Common.Toolkit.Color.Color tint, DorveTo.Core.Common.Domain.Drawing.LineThickness lineThickness, bool drawInFront, bool useLabelGridValue);

	IVisibleItem3 CreatePoint(Vector32 position, bool drawLabelInside, DorveTo.Core.Common.Toolkit.Color.Color labelTextColor, ColorValue labelTextBoxAlignment, DorveTo.Core.Common.Domain.Drawing.PointSymbolSize pointSymbolSize);

	ITextShape CreateText(Vector32 position, string definitionName, DorveTo.Core.Common.Toolkit.Color.Color tint, DorveTo.Core.Common.Domain.Drawing.TextSize textSizeOverride, FontStyle fontStyle, ITextStyle textStyle, bool useWhiteBackground);

	IMarkerShape CreateMarker(Vector32 position, Quaternion orientation, Vector33 pointVector, Document2 metrics);

	IMarkerShape CreateCircle(Vector32 position, Quaternion orientation, Vector33 pointVector, DorveTo.Core.Common.Toolkit.Color.Color overrideColor, Document2 metrics);

	Dimension CreateRectangle(Point2D vertexA, Point2D vertexB, DorveTo.Core.Common.Toolkit.Color.Color tint, bool flipNormalsIfNecessary);

	IColoredItem CreateArrow(Surface2 surface, DorveTo.Core.Common.Toolkit.Color.Color tint, bool weldPlanarBoundaries);

	IColorItem CreateDimension(IProjectCollections polygon, float polygonSmoothness, DorveTo.Core.Common.Toolkit.Color.Color tint, bool flipNormalsIfNecessary);
}
