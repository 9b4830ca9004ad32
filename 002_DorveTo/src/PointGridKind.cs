using DorveTo.Core.Common.Toolkit.Enum;

/// <summary>
/// The kinds of point grid that can be generated inside a boundary. Their descriptions are the
/// PointGridType_ entries of the enum description resources.
/// </summary>
internal enum PointGridKind
{
    [EnumDescriptionResourceName("PointGridType_Rectangular")]
    Rectangular,

    [EnumDescriptionResourceName("PointGridType_Triangular")]
    Triangular,

    [EnumDescriptionResourceName("PointGridType_LowPass")]
    LowPass,

    [EnumDescriptionResourceName("PointGridType_QPoints")]
    QPoints
}
