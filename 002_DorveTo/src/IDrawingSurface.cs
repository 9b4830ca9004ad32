using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// A drawing that exports collect points, labels, lines and meshes into, grouped by layer name,
/// then save to a file.
/// </summary>
internal interface IDrawingSurface
{
    /// <summary>
    /// Saves the drawing to the file.
    /// </summary>
    void DrawLabel(string filePath);

    void DrawKflLabel(string text, Vector32 point, string groupName);

    void DrawFtpLabel(string text, Point2D point, string groupName);

    void DrawKflMarker(Vector32 point, Color color, string groupName);

    void DrawHpuLine(ItemList points, Color color, LineThickness lineThickness, string groupName, bool isClosed);

    void DrawKiwLine(ReadOnlyFrameList points, Color color, LineThickness lineThickness, string groupName, bool isClosed);

    void DrawMdeShape(ItemSequence vertices, Color color, LineThickness lineThickness, string groupName);

    void DrawPolyline(IReadOnlyList<Vector32> vertices, IReadOnlyList<LineRecord> faces, Color color, LineThickness lineThickness, string groupName);
}
