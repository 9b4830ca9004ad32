/// <summary>
/// Visitor with one Visit overload per item kind; which overload runs is chosen at compile time
/// from the argument's static type.
/// </summary>
internal interface IVisitor
{
	void Visit(IdleMessage item);

	void Visit(IVisibleItem3 item);

	void Visit(IPolygonShape item);

	void Visit(IRenderable item);

	void Visit(IMarkerShape item);

	void Visit(ITextShape item);

	void Visit(Dimension item);

	void Visit(IColoredItem item);

	void Visit(IColorItem item);
}
