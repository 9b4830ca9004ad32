/*
 * Latitude/longitude rectangle that may wrap across the 180° meridian; a stored west not less than
 * east marks a wrapping box. The constructor validates the latitudes and normalizes the
 * longitudes. Every longitude test relies on GetRange, the eastward span from a west to an east
 * longitude. Overlaps and OverlappingBbox share the same interval tests. GetOverlapPercentage
 * builds on OverlappingBbox and the unit-sphere area helpers.
 */
using System;

namespace DorveTo.Core.Common.Domain.CoordinateSystem
{
    internal class GeographicBBox
    {
        private readonly Angle _southLatitude, _northLatitude;
        private readonly Angle _westLongitude, _eastLongitude;

        public GeographicBBox(Angle westLongitude, Angle southLatitude, Angle eastLongitude, Angle northLatitude)
        {
            // Only the outer limits are checked; the latitudes are stored without normalization,
            // unlike the longitudes.
            if ((southLatitude.ToDegrees() < -90.0) || (northLatitude.ToDegrees() > 90.0))
            {
                throw new System.ArgumentException(StringResolver.ResolveString(-1973091162) + string.Format(StringResolver.ResolveString(-1973091221), southLatitude, northLatitude, westLongitude, eastLongitude));
            }
            // Inverted latitudes throw; equal latitudes are allowed and give a box of zero height
            // and zero area.
            if (southLatitude > northLatitude)
            {
                throw new System.ArgumentException(StringResolver.ResolveString(-1973091294) + string.Format(StringResolver.ResolveString(-1973091221), southLatitude, northLatitude, westLongitude, eastLongitude));
            }
            // No west/east order is enforced, because west ≥ east is how a wrapping box is
            // expressed.
            _westLongitude = Angle.Normalize(westLongitude);
            _southLatitude = southLatitude;

            _eastLongitude = Angle.Normalize(eastLongitude);
            _northLatitude = northLatitude;
        }

        public Angle WestLongitude => _westLongitude;

        public Angle SouthLatitude => _southLatitude;

        public Angle EastLongitude => _eastLongitude;

        public Angle NorthLatitude => _northLatitude;

        /// <summary>
        /// The latitude bounds are inclusive. When west equals east the box counts as wrapping, so
        /// every longitude inside the latitude band passes.
        /// </summary>
        public bool EnvelopsLocation(Angle latitude, Angle longitude)
        {
            if ((latitude >= SouthLatitude) && (latitude <= NorthLatitude))
            {
                if (WestLongitude >= EastLongitude) //we cross the 180 degree meridian
                {
                    //two cases - either the location is in the east or west of our bbox longitudes
                    return (longitude >= WestLongitude || longitude <= EastLongitude);
                }
                    
                return (longitude >= WestLongitude && longitude <= EastLongitude);
            }

            return false;
        }

        /// <summary>
        /// Builds a new instance on every access, with the ±180° longitudes normalized like any
        /// other box.
        /// </summary>
        public static GeographicBBox FullEarthBbox => new GeographicBBox(Angle.FromDegrees(-180.0), Angle.FromDegrees(-90.0), Angle.FromDegrees(180.0), Angle.FromDegrees(90.0));

        /// <summary>
        /// The latitude intervals must intersect, and touching counts. Measured eastward from our
        /// west, the boxes overlap if the other east lies within our span, or if offset =
        /// GetRange(our west, other east) − other span is at most our span. Example: ours 0..10 and
        /// other 5..30 give 30 &gt; 10, then offset 5 ≤ 10, so true; other 20..30 gives offset 20,
        /// so false.
        /// </summary>
        public bool Overlaps(GeographicBBox otherBBox)
        {
            var ourSouth = SouthLatitude.ToDegrees();
            var otherSouth = otherBBox.SouthLatitude.ToDegrees();

            var ourMaxSouth = Math.Max(ourSouth, otherSouth);
            var ourNorth = NorthLatitude.ToDegrees();
            var otherNorth = otherBBox.NorthLatitude.ToDegrees();

            var ourMinNorth = Math.Min(ourNorth, otherNorth);

            if (ourMaxSouth <= ourMinNorth)
            {
                var ourLongRange = GetRange(WestLongitude, EastLongitude);
                var otherLongRange = GetRange(WestLongitude, otherBBox.EastLongitude);

                if (otherLongRange <= ourLongRange)
                {
                    return true;
                }

                var otherLongRange2 = GetRange(otherBBox.WestLongitude, otherBBox.EastLongitude);
                return (otherLongRange - otherLongRange2) <= ourLongRange;
            }

            return false;
        }

        /// <summary>
        /// Needs all four angles to equal the full-earth box exactly, so a nearly global box
        /// returns false.
        /// </summary>
        public bool IsGlobal()
        {
            var fullBbox = FullEarthBbox;

            return (fullBbox.WestLongitude == WestLongitude
                    && fullBbox.EastLongitude == EastLongitude
                    && fullBbox.SouthLatitude == SouthLatitude
                    && fullBbox.NorthLatitude == NorthLatitude);
        }
        /// <summary>
        /// Returns 0 when there is no overlap. Otherwise it divides the overlap area by our area,
        /// or by the mean of both areas when useCombinedArea is set. Example: our area A, other
        /// area 3A and overlap A give 0.5 in combined mode and 1.0 otherwise.
        /// </summary>
        public double GetOverlapPercentage(GeographicBBox otherBbox, bool useCombinedArea)
        {
            var overlappingBbox = OverlappingBbox(otherBbox);
            if (null == overlappingBbox)
            {
                return 0.0;
            }

            var ourArea = this.GetUnitSphereSurfaceArea();
            var overlapArea = overlappingBbox.GetUnitSphereSurfaceArea();

            double normalizationArea;
            if (useCombinedArea)
            {
                var otherArea = otherBbox.GetUnitSphereSurfaceArea();
                normalizationArea = ourArea + otherArea;
                normalizationArea *= 0.5;
            }
            else
            {
                normalizationArea = ourArea;
            }

            var overlapRatio = overlapArea / normalizationArea;

            overlapRatio = Math.Min(1.0, overlapRatio); //when we have a slight mismatch between the two coinciding parts, our overlap rules

            return overlapRatio;
        }

        /// <summary>
        /// Uses the same tests as Overlaps but keeps the bounds. The east edge is the other east
        /// when it lies within our span, else ours. The west edge is ours when the offset is
        /// negative, the other west when the offset is at most our span, else ours. Returns null
        /// when none of these tests hold. Example: ours 0..10 and other 5..30 give 5..10; ours
        /// 10..20 and other 0..15 give 10..15.
        /// </summary>
        public GeographicBBox OverlappingBbox(GeographicBBox otherBBox)
        {
            var ourSouth = SouthLatitude.ToDegrees();
            var otherSouth = otherBBox.SouthLatitude.ToDegrees();

            var ourMaxSouth = Math.Max(ourSouth, otherSouth);
            var ourNorth = NorthLatitude.ToDegrees();
            var otherNorth = otherBBox.NorthLatitude.ToDegrees();

            var ourMinNorth = Math.Min(ourNorth, otherNorth);

            if (ourMaxSouth <= ourMinNorth)
            {
                var ourLongRange = GetRange(WestLongitude, EastLongitude);
                var otherLongRange = GetRange(WestLongitude, otherBBox.EastLongitude);

                var otherLongCovers = false;
                Angle finalEast;
                if (otherLongRange <= ourLongRange)
                {
                    finalEast = otherBBox.EastLongitude;
                    otherLongCovers = true;
                }
                else
                {
                    finalEast = EastLongitude;
                }


                var otherLongRange2 = GetRange(otherBBox.WestLongitude, otherBBox.EastLongitude);
                Angle finalWest;
                if ((otherLongRange - otherLongRange2) < Angle.FromDegrees(0.0))
                {
                    otherLongCovers = true;
                    finalWest = WestLongitude;
                }
                else if ((otherLongRange - otherLongRange2) <= ourLongRange)
                {
                    otherLongCovers = true;
                    finalWest = otherBBox.WestLongitude;
                }
                else
                {
                    finalWest = WestLongitude;
                }
                if (!otherLongCovers)
                {
                    return null;
                }
              
                // The result passes through the constructor again, so its longitudes are
                // renormalized and its latitudes revalidated.
                return new GeographicBBox(finalWest, Angle.FromDegrees(ourMaxSouth),  finalEast, Angle.FromDegrees(ourMinNorth));
            }

            return null;
        }

        private double GetUnitSphereSurfaceArea()
        {
            //from http://mathforum.org/library/drmath/view/63767.html
            // Area = 2 * pi * r * r * | sin(lat1) - sin(lat2) | * ( | lon1 | + | lon2 | ) / 360
            // where:
            // r = radius of sphere
            // lat1,lat2 = latitudes of two points (northern lats +, southern lats -)
            // lon1,lon2 = longitudes of two points (eastern longs +, western longs -)
            // ( | lon1 | +  | lon2 | ) = longitude sector
            // | sin(lat1) - sin(lat2) | = sin integral sector

            //we compute the difference of the two spherical caps above each latitude on a unit sphere
            //and take the longitude sector as a fraction of 360 degrees

            var angleFromSouthPoleNorthLatitude = Angle.FromDegrees(90.0 - NorthLatitude.ToDegrees());
            // 90 − latitude is the angle from the pole that SphericalCapArea expects. The southern
            // cap is the larger one, so subtracting the northern cap leaves the band between the
            // two latitudes.
            var angleFromSouthPoleSouthLatitude = Angle.FromDegrees(90.0 - SouthLatitude.ToDegrees());

            var sphericalSurfaceArcAreaNorthLatitude = SphericalCapArea(angleFromSouthPoleNorthLatitude);
            var sphericalSurfaceArcAreaSouthLatitude = SphericalCapArea(angleFromSouthPoleSouthLatitude);

            var sphericalArea = sphericalSurfaceArcAreaSouthLatitude - sphericalSurfaceArcAreaNorthLatitude;

            // A band from the equator to the pole whose west equals east spans 360° and gives 2π.
            var longSector = GetRange(WestLongitude, EastLongitude).ToDegrees() / 360.0;

            var longSectorArea = sphericalArea * longSector;
            return longSectorArea;
        }


        /// <summary>
        /// When west is smaller the span is east − west, otherwise 360 − (west − east). Example:
        /// west 170 and east 10 give 200; equal longitudes give 360, never 0.
        /// </summary>
        private static Angle GetRange(Angle westLongitude, Angle eastLongitude)
        {
            if (westLongitude < eastLongitude) //bbox does not cross the 180 degree meridian
            {
                return eastLongitude - westLongitude;
            }

            return Angle.FromDegrees(360.0) - (westLongitude - eastLongitude);
        }

        internal static double SphericalCapArea(Angle angleFromNorthPole)
        {
            const double tauRadians = 2 * Math.PI;
            const double radiusOne = 1.0;

            // Computes 2π(1 − cos θ) on a unit sphere, with Ordinate passed straight to Math.Cos.
            // θ = 0 gives 0, 90° gives a hemisphere of 2π and 180° gives the whole sphere, 4π.
            var domedArea = tauRadians * radiusOne * (1.0 - Math.Cos(angleFromNorthPole.Ordinate));

            return domedArea;
        }
    }
}
