/*
 * Visits project items and, for each one that is not read-only, creates its drawn counterparts
 * through the drawing factory or the feature lookup. It stores them on the item, maps the drawn
 * objects back to the item in the shared lookup, marks the item registered and reports it loaded
 * to the undo manager. Each visit casts to one concrete type, so an item of another type throws
 * there. Some visits only mark and report, creating nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.Drawing;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

internal sealed class ElementRegistrar : ItemVisitor2
{
	private readonly IUndoManager _undoManager;
	private readonly IDrawingFactory _drawingFactory;
	private readonly IMaterialPalette _materialPalette;
	private readonly IOrderResolver _orderResolver;
	private readonly ITextFormatter _textFormatter;
	private readonly FeatureLookup _featureLookup;
	/// <summary>
	/// Maps each drawn object to the item that owns it; this class only adds entries, never removes
	/// them.
	/// </summary>
	private readonly IDictionary<IFlagProvider2, IPropertyProvider> _elementLookup;

	public ElementRegistrar(
		IUndoManager undoManager,
		IDrawingFactory drawingFactory,
		IMaterialPalette materialPalette,
		IOrderResolver orderResolver,
		ITextFormatter textFormatter,
		FeatureLookup featureLookup,
		IDictionary<IFlagProvider2, IPropertyProvider> elementLookup)
	{
		_undoManager = undoManager;
		_drawingFactory = drawingFactory;
		_materialPalette = materialPalette;
		_orderResolver = orderResolver;
		_textFormatter = textFormatter;
		_featureLookup = featureLookup;
		_elementLookup = elementLookup;
	}

	/// <summary>
	/// Read-only points are skipped entirely: no drawing, no lookup entry, no undo tracking.
	/// </summary>
	public override void Visit(PointElement point)
	{
		if (!point.IsReadOnly())
		{
			PointSymbolItem item = (PointSymbolItem)point;
			ColorValue shape = PointSymbolConverter.ConvertShape(item.GetSymbolShape());
			IPlottedItem plotted = _drawingFactory.CreatePoint(
				item.GetLocation(), item.IsVisible, item.GetSymbolColor(), shape, item.GetSymbolSize(), true);
			item.SetContext(plotted);
			// IDictionary.Add throws when the key is already present, so registering the same
			// drawn object twice fails here.
			_elementLookup.Add((IFlagProvider2)item.GetContext(), item);
			item.SetRegistered(true);
			TrackElement(item);
		}
	}

	public override void Visit(IStyledItem styled)
	{
		if (!styled.IsReadOnly())
		{
			PolylineProperties item = (PolylineProperties)styled;
			IActiveSelectionView view = _drawingFactory.CreateLine(
				item.GetStyle(), item.IsVisible, item.GetColor(), item.Width, true);
			item.SetOwner(view);
			_elementLookup.Add((IFlagProvider2)item.GetOwner(), item);
			item.SetRegistered(true);
			TrackElement(item);
		}
	}

	public override void Visit(IStrokeStyleProvider strokeProvider)
	{
		if (!strokeProvider.IsReadOnly())
		{
			StyledProjectItem item = (StyledProjectItem)strokeProvider;
			// The stroke geometry is closed into a ring before drawing, so the line ends where it
			// starts.
			ItemList ring = GeometryExtensions5.ToClosedRing(item.GetStrokeStyle());
			IActiveSelectionView view = _drawingFactory.CreateLine(
				ring, item.IsVisible, item.GetStrokeColor(), item.Width, true);
			item.SetOwner(view);
			_elementLookup.Add((IFlagProvider2)item.GetOwner(), item);
			item.SetRegistered(true);
			TrackElement(item);
		}
	}

	public override void Visit(IMarkerStyle marker)
	{
		if (!marker.IsReadOnly())
		{
			TinSurfaceStyle style = (TinSurfaceStyle)marker;
			style.SetTinFeatures(_featureLookup.CreateSurfaceTin(style));
			style.SetContourFeatures(_featureLookup.CreateSurfaceContours(style));
			// Every TIN and contour feature maps back to the same style, so looking up any of them
			// finds the surface.
			foreach (IActiveSelectionView feature in style.GetTinFeatures())
				_elementLookup.Add((IFlagProvider2)feature, style);

			foreach (IActiveSelectionView feature in style.GetContourFeatures())
				_elementLookup.Add((IFlagProvider2)feature, style);

			style.SetRegistered(true);
			TrackElement(style);
		}
	}

	public override void Visit(ITerrainSource terrain)
	{
		if (!terrain.IsReadOnly())
		{
			BranchItemModel branch = (BranchItemModel)terrain;
			// With no traced outline, or one that yields no group, the branch gets an empty area
			// list and a null dimension but is still registered.
			ElementGroup outline = MeshExtensions.TraceOutline(branch.GetTerrainSource());
			ItemGroup group = outline == null ? null : SurveyItemFactory.ToItemGroup(outline);
			if (group == null)
			{
				branch.SetAreas(new List<IVisibleElement>());
				branch.SetDimension(null);
			}
			else
			{
				// One area is built per ring of the group, each closed into a polygon.
				branch.SetAreas(SurveyItemFactory.GetRings(group)
					.Select(ring => _drawingFactory.CreateArea(
						GeometryExtensions5.ToClosedPolygon(ring), -0.1f, branch.GetAreaColor(), LineThickness.Normal, true, false))
					.ToList());
				branch.SetDimension(_drawingFactory.CreateDimension(group, branch.GetDimensionColor(), false));
			}

			branch.SetRegistered(true);
			TrackElement(branch);
		}
	}

	public override void Visit(IDocumentModel2 document)
	{
		if (!document.IsReadOnly())
		{
			// The area and the dimension come from the same outline: it is closed into a polygon
			// for the area and turned into a group for the dimension.
			SurveyItem item = (SurveyItem)document;
			ReadOnlyPointList outline = item.GetGeometry();
			item.SetStyle(_drawingFactory.CreateArea(
				GeometryExtensions5.ToClosedPolygon(outline), -0.1f, item.RedColor(), LineThickness.Normal, true, false));
			item.SetSource(_drawingFactory.CreateDimension(
				SurveyItemFactory.ToItemGroup(outline), item.TransparentRedColor(), false));
			item.SetRegistered(true);
			TrackElement(item);
		}
	}

	/// <summary>
	/// Marks and reports only; nothing is drawn or added to the lookup.
	/// </summary>
	public override void Visit(IScalableItem scalable)
	{
		if (!scalable.IsReadOnly())
		{
			SurveyItem2 item = (SurveyItem2)scalable;
			item.SetRegistered(true);
			TrackElement(item);
		}
	}

	public override void Visit(IColorLayer layer)
	{
		if (!layer.IsReadOnly())
		{
			BorderNode node = (BorderNode)layer;
			node.SetRegistered(true);
			TrackElement(node);
		}
	}

	public override void Visit(AccountEvent accountEvent)
	{
		if (!accountEvent.IsReadOnly())
		{
			DrawingPropertySet propertySet = (DrawingPropertySet)accountEvent;
			// Each slope point and slope line is appended to the property set and mapped back to
			// it.
			foreach (IPlottedItem label in _featureLookup.CreateSlopePoints(accountEvent))
			{
				propertySet.GetLabels().Add(label);
				_elementLookup.Add((IFlagProvider2)label, propertySet);
			}

			foreach (IActiveSelectionView note in _featureLookup.CreateSlopeLines(accountEvent))
			{
				propertySet.GetNotes().Add(note);
				_elementLookup.Add((IFlagProvider2)note, propertySet);
			}

			propertySet.SetRegistered(true);
			TrackElement(propertySet);
		}
	}

	public override void Visit(PositionItem position)
	{
		if (!position.IsReadOnly())
		{
			PositionedItem item = (PositionedItem)position;
			item.SetRegistered(true);
			TrackElement(item);
		}
	}

	public override void Visit(ICompositeItem composite)
	{
		if (!composite.IsReadOnly())
		{
			FillElement fill = (FillElement)composite;
			fill.SetFeatures(_featureLookup.CreateHighlight(fill));
			fill.SetRegistered(true);
			TrackElement(fill);
		}
	}

	public override void Visit(IScopedItem scoped)
	{
		if (!scoped.IsReadOnly())
		{
			LayerNode node = (LayerNode)scoped;
			node.SetFeatures(_featureLookup.CreateHighlight(node));
			// The tuple's first item becomes the node's parts and its second item the highlight.
			Tuple<List<IVisibleElement>, IVisibleColorItem> children = _featureLookup.CreateLayerShapes(node);
			node.SetParts(children.Item1);
			node.SetHighlight(children.Item2);
			node.SetRegistered(true);
			TrackElement(node);
		}
	}

	public override void Visit(IPointSymbol symbol)
	{
		if (!symbol.IsReadOnly())
		{
			BorderElement border = (BorderElement)symbol;
			// One point is drawn per layer position and stored in the multipoint map under that
			// position, paired with null.
			foreach (Vector32 layer in symbol.GetLayers())
			{
				ColorValue shape = PointSymbolConverter.ConvertShape(border.GetShape());
				IPlottedItem plotted = _drawingFactory.CreatePoint(
					layer, border.IsVisible, border.GetColor(), shape, border.GetSize(), true);
				border.GetMultipoints()[layer] = new ValuePair(plotted, null);
				_elementLookup.Add((IFlagProvider2)plotted, border);
			}

			border.SetRegistered(true);
			TrackElement(border);
		}
	}

	public override void Visit(IStyledLayer styledLayer)
	{
		if (!styledLayer.IsReadOnly())
		{
			Callout callout = (Callout)styledLayer;
			// The layer kind is passed as the area geometry, and the callout's visibility as the
			// last flag.
			callout.SetStore(_drawingFactory.CreateArea(
				callout.GetLayerKind(), -0.1f, callout.GetLayerColor(), LineThickness.Normal, true, callout.IsVisible));
			_elementLookup.Add((IFlagProvider2)callout.GetStore(), callout);
			callout.SetRegistered(true);
			TrackElement(callout);
		}
	}

	public override void Visit(AreaResult result)
	{
		if (!result.IsReadOnly())
		{
			AreaItemData area = (AreaItemData)result;
			// Each clip polygon point keeps its X and Y but takes the water level as Z, so the
			// shape lies flat at that height.
			Surface2 surface = ContourBuilder.BuildShape(GeometryExtensions5.BuildRing(
				result.GetClipPolygon().Select(point => new Vector32(point.X, point.Y, area.GetWaterLevel()))));
			area.SetArrow(_drawingFactory.CreateArrow(surface, Color.FromArgb(128, 16, 144, 255), area.IsVisible, true));
			_elementLookup.Add((IFlagProvider2)area.GetArrow(), area);
			area.SetRegistered(true);
			TrackElement(area);
		}
	}

	/// <summary>
	/// Every registered item passes through here once per visit, after its flag is set.
	/// </summary>
	private void TrackElement(IPropertyProvider element)
	{
		_undoManager.ItemLoaded(element);
	}
}
