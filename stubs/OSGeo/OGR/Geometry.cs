// Stand-in for OSGeo.OGR.Geometry (GDAL's vector geometry): points and lines hold vertices,
// polygons hold rings and collections hold parts. Own code, written from DorveTo's calls.
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;

namespace OSGeo.OGR
{
    public class Geometry
    {
        private readonly wkbGeometryType type;
        internal readonly List<CoordinateZ> Points = new List<CoordinateZ>();
        internal readonly List<Geometry> Parts = new List<Geometry>();

        public Geometry(wkbGeometryType type)
        {
            this.type = type;
        }

        public wkbGeometryType GetGeometryType() => type;

        public void AddPoint(double x, double y, double z)
        {
            Points.Add(new CoordinateZ(x, y, z));
        }

        public void AddPoint_2D(double x, double y)
        {
            Points.Add(new CoordinateZ(x, y, double.NaN));
        }

        public int AddGeometry(Geometry other)
        {
            Parts.Add(other);
            return 0;
        }

        public int GetGeometryCount() => Parts.Count;

        public Geometry GetGeometryRef(int geom) => geom >= 0 && geom < Parts.Count ? Parts[geom] : null;

        public int GetPointCount() => Points.Count;

        public double GetX(int point) => Vertex(point).X;

        public double GetY(int point) => Vertex(point).Y;

        /// <summary>A vertex without height reads as 0.</summary>
        public double GetZ(int point) => double.IsNaN(Vertex(point).Z) ? 0 : Vertex(point).Z;

        /// <summary>A closed, simple line of at least four vertices.</summary>
        public bool IsRing()
        {
            if (Points.Count < 4 || !Points[0].Equals2D(Points[Points.Count - 1]))
            {
                return false;
            }

            return GeometryFactory.Default.CreateLineString(Points.Select(p => new Coordinate(p.X, p.Y)).ToArray()).IsSimple;
        }

        private CoordinateZ Vertex(int point) => point >= 0 && point < Points.Count ? Points[point] : new CoordinateZ(0, 0, 0);
    }
}
