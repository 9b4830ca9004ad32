/*
 * Writes a legend: a title, then labelled entries pairing a color and description with a position,
 * item list, shape, geometry or surface.
 */
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

internal interface ILegendWriter
{
	void WriteTitle(string title);

	/// <summary>
	/// Color throughout is the toolkit Color from the alias above, not a System type.
	/// </summary>
	void WriteEntry(string label, Vector32 position, Color color, string description);

	void WriteItem(string label, ItemList items, Color color, string description);

	void WriteShape(string label, ItemSequence shape, Color color, string description);

	void WriteGeometry(string label, ReadOnlyPointList geometry, Color color, string description);

	void WriteSymbol(string label, Surface2 surface, Color color, string description);
}
