/*
 * Wraps a list of Point2D. The getter returns the live list, so callers edit it in place, and the
 * setter replaces it with any value, including null.
 */
using System.Collections.Generic;

internal sealed class VertexContainer
{
    private List<Point2D> vertices = new List<Point2D>();

    public List<Point2D> Vertices
    {
        get {
            return vertices;
        }
        set => vertices = value;
    }
}
