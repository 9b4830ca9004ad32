using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Toolkit.Color;

internal sealed partial class ItemFactory
{
    // The undo holders that the builders of the other pieces fill: each keeps the item and the value
    // to bring back (or, for the add and remove builders, the item's order), and its delegate runs
    // the opposite builder with them, which returns the holder of the step after it.
    private sealed class DescriptorClosure
    {
        public ItemFactory Owner;
        public IPropertyProvider Kind;
        public string PreviousName;

        internal Func<object> CreateDelegate() => this.Owner.BuildDescriptorUpdate(this.Kind, this.PreviousName);
    }

    private sealed class KindSlotCommand
    {
        public ItemFactory Owner;
        public IPropertyProvider Kind;
        public int PreviousHeight;

        internal Func<object> CreateDelegate() => this.Owner.BuildTerrainStateUpdate(this.Kind, this.PreviousHeight);
    }

    private sealed class KindIndexCommand
    {
        public ItemFactory Owner;
        public IPropertyProvider Item;
        public int Index;

        internal Func<object> CreateDelegate() => this.Owner.BuildReadOrderUpdate(this.Item, this.Index);
    }

    private sealed class GroupItemCommand
    {
        public ItemFactory Owner;
        public PointSymbolItem Item;
        public Vector32 OldLocation;

        internal Func<object> CreateDelegate() => this.Owner.ApplyLocation(this.Item, this.OldLocation);
    }

    private sealed class ElevationAnnotationChangeState
    {
        public ItemFactory Owner;
        public PointSymbolItem Group;
        public bool Visible;

        internal Func<object> CreateDelegate() => this.Owner.SetElevationAnnotationVisible(this.Group, !this.Visible);
    }

    private sealed class GroupHiddenCommand
    {
        public ItemFactory Owner;
        public PointSymbolItem Group;
        public bool Visible;

        internal Func<object> CreateDelegate() => this.Owner.SetXyAnnotationVisible(this.Group, !this.Visible);
    }

    private sealed class LayerItemsCommand
    {
        public ItemFactory Owner;
        public BorderElement Element;
        public IEnumerable<Vector32> Points;

        internal Func<object> CreateDelegate() => this.Owner.AddMultipoints(this.Element, this.Points);
    }

    private sealed class ItemsCommand
    {
        public ItemFactory Owner;
        public BorderElement Element;
        public IEnumerable<Vector32> Points;

        internal Func<object> CreateDelegate() => this.Owner.SetMultipoints(this.Element, this.Points);
    }

    private sealed class MultipointSizeState
    {
        public ItemFactory Owner;
        public BorderElement Element;
        public PointSymbolSize Size;

        internal Func<object> CreateDelegate() => this.Owner.SetMultipointSymbolSize(this.Element, this.Size);
    }

    private sealed class MultipointXyState
    {
        public ItemFactory Owner;
        public BorderElement Element;
        public bool Visible;

        internal Func<object> CreateDelegate() => this.Owner.SetMultipointXyAnnotation(this.Element, !this.Visible);
    }

    private sealed class LineThicknessState
    {
        public ItemFactory Owner;
        public PolylineProperties Properties;
        public LineThickness Thickness;

        internal Func<object> CreateDelegate() => this.Owner.SetLineThickness(this.Properties, this.Thickness);
    }

    private sealed class FeatureColorCommand
    {
        public ItemFactory Owner;
        public Callout Callout;
        public Color Color;

        internal Func<object> CreateDelegate() => this.Owner.SetProfileLineColor(this.Callout, this.Color);
    }

    private sealed class PolygonThicknessState
    {
        public ItemFactory Owner;
        public StyledProjectItem Item;
        public LineThickness Thickness;

        internal Func<object> CreateDelegate() => this.Owner.SetPolygonThickness(this.Item, this.Thickness);
    }

    private sealed class ItemColorCommand
    {
        public ItemFactory Owner;
        public DrawingPropertySet PropertySet;
        public Color Color;

        internal Func<object> CreateDelegate() => this.Owner.SetSlopeAnnotationColor(this.PropertySet, this.Color);
    }

    private sealed class FeatureVisibilityCommand
    {
        public ItemFactory Owner;
        public FillElement Element;
        public MeasurementRecord2 Entry;
        public bool Enabled;

        internal Func<object> CreateDelegate() => this.Owner.SetVolumeHistoryEntryEnabled(this.Element, this.Entry, !this.Enabled);
    }

    private sealed class KeyCommand
    {
        public ItemFactory Owner;
        public FillElement Element;
        public MeasurementRecord2 Entry;

        internal Func<object> CreateDelegate() => this.Owner.AddVolumeHistoryEntry(this.Element, this.Entry);
    }

    private sealed class SpotHeightAnnotationState
    {
        public ItemFactory Owner;
        public CutFillStyleSettings Settings;
        public bool Hidden;

        internal Func<object> CreateDelegate() => this.Owner.SetSpotHeightAnnotationsVisible(this.Settings, !this.Hidden);
    }

    private sealed class ValueCommand
    {
        public ItemFactory Owner;
        public AreaItemData Data;
        public double Value;

        internal Func<object> CreateDelegate() => this.Owner.SetWaterLevel(this.Data, this.Value);
    }

    private sealed class ShapeThicknessCommand
    {
        public ItemFactory Owner;
        public TinSurfaceStyle Shape;
        public LineThickness Thickness;

        internal Func<object> CreateDelegate() => this.Owner.SetTinLineThickness(this.Shape, this.Thickness);
    }

    private sealed class ShapeVisibilityCommand
    {
        public ItemFactory Owner;
        public TinSurfaceStyle Style;
        public bool Visible;

        internal Func<object> CreateDelegate() => this.Owner.SetSurfaceTinVisible(this.Style, this.Visible);
    }

    private sealed class EnabledCommand
    {
        public ItemFactory Owner;
        public TinSurfaceStyle Style;
        public bool Visible;

        internal Func<object> CreateDelegate() => this.Owner.SetSurfaceContoursVisible(this.Style, this.Visible);
    }

    private sealed class SourceOptionsCommand
    {
        public ItemFactory Owner;
        public TinSurfaceStyle Style;
        public Surface2 Options;

        internal Func<object> CreateDelegate() => this.Owner.SetTinSurface(this.Style, this.Options);
    }

    private sealed class NoDataColorClosure
    {
        public ItemFactory Owner;
        public BorderNode Source;
        public Color OldColor;

        internal Func<object> CreateDelegate() => this.Owner.BuildNoDataColorChange(this.Source, this.OldColor);
    }

    private sealed class FlagsCommand
    {
        public ItemFactory Owner;
        public BorderNode Source;
        public byte Tolerance;

        internal Func<object> CreateDelegate() => this.Owner.BuildNoDataToleranceChange(this.Source, this.Tolerance);
    }

    private sealed class LimitCommand
    {
        public ItemFactory Owner;
        public FillElement Source;
        public int? Limit;

        internal Func<object> CreateDelegate() => this.Owner.BuildReferenceStateChange(this.Source, this.Limit);
    }

    private sealed class SurfaceTransparencyClosure
    {
        public ItemFactory Owner;
        public CutFillStyleSettings Source;
        public float Transparency;

        internal Func<object> CreateDelegate() => this.Owner.BuildSurfaceTransparencyChange(this.Source, this.Transparency);
    }

    private sealed class BoundsCommand
    {
        public ItemFactory Owner;
        public CutFillStyleSettings Target;
        public double Left;
        public double Top;
        public double Right;
        public double Bottom;

        internal Func<object> CreateDelegate() => this.Owner.BuildCutFillDifferenceChange(this.Target, this.Left, this.Top, this.Right, this.Bottom);
    }

    private sealed class ColorizeCommand
    {
        public ItemFactory Owner;
        public CutFillStyleSettings Target;
        public Color FillColor;
        public Color StrokeColor;
        public Color TextColor;
        public Color OutlineColor;

        internal Func<object> CreateDelegate() => this.Owner.BuildCutFillColorChange(this.Target, this.FillColor, this.StrokeColor, this.TextColor, this.OutlineColor);
    }

    private sealed class LayerCountCommand
    {
        public ItemFactory Owner;
        public StyledProjectItem Source;
        public int Index;

        internal Func<object> CreateDelegate() => this.Owner.DeferAreaItem(this.Source, this.Index);
    }

    private sealed class CountCommand
    {
        public ItemFactory Owner;
        public TinSurfaceStyle Source;
        public int Index;

        internal Func<object> CreateDelegate() => this.Owner.DeferTextItem(this.Source, this.Index);
    }

    private sealed class ItemIndexCommand
    {
        public ItemFactory Owner;
        public DrawingPropertySet Item;
        public int Index;

        internal Func<object> CreateDelegate() => this.Owner.DeferProfileLineItem(this.Item, this.Index);
    }

    private sealed class GridChangeClosure
    {
        public ItemFactory Owner;
        public BorderElement Source;
        public int Index;

        internal Func<object> CreateDelegate() => this.Owner.DeferPointData(this.Source, this.Index);
    }

    private sealed class ElevationChangeClosure
    {
        public ItemFactory Owner;
        public Callout Source;
        public int Index;

        internal Func<object> CreateDelegate() => this.Owner.DeferLineData(this.Source, this.Index);
    }

    private sealed class SetIndexCommand
    {
        public ItemFactory Owner;
        public AreaItemData Source;
        public int Index;

        internal Func<object> CreateDelegate() => this.Owner.DeferAreaData(this.Source, this.Index);
    }

    private sealed class LineBuildState
    {
        public ItemFactory Owner;
        public PolylineProperties Item;
        public int Index;

        internal Func<object> CreateDelegate() => this.Owner.BuildLineChange(this.Item, this.Index);
    }

    private sealed class AreaBuildState
    {
        public ItemFactory Owner;
        public StyledProjectItem Layer;
        public int Index;

        internal Func<object> CreateDelegate() => this.Owner.BuildPolygonChange(this.Layer, this.Index);
    }

    private sealed class GridBuildState
    {
        public ItemFactory Owner;
        public SurveyItem2 Item;
        public int Index;

        internal Func<object> CreateDelegate() => this.Owner.BuildLineBatchChange(this.Item, this.Index);
    }

    private sealed class ContourBuildState
    {
        public ItemFactory Owner;
        public CutFillStyleSettings Target;
        public int Index;

        internal Func<object> CreateDelegate() => this.Owner.BuildSymbolChange(this.Target, this.Index);
    }

    private sealed class BoundaryBuildState
    {
        public ItemFactory Owner;
        public SurveyItem Group;
        public int Index;

        internal Func<object> CreateDelegate() => this.Owner.BuildItemChange(this.Group, this.Index);
    }

    private sealed class IndexCommand
    {
        public ItemFactory Owner;
        public BorderElement Item;
        public int Index;

        internal Func<object> CreateDelegate() => this.Owner.BuildGridChange(this.Item, this.Index);
    }

    /// <summary>
    /// Reads the area an attached item covers now (terrain modifier, surface or grid), so that the
    /// region is redrawn before the item changes.
    /// </summary>
    private sealed class ChangeRecord : RenderBase
    {
        private readonly ICoordinateSystemFactory2 coordinateSystemFactory;
        private readonly CompoundCoordinateSystem coordinateSystem;
        private Rectangle2 changedBounds;

        public ChangeRecord(ICoordinateSystemFactory2 coordinateSystemFactory, CompoundCoordinateSystem coordinateSystem)
        {
            this.coordinateSystemFactory = coordinateSystemFactory;
            this.coordinateSystem = coordinateSystem;
        }

        public Rectangle2 GetChangedBounds() => this.changedBounds;

        public override void ApplyStyle(ITerrainSource source)
        {
            this.changedBounds = MeshExtensions.GetBoundingBox(source.GetTerrainSource());
        }

        public override void ApplyLayout(IDocumentModel2 model)
        {
            this.changedBounds = GeometryExtensions5.ToShape(model.GetGeometry());
        }

        public override void ApplyInput(IScalableItem item)
        {
            using (var grid = this.coordinateSystemFactory.CreateCoordinateSystem(item.GetName(), this.coordinateSystem, (float)item.GetOffsetZ()))
            {
                this.changedBounds = GeometryExtensions.Footprint(grid.GetBounds());
            }
        }
    }

    /// <summary>
    /// Shows or hides an item: sets its IsVisible and the drawn shapes it has.
    /// </summary>
    private sealed class VisibilityApplier : ItemVisitor2
    {
        private readonly EdgeColorizer colorizer;
        private readonly bool isVisible;

        public VisibilityApplier(EdgeColorizer colorizer, bool isVisible)
        {
            this.colorizer = colorizer;
            this.isVisible = isVisible;
        }

        private void SetVisible(object item)
        {
            if (item is VisibilityItem visibilityItem)
                visibilityItem.IsVisible = this.isVisible;
        }

        private void SetBoundaries(IEnumerable<IActiveSelectionView> views)
        {
            foreach (var view in views)
                this.colorizer.SetBoundaryVisible(view, this.isVisible);
        }

        public override void Visit(PointElement element)
        {
            this.SetVisible(element);
            var context = ((PointSymbolItem)element).GetContext();
            if (context != null)
                this.colorizer.SetMarkerVisible(context, this.isVisible);
        }

        public override void Visit(IStyledItem item)
        {
            this.SetVisible(item);
            var owner = ((PolylineProperties)item).GetOwner();
            if (owner != null)
                this.colorizer.SetBoundaryVisible(owner, this.isVisible);
        }

        public override void Visit(IStrokeStyleProvider provider)
        {
            this.SetVisible(provider);
            var owner = ((StyledProjectItem)provider).GetOwner();
            if (owner != null)
                this.colorizer.SetBoundaryVisible(owner, this.isVisible);
        }

        public override void Visit(IMarkerStyle style)
        {
            this.SetVisible(style);
            var surface = (TinSurfaceStyle)style;
            this.SetBoundaries(surface.GetTinFeatures());
            this.SetBoundaries(surface.GetContourFeatures());
        }

        public override void Visit(IPointSymbol symbol)
        {
            this.SetVisible(symbol);
            foreach (var point in ((BorderElement)symbol).GetFeatures())
                this.colorizer.SetMarkerVisible(point, this.isVisible);
        }

        public override void Visit(IStyledLayer layer)
        {
            this.SetVisible(layer);
            var frames = ((Callout)layer).GetStore();
            if (frames != null)
                this.colorizer.SetFramesVisible(frames, this.isVisible);
        }

        public override void Visit(IScopedItem item)
        {
            this.SetVisible(item);
            foreach (var part in ((LayerNode)item).GetParts())
                this.colorizer.SetFramesVisible(part, this.isVisible);
        }

        public override void Visit(ITerrainSource source) => this.SetVisible(source);

        public override void Visit(IDocumentModel2 model) => this.SetVisible(model);

        public override void Visit(IScalableItem item) => this.SetVisible(item);

        public override void Visit(IColorLayer layer) => this.SetVisible(layer);

        public override void Visit(AccountEvent accountEvent) => this.SetVisible(accountEvent);

        public override void Visit(PositionItem item) => this.SetVisible(item);

        public override void Visit(ICompositeItem item) => this.SetVisible(item);

        public override void Visit(AreaResult result) => this.SetVisible(result);
    }

    /// <summary>
    /// Sets whether a style override shows its name annotation; reads back the state found before
    /// and whether it changed.
    /// </summary>
    private sealed class StateSynchronizer : ItemVisitorBase2
    {
        private readonly bool showName;
        private bool observedState;
        private bool wasApplied;

        public StateSynchronizer(bool showName)
        {
            this.showName = showName;
        }

        public bool GetObservedState() => this.observedState;

        public bool GetWasApplied() => this.wasApplied;

        private void Apply(object item)
        {
            this.observedState = ((IStyleOverride)item).IsActive();
            this.wasApplied = this.observedState != this.showName;
            if (this.wasApplied)
                ((ElementBase)item).GetProperties()[PropertyType.ShowNameAnnotation].Value = this.showName;
        }

        public override void Visit(PointElement item) => this.Apply(item);

        public override void Visit(IPointSymbol item) => this.Apply(item);

        public override void Visit(IMarkerStyle item) => this.Apply(item);

        public override void Visit(IStyledItem item) => this.Apply(item);

        public override void Visit(IStrokeStyleProvider item) => this.Apply(item);

        public override void Visit(HighlightFeature item) => this.Apply(item);

        public override void Visit(IScopedItem item) => this.Apply(item);

        public override void Visit(IStyledLayer item) => this.Apply(item);
    }

    private sealed partial class ScaledSourceCommand
    {
        internal Func<object> CreateDelegate() => this.Owner.BuildTransparencyChange(this.Node, this.Scale);
    }
}
