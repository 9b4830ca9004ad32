using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Engine.Logic.Impl.LandXML;

/// <summary>
/// Writes a survey to a LandXML file, in the elements that LandXmlImporter reads back: points as
/// control points grouped by layer, lines as plan features, outlines as parcels and surfaces as
/// TIN definitions, with the export's coordinate system. Coordinates are written "northing
/// easting elevation". The document is kept in memory and written once, by WriteHeader.
/// </summary>
internal sealed class ProjectInfo2 : ISettingsWriter
{
    private readonly LandXML landXml;

    private readonly Dictionary<string, CgPoints> pointGroups = new Dictionary<string, CgPoints>();

    /// <summary>
    /// The LandXML model holds no project or application element, so the export's name and
    /// description are not written.
    /// </summary>
    public ProjectInfo2(string name, HorizontalCoordinateSystem horizontalSystem, string description)
    {
        landXml = new LandXML
        {
            CgPoints = new List<CgPoints>(),
            Surfaces = new Surfaces { Surface = new List<Surface>() },
            PlanFeatures = new PlanFeatures(),
            Parcels = new Parcels { Parcel = new List<Parcel>() },
        };
        if (horizontalSystem != null)
        {
            landXml.CoordinateSystem = new CoordinateSystem
            {
                EpsgCode = horizontalSystem.Epsg.ToString(CultureInfo.InvariantCulture),
                OgcWktCode = horizontalSystem.Wkt,
            };
        }
    }

    /// <summary>
    /// Writes the document to the file at the path, replacing one that is there.
    /// </summary>
    void ISettingsWriter.WriteHeader(string path)
    {
        var serializer = new XmlSerializer(typeof(LandXML));
        using (FileStream stream = File.Create(path))
        {
            serializer.Serialize(stream, landXml);
        }
    }

    /// <summary>
    /// A point of the layer that the first argument names.
    /// </summary>
    void ISettingsWriter.WriteEntry(string name, string value, Vector32 location)
    {
        if (!pointGroups.TryGetValue(name, out CgPoints group))
        {
            group = new CgPoints { Name = name };
            pointGroups.Add(name, group);
            landXml.CgPoints.Add(group);
        }

        group.CgPoint.Add(new CgPoint { Name = value, Text = ToText(location) });
    }

    void ISettingsWriter.WriteItem(string name, ItemList items)
    {
        List<string> texts = items.Select(ToText).ToList();
        landXml.PlanFeatures.PlanFeature.Add(new PlanFeature { Name = name, CoordGeom = ToCoordGeom(texts) });
    }

    void ISettingsWriter.WriteFrames(string name, ReadOnlyFrameList frames)
    {
        List<string> texts = frames.Select(point => Format(point.Y) + " " + Format(point.X)).ToList();
        landXml.Parcels.Parcel.Add(new Parcel { Name = name, CoordGeom = ToCoordGeom(texts) });
    }

    /// <summary>
    /// The surface's vertices, numbered from 1, and its triangles by those numbers.
    /// </summary>
    void ISettingsWriter.WriteSymbol(string name, int? index, Surface2 surface)
    {
        var pnts = new Pnts();
        IReadOnlyList<Vector32> vertices = surface.GetPoints();
        for (int i = 0; i < vertices.Count; i++)
        {
            pnts.Points.Add(new Point { Id = (i + 1).ToString(CultureInfo.InvariantCulture), Text = ToText(vertices[i]) });
        }

        var faces = new Faces { F = new List<F>() };
        foreach (LineRecord triangle in surface.GetLines())
        {
            faces.F.Add(new F { Text = string.Join(" ", triangle.VertexAIndex + 1, triangle.VertexBIndex + 1, triangle.VertexCIndex + 1) });
        }

        landXml.Surfaces.Surface.Add(new Surface { Name = name, Definition = new Definition { SurfType = "TIN", Pnts = pnts, Faces = faces } });
    }

    /// <summary>
    /// One line from each point to the next.
    /// </summary>
    private static CoordGeom ToCoordGeom(List<string> points)
    {
        var coordGeom = new CoordGeom { Line = new List<Line>(), Curve = new List<Curve>() };
        for (int i = 1; i < points.Count; i++)
        {
            coordGeom.Line.Add(new Line { Start = new Start { Text = points[i - 1] }, End = new End { Text = points[i] } });
        }

        return coordGeom;
    }

    private static string ToText(Vector32 point)
    {
        return Format(point.Y) + " " + Format(point.X) + " " + Format(point.Z);
    }

    private static string Format(double value)
    {
        return value.ToString("R", CultureInfo.InvariantCulture);
    }
}
