/*
 * Disposable session that converts points and vectors, singly or as sequences, and exposes the
 * current and default compound coordinate systems.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;

internal interface IMeasurementSession : IDisposable
{
	bool IsAvailable();

	/// <summary>
	/// Prepares the session before its first conversion.
	/// </summary>
	void Initialize();

	CompoundCoordinateSystem GetCoordinateSystem();

	CompoundCoordinateSystem GetDefaultCoordinateSystem();

	Point2D Convert(Point2D point);

	/// <summary>
	/// The nullable result lets this form return no point, unlike Convert, and CanConvert can test
	/// a point beforehand.
	/// </summary>
	Point2D? TryConvert(Point2D point);

	Vector32 Convert(Vector32 vector);

	/// <summary>
	/// The vector counterpart of the nullable point conversion.
	/// </summary>
	Vector32? TryConvert(Vector32 vector);

	bool CanConvert(Point2D point);

	IReadOnlyList<Point2D> Convert(IEnumerable<Point2D> points);

	IReadOnlyList<Vector32> Convert(IEnumerable<Vector32> vectors);
}
