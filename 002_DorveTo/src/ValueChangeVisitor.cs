internal sealed class ValueChangeVisitor : ItemVisitor3
{
    private readonly IMapLayerUpdater mapLayerUpdater;
    private readonly ReadOnlyPointList targetPolygon;
    private ReadOnlyPointList values;
    private bool modified;

    public ValueChangeVisitor(IMapLayerUpdater spatialStateManager, ReadOnlyPointList utmPosition)
    {
        mapLayerUpdater = spatialStateManager;
        targetPolygon = utmPosition;
    }

    public ReadOnlyPointList GetValues()
    {
        return values;
    }

    private void SetValues(ReadOnlyPointList utmPosition)
    {
        values = utmPosition;
    }

    public bool IsModified()
    {
        return modified;
    }

    private void SetModified(bool isChanged)
    {
        modified = isChanged;
    }

    public override void VisitPolyline(IScalableItem point3d)
    {
        var rwPosition = (SurveyItem2)point3d;
        SetValues(rwPosition.GetClipPolygon());
        SetModified(isChanged: false);
        if (!MatchesTarget(rwPosition.GetClipPolygon()))
        {
            rwPosition.SetClipPolygon(targetPolygon);
            SetModified(isChanged: true);
        }
    }

    public override void VisitColorLayer(IColorLayer point3d)
    {
        var terrainRwPosition = (BorderNode)point3d;
        SetValues(terrainRwPosition.GetClipPolygon());
        SetModified(isChanged: false);
        if (!MatchesTarget(terrainRwPosition.GetClipPolygon()))
        {
            terrainRwPosition.SetClipPolygon(targetPolygon);
            SetModified(isChanged: true);
        }
    }

    public override void VisitComposite(ICompositeItem compositeItem)
    {
        ApplyToFill((FillElement)compositeItem);
    }

    public override void VisitAnnotation(IScopedItem scopedItem)
    {
        var tsrw = (LayerNode)scopedItem;
        ApplyToFill(tsrw);
        if (IsModified())
            mapLayerUpdater.ApplyFilter(tsrw);
    }

    public override void VisitArea(AreaResult areaResult)
    {
        var ctrlPoint = (AreaItemData)areaResult;
        SetValues(ctrlPoint.GetClipPolygon());
        SetModified(isChanged: false);
        if (!MatchesTarget(ctrlPoint.GetClipPolygon()))
        {
            ctrlPoint.SetClipPolygon(targetPolygon);
            mapLayerUpdater.ApplyLayer(ctrlPoint);
            SetModified(isChanged: true);
        }
    }

    private void ApplyToFill(FillElement grwPosition)
    {
        SetValues(grwPosition.GetClipPolygon());
        SetModified(isChanged: false);
        if (!MatchesTarget(grwPosition.GetClipPolygon()))
        {
            grwPosition.SetClipPolygon(targetPolygon);
            SetModified(isChanged: true);
        }
    }

    private bool MatchesTarget(ReadOnlyPointList utmPosition)
    {
        if (targetPolygon == null && utmPosition == null)
            return true;
        if (targetPolygon != null && utmPosition != null && targetPolygon.Count == utmPosition.Count)
        {
            for (var i = 0; i < targetPolygon.Count; i++)
            {
                if (targetPolygon[i] != utmPosition[i])
                    return false;
            }

            return true;
        }

        return false;
    }
}
