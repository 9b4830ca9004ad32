/*
 * Counts how many triangles use each undirected edge, to grow a connected set of triangles. The
 * constructor adds the first triangle. TryAddTriangle accepts a triangle only if it shares at
 * least one edge with those already added and none of its three edges is already used twice. Each
 * edge is stored under its lower endpoint, ordered by X, then Y, then Z, so both directions of an
 * edge reach the same entry.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class CoplanarTester
{
    /// <summary>
    /// Maps the lower endpoint of an edge to entries holding the other endpoint and the number of
    /// triangles using that edge.
    /// </summary>
    private readonly Dictionary<Vector32, IList<EdgeEntry>> _items = new Dictionary<Vector32, IList<EdgeEntry>>();

    public CoplanarTester(Triangle triangle)
    {
        AddToDictionary(triangle.First(), triangle.Second());
        AddToDictionary(triangle.Second(), triangle.Third());
        AddToDictionary(triangle.Third(), triangle.First());
    }

    public bool TryAddTriangle(Triangle triangle)
    {
        int edgeOneCount = GetConnectionFrequency(triangle.First(), triangle.Second());
        int edgeTwoCount = GetConnectionFrequency(triangle.Second(), triangle.Third());
        int edgeThreeCount = GetConnectionFrequency(triangle.Third(), triangle.First());

        bool shareEdge = edgeOneCount > 0 || edgeTwoCount > 0 || edgeThreeCount > 0;

        // Example: seeding with A,B,C gives each edge a count of 1. Adding B,C,D shares B-C, so it
        // is accepted and B-C rises to 2. A later B,C,E sees B-C at 2 and is rejected, and a
        // triangle sharing no edge is rejected too.
        if (shareEdge && edgeOneCount < 2 && edgeTwoCount < 2 && edgeThreeCount < 2)
        {
            AddToDictionary(triangle.First(), triangle.Second());
            AddToDictionary(triangle.Second(), triangle.Third());
            AddToDictionary(triangle.Third(), triangle.First());

            return true;
        }

        return false;
    }

    private static void SwitchNodesIfWrongOrder(ref Vector32 nodeOne, ref Vector32 nodeTwo)
    {
        // Orders the pair by X, then Y, then Z. Equal vectors stay as they are.
        if (nodeTwo.X < nodeOne.X)
        {
            SwitchNodes(ref nodeOne, ref nodeTwo);
        }
        else if (nodeTwo.X == nodeOne.X)
        {
            if (nodeTwo.Y < nodeOne.Y)
            {
                SwitchNodes(ref nodeOne, ref nodeTwo);
            }
            else if (nodeTwo.Y == nodeOne.Y && nodeTwo.Z < nodeOne.Z)
            {
                SwitchNodes(ref nodeOne, ref nodeTwo);
            }
        }
    }

    private static void SwitchNodes(ref Vector32 nodeOne, ref Vector32 nodeTwo)
    {
        Vector32 originalNodeOne = nodeTwo;

        nodeTwo = nodeOne;
        nodeOne = originalNodeOne;
    }

    private int GetConnectionFrequency(Vector32 nodeOne, Vector32 nodeTwo)
    {
        SwitchNodesIfWrongOrder(ref nodeOne, ref nodeTwo);

        if (_items.ContainsKey(nodeOne))
        {
            var connection = _items[nodeOne].FirstOrDefault(i => i.Vertex() == nodeTwo);

            if (connection != null)
            {
                return connection.Count();
            }
        }

        return 0;
    }

    private bool AddToDictionary(Vector32 nodeOne, Vector32 nodeTwo)
    {
        SwitchNodesIfWrongOrder(ref nodeOne, ref nodeTwo);

        if (_items.ContainsKey(nodeOne) == false)
        {
            _items.Add(nodeOne, new List<EdgeEntry> { new EdgeEntry(nodeTwo, 1) });

            return true;
        }
        // An edge can border at most two triangles. At that limit this returns false, but
        // TryAddTriangle has already ruled that case out before adding.
        const int triangleMaxEdgeCount = 2;

        EdgeEntry nodeConnection = _items[nodeOne].FirstOrDefault(n => n.Vertex() == nodeTwo);
        if (nodeConnection == null)
        {
            _items[nodeOne].Add(new EdgeEntry(nodeTwo, 1));

            return true;
        }
        if (nodeConnection.Count() < triangleMaxEdgeCount)
        {
            {
                int count = nodeConnection.Count();
                nodeConnection.SetCount(count + 1);
            }

            return true;
        }

        return false;
    }

    private sealed class EdgeEntry
    {
        private Vector32 _vertex;

        private int _count;

        public EdgeEntry(Vector32 vertex, int count)
        {
            SetVertex(vertex);
            SetCount(count);
        }

        public Vector32 Vertex()
        {
            return _vertex;
        }

        public void SetVertex(Vector32 vertex)
        {
            _vertex = vertex;
        }

        public int Count()
        {
            return _count;
        }

        public void SetCount(int count)
        {
            _count = count;
        }
    }
}
