/*
 * Implements IMeasurementSession by reprojecting 2D and 3D points from a source compound
 * coordinate system to a target one, through an OSR CoordinateTransformation built once in the
 * constructor. If either system is null or has a Local horizontal type, no transformation is
 * created and conversions return their input unchanged, with IsAvailable reporting false. All
 * points pass through the Vector32 TransformPoint; 2D points are lifted with Z = 0 and cut back to
 * X and Y. Initialize does nothing, so an instance can be used right after construction, and
 * Dispose releases the transformation it owns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OSGeo.OSR;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;

///
//
//    Converts points between two compound coordinate systems.
//
internal sealed class CoordinateSystemTransformer : IMeasurementSession, IDisposable
{
    private readonly CoordinateTransformation _transformation;

    /// <summary>
    /// This factor converts one source horizontal length unit into the target unit. It is 1.0 in
    /// pass-through mode and scales heights when 3D reprojection is off.
    /// </summary>
    private readonly double _lengthScale;

    private readonly CompoundCoordinateSystem _sourceCs;

    private readonly CompoundCoordinateSystem _targetCs;

    public CoordinateSystemTransformer(CompoundCoordinateSystem sourceCs, CompoundCoordinateSystem targetCs)
    {
        _sourceCs = sourceCs;
        _targetCs = targetCs;
        // Missing or Local systems leave the transformer in pass-through mode.
        if (sourceCs == null || targetCs == null || sourceCs.HorizontalCs.Type == HorizontalCoordinateSystemType.Local || targetCs.HorizontalCs.Type == HorizontalCoordinateSystemType.Local)
        {
            _transformation = null;
            _lengthScale = 1.0;
            return;
        }

        _transformation = CoordinateHelper.CreateTransform(sourceCs, targetCs);
        LengthUnit sourceLengthUnit;
        // A system without a measurement system counts as metres; otherwise that system's default
        // length unit is used.
        if (!sourceCs.HorizontalCs.MeasurementSystem.HasValue)
        {
            sourceLengthUnit = LengthUnit.Meter;
        }
        else
        {
            MeasurementSystem? measurementSystem = sourceCs.HorizontalCs.MeasurementSystem;
            sourceLengthUnit = MeasurementSystemFacade.DefaultLengthUnit(measurementSystem.Value);
        }

        LengthUnit targetLengthUnit;
        if (!targetCs.HorizontalCs.MeasurementSystem.HasValue)
        {
            targetLengthUnit = LengthUnit.Meter;
        }
        else
        {
            MeasurementSystem? measurementSystem = targetCs.HorizontalCs.MeasurementSystem;
            targetLengthUnit = MeasurementSystemFacade.DefaultLengthUnit(measurementSystem.Value);
        }

        // Converting the value 1.0 gives a per-unit factor that is later multiplied onto heights.
        _lengthScale = MeasurementSystemHelper.ConvertTo(sourceLengthUnit, targetLengthUnit, 1.0);
    }

    public bool IsAvailable()
    {
        return _transformation != null;
    }

    /// <summary>
    /// The transformation is built in the constructor, so nothing is left to prepare here.
    /// </summary>
    public void Initialize()
    {
    }

    public CompoundCoordinateSystem GetCoordinateSystem()
    {
        return _sourceCs;
    }

    public CompoundCoordinateSystem GetDefaultCoordinateSystem()
    {
        return _targetCs;
    }

    Point2D IMeasurementSession.Convert(Point2D point)
    {
        return TransformPoint(point);
    }

    Point2D? IMeasurementSession.TryConvert(Point2D point)
    {
        // Any exception, including the ExportException from TransformPoint, becomes null instead
        // of propagating.
        try
        {
            return TransformPoint(point);
        }
        catch
        {
            return null;
        }
    }

    Vector32 IMeasurementSession.Convert(Vector32 point)
    {
        return TransformPoint(point);
    }

    Vector32? IMeasurementSession.TryConvert(Vector32 point)
    {
        try
        {
            return TransformPoint(point);
        }
        catch
        {
            return null;
        }
    }

    bool IMeasurementSession.CanConvert(Point2D point)
    {
        // Convertibility is tested by running the full transformation and discarding the result.
        try
        {
            TransformPoint(point);
            return true;
        }
        catch
        {
            return false;
        }
    }

    IReadOnlyList<Point2D> IMeasurementSession.Convert(IEnumerable<Point2D> points)
    {
        return TransformPoints(points);
    }

    IReadOnlyList<Vector32> IMeasurementSession.Convert(IEnumerable<Vector32> points)
    {
        return TransformPoints(points);
    }

    public void Dispose()
    {
        _transformation?.Dispose();
    }

    ///
    //
    //    Transforms a 3D point; heights are scaled to the target length unit.
    //
    private Vector32 TransformPoint(Vector32 point)
    {
        if (_transformation != null)
        {
            try
            {
                // OSR fills the three-element array with the transformed x, y and z.
                double[] array = new double[3];
                _transformation.TransformPoint(array, point.X, point.Y, point.Z);
                double x = array[0];
                double y = array[1];
                double z = array[2];
                // With 3D reprojection on, the transformed Z is kept. Otherwise only the
                // horizontal coordinates are reprojected and the original height is rescaled; for
                // example, Z 10 with factor 0.5 becomes 5.
                if (CoordinateSystemFacade.Use3dReprojections)
                {
                    return new Vector32(x, y, z);
                }

                return new Vector32(x, y, point.Z * _lengthScale);
            }
            catch (Exception ex) when (ex is ApplicationException || ex is ArithmeticException || ex is DivideByZeroException || ex is IndexOutOfRangeException || ex is InvalidCastException || ex is InvalidOperationException || ex is System.IO.IOException || ex is NullReferenceException || ex is OutOfMemoryException || ex is OverflowException || ex is SystemException || ex is ArgumentException)
            {
                // Exceptions of the listed types are wrapped in an ExportException that carries
                // this transformer and a message from StringResolver.
                throw new ExportException(StringResolver.ResolveString(-1973047288), ex, this);
            }
        }

        // Without a transformation the point is returned untouched, height included.
        return point;
    }

    private IReadOnlyList<Vector32> TransformPoints(IEnumerable<Vector32> points)
    {
        // Each point goes through TransformPoint, so a single failing point throws and aborts the
        // whole list.
        if (_transformation != null)
        {
            List<Vector32> result = new List<Vector32>();
            foreach (Vector32 point in points)
            {
                Vector32 transformed = TransformPoint(point);
                result.Add(transformed);
            }

            return result;
        }

        // Even in pass-through mode the input is copied into a new list.
        return points.ToList();
    }

    private Point2D TransformPoint(Point2D point)
    {
        Vector32 transformed = TransformPoint(new Vector32(point.X, point.Y, 0.0));
        return new Point2D(transformed.X, transformed.Y);
    }

    private IReadOnlyList<Point2D> TransformPoints(IEnumerable<Point2D> points)
    {
        // Points are lifted with Z 0 as in the single-point case, then X and Y are taken back into
        // a new list.
        IReadOnlyList<Vector32> transformed = TransformPoints(points.Select(p => new Vector32(p.X, p.Y, 0.0)));
        return transformed.Select(p => new Point2D(p.X, p.Y)).ToList();
    }
}
