/*
 * Turns a measured polyline into drawing data for three measurement kinds: points to stroke,
 * separate lines, and label anchors with an angle or value. For Height, and for Slope with a ratio
 * style, each pair of consecutive points becomes a horizontal leg and a vertical leg that meet at
 * a corner at the higher of the two elevations. The private helpers build that corner, either leg,
 * or a leg's midpoint with its inclination in degrees. Distance and the plain slope style use the
 * original segments, with some labels lifted in Z by one metre converted to the active length
 * unit. Every public builder walks the points in index pairs (i-1, i) and throws
 * ArgumentOutOfRangeException for an unlisted kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;

internal static class SlopeGeometry
{
	/// <summary>
	/// Returns the vertices to stroke in order; in terrain mode each segment gains its corner
	/// point, so n input points give 2n-1 outputs, e.g. 3 points give 5.
	/// </summary>
	public static IList<Vector32> BuildStylePoints(ItemList polyline, MeasurementKind mode, SlopeMeasurementStyle slopeStyle)
	{
		bool isTerrain;
		switch (mode)
		{
			case MeasurementKind.Slope:
				// In Slope mode only the ratio styles draw the stepped path; the plain Slope style
				// keeps the straight segments.
				isTerrain = slopeStyle == SlopeMeasurementStyle.Ratio || slopeStyle == SlopeMeasurementStyle.RatioAndSlope;
				break;
			case MeasurementKind.Height:
				isTerrain = true;
				break;
			case MeasurementKind.Distance:
				isTerrain = false;
				break;
			default:
				throw new ArgumentOutOfRangeException("mode", mode, null);
		}

		var result = new List<Vector32>();
		if (isTerrain)
		{
			// The first point is read before the loop, so terrain mode needs at least one point.
			result.Add(polyline[0]);

			for (int i = 1; i < polyline.Count; i++)
			{
				var before = polyline[i - 1];
				var after = polyline[i];

				// From (0,0,5) to (10,0,2) the corner is (10,0,5), a level run then a drop; from
				// (0,0,2) to (10,0,5) it is (0,0,5), a climb then a level run.
				var veticalPoint = CreatesVeticalPoint(before, after);
				result.Add(veticalPoint);
				result.Add(after);
			}
		}
		else
		{
			// Non-terrain modes return the input points as a new list.
			result = polyline.ToList();
		}
		return result;
	}

	public static IList<ItemList> BuildProfileSegments(ItemList polyline, MeasurementKind mode, SlopeMeasurementStyle slopeStyle)
	{
		var lines = new List<ItemList>();
		switch (mode)
		{
			case MeasurementKind.Slope:
				// With Slope or RatioAndSlope the whole input polyline is appended after any legs,
				// so RatioAndSlope draws both the steps and the true slope line.
				bool hasConnect = slopeStyle == SlopeMeasurementStyle.Slope || slopeStyle == SlopeMeasurementStyle.RatioAndSlope;
				if (slopeStyle == SlopeMeasurementStyle.Ratio || slopeStyle == SlopeMeasurementStyle.RatioAndSlope)
				{
					for (int i = 1; i < polyline.Count; i++)
					{
						var before = polyline[i - 1];
						var after = polyline[i];

						// CreatesBoundPolyline returns the vertical leg of the step and
						// CreatesBoundPolyline2 the horizontal leg.
						var horizonToVertical = CreatesBoundPolyline(before, after);
						var verticalToNext = CreatesBoundPolyline2(before, after);
						lines.Add(horizonToVertical);
						lines.Add(verticalToNext);
					}
				}
				if (hasConnect) lines.Add(polyline);
				break;
			case MeasurementKind.Height:
				for (int i = 1; i < polyline.Count; i++)
				{
					var before = polyline[i - 1];
					var after = polyline[i];

					// Height mode draws only the vertical legs here; the horizontal legs come from
					// BuildHeightPoints.
					var arrow = CreatesBoundPolyline(before, after);
					lines.Add(arrow);
				}
				break;
			case MeasurementKind.Distance:
				lines.Add(polyline);
				break;
			default:
				throw new ArgumentOutOfRangeException("mode", mode, null);
		}
		return lines;
	}

	/// <summary>
	/// Returns one horizontal leg per segment in Height mode and an empty list for Slope and
	/// Distance.
	/// </summary>
	public static IList<ItemList> BuildHeightPoints(ItemList polyline, MeasurementKind mode)
	{
		var lines = new List<ItemList>();
		switch (mode)
		{
			case MeasurementKind.Height:
				for (int i = 1; i < polyline.Count; i++)
				{
					var before = polyline[i - 1];
					var after = polyline[i];

					var line = CreatesBoundPolyline2(before, after);
					lines.Add(line);
				}
				break;
			case MeasurementKind.Slope:
			case MeasurementKind.Distance:
				break;
			default:
				throw new ArgumentOutOfRangeException("mode", mode, null);
		}
		return lines;
	}

	/// <summary>
	/// 回転情報を添えた座標リストを返す。
	/// </summary>
	public static IList<Tuple<Vector32, double, FontStyle, ITextStyle>> BuildMeasurements(ItemList polyline, MeasurementKind mode, SlopeMeasurementStyle slopeStyle, UnitSet unitSet)
	{
		// Each tuple holds the label anchor, the angle in degrees, then the FontStyle and
		// ITextStyle the label uses.
		var result = new List<Tuple<Vector32, double, FontStyle, ITextStyle>>();
		switch (mode)
		{
			case MeasurementKind.Slope:
				// For the ratio styles each segment yields two labels: the vertical leg's (Left,
				// Center) followed by the horizontal leg's (Center, Bottom).
				if (slopeStyle != SlopeMeasurementStyle.Ratio && slopeStyle != SlopeMeasurementStyle.RatioAndSlope)
					break;
				for (int i = 1; i < polyline.Count; i++)
				{
					var before = polyline[i - 1];
					var after = polyline[i];

					var verticalInfo = CreatesBoundInformation(before, after);
					var horizonalInfo = CreatesSlopeInfo(before, after);
					result.Add(verticalInfo);
					result.Add(horizonalInfo);
				}
				break;
			case MeasurementKind.Height:
				for (int i = 1; i < polyline.Count; i++)
				{
					var before = polyline[i - 1];
					var after = polyline[i];

					var verticalInfo = CreatesBoundInformation(before, after);
					result.Add(verticalInfo);
				}
				break;
			case MeasurementKind.Distance:
				for (int i = 1; i < polyline.Count; i++)
				{
					var before = polyline[i - 1];
					var after = polyline[i];

					// Distance labels sit on the real segment's midpoint, lifted in Z by
					// GetLengthPerUnit, with the segment's inclination.
					var midPoint = CreatesMiddlePoint(before, after, unitSet);
					result.Add(new Tuple<Vector32, double, FontStyle, ITextStyle>(midPoint.Item1, midPoint.Item2, FontStyle.Center, ITextStyle.Bottom));
				}
				break;
			default:
				throw new ArgumentOutOfRangeException("mode", mode, null);
		}
		return result;
	}

	/// <summary>
	/// 文字列を含む座標を返す。
	/// </summary>
	public static IList<Tuple<Vector32, double>> BuildLabelPoints(ItemList polyline, MeasurementKind mode, SlopeMeasurementStyle slopeStyle, UnitSet unitSet)
	{
		var result = new List<Tuple<Vector32, double>>();
		switch (mode)
		{
			case MeasurementKind.Slope:
				// Percent labels appear only for the styles that draw the straight polyline, Slope
				// and RatioAndSlope.
				if (slopeStyle != SlopeMeasurementStyle.Slope && slopeStyle != SlopeMeasurementStyle.RatioAndSlope)
					break;
				for (int i = 1; i < polyline.Count; i++)
				{
					var before = polyline[i - 1];
					var after = polyline[i];

					var slopePoint = CreatesSlopeInfo(before, after, unitSet);
					result.Add(slopePoint);
				}
				break;
			case MeasurementKind.Height:
			case MeasurementKind.Distance:
				break;
			default:
				throw new ArgumentOutOfRangeException("mode", mode, null);
		}
		return result;
	}

	/// <summary>
	/// The corner takes the higher Z; when both Z values are equal the second branch returns a
	/// point equal to before, leaving a zero-length vertical leg.
	/// </summary>
	private static Vector32 CreatesVeticalPoint(Vector32 before, Vector32 after)
	{
		return before.Z > after.Z ? new Vector32(after.X, after.Y, before.Z) : new Vector32(before.X, before.Y, after.Z);
	}

	/// <summary>
	/// Both endpoints share one XY: corner down to after when falling, before up to the corner when
	/// rising.
	/// </summary>
	private static ItemList CreatesBoundPolyline(Vector32 before, Vector32 after)
	{
		return before.Z > after.Z
			? new ItemList(new[] { new Vector32(after.X, after.Y, before.Z), after })
			: new ItemList(new[] { before, new Vector32(before.X, before.Y, after.Z) });
	}

	/// <summary>
	/// Both endpoints share the higher Z: before to the corner when falling, the corner to after
	/// when rising.
	/// </summary>
	private static ItemList CreatesBoundPolyline2(Vector32 before, Vector32 after)
	{
		return before.Z > after.Z
			? new ItemList(new[] { before, new Vector32(after.X, after.Y, before.Z) })
			: new ItemList(new[] { new Vector32(before.X, before.Y, after.Z), after });
	}

	/// <summary>
	/// Labels the horizontal leg; its endpoints match those from CreatesBoundPolyline2.
	/// </summary>
	private static Tuple<Vector32, double, FontStyle, ITextStyle> CreatesSlopeInfo(Vector32 before, Vector32 after)
	{
		Vector32 left, right;
		if (before.Z > after.Z)
		{
			left = before;
			right = new Vector32(after.X, after.Y, before.Z);
		}
		else
		{
			left = new Vector32(before.X, before.Y, after.Z);
			right = after;
		}
		var pointToAngle = CreatesInformationOfSlope(left, right);
		return new Tuple<Vector32, double, FontStyle, ITextStyle>(pointToAngle.Item1, pointToAngle.Item2, FontStyle.Center, ITextStyle.Bottom);
	}

	/// <summary>
	/// Labels the vertical leg; its endpoints match those from CreatesBoundPolyline.
	/// </summary>
	private static Tuple<Vector32, double, FontStyle, ITextStyle> CreatesBoundInformation(Vector32 before, Vector32 after)
	{
		Vector32 left, right;
		if (before.Z > after.Z)
		{
			left = new Vector32(after.X, after.Y, before.Z);
			right = after;
		}
		else
		{
			left = before;
			right = new Vector32(before.X, before.Y, after.Z);
		}
		var pointToAngle = CreatesInformationOfSlope(left, right);
		return new Tuple<Vector32, double, FontStyle, ITextStyle>(pointToAngle.Item1, pointToAngle.Item2, FontStyle.Left, ITextStyle.Center);
	}

	/// <summary>
	/// Uses the actual segment rather than its legs; the value is tan(angle)×100, so a tangent of
	/// 0.05 (rise 0.5 over run 10) gives 5.
	/// </summary>
	private static Tuple<Vector32, double> CreatesSlopeInfo(Vector32 before, Vector32 after, UnitSet unitSet)
	{
		var midPoint = GeometryHelper.GetMidPoint(before, after);
		var additionalMove = GetLengthPerUnit(unitSet);
		var labelPoint = midPoint + new Vector33(0d, 0d, additionalMove);
		var angle = GeometryHelper.GetSlopeAngle(before, after);
		var percent = angle.Tangent() * 100d;
		return new Tuple<Vector32, double>(labelPoint, percent);
	}

	/// <summary>
	/// The midpoint is rebuilt as a Vector32, and the inclination is converted to degrees.
	/// </summary>
	private static Tuple<Vector32, double> CreatesInformationOfSlope(Vector32 before, Vector32 after)
	{
		var midPoint = GeometryHelper.GetMidPoint(before, after);
		var degree = GeometryHelper.GetInclination(before, after);
		return new Tuple<Vector32, double>(new Vector32(midPoint.X, midPoint.Y, midPoint.Z), degree.ToDegrees());
	}

	/// <summary>
	/// Same as CreatesInformationOfSlope with the anchor raised in Z; the angle is unchanged.
	/// </summary>
	private static Tuple<Vector32, double> CreatesMiddlePoint(Vector32 left, Vector32 right, UnitSet unitSet)
	{
		var pointToAngle = CreatesInformationOfSlope(left, right);
		var additionalMove = GetLengthPerUnit(unitSet);
		return new Tuple<Vector32, double>(new Vector32(pointToAngle.Item1.X, pointToAngle.Item1.Y, pointToAngle.Item1.Z + additionalMove), pointToAngle.Item2);
	}

	/// <summary>
	/// Converts a value of 1 from metres to the unit set's length unit, giving the label lift in
	/// that unit.
	/// </summary>
	private static double GetLengthPerUnit(UnitSet unitSet)
	{
		return MeasurementSystemHelper.ConvertTo(LengthUnit.Meter, unitSet.LengthUnit, 1);
	}
}
