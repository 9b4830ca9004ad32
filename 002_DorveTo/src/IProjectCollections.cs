/*
 * Read-only lists of a project's points, lines, polygons, surfaces, sections, texts and symbols,
 * each in its own record type.
 */
using System.Collections.Generic;

internal interface IProjectCollections
{
	IReadOnlyList<Point2D> GetPoints();

	IReadOnlyList<LineRecord> GetLines();

	IReadOnlyList<Edge2> GetPolygons();

	IReadOnlyList<Contour3> GetSurfaces();

	IReadOnlyList<Hole> GetSections();

	IReadOnlyList<ContourRecord> GetTexts();

	IReadOnlyList<IndexCollector> GetSymbols();
}
