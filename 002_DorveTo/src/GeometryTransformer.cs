/*
 * Maps points, vectors, shapes and meshes between two coordinate spaces using three vectors read
 * from the bounds provider. The forward path (ToDevice) subtracts the GetPatternA vector and
 * multiplies each component by GetPatternC. The backward path (ToWorld) multiplies by GetPatternB
 * and then adds GetPatternA, while ScaleSize applies only the GetPatternB scale. Collection
 * conversions map every point in order through these helpers and rebuild the result with the
 * matching factory. The provider is queried on every call, so a change to its vectors affects the
 * next conversion without rebuilding this object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class GeometryTransformer : IValueConverter2
{
	/// <summary>
	/// Source of the offset (GetPatternA) and of the forward and backward scales (GetPatternC,
	/// GetPatternB); it must be able to return them before any conversion runs.
	/// </summary>
	private readonly IBoundsProvider boundsProvider;

	/// <summary>
	/// Initializes a new instance of class <see cref="GeometryTransformer"/>.
	/// </summary>
	public GeometryTransformer(IBoundsProvider boundsProvider)
	{
		this.boundsProvider = boundsProvider;
	}

	/// <summary>
	/// Converts a single Z position forward: subtract the offset's Z, then multiply by the forward
	/// scale's Z. For example, A.Z = 10, C.Z = 2 and a = 15 give (15 - 10) * 2 = 10, narrowed to
	/// float.
	/// </summary>
	float IValueConverter2.ToFloatX(double a)
	{
		Vector33 num1 = this.boundsProvider.GetPatternA();
		// Negated so the next line can add it, which is the same as subtracting the offset's Z.
		double num2 = -num1.Z;
		num1 = this.boundsProvider.GetPatternC();
		return (float)(num1.Z * (a + num2));
	}

	/// <summary>
	/// No offset is applied, so 0 maps to 0; unlike ToFloatX the value is only scaled, as a
	/// distance would be.
	/// </summary>
	float IValueConverter2.ToFloatY(double a)
	{
		return (float)(this.boundsProvider.GetPatternC().Z * a);
	}

	/// <summary>
	/// Uses the backward scale's Z (GetPatternB) rather than the forward one, again without offset.
	/// </summary>
	float IValueConverter2.ToFloatZ(double a)
	{
		return (float)(this.boundsProvider.GetPatternB().Z * a);
	}

	/// <summary>
	/// Forward conversion; any provider failure surfaces as InvalidOperationException from
	/// ToDevice.
	/// </summary>
	Point2D IValueConverter2.Convert(Point2D a)
	{
		Point2D oPoint2 = a;
		Point2D oPoint3 = this.ToDevice(oPoint2);
		return oPoint3;
	}

	Vector32 IValueConverter2.Convert(Vector32 a)
	{
		Vector32 oPoint2 = a;
		Vector32 oPoint3 = this.ToDevice(oPoint2);
		return oPoint3;
	}

	/// <summary>
	/// Backward conversion through ToWorld, the counterpart of the Vector32 Convert above.
	/// </summary>
	Vector32 IValueConverter2.ConvertBack(Vector32 a)
	{
		return this.ToWorld(a);
	}

	/// <summary>
	/// Scales by GetPatternB without any offset, so the result moves like a size, not a position.
	/// </summary>
	Vector33 IValueConverter2.ConvertVector(Vector33 a)
	{
		Vector33 isg = a;
		return this.ScaleSize(isg);
	}

	/// <summary>
	/// Directions get only the forward scale; no offset is subtracted, because a direction has no
	/// position.
	/// </summary>
	Direction3D IValueConverter2.ConvertDirection(Direction3D a)
	{
		Vector33 num = this.boundsProvider.GetPatternC();
		return Direction3D.FromComponents(a.X * num.X, a.Y * num.Y, a.Z * num.Z);
	}

	/// <summary>
	/// The origin goes through ToWorld (scale by B, then add A) while the bounds only get
	/// ScaleSize, so the extent is scaled but not shifted.
	/// </summary>
	Measurement2 IValueConverter2.ConvertMeasurement(Measurement2 a)
	{
		Vector32 newValue = this.ToWorld(a.Origin);

		return new Measurement2(newValue, this.ScaleSize(a.Bounds));
	}

	TetraFacets IValueConverter2.ConvertFacets(TetraFacets a)
	{
		// All six corners go through ToWorld, read from F down to A and passed to the constructor
		// in that same order.
		Vector32 newValue1 = this.ToWorld(a.GetCornerF());
		Vector32 newValue2 = this.ToWorld(a.GetCornerE());
		Vector32 newValue3 = this.ToWorld(a.GetCornerD());
		Vector32 newValue4 = this.ToWorld(a.GetCornerC());
		Vector32 newValue5 = this.ToWorld(a.GetCornerB());
		Vector32 newValue6 = this.ToWorld(a.GetCornerA());
		return new TetraFacets(newValue1, newValue2, newValue3, newValue4, newValue5, newValue6);
	}

	ReadOnlyFrameList IValueConverter2.ConvertFrames(ReadOnlyFrameList a)
	{
		// Copied into a list first; ToDevicePoints keeps order and count, so MakeValidPath
		// receives the path in its original sequence.
		IList<Point2D> list = a.ToList<Point2D>();
		ReadOnlyFrameList result = GeometryExtensions4.MakeValidPath(this.ToDevicePoints(list));
		return result;
	}

	ReadOnlyPointList IValueConverter2.ConvertPoints(ReadOnlyPointList a)
	{
		IList<Point2D> list = a.ToList<Point2D>();
		ReadOnlyPointList result = GeometryExtensions5.BuildPolygon(this.ToDevicePoints(list));
		return result;
	}

	ItemGroup IValueConverter2.ConvertPoints(ItemGroup a)
	{
		// The primary outline and every item are converted separately, each through ToDevicePoints
		// and BuildPolygon.
		ReadOnlyPointList newValue = GeometryExtensions5.BuildPolygon(this.ToDevicePoints(a.GetPrimary().ToList<Point2D>()));
		IEnumerable<ReadOnlyPointList> items = a.GetItems();
		// ToList runs the Select now, so every item is converted here and any failure surfaces in
		// this call rather than later when the list is read.
		List<ReadOnlyPointList> newValue2 = Enumerable.ToList<ReadOnlyPointList>(Enumerable.Select<ReadOnlyPointList, ReadOnlyPointList>(items, new Func<ReadOnlyPointList, ReadOnlyPointList>(this.TransformPolygonShape)));
		ItemGroup result = SurveyItemFactory.CreateItemGroup(newValue, newValue2);
		return result;
	}

	ItemList IValueConverter2.ConvertItems(ItemList a)
	{
		IList<Vector32> list = a.ToList<Vector32>();
		ItemList result = new ItemList(this.ToDevicePoints(list));
		return result;
	}

	ItemList IValueConverter2.ConvertItemsBack(ItemList a)
	{
		// Backward counterpart of ConvertItems, applying ToWorld to each point.
		List<Vector32> points = a.ToList<Vector32>();
		return new ItemList(this.ToWorldPoints(points));
	}

	ItemSequence IValueConverter2.ConvertSequence(ItemSequence a)
	{
		IList<Vector32> list = a.ToList<Vector32>();
		// WrapRing rebuilds the ring from the converted points.
		ItemSequence result = GeometryExtensions5.WrapRing(this.ToDevicePoints(list));
		return result;
	}

	ItemSequence IValueConverter2.ConvertSequenceBack(ItemSequence a)
	{
		List<Vector32> points = a.ToList<Vector32>();
		ItemSequence result = GeometryExtensions5.WrapRing(this.ToWorldPoints(points));
		return result;
	}

	Surface2 IValueConverter2.ConvertSurface(Surface2 a)
	{
		// Only the points are converted; their order and count are kept, so they still line up
		// with the line list, which is passed through unchanged.
		IReadOnlyList<Vector32> points = this.ToDevicePoints(a.GetPoints().ToList<Vector32>()).ToList();
		IReadOnlyList<LineRecord> items = a.GetLines();
		TriangulationMesh result = TriangulationMesh.Create(new IndexedMesh(points, items));
		return result;
	}

	Surface2 IValueConverter2.ConvertSurfaceBack(Surface2 a)
	{
		// Same as ConvertSurface, but with ToWorld on each point.
		IReadOnlyList<Vector32> points = this.ToWorldPoints(a.GetPoints().ToList<Vector32>()).ToList();
		IReadOnlyList<LineRecord> items = a.GetLines();
		Surface2 result = TriangulationMesh.Create(new IndexedMesh(points, items));
		return result;
	}

	/// <summary>
	/// Converts the specified points to device coordinates.
	/// </summary>
	/// <param name="points">Points to convert.</param>
	/// <returns>Corresponding device coordinates.</returns>
	private IList<Point2D> ToDevicePoints(IList<Point2D> points)
	{
		// A fresh list is returned and the input is not modified; an empty input yields an empty
		// list.
		IList<Point2D> family = new List<Point2D>();
		foreach (Point2D item in points)
		{
			family.Add(this.ToDevice(item));
		}
		return family;
	}

	/// <summary>
	/// Converts the specified points to device coordinates.
	/// </summary>
	/// <param name="points">Points to convert.</param>
	/// <returns>Corresponding device coordinates.</returns>
	private IList<Vector32> ToDevicePoints(IList<Vector32> points)
	{
		// Same as the Point2D overload, but with the three-component ToDevice.
		IList<Vector32> family = new List<Vector32>();
		foreach (Vector32 item in points)
		{
			family.Add(this.ToDevice(item));
		}
		return family;
	}

	/// <summary>
	/// Converts the specified device coordinates back to points.
	/// </summary>
	/// <param name="points">Device coordinates to convert.</param>
	/// <returns>Corresponding points.</returns>
	private IList<Vector32> ToWorldPoints(IList<Vector32> points)
	{
		// One output point per input point, in input order.
		IList<Vector32> family = new List<Vector32>();
		foreach (Vector32 item in points)
		{
			family.Add(this.ToWorld(item));
		}
		return family;
	}

	/// <summary>
	/// Converts a <see cref="Point2D"/> to equivalent device coordinates.
	/// </summary>
	/// <param name="a">Point to convert.</param>
	/// <returns>Resulting device coordinates.</returns>
	/// <exception cref="T:System.InvalidOperationException">The preconditions for conversion are not yet set.</exception>
	private Point2D ToDevice(Point2D a)
	{
		try
		{
			// Only X and Y of the offset vector are used because the point has two components, and
			// the forward scale likewise contributes only X and Y.
			Vector33 origin = this.boundsProvider.GetPatternA();
			Vector2D offsetOrigin = new Vector2D(origin.X, origin.Y);
			Vector33 scale = this.boundsProvider.GetPatternC();
			Point2D offset = a - offsetOrigin;
			// For example, origin (100, 200), scale (2, 3) and point (110, 205) give offset (10,
			// 5) and result (20, 15).
			return new Point2D(offset.X * scale.X, offset.Y * scale.Y);
		}
		catch (Exception)
		{
			// Any exception from the provider or the arithmetic is replaced by this one, with its
			// message looked up through StringResolver.
			throw new InvalidOperationException(StringResolver.ResolveString(-1973129060));
		}
	}

	/// <summary>
	/// No try/catch here, so provider failures reach the caller unwrapped.
	/// </summary>
	private Vector33 ScaleSize(IPoint3D a)
	{
		Vector33 scale = this.boundsProvider.GetPatternB();
		return new Vector33(a.X * scale.X, a.Y * scale.Y, a.Z * scale.Z);
	}

	/// <summary>
	/// Converts a <see cref="Vector32"/> to equivalent device coordinates.
	/// </summary>
	/// <param name="a">Point to convert.</param>
	/// <returns>Resulting device coordinates.</returns>
	/// <exception cref="T:System.InvalidOperationException">The preconditions for conversion are not yet set.</exception>
	private Vector32 ToDevice(Vector32 a)
	{
		Vector32 result;
		try
		{
			Vector33 scale = this.boundsProvider.GetPatternC();
			Vector32 offset = a - this.boundsProvider.GetPatternA();
			// For example, A = (100, 200, 5), C = (2, 2, 1) and a = (110, 205, 7) give offset (10,
			// 5, 2) and result (20, 10, 2).
			result = new Vector32(offset.X * scale.X, offset.Y * scale.Y, offset.Z * scale.Z);
		}
		catch (Exception)
		{
			throw new InvalidOperationException(StringResolver.ResolveString(-1973129060));
		}
		return result;
	}

	/// <summary>
	/// Converts device coordinates back to a <see cref="Vector32"/>.
	/// </summary>
	/// <param name="a">Device coordinates to convert.</param>
	/// <returns>Resulting point.</returns>
	/// <exception cref="T:System.InvalidOperationException">The preconditions for conversion are not yet set.</exception>
	private Vector32 ToWorld(Vector32 a)
	{
		Vector32 oPoint2;
		try
		{
			Vector33 scale = this.boundsProvider.GetPatternB();
			// Scales first and adds the offset last, the reverse order of ToDevice. With B = (0.5,
			// 0.5, 1) and A as above, (20, 10, 2) becomes (10, 5, 2) + A = (110, 205, 7), so the
			// two round-trip whenever B holds the reciprocals of C.
			oPoint2 = new Vector32(a.X * scale.X, a.Y * scale.Y, a.Z * scale.Z) + this.boundsProvider.GetPatternA();
		}
		catch (Exception)
		{
			// Uses a different resource key from the ToDevice overloads, so a backward failure has
			// its own message.
			throw new InvalidOperationException(StringResolver.ResolveString(-1973129110));
		}
		return oPoint2;
	}

	/// <summary>
	/// Per-item step of the ItemGroup conversion in ConvertPoints: forward-converts one polygon and
	/// rebuilds it with BuildPolygon.
	/// </summary>
	private ReadOnlyPointList TransformPolygonShape(ReadOnlyPointList a)
	{
		ReadOnlyPointList result = GeometryExtensions5.BuildPolygon(this.ToDevicePoints(a.ToList<Point2D>()));
		return result;
	}
}
