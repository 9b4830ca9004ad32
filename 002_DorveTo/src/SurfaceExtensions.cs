using System.Linq;
using Material = DorveTo.Core.Common.Domain.Material.Material;
using Position = DorveTo.Core.Engine.Domain.Navigation.Position;

internal static class SurfaceExtensions
{
    public static Position ToPosition(this PoseDto pose)
    {
        if (pose == null)
        {
            return null;
        }

        // Euler angles are negated here and again in ToPose, so converting forth and back keeps
        // the stored sign convention.
        Quaternion rotation = QuaternionMath.FromEulerAngles(new Triad(
            Angle.FromRadians(-pose.Orientation.X),
            Angle.FromRadians(-pose.Orientation.Y),
            Angle.FromRadians(-pose.Orientation.Z)));
        return new Position(pose.Location, rotation);
    }

    public static PoseDto ToPose(this Position position)
    {
        if (position == null)
        {
            return null;
        }

        Quaternion rotation = position.Rotation;
        Triad angles = rotation.ToEulerAngles();
        Vector32 orientation = new Vector32(-angles.First.Ordinate, -angles.Second.Ordinate, -angles.Third.Ordinate);
        PoseDto pose = new PoseDto();
        pose.Location = position.Location;
        pose.Orientation = orientation;
        return pose;
    }

    /// <summary>
    /// Copies every material field. A null material throws, because there is no null guard as the
    /// other converters have.
    /// </summary>
    public static SurveyZoneStyle ToMaterialDto(this Material material)
    {
        SurveyZoneStyle style = new SurveyZoneStyle();
        style.Color = material.Color;
        style.EnableDensity = material.EnableDensity;
        style.Density = material.Density;
        style.EnablePrice = material.EnablePrice;
        style.Price = material.Price;
        style.Name = material.Name;
        return style;
    }

    public static Material ToMaterial(this SurveyZoneStyle style)
    {
        // Argument order must match the Material constructor: name, density flag, density, price
        // flag, price, color.
        return new Material(style.Name, style.EnableDensity, style.Density, style.EnablePrice, style.Price, style.Color);
    }

    /// <summary>
    /// The vertices are copied into a new list, so the model does not share the source collection.
    /// </summary>
    public static VertexHolder ToMeshModel(this ItemList items)
    {
        if (items == null)
        {
            return null;
        }

        VertexHolder model = new VertexHolder();
        model.Vertices = Enumerable.ToList<Vector32>(items);
        return model;
    }

    public static VertexHolder ToSurfaceModel(this ItemSequence items)
    {
        if (items == null)
        {
            return null;
        }

        VertexHolder model = new VertexHolder();
        model.Vertices = Enumerable.ToList<Vector32>(items);
        return model;
    }

    public static PathGraph ToPolygonDto(this ReadOnlyPointList points)
    {
        if (points == null)
        {
            return null;
        }

        PathGraph polygon = new PathGraph();
        polygon.Vertices = Enumerable.ToList<Point2D>(GeometryExtensions5.ToPointList(points));
        return polygon;
    }

    public static ReadOnlyPointList ToPolygon(this PathGraph polygon)
    {
        if (polygon == null)
        {
            return null;
        }

        return GeometryExtensions5.BuildPolygon(polygon.Vertices);
    }

    public static VertexContainer ToLineModel(this ReadOnlyFrameList frames)
    {
        if (frames == null)
        {
            return null;
        }

        VertexContainer line = new VertexContainer();
        line.Vertices = Enumerable.ToList<Point2D>(GeometryExtensions4.ToPointList(frames));
        return line;
    }

    /// <summary>
    /// The getters map by position onto volume fields. X is fill, Y is cut, and Z, Width, Height
    /// and Depth are the min and max cut and fill height differences in that order.
    /// </summary>
    public static CutFillRecord ToVolumeDto(this MeasurementRecord2 record)
    {
        if (record == null)
        {
            return null;
        }

        CutFillRecord dto = new CutFillRecord();
        dto.ActiveTerrainStateId = record.GetFirstIndex();
        dto.ReferenceTerrainStateId = record.GetSecondIndex();
        dto.FillVolume = record.GetX();
        dto.CutVolume = record.GetY();
        dto.MinCutHeightDifference = record.GetZ();
        dto.MaxCutHeightDifference = record.GetWidth();
        dto.MinFillHeightDifference = record.GetHeight();
        dto.MaxFillHeightDifference = record.GetDepth();
        dto.IsDirty = record.IsDirty;
        dto.Id = record.GetKey();
        return dto;
    }

    /// <summary>
    /// The argument order must mirror ToVolumeDto's mapping, or the volume fields will swap on a
    /// round trip.
    /// </summary>
    public static MeasurementRecord2 ToVolumeState(this CutFillRecord dto)
    {
        return new MeasurementRecord2(
            dto.ActiveTerrainStateId,
            dto.ReferenceTerrainStateId,
            dto.FillVolume,
            dto.CutVolume,
            dto.MinCutHeightDifference,
            dto.MaxCutHeightDifference,
            dto.MinFillHeightDifference,
            dto.MaxFillHeightDifference,
            dto.IsDirty,
            dto.Id);
    }
}
