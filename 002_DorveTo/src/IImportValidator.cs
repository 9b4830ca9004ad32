/*
 * Checks whether layers, points, point lists, surfaces or a file path can be imported.
 * TryParseScale parses text with a z offset into an Envelope, reporting success as a bool.
 */
using System.Collections.Generic;

internal interface IImportValidator
{
    bool CanImportLayers(IReadOnlyList<Vector32> layers);

    bool CanImportPoints(IReadOnlyList<Point2D> points);

    bool TryParseScale(string text, double offsetZ, out Envelope envelope);

    bool IsSupportedFormat(string path);

    bool CanImport(ReadOnlyPointList points);

    bool CanImport(ReadOnlyPointList points, double tolerance);

    bool CanImportProfile(Surface2 surface);
}
