/*
 * Static helpers that build compound systems from a horizontal part, turn axis orientations into
 * signs, produce display names and apply a seven-parameter transformation to points. The
 * process-wide Use3dReprojections flag is shared mutable state that GetName reads, so the same
 * system can be named differently before and after the flag is toggled.
 */
using DorveTo.Core.Resources.L10N.Common;

namespace DorveTo.Core.Common.Domain.CoordinateSystem
{
    internal static class CoordinateSystemFacade
    {
        /// <summary>
        /// Static, so one setting applies to every caller; it starts as false.
        /// </summary>
        private static bool _use3dReprojections;

        public static bool Use3dReprojections
        {
            get => _use3dReprojections;
            set => _use3dReprojections = value;
        }

        /// <summary>
        /// A null input gives null; otherwise the result has no vertical part, so
        /// HasEllipsoidalHeight is true.
        /// </summary>
        public static CompoundCoordinateSystem WithEllipsoidalHeight(this HorizontalCoordinateSystem horizontalCoordinateSystem)
        {
            return horizontalCoordinateSystem == null ? null : new CompoundCoordinateSystem(horizontalCoordinateSystem, null);
        }

        /// <summary>
        /// Unlike the CompoundCoordinateSystem constructor, a null horizontal system yields null
        /// instead of an exception.
        /// </summary>
        public static CompoundCoordinateSystem GetCompound(HorizontalCoordinateSystem horizontalCs, VerticalCoordinateSystem verticalCs)
        {
            if (horizontalCs != null)
            {
                return new CompoundCoordinateSystem(horizontalCs, verticalCs);
            }

            return null;
        }

        /// <summary>
        /// Easting maps to +1 and Westing to -1; any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static double Direction(this CoordinateSystemAxisX axis)
        {
            if (CoordinateSystemAxisX.Easting == axis)
            {
                return +1.0;
            }
            if (CoordinateSystemAxisX.Westing == axis)
            {
                return -1.0;
            }

            throw new System.ArgumentOutOfRangeException(nameof(axis), axis, null);
        }

        /// <summary>
        /// Northing maps to +1 and Southing to -1; any other value throws.
        /// </summary>
        public static double Direction(this CoordinateSystemAxisY axis)
        {
            if (CoordinateSystemAxisY.Southing == axis)
            {
                return -1.0;
            }
            if (CoordinateSystemAxisY.Northing == axis)
            {
                return +1.0;
            }

            throw new System.ArgumentOutOfRangeException(nameof(axis), axis, null);
        }

        public static string GetName(this CompoundCoordinateSystem compoundCoordinateSystem)
        {
            if (null == compoundCoordinateSystem)
            {
                return StringResources.Undefined;
            }

            // In 3D mode the name is "horizontal + vertical", or "horizontal + " followed by the
            // ellipsoidal-height label when there is no vertical part.
            if (Use3dReprojections)
            {
                return compoundCoordinateSystem.VerticalCs != null ? compoundCoordinateSystem.HorizontalCs.Name + " + " + compoundCoordinateSystem.VerticalCs.Name : compoundCoordinateSystem.HorizontalCs.Name + " + " + StringResources.EllipsoidalHeight;
            }

            return compoundCoordinateSystem.HorizontalCs.Name;
        }

        public static Vector32 Apply(this SevenParameterTransformation t, Vector32 p)
        {
            // Scale multiplies the coordinates directly, and the rotations enter linearly with no
            // sine or cosine. With Scale 1, no rotation and translation (1,2,3), point (10,20,30)
            // maps to (11,22,33).
            var x = t.TranslationX + p.X * t.Scale + p.Z * t.RotationY.Ordinate + -p.Y * t.RotationZ.Ordinate;
            var y = t.TranslationY + p.Y * t.Scale + -p.Z * t.RotationX.Ordinate + p.X * t.RotationZ.Ordinate;
            var z = t.TranslationZ + p.Z * t.Scale + p.Y * t.RotationX.Ordinate + -p.X * t.RotationY.Ordinate;
            return new Vector32(x, y, z);
        }

        public static Point2D ApplySketchy(this SevenParameterTransformation t, Point2D p)
        {
            // Lifts the 2D point with z = 0 and drops the resulting z, so the z terms of the
            // transform are lost.
            return GeometryHelper.ToPoint2D(t.Apply(GeometryHelper.ToVector(p, 0)));
        }
    }
}
