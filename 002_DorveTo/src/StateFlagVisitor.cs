/// <summary>
/// Each Visit overload overwrites one flag: true for five item kinds and false for the other ten
/// shown. GetEnabled therefore reflects only the most recently visited item.
/// </summary>
internal sealed class StateFlagVisitor : ItemVisitor2
{
	/// <summary>
	/// Starts false, so GetEnabled returns false before any Visit.
	/// </summary>
	private bool enabled;

	public bool GetEnabled()
	{
		return this.enabled;
	}

	/// <summary>
	/// Private, so the flag changes only through the Visit overloads.
	/// </summary>
	private void SetEnabled(bool busy)
	{
		this.enabled = busy;
	}

	public override void Visit(PointElement action)
	{
		this.SetEnabled(true);
	}

	public override void Visit(IStyledItem action)
	{
		this.SetEnabled(true);
	}

	public override void Visit(IStrokeStyleProvider action)
	{
		this.SetEnabled(true);
	}

	public override void Visit(IMarkerStyle action)
	{
		this.SetEnabled(true);
	}

	public override void Visit(ITerrainSource action)
	{
		// Clears a true flag left by an earlier visit, since nothing accumulates across visits.
		this.SetEnabled(false);
	}

	public override void Visit(IDocumentModel2 action)
	{
		this.SetEnabled(false);
	}

	public override void Visit(IScalableItem action)
	{
		this.SetEnabled(false);
	}

	public override void Visit(IColorLayer action)
	{
		this.SetEnabled(false);
	}

	public override void Visit(AccountEvent action)
	{
		this.SetEnabled(false);
	}

	public override void Visit(PositionItem action)
	{
		this.SetEnabled(false);
	}

	public override void Visit(ICompositeItem action)
	{
		this.SetEnabled(false);
	}

	public override void Visit(IScopedItem action)
	{
		this.SetEnabled(false);
	}

	public override void Visit(IPointSymbol action)
	{
		this.SetEnabled(true);
	}

	public override void Visit(IStyledLayer action)
	{
		this.SetEnabled(false);
	}

	public override void Visit(AreaResult action)
	{
		this.SetEnabled(false);
	}
}
