/*
 * Holds three points that the constructor guarantees are pairwise unequal by ==. The getters and
 * GetAll return them in construction order. GetAll builds a new list on each call.
 */
using System;
using System.Collections.Generic;

/// <summary>Three distinct points.</summary>
internal sealed class TripleSet {
	private readonly Point2D _first;
	private readonly Point2D _second;
	private readonly Point2D _third;

	public TripleSet(Point2D first, Point2D second, Point2D third) {
		// For example, (0,0), (1,1), (0,0) throws because first equals third.
		if (first == second || first == third || second == third) {
			throw new ArgumentException(string.Format(StringResolver.ResolveString(-1973033691), first, second, third));
		}

		_first = first;
		_second = second;
		_third = third;
	}

	public Point2D GetFirst() {
		return _first;
	}

	public Point2D GetSecond() {
		return _second;
	}

	public Point2D GetThird() {
		return _third;
	}

	public IReadOnlyCollection<Point2D> GetAll() {
		var all = new List<Point2D>();
		all.Add(GetFirst());
		all.Add(GetSecond());
		all.Add(GetThird());
		return all;
	}
}
