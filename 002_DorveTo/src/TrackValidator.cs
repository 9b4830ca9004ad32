using System;
using System.Collections.Generic;

/// <summary>
/// Validates boat tracks.
/// </summary>
internal static class TrackValidator
{
    /// <summary>
    /// Determines if the Boat Track is valid.
    /// 
    /// The checks available are the following:
    /// 1. Too few locations
    /// 2. Missing locations
    /// 3. Missing or duplicate location pairs
    /// 4. Location indices (range or uniqueness)
    /// 
    /// When an error is found, a message is added to the log describing the error.
    /// </summary>
    /// <param name="measurement">The collection holding the Boat Track to test</param>
    /// <returns>True if the Boat Track is valid, false otherwise.</returns>
    public static bool ValidateTrack(IItemCollection measurement)
    {
        ILogSink<LogEntry> log = MessageLog.GetInstance();
        List<ScaledPoint> track = measurement.GetFirstItems();
        int errors = 0;
        int idx = 0;
        int pingCount = track.Count;

        // Check for missing locations
        if (pingCount < 3)
        {
            log.WriteWithContext("BoatTrack contains too few points to perform validation.", "kmiBoatTrackMissingLocation");
            return false;
        }
        else
        {
            foreach (ScaledPoint loc in track)
            {
                // Null, NaN and infinite coordinates are each counted once per location; checking
                // continues so every bad location is logged.
                if ((Point2D4)loc == null)
                {
                    errors++;
                    log.WriteWithContext(string.Format("Ensemble {0} Location Data is null.", idx), "kmiBoatTrackMissingLocation");
                }
                else if (double.IsNaN(loc.X) || double.IsNaN(loc.Y))
                {
                    errors++;
                    log.WriteWithContext(string.Format("Ensemble {0} Location Data contains missing values", idx), "kmiBoatTrackMissingLocation");
                }
                else if (double.IsInfinity(loc.X) || double.IsInfinity(loc.Y))
                {
                    errors++;
                    log.WriteWithContext(string.Format("Ensemble {0} Location Data contains missing values", idx), "kmiBoatTrackMissingLocation");
                }

                idx++;
            }
        }

        // Check for duplicate locations
        idx = 0;
        foreach (IFeatureSource t in measurement.GetSecondItems())
        {
            if (t == null)
            {
                errors++;
                log.WriteWithContext(string.Format("The pair at index {0} contains at least one null value.", idx), "kmiBoatTrackMissingLocation");
                // A null pair ends validation at once and returns false, so the index checks below
                // never run for this track.
                return false;
            }

            ScaledPoint next = t.GetFeature(0);
            ScaledPoint prev = t.GetFeature(1);
            // Exact floating-point equality, so two positions differing by any tiny amount do not
            // count as a duplicate.
            if (next.X == prev.X && next.Y == prev.Y)
            {
                errors++;
                log.WriteWithContext(string.Format("The pair at index {0} with eastings {1} and {2} is a duplicate location.", idx, next.Index, prev.Index), "kmiBoatTrackMissingLocation");
            }

            idx++;
        }

        // Only reached with at least three locations, so track[0] and track[1] both exist. If the
        // first two share an index, only the pair indices are range-checked against the location
        // count; otherwise every location index must be distinct.
        if (track[0].Index == track[1].Index)
        {
            errors += CheckIndexRange(measurement, pingCount);
        }
        else
        {
            errors += CheckUniqueIndices(measurement);
        }

        // Every check above adds to the same counter, so one failed location or pair makes the
        // whole track invalid.
        return errors == 0;
    }

    /// <summary>
    /// Determines if the Boat Track contains locations that are equal to each other.
    /// </summary>
    /// <param name="measurement">The collection holding the Boat Track to test</param>
    /// <returns>True if at least one duplicate location was found.</returns>
    public static bool HasDuplicatePoints(IItemCollection measurement)
    {
        ILogSink<LogEntry> log = MessageLog.GetInstance();
        int duplicates = 0;
        ScaledPoint[] points = measurement.GetFirstItems().ToArray();
        // Sorting puts equal points next to each other, so comparing only neighbours finds every
        // duplicate. Three equal points count as two duplicates.
        ArraySorter.Sort(points, 57113);
        for (int i = 1; i < points.Length; i++)
        {
            if ((Point2D4)points[i - 1] == (Point2D4)points[i])
            {
                duplicates++;
                log.WriteWithContext(string.Format(StringResolver.ResolveString(-1973034328), points[i]), StringResolver.ResolveString(-1973034423));
            }
        }

        return duplicates > 0;
    }

    /// <summary>
    /// Determines if two connected pairs of the Boat Track form a turn whose angle
    /// does not exceed the given maximum.
    /// </summary>
    /// <param name="measurement">The collection holding the Boat Track to test</param>
    /// <param name="maxAngle">The largest angle (radians) that counts as a sharp turn</param>
    /// <returns>True if at least one sharp turn was found.</returns>
    public static bool HasSharpTurn(IItemCollection measurement, double maxAngle)
    {
        ILogSink<LogEntry> log = MessageLog.GetInstance();
        int turns = 0;
        int idx = 0;
        Point2D4 start = null;
        Point2D4 end = null;
        foreach (IFeatureSource pair in measurement.GetSecondItems())
        {
            Point2D4 prevStart = start;
            Point2D4 prevEnd = end;
            start = pair.GetFeature(0);
            end = pair.GetFeature(1);
            // Zero-length pairs are skipped and do not advance idx, so a sharp turn is reported by
            // its position among the non-degenerate pairs.
            if (!(start == end) && !(prevStart == prevEnd))
            {
                // A turn only counts when this pair starts where the previous pair ended;
                // unconnected pairs are never compared.
                if (prevStart != null && prevEnd != null && start == prevEnd && end != null && IsSharpTurn(prevStart, start, end, maxAngle))
                {
                    turns++;
                    log.WriteWithContext(string.Format(StringResolver.ResolveString(-1973034373), idx), StringResolver.ResolveString(-1973034449));
                }

                idx++;
            }
        }

        return turns > 0;
    }

    /// <summary>
    /// Determines if the angle at the middle location does not exceed the maximum.
    /// </summary>
    private static bool IsSharpTurn(Point2D4 first, Point2D4 middle, Point2D4 last, double maxAngle)
    {
        double dot = DotProduct(first, middle, last);
        // Atan2(cross, dot) gives the angle between the two legs at the middle point, in the range
        // 0 to pi once made absolute. A track that doubles back gives about 0 and a straight line
        // gives pi, so a small angle means a sharp turn. Legs (1,0) and (0,1) give atan2(1, 0) =
        // pi/2.
        return Math.Abs(Math.Atan2(CrossProduct(first, middle, last), dot)) <= maxAngle;
    }

    private static double DotProduct(Point2D4 first, Point2D4 middle, Point2D4 last)
    {
        return (first.X - middle.X) * (last.X - middle.X) + (first.Y - middle.Y) * (last.Y - middle.Y);
    }

    private static double CrossProduct(Point2D4 first, Point2D4 middle, Point2D4 last)
    {
        return (first.X - middle.X) * (last.Y - middle.Y) - (first.Y - middle.Y) * (last.X - middle.X);
    }

    /// <summary>
    /// Checks that the index of every location in each pair lies within the Boat Track.
    /// </summary>
    /// <param name="measurement">The collection holding the Boat Track to test</param>
    /// <param name="pointCount">The number of locations in the Boat Track</param>
    /// <returns>The number of indices that were out of range</returns>
    private static int CheckIndexRange(IItemCollection measurement, int pointCount)
    {
        ILogSink<LogEntry> log = MessageLog.GetInstance();
        int errors = 0;
        int idx = 0;
        foreach (IFeatureSource pair in measurement.GetSecondItems())
        {
            ScaledPoint start = pair.GetFeature(0);
            ScaledPoint end = pair.GetFeature(1);
            // Valid indices run from 0 to pointCount - 1; start and end are counted separately, so
            // one pair can add two errors.
            if (start.Index < 0 || start.Index >= pointCount)
            {
                errors++;
                log.WriteWithContext(string.Format(StringResolver.ResolveString(-1973034039), idx), "kmiBoatTrackMissingLocation");
            }

            if (end.Index < 0 || end.Index >= pointCount)
            {
                errors++;
                log.WriteWithContext(string.Format(StringResolver.ResolveString(-1973033985), idx), "kmiBoatTrackMissingLocation");
            }

            idx++;
        }

        return errors;
    }

    /// <summary>
    /// Checks that no two locations of the Boat Track share the same index.
    /// </summary>
    /// <param name="measurement">The collection holding the Boat Track to test</param>
    /// <returns>1 if a repeated index was found, 0 otherwise</returns>
    private static int CheckUniqueIndices(IItemCollection measurement)
    {
        HashSet<int> indices = new HashSet<int>();
        foreach (ScaledPoint point in measurement.GetFirstItems())
        {
            // HashSet.Add returns false for a value already present, so the first repeat ends the
            // scan and at most one error is returned.
            if (indices.Add(point.Index))
            {
                continue;
            }

            MessageLog.GetInstance().WriteWithContext(StringResolver.ResolveString(-1973034073), "kmiBoatTrackMissingLocation");
            return 1;
        }

        return 0;
    }
}
