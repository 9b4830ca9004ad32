/*
 * Holds fixed display colors behind getter methods, converts a length unit to its factor through a
 * visitor, and builds default naming entries for every project item type. The colors are created
 * once in static fields, while the two builder methods make new objects on each call.
 */
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Domain.NamingInfo;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Common.Toolkit.Enum;

internal static class SurveyDefaults
{
    private static readonly Color UltimateColor = Color.FromRgb(255, 255, 0);

    private static readonly Color PenultimateColor = Color.FromRgb(255, 0, 0);

    private static readonly Color PreviouslyPickedColor = Color.FromRgb(0, 255, 255);

    private static readonly Color UnpickedPointCloudColor = Color.FromRgb(0, 0, 255);

    private static readonly Color DefaultPointCloudColor = Colors.Black;

    private static readonly Color DefaultTriangleColor = Colors.Gray;

    private static readonly Color HoldingLineColorAllTriangles = Colors.Black;

    private static readonly Color HoldingLineColorHoldOnly = Colors.Yellow;

    /// <summary>
    /// Getter names follow the color, not the field: this one returns UltimateColor, RGB 255, 255,
    /// 0.
    /// </summary>
    public static Color GetYellow()
    {
        return UltimateColor;
    }

    public static Color GetRed()
    {
        return PenultimateColor;
    }

    public static Color GetCyan()
    {
        return PreviouslyPickedColor;
    }

    public static Color GetBlue()
    {
        return UnpickedPointCloudColor;
    }

    public static Color GetBlack()
    {
        return DefaultPointCloudColor;
    }

    public static Color GetGray()
    {
        return DefaultTriangleColor;
    }

    /// <summary>
    /// Returns HoldingLineColorAllTriangles, which is Colors.Black.
    /// </summary>
    public static Color GetInk()
    {
        return HoldingLineColorAllTriangles;
    }

    public static Color GetHighlight()
    {
        return HoldingLineColorHoldOnly;
    }

    public static double GetUnitFactor(LengthUnit unit)
    {
        var visitor = new LengthFactorVisitor();

        // Visit runs before GetFactor reads the result, and a new visitor per call keeps calls
        // independent.
        visitor.Visit(unit);

        return visitor.GetFactor();
    }

    public static Dictionary<ProjectItemType, NamingInfo> CreateDefaultNamingInfos()
    {
        var projectItemTypeVisitor = new ProjectItemTypeNameVisitor();

        var values =
            EnumFacade.GetValues<ProjectItemType>();

        var nameInfo = new Dictionary<ProjectItemType, NamingInfo>();

        foreach (var itemType in values)
        {
            // One visitor is reused for the whole loop, so Visit must come before GetTypeName on
            // each pass to pick up the current type's name.
            projectItemTypeVisitor.Visit(itemType);

            // Every item type starts at number 1 with numbering switched on.
            nameInfo.Add(itemType,
                new NamingInfo
                {
                    Descriptor = projectItemTypeVisitor.GetTypeName(),
                    Number = 1,
                    UseNumber = true
                });
        }

        return nameInfo;
    }
}
