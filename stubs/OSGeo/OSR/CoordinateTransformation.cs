// Stand-in for OSGeo.OSR.CoordinateTransformation (GDAL's coordinate operation): hands the
// horizontal parts of the two systems on to ProjNET. Heights pass through ProjNET unchanged
// (no geoid grids), so a vertical system changes no value. Own code, written from DorveTo's calls.
using System;
using System.Linq;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace OSGeo.OSR
{
    public class CoordinateTransformation : IDisposable
    {
        private readonly MathTransform transform;
        private readonly bool swapSource;
        private readonly bool swapTarget;

        public CoordinateTransformation(SpatialReference src, SpatialReference dst)
            : this(src, dst, null)
        {
        }

        public CoordinateTransformation(SpatialReference src, SpatialReference dst, CoordinateTransformationOptions options)
        {
            CoordinateSystem source = ToProjNet(src);
            CoordinateSystem target = ToProjNet(dst);
            try
            {
                transform = new CoordinateTransformationFactory().CreateFromCoordinateSystems(source, target).MathTransform;
            }
            catch (Exception e) when (!(e is ApplicationException))
            {
                throw new ApplicationException("No coordinate operation found: " + e.Message, e);
            }

            swapSource = LatitudeFirst(src);
            swapTarget = LatitudeFirst(dst);
        }

        /// <summary>Writes the transformed x, y and z into <paramref name="inout"/>; a point ProjNET cannot
        /// carry over throws ApplicationException.</summary>
        public void TransformPoint(double[] inout, double x, double y, double z)
        {
            if (swapSource)
            {
                (x, y) = (y, x);
            }

            double tx, ty, tz;
            try
            {
                (tx, ty, tz) = transform.Transform(x, y, z);
            }
            catch (Exception e)
            {
                throw new ApplicationException("Failed to transform point: " + e.Message, e);
            }

            if (double.IsNaN(tx) || double.IsNaN(ty) || double.IsInfinity(tx) || double.IsInfinity(ty))
            {
                throw new ApplicationException("Failed to transform point");
            }

            if (swapTarget)
            {
                (tx, ty) = (ty, tx);
            }

            inout[0] = tx;
            inout[1] = ty;
            inout[2] = tz;
        }

        public void Dispose()
        {
        }

        /// <summary>With authority-compliant mapping a system whose first axis is north or south takes
        /// latitude (northing) first.</summary>
        private static bool LatitudeFirst(SpatialReference reference)
        {
            AxisOrientation first = reference.GetAxisOrientation(null, 0);
            return reference.Strategy == AxisMappingStrategy.OAMS_AUTHORITY_COMPLIANT
                   && (first == AxisOrientation.OAO_North || first == AxisOrientation.OAO_South);
        }

        internal static CoordinateSystem ToProjNet(SpatialReference reference)
        {
            WktNode horizontal = reference?.Horizontal();
            if (horizontal == null)
            {
                throw new ApplicationException("No horizontal coordinate system to transform");
            }

            if (horizontal.Is("LOCAL_CS"))
            {
                throw new ApplicationException("No coordinate operation for a local coordinate system: " + horizontal.ChildValue(0));
            }

            WktNode authority = horizontal.Child("AUTHORITY");
            if (authority?.ChildValue(0) == "EPSG" && int.TryParse(authority.ChildValue(1), out int code))
            {
                if (code == 4326 || code == 4979)
                {
                    return GeographicCoordinateSystem.WGS84;
                }

                if (code == 3857)
                {
                    return ProjectedCoordinateSystem.WebMercator;
                }

                if (code > 32600 && code <= 32660 || code > 32700 && code <= 32760)
                {
                    return ProjectedCoordinateSystem.WGS84_UTM(code % 100, code < 32700);
                }
            }

            // ProjNET reads WKT1 itself; axis order is handled above, so AXIS nodes are left out.
            WktNode plain = horizontal.Clone();
            StripAxes(plain);
            if (plain.Child("PROJECTION") is WktNode projection && projection.ChildValue(0) == "Popular Visualisation Pseudo Mercator")
            {
                projection.Children[0].Value = "Popular Visualisation Pseudo-Mercator";
            }

            try
            {
                return new CoordinateSystemFactory().CreateFromWkt(plain.ToString());
            }
            catch (Exception e)
            {
                throw new ApplicationException("Unsupported coordinate system: " + e.Message, e);
            }
        }

        private static void StripAxes(WktNode node)
        {
            node.Children.RemoveAll(c => c.Is("AXIS"));
            foreach (WktNode child in node.Children.Where(c => !c.Quoted))
            {
                StripAxes(child);
            }
        }
    }
}
