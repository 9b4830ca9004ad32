/*
 * Wraps a replaceable list of Vector32 vertices that starts empty; the setter stores whatever list
 * it is given.
 */
using System.Collections.Generic;
using System.Windows;

internal class VertexHolder
{
    private List<Vector32> _Vertices = new List<Vector32>();
    public List<Vector32> Vertices
    {
        get
        {
            return _Vertices;
        }
        set
        {
            _Vertices = value;
        }
    }
}
