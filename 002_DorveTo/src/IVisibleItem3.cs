/// <summary>
/// Visible item that exposes bounds, scale, visibility, containment and highlight state.
/// </summary>
internal interface IVisibleItem3
{
	Vector32 GetBounds();

	float GetScale();

	bool IsVisible { get; }

	bool Contains();

	bool IsHighlighted();
}
