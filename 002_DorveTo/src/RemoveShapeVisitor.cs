using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The reverse of ElementRegistrar: visits each kind of survey element, takes the drawable items
/// that the registrar built off the map, drops them from the lookup of drawables to elements and
/// unloads the element from undo. Read-only elements were never registered and are skipped.
/// </summary>
internal sealed class RemoveShapeVisitor : ItemVisitor2
{
	private readonly IUndoManager _undoManager;
	private readonly GraphicsLayer _graphicsLayer;
	private readonly IDictionary<IFlagProvider2, IPropertyProvider> _elementLookup;

	public RemoveShapeVisitor(
		IUndoManager undoManager,
		GraphicsLayer graphicsLayer,
		IDictionary<IFlagProvider2, IPropertyProvider> elementLookup)
	{
		_undoManager = undoManager;
		_graphicsLayer = graphicsLayer;
		_elementLookup = elementLookup;
	}

	public override void Visit(PointElement point)
	{
		if (!point.IsReadOnly())
		{
			PointSymbolItem item = (PointSymbolItem)point;
			Remove(item.GetContext());
			Untrack(item);
		}
	}

	public override void Visit(IStyledItem styled)
	{
		if (!styled.IsReadOnly())
		{
			PolylineProperties item = (PolylineProperties)styled;
			Remove(item.GetOwner());
			Untrack(item);
		}
	}

	public override void Visit(IStrokeStyleProvider strokeProvider)
	{
		if (!strokeProvider.IsReadOnly())
		{
			StyledProjectItem item = (StyledProjectItem)strokeProvider;
			Remove(item.GetOwner());
			Untrack(item);
		}
	}

	public override void Visit(IMarkerStyle marker)
	{
		if (!marker.IsReadOnly())
		{
			TinSurfaceStyle style = (TinSurfaceStyle)marker;
			foreach (IActiveSelectionView feature in style.GetTinFeatures())
				Remove(feature);

			foreach (IActiveSelectionView feature in style.GetContourFeatures())
				Remove(feature);

			Untrack(style);
		}
	}

	public override void Visit(ITerrainSource terrain)
	{
		if (!terrain.IsReadOnly())
		{
			BranchItemModel branch = (BranchItemModel)terrain;
			foreach (IVisibleElement area in branch.GetAreas())
				_graphicsLayer.Visit(area);

			if (branch.GetDimension() != null)
				_graphicsLayer.Visit(branch.GetDimension());

			Untrack(branch);
		}
	}

	public override void Visit(IDocumentModel2 document)
	{
		if (!document.IsReadOnly())
		{
			SurveyItem item = (SurveyItem)document;
			_graphicsLayer.Visit(item.GetStyle());
			_graphicsLayer.Visit(item.GetSource());
			Untrack(item);
		}
	}

	public override void Visit(IScalableItem scalable)
	{
		if (!scalable.IsReadOnly())
		{
			Untrack((SurveyItem2)scalable);
		}
	}

	public override void Visit(IColorLayer layer)
	{
		if (!layer.IsReadOnly())
		{
			Untrack((BorderNode)layer);
		}
	}

	public override void Visit(AccountEvent accountEvent)
	{
		if (!accountEvent.IsReadOnly())
		{
			DrawingPropertySet propertySet = (DrawingPropertySet)accountEvent;
			// The registrar adds the labels and notes anew each time, so they are emptied here.
			foreach (IPlottedItem label in propertySet.GetLabels())
				Remove(label);

			foreach (IActiveSelectionView note in propertySet.GetNotes())
				Remove(note);

			propertySet.GetLabels().Clear();
			propertySet.GetNotes().Clear();
			Untrack(propertySet);
		}
	}

	public override void Visit(PositionItem position)
	{
		if (!position.IsReadOnly())
		{
			Untrack((PositionedItem)position);
		}
	}

	public override void Visit(ICompositeItem composite)
	{
		if (!composite.IsReadOnly())
		{
			FillElement fill = (FillElement)composite;
			foreach (IActiveSelectionView feature in fill.GetFeatures())
				_graphicsLayer.Visit(feature);

			Untrack(fill);
		}
	}

	public override void Visit(IScopedItem scoped)
	{
		if (!scoped.IsReadOnly())
		{
			LayerNode node = (LayerNode)scoped;
			foreach (IActiveSelectionView feature in node.GetFeatures())
				_graphicsLayer.Visit(feature);

			foreach (IVisibleElement part in node.GetParts())
				_graphicsLayer.Visit(part);

			if (node.GetHighlight() != null)
				_graphicsLayer.Visit(node.GetHighlight());

			Untrack(node);
		}
	}

	public override void Visit(IPointSymbol symbol)
	{
		if (!symbol.IsReadOnly())
		{
			BorderElement border = (BorderElement)symbol;
			foreach (ValuePair pair in border.GetMultipoints().Values.ToList())
				Remove(pair.GetPrimaryValue());

			Untrack(border);
		}
	}

	public override void Visit(IStyledLayer styledLayer)
	{
		if (!styledLayer.IsReadOnly())
		{
			Callout callout = (Callout)styledLayer;
			_elementLookup.Remove((IFlagProvider2)callout.GetStore());
			_graphicsLayer.Visit(callout.GetStore());
			Untrack(callout);
		}
	}

	public override void Visit(AreaResult result)
	{
		if (!result.IsReadOnly())
		{
			AreaItemData area = (AreaItemData)result;
			_elementLookup.Remove((IFlagProvider2)area.GetArrow());
			_graphicsLayer.Visit(area.GetArrow());
			Untrack(area);
		}
	}

	private void Remove(IPlottedItem item)
	{
		_elementLookup.Remove((IFlagProvider2)item);
		_graphicsLayer.Visit(item);
	}

	private void Remove(IActiveSelectionView item)
	{
		_elementLookup.Remove((IFlagProvider2)item);
		_graphicsLayer.Visit(item);
	}

	/// <summary>
	/// Every element that the registrar tracked leaves undo here, unregistered.
	/// </summary>
	private void Untrack(IPropertyProvider element)
	{
		((ElementBase)element).SetRegistered(false);
		_undoManager.ItemUnloaded(element);
	}
}
