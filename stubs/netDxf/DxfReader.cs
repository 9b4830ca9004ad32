// Stand-in for netDxf's reader (a DXF library no registry serves): turns ASCII DXF group codes into
// the header's units, the layers, the blocks and the entities DorveTo reads (LINE, POINT, LWPOLYLINE,
// POLYLINE as 2D/3D polyline or polyface mesh, 3DFACE, MESH, CIRCLE, ARC, ELLIPSE, SPLINE, INSERT).
// Other entities are skipped. Own code, written from DorveTo's calls and the DXF reference.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using netDxf.Entities;
using netDxf.Tables;
using netDxf.Units;

namespace netDxf
{
    internal static class DxfReader
    {
        private sealed class Record
        {
            public string Type;
            public readonly List<KeyValuePair<int, string>> Pairs = new List<KeyValuePair<int, string>>();

            public string Text(int code, string fallback = null) =>
                Pairs.Where(p => p.Key == code).Select(p => p.Value).DefaultIfEmpty(fallback).First();

            public double Number(int code, double fallback = 0) =>
                Text(code) is string text ? double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture) : fallback;

            public IEnumerable<double> Numbers(int code) =>
                Pairs.Where(p => p.Key == code).Select(p => double.Parse(p.Value, NumberStyles.Float, CultureInfo.InvariantCulture));

            public Vector3 Point(int code, double fallbackZ = 0) => new Vector3(Number(code), Number(code + 10), Number(code + 20, fallbackZ));

            public int Flags => (int)Number(70);
        }

        public static void Read(string[] lines, DxfDocument document)
        {
            var records = new List<Record>();
            Record current = null;
            for (int i = 0; i + 1 < lines.Length; i += 2)
            {
                if (!int.TryParse(lines[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int code))
                {
                    throw new FormatException("Invalid DXF group code at line " + (i + 1) + ": " + lines[i]);
                }

                string value = lines[i + 1].Trim();
                if (code == 0)
                {
                    current = new Record { Type = value };
                    records.Add(current);
                }
                else
                {
                    current?.Pairs.Add(new KeyValuePair<int, string>(code, value));
                }
            }

            var layers = new Dictionary<string, Layer>(StringComparer.OrdinalIgnoreCase);
            // Blocks are made first, so that an insert can name a block defined later in the file.
            var blocks = records.Where(r => r.Type == "BLOCK").Select(r => new Block(r.Text(2, string.Empty), r.Point(10)))
                .GroupBy(b => b.Name, StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
            string section = null;
            Block block = null;
            for (int i = 0; i < records.Count; i++)
            {
                Record record = records[i];
                switch (record.Type)
                {
                    case "SECTION":
                        section = record.Text(2);
                        if (section == "HEADER")
                        {
                            ReadHeader(record, document);
                        }

                        continue;
                    case "ENDSEC":
                        section = null;
                        continue;
                    case "BLOCK":
                        block = blocks[record.Text(2, string.Empty)];
                        continue;
                    case "ENDBLK":
                        block = null;
                        continue;
                }

                if (section == "TABLES" && record.Type == "LAYER")
                {
                    var layer = new Layer(record.Text(2, "0"))
                    {
                        Color = ReadColor(record, new AciColor(7)),
                        Lineweight = (Lineweight)(short)record.Number(370, (short)Lineweight.Default),
                    };
                    layers[layer.Name] = layer;
                }
                else if ((section == "ENTITIES" || (section == "BLOCKS" && block != null)) && ReadEntity(records, ref i, layers, blocks) is EntityObject entity)
                {
                    if (block != null)
                    {
                        block.Entities.Add(entity);
                    }
                    else
                    {
                        document.AddEntity(entity);
                    }
                }
            }
        }

        private static void ReadHeader(Record record, DxfDocument document)
        {
            // The header's variables are all pairs of the SECTION record; each 9 names the variable the next value belongs to.
            for (int j = 0; j < record.Pairs.Count - 1; j++)
            {
                if (record.Pairs[j].Key == 9 && record.Pairs[j].Value == "$INSUNITS" && int.TryParse(record.Pairs[j + 1].Value, out int units))
                {
                    document.DrawingVariables.InsUnits = (DrawingUnits)units;
                }
            }
        }

        private static T Styled<T>(T entity, Record record, Dictionary<string, Layer> layers) where T : EntityObject
        {
            string name = record.Text(8, "0");
            if (!layers.TryGetValue(name, out Layer layer))
            {
                layer = new Layer(name);
                layers[name] = layer;
            }

            entity.Layer = layer;
            entity.Color = ReadColor(record, AciColor.ByLayer);
            entity.Lineweight = (Lineweight)(short)record.Number(370, (short)Lineweight.ByLayer);
            return entity;
        }

        private static AciColor ReadColor(Record record, AciColor fallback)
        {
            if (record.Text(420) is string trueColor && int.TryParse(trueColor, out int rgb))
            {
                return AciColor.FromTrueColor(rgb);
            }

            return record.Text(62) is string index ? new AciColor((short)Math.Abs(short.Parse(index, CultureInfo.InvariantCulture))) : fallback;
        }

        /// <summary>The entity at <paramref name="i"/>; POLYLINE consumes its VERTEX records and SEQEND,
        /// INSERT its ATTRIB records. Null for kinds not read and inserts of unknown blocks.</summary>
        private static EntityObject ReadEntity(List<Record> records, ref int i, Dictionary<string, Layer> layers, Dictionary<string, Block> blocks)
        {
            Record r = records[i];
            switch (r.Type)
            {
                case "LINE":
                    return Styled(new Line(r.Point(10), r.Point(11)), r, layers);
                case "POINT":
                    Vector3 p = r.Point(10);
                    return Styled(new Point(p.X, p.Y, p.Z), r, layers);
                case "3DFACE":
                    return Styled(new Face3d(r.Point(10), r.Point(11), r.Point(12), r.Point(13)), r, layers);
                case "CIRCLE":
                    return Styled(new Circle(r.Point(10), r.Number(40)), r, layers);
                case "ARC":
                    return Styled(new Arc(r.Point(10), r.Number(40), r.Number(50), r.Number(51)), r, layers);
                case "ELLIPSE":
                    return Styled(new Ellipse(r.Point(10), r.Point(11), r.Number(40, 1), r.Number(41), r.Number(42, 2 * Math.PI)), r, layers);
                case "LWPOLYLINE":
                    return Styled(ReadLwPolyline(r), r, layers);
                case "SPLINE":
                    var controls = new List<Vector3>();
                    List<double> xs = r.Numbers(10).ToList(), ys = r.Numbers(20).ToList(), zs = r.Numbers(30).ToList();
                    for (int k = 0; k < xs.Count; k++)
                    {
                        controls.Add(new Vector3(xs[k], k < ys.Count ? ys[k] : 0, k < zs.Count ? zs[k] : 0));
                    }

                    return Styled(new Spline(controls, r.Numbers(41), r.Numbers(40), (short)r.Number(71, 3), (r.Flags & 1) != 0), r, layers);
                case "MESH":
                    return Styled(ReadMesh(r), r, layers);
                case "POLYLINE":
                    var vertexes = new List<Record>();
                    while (i + 1 < records.Count && records[i + 1].Type == "VERTEX")
                    {
                        vertexes.Add(records[++i]);
                    }

                    if (i + 1 < records.Count && records[i + 1].Type == "SEQEND")
                    {
                        i++;
                    }

                    return ReadPolyline(r, vertexes) is EntityObject polyline ? Styled(polyline, r, layers) : null;
                case "INSERT":
                    while (r.Text(66) == "1" && i + 1 < records.Count && (records[i + 1].Type == "ATTRIB" || records[i + 1].Type == "SEQEND"))
                    {
                        if (records[++i].Type == "SEQEND")
                        {
                            break;
                        }
                    }

                    return blocks.TryGetValue(r.Text(2, string.Empty), out Block block)
                        ? Styled(new Insert(block, r.Point(10), new Vector3(r.Number(41, 1), r.Number(42, 1), r.Number(43, 1)), r.Number(50)), r, layers)
                        : null;
                default:
                    return null;
            }
        }

        private static LwPolyline ReadLwPolyline(Record r)
        {
            var vertexes = new List<LwPolylineVertex>();
            foreach (KeyValuePair<int, string> pair in r.Pairs)
            {
                double value = pair.Key == 10 || pair.Key == 20 || pair.Key == 42 ? double.Parse(pair.Value, NumberStyles.Float, CultureInfo.InvariantCulture) : 0;
                if (pair.Key == 10)
                {
                    vertexes.Add(new LwPolylineVertex(value, 0));
                }
                else if (pair.Key == 20 && vertexes.Count > 0)
                {
                    vertexes[vertexes.Count - 1].Position = new Vector2(vertexes[vertexes.Count - 1].Position.X, value);
                }
                else if (pair.Key == 42 && vertexes.Count > 0)
                {
                    vertexes[vertexes.Count - 1].Bulge = value;
                }
            }

            return new LwPolyline(vertexes, (r.Flags & 1) != 0) { Elevation = r.Number(38) };
        }

        /// <summary>Flag 64: polyface mesh; 8: 3D polyline; 16 (polygon mesh): not read; else a 2D polyline,
        /// read as a lightweight one.</summary>
        private static EntityObject ReadPolyline(Record r, List<Record> vertexes)
        {
            int flags = r.Flags;
            bool closed = (flags & 1) != 0;
            if ((flags & 64) != 0)
            {
                var points = vertexes.Where(v => (v.Flags & 64) != 0).Select(v => new PolyfaceMeshVertex(v.Point(10)));
                var faces = vertexes.Where(v => (v.Flags & 128) != 0 && (v.Flags & 64) == 0).Select(v =>
                    new PolyfaceMeshFace(new[] { 71, 72, 73, 74 }.Select(code => (short)Math.Abs(v.Number(code))).Where(index => index != 0)));
                return new PolyfaceMesh(points, faces);
            }

            if ((flags & 8) != 0)
            {
                return new Polyline(vertexes.Where(v => (v.Flags & 16) == 0).Select(v =>
                {
                    Vector3 p = v.Point(10);
                    return new PolylineVertex(p.X, p.Y, p.Z);
                }).ToList(), closed);
            }

            if ((flags & 16) != 0)
            {
                return null;
            }

            return new LwPolyline(vertexes.Select(v => new LwPolylineVertex(v.Number(10), v.Number(20), v.Number(42))).ToList(), closed) { Elevation = r.Number(30) };
        }

        /// <summary>MESH: 92 vertex count and the vertices, then 93 face list size and its 90 values
        /// (each face's count followed by its indexes).</summary>
        private static Mesh ReadMesh(Record r)
        {
            var vertexes = new List<Vector3>();
            var faces = new List<int[]>();
            int j = r.Pairs.FindIndex(p => p.Key == 92);
            int vertexCount = j < 0 ? 0 : int.Parse(r.Pairs[j].Value, CultureInfo.InvariantCulture);
            for (j++; j >= 1 && vertexes.Count < vertexCount && j + 2 < r.Pairs.Count; j += 3)
            {
                vertexes.Add(new Vector3(double.Parse(r.Pairs[j].Value, CultureInfo.InvariantCulture), double.Parse(r.Pairs[j + 1].Value, CultureInfo.InvariantCulture),
                    double.Parse(r.Pairs[j + 2].Value, CultureInfo.InvariantCulture)));
            }

            int listStart = r.Pairs.FindIndex(p => p.Key == 93);
            if (listStart >= 0)
            {
                int size = int.Parse(r.Pairs[listStart].Value, CultureInfo.InvariantCulture);
                List<int> list = r.Pairs.Skip(listStart + 1).Take(size).Select(p => int.Parse(p.Value, CultureInfo.InvariantCulture)).ToList();
                for (int k = 0; k < list.Count;)
                {
                    int count = list[k];
                    faces.Add(list.Skip(k + 1).Take(count).ToArray());
                    k += count + 1;
                }
            }

            return new Mesh(vertexes, faces);
        }
    }
}
