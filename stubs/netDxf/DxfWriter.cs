// Stand-in for netDxf's writer (a DXF library no registry serves): writes ASCII DXF with a header
// (version, insertion units), the tables (active viewport, line types, layers, text style, block
// records), the model and paper space blocks, the entities DorveTo adds (TEXT, POINT, 3D POLYLINE,
// LWPOLYLINE, 3DFACE, MESH) and an objects section. Own code, written from DorveTo's calls and the DXF reference.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using netDxf.Entities;
using netDxf.Header;
using netDxf.Tables;

namespace netDxf
{
    internal sealed class DxfWriter
    {
        private readonly DxfDocument document;
        private readonly TextWriter output;
        private int nextHandle = 0x20;
        private string modelSpace;

        public DxfWriter(DxfDocument document, TextWriter output)
        {
            this.document = document;
            this.output = output;
        }

        public void Write()
        {
            List<Layer> layers = new[] { new Layer("0") }.Concat(document.Entities.Select(e => e.Layer))
                .GroupBy(l => l.Name, StringComparer.OrdinalIgnoreCase).Select(g => g.Last()).ToList();
            var tableHandles = new Dictionary<string, string>();
            foreach (string table in new[] { "VPORT", "LTYPE", "LAYER", "STYLE", "BLOCK_RECORD" })
            {
                tableHandles[table] = Handle();
            }

            modelSpace = Handle();
            string paperSpace = Handle();
            string dictionary = Handle();

            Section("HEADER");
            Pair(9, "$ACADVER");
            Pair(1, Versions.Code(document.Version));
            Pair(9, "$HANDSEED");
            Pair(5, "FFFFF");
            Pair(9, "$INSUNITS");
            Pair(70, (int)document.DrawingVariables.InsUnits);
            EndSection();

            Section("CLASSES");
            EndSection();

            Section("TABLES");
            Table("VPORT", tableHandles, 1);
            Record("VPORT", tableHandles["VPORT"], "AcDbViewportTableRecord");
            Pair(2, "*Active");
            Pair(70, 0);
            VectorPair(10, new Vector3(0, 0, 0), false);
            VectorPair(11, new Vector3(1, 1, 0), false);
            VectorPair(12, new Vector3(0, 0, 0), false);
            VectorPair(16, document.Viewport.ViewDirection, true);
            VectorPair(17, document.Viewport.ViewTarget, true);
            Pair(40, document.Viewport.ViewHeight);
            Pair(41, 1.0);
            EndTable();

            Table("LTYPE", tableHandles, 3);
            foreach (string name in new[] { "ByBlock", "ByLayer", "Continuous" })
            {
                Record("LTYPE", tableHandles["LTYPE"], "AcDbLinetypeTableRecord");
                Pair(2, name);
                Pair(70, 0);
                Pair(3, name == "Continuous" ? "Solid line" : string.Empty);
                Pair(72, 65);
                Pair(73, 0);
                Pair(40, 0.0);
            }

            EndTable();

            Table("LAYER", tableHandles, layers.Count);
            foreach (Layer layer in layers)
            {
                Record("LAYER", tableHandles["LAYER"], "AcDbLayerTableRecord");
                Pair(2, layer.Name);
                Pair(70, 0);
                Color(layer.Color.IsByLayer || layer.Color.IsByBlock ? new AciColor(7) : layer.Color);
                Pair(6, "Continuous");
                Pair(370, (int)layer.Lineweight);
            }

            EndTable();

            Table("STYLE", tableHandles, 1);
            Record("STYLE", tableHandles["STYLE"], "AcDbTextStyleTableRecord");
            Pair(2, "Standard");
            Pair(70, 0);
            Pair(40, 0.0);
            Pair(41, 1.0);
            Pair(50, 0.0);
            Pair(71, 0);
            Pair(42, 2.5);
            Pair(3, "txt");
            Pair(4, string.Empty);
            EndTable();

            Table("BLOCK_RECORD", tableHandles, 2);
            foreach (KeyValuePair<string, string> space in new Dictionary<string, string> { ["*Model_Space"] = modelSpace, ["*Paper_Space"] = paperSpace })
            {
                Pair(0, "BLOCK_RECORD");
                Pair(5, space.Value);
                Pair(330, tableHandles["BLOCK_RECORD"]);
                Pair(100, "AcDbSymbolTableRecord");
                Pair(100, "AcDbBlockTableRecord");
                Pair(2, space.Key);
            }

            EndTable();
            EndSection();

            Section("BLOCKS");
            foreach (KeyValuePair<string, string> space in new Dictionary<string, string> { ["*Model_Space"] = modelSpace, ["*Paper_Space"] = paperSpace })
            {
                Pair(0, "BLOCK");
                Pair(5, Handle());
                Pair(330, space.Value);
                Pair(100, "AcDbEntity");
                Pair(8, "0");
                Pair(100, "AcDbBlockBegin");
                Pair(2, space.Key);
                Pair(70, 0);
                VectorPair(10, new Vector3(0, 0, 0), true);
                Pair(3, space.Key);
                Pair(1, string.Empty);
                Pair(0, "ENDBLK");
                Pair(5, Handle());
                Pair(330, space.Value);
                Pair(100, "AcDbEntity");
                Pair(8, "0");
                Pair(100, "AcDbBlockEnd");
            }

            EndSection();

            Section("ENTITIES");
            foreach (EntityObject entity in document.Entities)
            {
                Entity(entity);
            }

            EndSection();

            Section("OBJECTS");
            Pair(0, "DICTIONARY");
            Pair(5, dictionary);
            Pair(330, "0");
            Pair(100, "AcDbDictionary");
            Pair(281, 1);
            EndSection();
            Pair(0, "EOF");
        }

        private void Entity(EntityObject entity)
        {
            switch (entity)
            {
                case Point point:
                    Common("POINT", entity, "AcDbPoint");
                    VectorPair(10, point.Position, true);
                    break;
                case Text text:
                    Common("TEXT", entity, "AcDbText");
                    VectorPair(10, text.Position, true);
                    Pair(40, text.Height);
                    Pair(1, text.Value);
                    Pair(7, "Standard");
                    Pair(100, "AcDbText");
                    break;
                case LwPolyline lw:
                    Common("LWPOLYLINE", entity, "AcDbPolyline");
                    Pair(90, lw.Vertexes.Count);
                    Pair(70, lw.IsClosed ? 1 : 0);
                    Pair(38, lw.Elevation);
                    foreach (LwPolylineVertex vertex in lw.Vertexes)
                    {
                        Pair(10, vertex.Position.X);
                        Pair(20, vertex.Position.Y);
                        if (vertex.Bulge != 0)
                        {
                            Pair(42, vertex.Bulge);
                        }
                    }

                    break;
                case Polyline polyline:
                    string owner = Common("POLYLINE", entity, "AcDb3dPolyline");
                    Pair(66, 1);
                    VectorPair(10, new Vector3(0, 0, 0), true);
                    Pair(70, 8 | (polyline.IsClosed ? 1 : 0));
                    foreach (PolylineVertex vertex in polyline.Vertexes)
                    {
                        Pair(0, "VERTEX");
                        Pair(5, Handle());
                        Pair(330, owner);
                        Pair(100, "AcDbEntity");
                        Pair(8, entity.Layer.Name);
                        Pair(100, "AcDbVertex");
                        Pair(100, "AcDb3dPolylineVertex");
                        VectorPair(10, vertex.Position, true);
                        Pair(70, 32);
                    }

                    Pair(0, "SEQEND");
                    Pair(5, Handle());
                    Pair(330, owner);
                    Pair(100, "AcDbEntity");
                    Pair(8, entity.Layer.Name);
                    break;
                case Face3d face:
                    Common("3DFACE", entity, "AcDbFace");
                    VectorPair(10, face.FirstVertex, true);
                    VectorPair(11, face.SecondVertex, true);
                    VectorPair(12, face.ThirdVertex, true);
                    VectorPair(13, face.FourthVertex, true);
                    break;
                case Mesh mesh:
                    Common("MESH", entity, "AcDbSubDMesh");
                    Pair(71, 2);
                    Pair(72, 0);
                    Pair(91, 0);
                    Pair(92, mesh.Vertexes.Count);
                    foreach (Vector3 vertex in mesh.Vertexes)
                    {
                        VectorPair(10, vertex, true);
                    }

                    Pair(93, mesh.Faces.Sum(f => f.Length + 1));
                    foreach (int[] faceIndexes in mesh.Faces)
                    {
                        Pair(90, faceIndexes.Length);
                        foreach (int index in faceIndexes)
                        {
                            Pair(90, index);
                        }
                    }

                    Pair(94, 0);
                    Pair(95, 0);
                    Pair(90, 0);
                    break;
                default:
                    throw new NotSupportedException("This stand-in does not write " + entity.GetType().Name + " entities.");
            }
        }

        /// <summary>The group codes every entity starts with; returns its handle.</summary>
        private string Common(string type, EntityObject entity, string subclass)
        {
            string handle = Handle();
            Pair(0, type);
            Pair(5, handle);
            Pair(330, modelSpace);
            Pair(100, "AcDbEntity");
            Pair(8, entity.Layer.Name);
            Color(entity.Color);
            Pair(370, (int)entity.Lineweight);
            Pair(100, subclass);
            return handle;
        }

        private void Color(AciColor color)
        {
            Pair(62, (int)color.Index);
            if (color.UseTrueColor)
            {
                Pair(420, color.TrueColor);
            }
        }

        private void Table(string name, Dictionary<string, string> handles, int count)
        {
            Pair(0, "TABLE");
            Pair(2, name);
            Pair(5, handles[name]);
            Pair(330, "0");
            Pair(100, "AcDbSymbolTable");
            Pair(70, count);
        }

        private void Record(string type, string owner, string subclass)
        {
            Pair(0, type);
            Pair(5, Handle());
            Pair(330, owner);
            Pair(100, "AcDbSymbolTableRecord");
            Pair(100, subclass);
        }

        private void EndTable() => Pair(0, "ENDTAB");

        private void Section(string name)
        {
            Pair(0, "SECTION");
            Pair(2, name);
        }

        private void EndSection() => Pair(0, "ENDSEC");

        private string Handle() => (nextHandle++).ToString("X", CultureInfo.InvariantCulture);

        private void VectorPair(int code, Vector3 v, bool withZ)
        {
            Pair(code, v.X);
            Pair(code + 10, v.Y);
            if (withZ)
            {
                Pair(code + 20, v.Z);
            }
        }

        private void Pair(int code, string value)
        {
            output.Write(code.ToString(CultureInfo.InvariantCulture).PadLeft(3));
            output.Write("\r\n");
            output.Write(value);
            output.Write("\r\n");
        }

        private void Pair(int code, int value) => Pair(code, value.ToString(CultureInfo.InvariantCulture));

        private void Pair(int code, double value) => Pair(code, value.ToString("R", CultureInfo.InvariantCulture));
    }
}
