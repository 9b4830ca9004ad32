/*
 * Applies one selection state to the parts of each visited item. Each Visit casts its argument to
 * one concrete type, so an argument of any other type throws InvalidCastException, and then passes
 * _isSelected to the drawing layer, the edge colorizer or the item itself. Visits that walk
 * features do it inside a lock on the shared source's payload, so the walk and its updates are
 * serialized with other code that locks the same object. Four item kinds are visited with no
 * effect.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class LabelMoveVisitor : ItemVisitor2
{
    private readonly EdgeColorizer _colorizer;
    private readonly DrawingLayer _layer;
    private readonly IObjectSource _syncSource;
    /// <summary>
    /// Optional list of flags for point symbols. When it is null, Visit(IPointSymbol) derives the
    /// list from the border's multipoints.
    /// </summary>
    private readonly IReadOnlyCollection<IFlagProvider2> _flags;
    private readonly bool _isSelected;

    public LabelMoveVisitor(EdgeColorizer colorizer, DrawingLayer layer, IObjectSource syncSource, IReadOnlyCollection<IFlagProvider2> flags, bool isSelected)
    {
        _colorizer = colorizer;
        _layer = layer;
        _syncSource = syncSource;
        _flags = flags;
        _isSelected = isSelected;
    }

    public override void Visit(PointElement element)
    {
        var symbol = (PointSymbolItem)element;
        _layer.SetSelected(symbol.GetContext(), _isSelected);
    }

    public override void Visit(IStyledItem item)
    {
        var polyline = (PolylineProperties)item;
        _layer.SetSelected(polyline.GetOwner(), _isSelected);
    }

    public override void Visit(IStrokeStyleProvider provider)
    {
        var projectItem = (StyledProjectItem)provider;
        _layer.SetSelected(projectItem.GetOwner(), _isSelected);
    }

    public override void Visit(IMarkerStyle style)
    {
        var surface = (TinSurfaceStyle)style;
        // The surface's own lock state is set before the lock is taken; only the feature and
        // contour updates run inside it.
        surface.SetLocked(_isSelected);
        lock (_syncSource.GetPayload())
        {
            foreach (IActiveSelectionView feature in surface.GetTinFeatures())
            {
                _layer.SetSelected(feature, _isSelected);
            }

            foreach (IActiveSelectionView contour in surface.GetContourFeatures())
            {
                _layer.SetSelected(contour, _isSelected);
            }
        }
    }

    public override void Visit(IScalableItem item)
    {
    }

    public override void Visit(IColorLayer layer)
    {
    }

    /// <summary>
    /// Labels and notes are set directly on the layer; this visit takes no lock.
    /// </summary>
    public override void Visit(AccountEvent accountEvent)
    {
        var properties = (DrawingPropertySet)accountEvent;
        foreach (IPlottedItem label in properties.GetLabels())
        {
            _layer.SetSelected(label, _isSelected);
        }

        foreach (IActiveSelectionView note in properties.GetNotes())
        {
            _layer.SetSelected(note, _isSelected);
        }
    }

    public override void Visit(PositionItem item)
    {
    }

    public override void Visit(ICompositeItem item)
    {
        var settings = (CutFillStyleSettings)item;
        settings.SetIsSelected(_isSelected);
        // Boundary visibility changes only for visible settings that have features, but the
        // settings' selected flag is set in every case.
        lock (_syncSource.GetPayload())
        {
            if (settings.HasFeatures() && settings.IsVisible)
            {
                foreach (IActiveSelectionView feature in settings.GetFeatures())
                {
                    _colorizer.SetBoundaryVisible(feature, _isSelected);
                }
            }
        }
    }

    public override void Visit(IScopedItem item)
    {
        var node = (LayerNode)item;
        node.SetIsSelected(_isSelected);
        lock (_syncSource.GetPayload())
        {
            // Features are updated only when the node is visible, but every part is passed to the
            // layer regardless of visibility.
            if (node.HasFeatures() && node.IsVisible)
            {
                foreach (IActiveSelectionView feature in node.GetFeatures())
                {
                    _colorizer.SetBoundaryVisible(feature, _isSelected);
                }
            }

            foreach (IVisibleElement element in node.GetParts())
            {
                _layer.SetSelected(element, _isSelected);
            }
        }
    }

    public override void Visit(IPointSymbol symbol)
    {
        var border = (BorderElement)symbol;
        IReadOnlyCollection<IFlagProvider2> flags;
        if (_flags == null)
        {
            // ToList collects the primary values once, so the loop below works on that list rather
            // than on the live multipoints.
            flags = border.GetMultipoints().Values.Select(pair => pair.GetPrimaryValue()).ToList();
        }
        else
        {
            flags = _flags;
        }

        foreach (IFlagProvider2 flag in flags)
        {
            // Only flags that are IPlottedItem are selected; others are skipped.
            var plotted = flag as IPlottedItem;
            if (plotted != null)
            {
                _layer.SetSelected(plotted, _isSelected);
            }
        }
    }

    public override void Visit(AreaResult result)
    {
    }

    public override void Visit(IStyledLayer layer)
    {
        var callout = (Callout)layer;
        _layer.SetSelected(callout.GetStore(), _isSelected);
    }

    public override void Visit(ITerrainSource source)
    {
        var branch = (BranchItemModel)source;
        branch.SetIsSelected(_isSelected);
        lock (_syncSource.GetPayload())
        {
            // A hidden branch gets only its own selected flag. A visible one also has each area's
            // frames updated, and its dimension when one is present.
            if (branch.IsVisible)
            {
                foreach (IVisibleElement element in branch.GetAreas())
                {
                    _colorizer.SetFramesVisible(element, _isSelected);
                }

                if (branch.GetDimension() != null)
                {
                    _colorizer.SetItemVisible(branch.GetDimension(), _isSelected);
                }
            }
        }
    }

    public override void Visit(IDocumentModel2 model)
    {
        var item = (SurveyItem)model;
        item.SetIsSelected(_isSelected);
        lock (_syncSource.GetPayload())
        {
            // Style and source are each updated only when the item is visible and that value is
            // not null.
            if (item.IsVisible)
            {
                if (item.GetStyle() != null)
                {
                    _colorizer.SetFramesVisible(item.GetStyle(), _isSelected);
                }

                if (item.GetSource() != null)
                {
                    _colorizer.SetItemVisible(item.GetSource(), _isSelected);
                }
            }
        }
    }
}
