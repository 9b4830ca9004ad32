/*
 * Holds three separate hash sets of points, line segments and triangles, handed out by reference
 * so callers fill them. Count sums their sizes.
 */
using System.Collections.Generic;

internal sealed class TrackedElementSets
{
	private readonly HashSet<Vector32> _elements;
	private readonly HashSet<LineSegment> _lines;
	private readonly HashSet<Triangle> _labels;

	public TrackedElementSets()
	{
		_elements = new HashSet<Vector32>();
		_lines = new HashSet<LineSegment>();
		_labels = new HashSet<Triangle>();
	}

	public HashSet<Vector32> GetElements() => _elements;

	public HashSet<LineSegment> GetLines() => _lines;

	public HashSet<Triangle> GetLabels() => _labels;

	/// <summary>
	/// Duplicates within a set count once, since each set stores a value only once.
	/// </summary>
	public int Count => GetElements().Count + GetLines().Count + GetLabels().Count;
}
