/*
 * Maps a project item's kind to its localized display name. The base visitor dispatches to one
 * Visit override per kind, each override stores its resource string in typeName, and GetTypeName
 * returns whatever the last visit stored. A caller must run a visit before reading the name, and
 * reusing one instance overwrites the earlier result.
 */
using DorveTo.Core.Common.Domain.ProjectItem;

internal sealed class ProjectItemTypeNameVisitor : ProjectItemTypeVisitor
{
    /// <summary>
    /// Returns null if no Visit method has run yet on this instance.
    /// </summary>
    public string GetTypeName()
    {
        return typeName;
    }

    void SetTypeName(string value)
    {
        typeName = value;
    }

    protected override void VisitBoundary()
    {
        SetTypeName(DorveTo.Core.Resources.L10N.Common.StringResources.Boundary);
    }

    protected override void VisitContour()
    {
        SetTypeName(DorveTo.Core.Resources.L10N.Common.StringResources.Contours);
    }

    protected override void VisitDem()
    {
        SetTypeName(DorveTo.Core.Resources.L10N.Common.StringResources.Elevation);
    }

    protected override void VisitMeasurement()
    {
        SetTypeName(DorveTo.Core.Resources.L10N.Common.StringResources.Measurement);
    }

    /// <summary>
    /// Offset terrain modifiers get their own label, while TIN terrain modifiers further down use
    /// the general TerrainModifier label.
    /// </summary>
    protected override void VisitOffsetTerrainModifier()
    {
        SetTypeName(DorveTo.Core.Resources.L10N.Common.StringResources.Offset);
    }

    protected override void VisitOrthophoto()
    {
        // Orthophotos are shown under the Image label rather than a name of their own.
        SetTypeName(DorveTo.Core.Resources.L10N.Common.StringResources.Image);
    }

    protected override void VisitSurface()
    {
        SetTypeName(DorveTo.Core.Resources.L10N.Common.StringResources.Surface);
    }

    protected override void VisitSurveyLine()
    {
        SetTypeName(DorveTo.Core.Resources.L10N.Common.StringResources.Line);
    }

    protected override void VisitSurveyPoint()
    {
        SetTypeName(DorveTo.Core.Resources.L10N.Common.StringResources.Point);
    }

    protected override void VisitTinTerrainModifier()
    {
        SetTypeName(DorveTo.Core.Resources.L10N.Common.StringResources.TerrainModifier);
    }

    protected override void VisitPosition()
    {
        SetTypeName(DorveTo.Core.Resources.L10N.Common.StringResources.Position);
    }

    protected override void VisitCutFillMap()
    {
        SetTypeName(DorveTo.Core.Resources.L10N.Common.StringResources.CutFillMap);
    }

    protected override void VisitMultipoint()
    {
        SetTypeName(DorveTo.Core.Resources.L10N.Common.StringResources.Multipoint);
    }

    protected override void VisitWater()
    {
        SetTypeName(DorveTo.Core.Resources.L10N.Common.StringResources.Water);
    }

    protected override void VisitStockpile()
    {
        SetTypeName(DorveTo.Core.Resources.L10N.Common.StringResources.Stockpile);
    }

    protected override void VisitProfile()
    {
        SetTypeName(DorveTo.Core.Resources.L10N.Common.StringResources.Profile);
    }

    /// <summary>
    /// Written only through SetTypeName.
    /// </summary>
    string typeName;
}
