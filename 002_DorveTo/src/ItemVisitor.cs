/// <summary>
/// Sets each visited item's read order to the target, keeping the previous order and whether a
/// change counts.
/// </summary>
internal sealed class ItemVisitor : ItemVisitor2
{
	private readonly int targetReadOrder;
	private int currentReadOrder;
	private bool changed;

	public ItemVisitor(int targetReadOrder)
	{
		this.targetReadOrder = targetReadOrder;
	}

	public int GetCurrentReadOrder()
	{
		return currentReadOrder;
	}

	private void SetCurrentReadOrder(int value)
	{
		currentReadOrder = value;
	}

	public bool GetChanged()
	{
		return changed;
	}

	private void SetChanged(bool value)
	{
		changed = value;
	}

	public override void Visit(PointElement item)
	{
	}

	public override void Visit(IStyledItem item)
	{
	}

	public override void Visit(IStrokeStyleProvider item)
	{
	}

	public override void Visit(IMarkerStyle item)
	{
	}

	/// <summary>
	/// Changed resets on every visit, so it describes only the last item visited.
	/// </summary>
	public override void Visit(ITerrainSource item)
	{
		var model = (BranchItemModel)item;
		SetCurrentReadOrder(model.GetReadOrder());
		SetChanged(false);
		if (targetReadOrder != model.GetReadOrder())
		{
			model.SetReadOrder(targetReadOrder);
			SetChanged(true);
		}
	}

	public override void Visit(IDocumentModel2 item)
	{
		var model = (SurveyItem)item;
		SetCurrentReadOrder(model.GetReadOrder());
		SetChanged(false);
		if (targetReadOrder != model.GetReadOrder())
		{
			model.SetReadOrder(targetReadOrder);
			SetChanged(true);
		}
	}

	/// <summary>
	/// The order is always written, but a change counts only when the item is visible.
	/// </summary>
	public override void Visit(IScalableItem item)
	{
		var model = (SurveyItem2)item;
		SetCurrentReadOrder(model.GetReadOrder());
		SetChanged(false);
		if (targetReadOrder != model.GetReadOrder())
		{
			model.SetReadOrder(targetReadOrder);
			if (item.IsVisible)
			{
				SetChanged(true);
			}
		}
	}

	public override void Visit(IColorLayer item)
	{
		var model = (BorderNode)item;
		SetCurrentReadOrder(model.GetReadOrder());
		SetChanged(false);
		if (targetReadOrder != model.GetReadOrder())
		{
			model.SetReadOrder(targetReadOrder);
			if (item.IsVisible)
			{
				SetChanged(true);
			}
		}
	}

	public override void Visit(AccountEvent item)
	{
	}

	public override void Visit(PositionItem item)
	{
	}

	/// <summary>
	/// Here the change counts only when the item has a linked id.
	/// </summary>
	public override void Visit(ICompositeItem item)
	{
		var model = (CutFillStyleSettings)item;
		SetCurrentReadOrder(model.GetReadOrder());
		SetChanged(false);
		if (targetReadOrder != model.GetReadOrder())
		{
			model.SetReadOrder(targetReadOrder);
			if (item.GetReferenceStateId().HasValue)
			{
				SetChanged(true);
			}
		}
	}

	public override void Visit(IScopedItem item)
	{
	}

	public override void Visit(IPointSymbol item)
	{
	}

	public override void Visit(IStyledLayer item)
	{
	}

	public override void Visit(AreaResult item)
	{
	}
}
