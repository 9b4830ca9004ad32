/// <summary>
/// Integer rectangle given by its left, top, right and bottom edges.
/// </summary>
internal struct Rect
{
	internal int Left;
	internal int Top;
	internal int Right;
	internal int Bottom;
}
