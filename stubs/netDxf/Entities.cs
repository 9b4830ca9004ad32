// Stand-in for netDxf.Entities (a DXF library no registry serves): the entities DorveTo reads and
// writes, with the curve-to-polyline conversions and block explosion it calls. Own code, written
// from DorveTo's calls. Curves are taken in the XY plane (extrusion direction 0,0,1).
using System;
using System.Collections.Generic;
using System.Linq;
using netDxf.Tables;

namespace netDxf.Entities
{
    public abstract class EntityObject
    {
        public AciColor Color { get; set; } = AciColor.ByLayer;

        public Layer Layer { get; set; } = new Layer("0");

        public Lineweight Lineweight { get; set; } = Lineweight.ByLayer;

        /// <summary>A copy moved by <paramref name="map"/>, as a block's content is placed by an insert.</summary>
        internal abstract EntityObject Placed(Placement map);

        internal T StyledLike<T>(EntityObject source) where T : EntityObject
        {
            Color = source.Color;
            Layer = source.Layer;
            Lineweight = source.Lineweight;
            return (T)this;
        }
    }

    public class Line : EntityObject
    {
        internal Line(Vector3 startPoint, Vector3 endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public Vector3 StartPoint { get; set; }

        public Vector3 EndPoint { get; set; }

        internal override EntityObject Placed(Placement map) => new Line(map.Apply(StartPoint), map.Apply(EndPoint)).StyledLike<Line>(this);
    }

    public class Point : EntityObject
    {
        public Point(double x, double y, double z)
        {
            Position = new Vector3(x, y, z);
        }

        public Vector3 Position { get; set; }

        internal override EntityObject Placed(Placement map)
        {
            Vector3 p = map.Apply(Position);
            return new Point(p.X, p.Y, p.Z).StyledLike<Point>(this);
        }
    }

    public class Text : EntityObject
    {
        public Text(string text, Vector3 position, double height)
        {
            Value = text;
            Position = position;
            Height = height;
        }

        public Text(string text, Vector2 position, double height)
            : this(text, new Vector3(position.X, position.Y, 0), height)
        {
        }

        internal string Value { get; }

        internal Vector3 Position { get; }

        internal double Height { get; }

        internal override EntityObject Placed(Placement map) => new Text(Value, map.Apply(Position), Height * map.Scale).StyledLike<Text>(this);
    }

    public class PolylineVertex
    {
        public PolylineVertex(double x, double y, double z)
        {
            Position = new Vector3(x, y, z);
        }

        public Vector3 Position { get; set; }
    }

    /// <summary>A 3D polyline.</summary>
    public class Polyline : EntityObject
    {
        public Polyline(List<PolylineVertex> vertexes, bool isClosed)
        {
            Vertexes = vertexes;
            IsClosed = isClosed;
        }

        public List<PolylineVertex> Vertexes { get; }

        public bool IsClosed { get; set; }

        internal override EntityObject Placed(Placement map) =>
            new Polyline(Vertexes.Select(v => map.Apply(v.Position)).Select(p => new PolylineVertex(p.X, p.Y, p.Z)).ToList(), IsClosed).StyledLike<Polyline>(this);
    }

    public class LwPolylineVertex
    {
        public LwPolylineVertex(double x, double y)
            : this(x, y, 0)
        {
        }

        internal LwPolylineVertex(double x, double y, double bulge)
        {
            Position = new Vector2(x, y);
            Bulge = bulge;
        }

        public Vector2 Position { get; set; }

        /// <summary>Tangent of a quarter of the arc's angle to the next vertex; positive counter-clockwise.</summary>
        internal double Bulge { get; set; }
    }

    /// <summary>A planar polyline at an elevation, whose segments may be arcs.</summary>
    public class LwPolyline : EntityObject
    {
        public LwPolyline(List<LwPolylineVertex> vertexes, bool isClosed)
        {
            Vertexes = vertexes;
            IsClosed = isClosed;
        }

        public List<LwPolylineVertex> Vertexes { get; }

        public bool IsClosed { get; set; }

        public double Elevation { get; set; }

        /// <summary>The vertices with each arc segment whose chord exceeds <paramref name="bulgeThreshold"/>
        /// broken into <paramref name="bulgePrecision"/> straight pieces; points closer than
        /// <paramref name="weldThreshold"/> to the one before are dropped.</summary>
        public List<Vector2> PolygonalVertexes(int bulgePrecision, double weldThreshold, double bulgeThreshold)
        {
            var result = new List<Vector2>();

            void Add(Vector2 p)
            {
                if (result.Count == 0 || Distance(result[result.Count - 1], p) >= weldThreshold)
                {
                    result.Add(p);
                }
            }

            for (int i = 0; i < Vertexes.Count; i++)
            {
                Vector2 start = Vertexes[i].Position;
                Add(start);
                if (i == Vertexes.Count - 1 && !IsClosed)
                {
                    break;
                }

                Vector2 end = Vertexes[(i + 1) % Vertexes.Count].Position;
                double bulge = Vertexes[i].Bulge;
                double chord = Distance(start, end);
                if (bulge == 0 || chord <= bulgeThreshold || bulgePrecision < 2)
                {
                    continue;
                }

                double angle = 4 * Math.Atan(bulge);
                double radius = chord / (2 * Math.Sin(angle / 2));
                double offset = radius * Math.Cos(angle / 2);
                double cx = (start.X + end.X) / 2 - (end.Y - start.Y) / chord * offset;
                double cy = (start.Y + end.Y) / 2 + (end.X - start.X) / chord * offset;
                double first = Math.Atan2(start.Y - cy, start.X - cx);
                for (int k = 1; k < bulgePrecision; k++)
                {
                    double a = first + angle * k / bulgePrecision;
                    Add(new Vector2(cx + Math.Abs(radius) * Math.Cos(a), cy + Math.Abs(radius) * Math.Sin(a)));
                }
            }

            return result;
        }

        internal override EntityObject Placed(Placement map)
        {
            var vertexes = Vertexes.Select(v =>
            {
                Vector3 p = map.Apply(new Vector3(v.Position.X, v.Position.Y, Elevation));
                return new LwPolylineVertex(p.X, p.Y, map.Mirrors ? -v.Bulge : v.Bulge);
            }).ToList();
            return new LwPolyline(vertexes, IsClosed) { Elevation = map.Apply(new Vector3(0, 0, Elevation)).Z }.StyledLike<LwPolyline>(this);
        }

        private static double Distance(Vector2 a, Vector2 b) => Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
    }

    public class Face3d : EntityObject
    {
        public Face3d(Vector3 firstVertex, Vector3 secondVertex, Vector3 thirdVertex, Vector3 fourthVertex)
        {
            FirstVertex = firstVertex;
            SecondVertex = secondVertex;
            ThirdVertex = thirdVertex;
            FourthVertex = fourthVertex;
        }

        public Vector3 FirstVertex { get; set; }

        public Vector3 SecondVertex { get; set; }

        public Vector3 ThirdVertex { get; set; }

        public Vector3 FourthVertex { get; set; }

        internal override EntityObject Placed(Placement map) =>
            new Face3d(map.Apply(FirstVertex), map.Apply(SecondVertex), map.Apply(ThirdVertex), map.Apply(FourthVertex)).StyledLike<Face3d>(this);
    }

    /// <summary>A subdivision mesh (MESH): vertices and faces as lists of vertex indexes from 0.</summary>
    public class Mesh : EntityObject
    {
        public Mesh(IEnumerable<Vector3> vertexes, IEnumerable<int[]> faces)
        {
            Vertexes = vertexes.ToList();
            Faces = faces.ToList();
        }

        public List<Vector3> Vertexes { get; }

        public List<int[]> Faces { get; }

        internal override EntityObject Placed(Placement map) => new Mesh(Vertexes.Select(map.Apply), Faces.Select(f => (int[])f.Clone())).StyledLike<Mesh>(this);
    }

    public class PolyfaceMeshVertex
    {
        internal PolyfaceMeshVertex(Vector3 position)
        {
            Position = position;
        }

        public Vector3 Position { get; set; }
    }

    public class PolyfaceMeshFace
    {
        /// <summary>Vertex indexes counted from 1, as DXF stores them.</summary>
        internal PolyfaceMeshFace(IEnumerable<short> vertexIndexes)
        {
            VertexIndexes = vertexIndexes.ToList();
        }

        public List<short> VertexIndexes { get; }
    }

    public class PolyfaceMesh : EntityObject
    {
        internal PolyfaceMesh(IEnumerable<PolyfaceMeshVertex> vertexes, IEnumerable<PolyfaceMeshFace> faces)
        {
            Vertexes = vertexes.ToList();
            Faces = faces.ToList();
        }

        public List<PolyfaceMeshVertex> Vertexes { get; }

        public List<PolyfaceMeshFace> Faces { get; }

        internal override EntityObject Placed(Placement map) =>
            new PolyfaceMesh(Vertexes.Select(v => new PolyfaceMeshVertex(map.Apply(v.Position))), Faces.Select(f => new PolyfaceMeshFace(f.VertexIndexes)))
                .StyledLike<PolyfaceMesh>(this);
    }

    public class Circle : EntityObject
    {
        internal Circle(Vector3 center, double radius)
        {
            Center = center;
            Radius = radius;
        }

        internal Vector3 Center { get; }

        internal double Radius { get; }

        /// <summary>A closed polyline of <paramref name="precision"/> vertices on the circle.</summary>
        public LwPolyline ToPolyline(int precision) =>
            Curves.Planar(Enumerable.Range(0, precision).Select(k => Curves.OnCircle(Center, Radius, 2 * Math.PI * k / precision)), true, Center.Z, this);

        internal override EntityObject Placed(Placement map) => ToPolyline(72).Placed(map);
    }

    public class Arc : EntityObject
    {
        /// <summary>Angles in degrees, counter-clockwise from the X axis.</summary>
        internal Arc(Vector3 center, double radius, double startAngle, double endAngle)
        {
            Center = center;
            Radius = radius;
            StartAngle = startAngle;
            EndAngle = endAngle;
        }

        internal Vector3 Center { get; }

        internal double Radius { get; }

        internal double StartAngle { get; }

        internal double EndAngle { get; }

        /// <summary>An open polyline of <paramref name="precision"/> pieces from the start to the end angle.</summary>
        public LwPolyline ToPolyline(int precision)
        {
            double sweep = (EndAngle - StartAngle) % 360;
            sweep = sweep <= 0 ? sweep + 360 : sweep;
            return Curves.Planar(Enumerable.Range(0, precision + 1).Select(k => Curves.OnCircle(Center, Radius, (StartAngle + sweep * k / precision) * Math.PI / 180)),
                false, Center.Z, this);
        }

        internal override EntityObject Placed(Placement map) => ToPolyline(36).Placed(map);
    }

    public class Ellipse : EntityObject
    {
        /// <summary>The major axis as a vector from the centre, the minor axis as its ratio, and the start
        /// and end as parameters in radians (0 and 2π for a whole ellipse).</summary>
        internal Ellipse(Vector3 center, Vector3 majorAxisEnd, double ratio, double startParameter, double endParameter)
        {
            Center = center;
            MajorAxisEnd = majorAxisEnd;
            Ratio = ratio;
            StartParameter = startParameter;
            EndParameter = endParameter;
        }

        internal Vector3 Center { get; }

        internal Vector3 MajorAxisEnd { get; }

        internal double Ratio { get; }

        internal double StartParameter { get; }

        internal double EndParameter { get; }

        internal bool IsFullEllipse => Math.Abs(Math.Abs(EndParameter - StartParameter) - 2 * Math.PI) < 1e-9;

        /// <summary>Closed with <paramref name="precision"/> vertices for a whole ellipse, else open with
        /// <paramref name="precision"/> pieces.</summary>
        public LwPolyline ToPolyline(int precision)
        {
            double end = EndParameter < StartParameter ? EndParameter + 2 * Math.PI : EndParameter;
            bool full = IsFullEllipse;
            int count = full ? precision : precision + 1;
            return Curves.Planar(Enumerable.Range(0, count).Select(k =>
            {
                double t = StartParameter + (end - StartParameter) * k / precision;
                return new Vector2(Center.X + Math.Cos(t) * MajorAxisEnd.X - Math.Sin(t) * Ratio * MajorAxisEnd.Y,
                    Center.Y + Math.Cos(t) * MajorAxisEnd.Y + Math.Sin(t) * Ratio * MajorAxisEnd.X);
            }), full, Center.Z, this);
        }

        internal override EntityObject Placed(Placement map) => ToPolyline(72).Placed(map);
    }

    /// <summary>A NURBS curve: degree, control points with weights, and knots.</summary>
    public class Spline : EntityObject
    {
        internal Spline(IEnumerable<Vector3> controlPoints, IEnumerable<double> weights, IEnumerable<double> knots, short degree, bool isClosed)
        {
            ControlPoints = controlPoints.ToList();
            Weights = weights.ToList();
            Knots = knots.ToList();
            Degree = degree;
            IsClosed = isClosed;
        }

        public IReadOnlyList<Vector3> ControlPoints { get; }

        internal IReadOnlyList<double> Weights { get; }

        public IReadOnlyList<double> Knots { get; }

        internal short Degree { get; }

        internal bool IsClosed { get; }

        /// <summary>The curve evaluated at <paramref name="precision"/> + 1 even steps of its parameter
        /// (<paramref name="precision"/> for a closed one). Knots that do not fit the control points throw.</summary>
        public Polyline ToPolyline(int precision)
        {
            int n = ControlPoints.Count, p = Degree;
            if (p < 1 || n <= p || Knots.Count != n + p + 1)
            {
                throw new InvalidOperationException("The spline's knots do not match its degree and control points.");
            }

            double low = Knots[p], high = Knots[n];
            int count = IsClosed ? precision : precision + 1;
            var vertexes = new List<PolylineVertex>();
            for (int k = 0; k < count; k++)
            {
                Vector3 point = Evaluate(low + (high - low) * k / precision);
                vertexes.Add(new PolylineVertex(point.X, point.Y, point.Z));
            }

            return new Polyline(vertexes, IsClosed).StyledLike<Polyline>(this);
        }

        /// <summary>De Boor's algorithm in homogeneous coordinates.</summary>
        private Vector3 Evaluate(double u)
        {
            int n = ControlPoints.Count, p = Degree;
            int span = p;
            while (span < n - 1 && u >= Knots[span + 1])
            {
                span++;
            }

            var d = new double[p + 1][];
            for (int j = 0; j <= p; j++)
            {
                Vector3 c = ControlPoints[span - p + j];
                double w = Weights.Count == n ? Weights[span - p + j] : 1;
                d[j] = new[] { c.X * w, c.Y * w, c.Z * w, w };
            }

            for (int r = 1; r <= p; r++)
            {
                for (int j = p; j >= r; j--)
                {
                    int i = span - p + j;
                    double denominator = Knots[i + p - r + 1] - Knots[i];
                    double alpha = denominator == 0 ? 0 : (u - Knots[i]) / denominator;
                    for (int c = 0; c < 4; c++)
                    {
                        d[j][c] = (1 - alpha) * d[j - 1][c] + alpha * d[j][c];
                    }
                }
            }

            return new Vector3(d[p][0] / d[p][3], d[p][1] / d[p][3], d[p][2] / d[p][3]);
        }

        internal override EntityObject Placed(Placement map) =>
            new Spline(ControlPoints.Select(map.Apply), Weights, Knots, Degree, IsClosed).StyledLike<Spline>(this);
    }

    /// <summary>A block reference: the block's entities scaled, rotated about Z and moved to the position.</summary>
    public class Insert : EntityObject
    {
        internal Insert(Block block, Vector3 position, Vector3 scale, double rotation)
        {
            Block = block;
            Position = position;
            Scale = scale;
            Rotation = rotation;
        }

        internal Block Block { get; }

        public Vector3 Position { get; set; }

        internal Vector3 Scale { get; }

        /// <summary>Degrees counter-clockwise.</summary>
        internal double Rotation { get; }

        /// <summary>The block's entities as placed by this insert; those on layer 0 take the insert's layer
        /// and those coloured by block its colour.</summary>
        public List<EntityObject> Explode()
        {
            var map = new Placement(Block.BasePoint, Scale, Rotation, Position);
            return Block.Entities.Select(e =>
            {
                EntityObject placed = e.Placed(map);
                if (placed.Layer.Name == "0")
                {
                    placed.Layer = Layer;
                }

                if (placed.Color.IsByBlock)
                {
                    placed.Color = Color;
                }

                return placed;
            }).ToList();
        }

        internal override EntityObject Placed(Placement map) =>
            new Insert(Block, map.Apply(Position), new Vector3(Scale.X * map.Factors.X, Scale.Y * map.Factors.Y, Scale.Z * map.Factors.Z), Rotation + map.Degrees)
                .StyledLike<Insert>(this);
    }

    internal sealed class Block
    {
        public Block(string name, Vector3 basePoint)
        {
            Name = name;
            BasePoint = basePoint;
        }

        public string Name { get; }

        public Vector3 BasePoint { get; }

        public List<EntityObject> Entities { get; } = new List<EntityObject>();
    }

    /// <summary>Block coordinates to drawing coordinates: less the base point, scaled, rotated, moved.</summary>
    internal sealed class Placement
    {
        private readonly Vector3 basePoint;
        private readonly Vector3 position;
        private readonly double cos, sin;

        public Placement(Vector3 basePoint, Vector3 factors, double degrees, Vector3 position)
        {
            this.basePoint = basePoint;
            this.position = position;
            Factors = factors;
            Degrees = degrees;
            cos = Math.Cos(degrees * Math.PI / 180);
            sin = Math.Sin(degrees * Math.PI / 180);
        }

        public Vector3 Factors { get; }

        public double Degrees { get; }

        public double Scale => Math.Abs(Factors.Y);

        public bool Mirrors => Factors.X * Factors.Y < 0;

        public Vector3 Apply(Vector3 p)
        {
            double x = (p.X - basePoint.X) * Factors.X, y = (p.Y - basePoint.Y) * Factors.Y, z = (p.Z - basePoint.Z) * Factors.Z;
            return new Vector3(position.X + x * cos - y * sin, position.Y + x * sin + y * cos, position.Z + z);
        }
    }

    internal static class Curves
    {
        public static Vector2 OnCircle(Vector3 center, double radius, double angle) =>
            new Vector2(center.X + radius * Math.Cos(angle), center.Y + radius * Math.Sin(angle));

        public static LwPolyline Planar(IEnumerable<Vector2> points, bool closed, double elevation, EntityObject style) =>
            new LwPolyline(points.Select(p => new LwPolylineVertex(p.X, p.Y)).ToList(), closed) { Elevation = elevation }.StyledLike<LwPolyline>(style);
    }
}
