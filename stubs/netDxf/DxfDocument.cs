// Stand-in for netDxf.DxfDocument (a DXF library no registry serves): a drawing's entities by kind,
// its header units, layers and active viewport, loaded from and saved to ASCII DXF. Binary DXF is
// not read (Load gives null). Own code, written from DorveTo's calls.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using netDxf.Entities;
using netDxf.Header;
using netDxf.Tables;

namespace netDxf
{
    public class DxfDocument
    {
        private const string BinarySentinel = "AutoCAD Binary DXF";
        private readonly List<EntityObject> entities = new List<EntityObject>();

        /// <summary>Files before AutoCAD 2007 are in a single-byte code page; Latin-1 stands in for it.</summary>
        private static Encoding Legacy => Encoding.GetEncoding(28591);

        public DxfDocument(DxfVersion version)
        {
            Version = version;
        }

        public DxfVersion Version { get; }

        public HeaderVariables DrawingVariables { get; } = new HeaderVariables();

        public VPort Viewport { get; } = new VPort();

        public IEnumerable<Line> Lines => entities.OfType<Line>();

        public IEnumerable<Polyline> Polylines => entities.OfType<Polyline>();

        public IEnumerable<LwPolyline> LwPolylines => entities.OfType<LwPolyline>();

        public IEnumerable<Point> Points => entities.OfType<Point>();

        public IEnumerable<Face3d> Faces3d => entities.OfType<Face3d>();

        public IEnumerable<PolyfaceMesh> PolyfaceMeshes => entities.OfType<PolyfaceMesh>();

        public IEnumerable<Mesh> Meshes => entities.OfType<Mesh>();

        public IEnumerable<Arc> Arcs => entities.OfType<Arc>();

        public IEnumerable<Insert> Inserts => entities.OfType<Insert>();

        public IEnumerable<Circle> Circles => entities.OfType<Circle>();

        public IEnumerable<Ellipse> Ellipses => entities.OfType<Ellipse>();

        public IEnumerable<Spline> Splines => entities.OfType<Spline>();

        internal IReadOnlyList<EntityObject> Entities => entities;

        public void AddEntity(EntityObject entity)
        {
            entities.Add(entity);
        }

        /// <summary>Writes the drawing as ASCII DXF; true when written.</summary>
        public bool Save(string file)
        {
            using (var writer = new StreamWriter(file, false, Version >= DxfVersion.AutoCad2007 ? new UTF8Encoding(false) : Legacy))
            {
                new DxfWriter(this, writer).Write();
            }

            return true;
        }

        /// <summary>The drawing in an ASCII DXF file; null for a binary one. Malformed files throw.</summary>
        public static DxfDocument Load(string file)
        {
            DxfVersion version = CheckDxfFileVersion(file, out bool isBinary);
            if (isBinary)
            {
                return null;
            }

            Encoding encoding = version >= DxfVersion.AutoCad2007 ? Encoding.UTF8 : Legacy;
            var document = new DxfDocument(version);
            DxfReader.Read(File.ReadAllLines(file, encoding), document);
            return document;
        }

        /// <summary>The $ACADVER of a file (Unknown when it has none); binary files say so.</summary>
        public static DxfVersion CheckDxfFileVersion(string file, out bool isBinary)
        {
            using (var reader = new StreamReader(file, Encoding.ASCII))
            {
                var head = new char[BinarySentinel.Length];
                int read = reader.Read(head, 0, head.Length);
                isBinary = new string(head, 0, read) == BinarySentinel;
                if (isBinary)
                {
                    return DxfVersion.Unknown;
                }

                string line = new string(head, 0, read) + reader.ReadLine();
                for (int count = 0; line != null && count < 2000; count++)
                {
                    if (line.Trim() == "$ACADVER")
                    {
                        reader.ReadLine();
                        return Versions.Parse(reader.ReadLine());
                    }

                    line = reader.ReadLine();
                }

                return DxfVersion.Unknown;
            }
        }
    }
}
