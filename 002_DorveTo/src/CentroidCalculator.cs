using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Picks a point to place a polygon's label. Polygons with consistent turns get a
/// perimeter-weighted vertex average; any other shape gets a branch-and-bound search for the
/// interior point farthest from the edges.
/// </summary>
static class CentroidCalculator
{
    static readonly double DoubleSqrt2 = Math.Sqrt(2);

    /// <summary>
    /// The fixed seed makes the tie-breaking offsets, and so the chosen point, the same on every
    /// run.
    /// </summary>
    static readonly Random DisplacementRng = new Random( 9846312 );

    static double GetSqrt2() => DoubleSqrt2;

    static Random GetDisplacementRng() => DisplacementRng;

    public static Point2D ComputeLabelPoint( ReadOnlyPointList polygon )
    {
        // Each vertex is weighted by the lengths of its two adjacent edges, scaled by one over
        // twice the perimeter.
        static Point2D ComputeWeightedCentroid( ReadOnlyPointList polygon )
        {
            var padded = new List<Point2D>();

            // With the last vertex before and the first after, the loop can read both neighbours
            // of every original vertex without wrapping, and it skips the two padding entries.
            padded.Add( polygon.Last() );
            padded.AddRange( polygon );
            padded.Add( polygon.First() );

            var dist = 1.0 / (GeometryExtensions5.GetPerimeter( polygon ) * 2.0);

            double centroidX = 0;
            double centroidY = 0;

            for( int i = 1; i < padded.Count - 1; i++ )
            {
                var a = padded[ i - 1 ];
                var b = padded[ i ];
                var c = padded[ i + 1 ];

                var weight = (GeometryHelper.Distance( a, b ) + GeometryHelper.Distance( b, c )) * dist;
                centroidX += b.X * weight;
                centroidY += b.Y * weight;
            }

            return new Point2D( centroidX, centroidY );
        }

        // Scores one grid cell by its centre's signed distance plus an upper bound for any point
        // in the cell. Example: width 4 gives a diagonal of about 5.66, so a centre distance of 2
        // bounds the cell at 7.66.
        static AngleTriple CreateCandidate( ReadOnlyPointList polygon, IReadOnlyList<PointPair2> polyBridges, VersionTriple gridCell, double searchResolution, HashSet<double> usedPriorities )
        {
            var bounds = TileGrid.ToBounds2D( gridCell, searchResolution );

            var candidateCenter = bounds.GetCenter();

            var candidateDistance = SignedDistance( polygon, polyBridges, candidateCenter );

            // Reuses the parameter for the cell diagonal; the caller's value is unchanged.
            searchResolution = bounds.GetWidth() * GetSqrt2();

            //> The best distance cannot be better than the candidate center's distance plus
            //  the diagonal of the candidate's bounding box. Any candidate whose diagonal is smaller than
            //  the current distance best can't possibly do better. Because of this, we can prune the
            //  candidate as well as any other candidates that can be derived from it.
            var bestDistance = candidateDistance + searchResolution;

            // Keeps every queued bound distinct so no two candidates share a priority; each
            // collision is nudged by a random amount below 0.00001.
            while( usedPriorities.Contains( bestDistance ) )
                bestDistance += GetDisplacementRng().NextDouble() * (1 / 100_000.0);

            usedPriorities.Add( bestDistance );

            return new AngleTriple( gridCell, candidateCenter, searchResolution, candidateDistance, bestDistance );
        }

        // Positive inside the polygon, negative outside, with the distance to the nearest edge as
        // magnitude.
        static double SignedDistance( ReadOnlyPointList polygon, IReadOnlyList<PointPair2> bridges, Point2D point )
        {
            var outsideness = DistanceToEdges( bridges, point );

            return GeometryExtensions5.ContainsPoint( polygon, point ) switch
            {
                true => outsideness,
                false => -outsideness
            };
        }

        // Returns double.MaxValue when there are no edges.
        static double DistanceToEdges( IReadOnlyList<PointPair2> bridges, Point2D point )
        {
            Point2D closestPoint = default;
            double closestDistance = double.MaxValue;

            foreach( var polygonBridge in bridges )
            {
                var bridgePoint = GeometryExtensions3.ProjectPoint( polygonBridge, point, true );

                var bridgeDistance = GeometryHelper.Distance( point, bridgePoint );

                if( bridgeDistance >= closestDistance )
                    continue;

                closestPoint = bridgePoint;
                closestDistance = bridgeDistance;
            }

            return closestDistance;
        }

        // Consistent turns take the cheap weighted centroid; every other shape falls through to
        // the search.
        if( GeometryExtensions5.HasConsistentTurns( polygon ) )
            return ComputeWeightedCentroid( polygon );

        var bounds = GeometryExtensions5.ToShape( polygon );
        // The sampling step is 1% of the mean of width and height, at least 0.1. Example: 300 by
        // 100 gives 2.
        var approximateArea = Math.Max( 0.1, (bounds.GetWidth() + bounds.GetHeight()) * 0.5 / 100 );

        var interiorPoints = DelayedOperations.RunWithDelay( polygon, approximateArea, null );

        //> Branch-and-bound Pole Of Inaccessibility
        //  SEE:    https://blog.mapbox.com/a-new-algorithm-for-finding-a-visual-center-of-a-polygon-7c77e6492fbc

        //NOTE: The following is an early estimate: the average of the sampled points.
        var pointWeight = 1.0 / interiorPoints.Count;
        double currentCenterX = 0;
        double currentCenterY = 0;

        foreach( var ppoint in interiorPoints )
        {
            currentCenterX += ppoint.X * pointWeight;
            currentCenterY += ppoint.Y * pointWeight;
        }

        //> Search for furthest from edge point (Pole of Inaccessibility)

        var currentPole = new Point2D( currentCenterX, currentCenterY );

        var polyBridges = GeometryExtensions5.GetEdges( interiorPoints );
        // The sample average is the starting pole, and a cell must beat its distance to replace
        // it.
        var maxRadius = SignedDistance( interiorPoints, polyBridges, currentPole );

        var polyBounds = GeometryExtensions5.ToShape( interiorPoints );
        // The first cells span half the smaller side of the sampled bounds.
        var resolution = Math.Min( polyBounds.GetWidth(), polyBounds.GetHeight() ) * 0.5;

        var usedPriorities = new HashSet<double>();
        var cellsToVisit = new SortedSet<AngleTriple>( new CandidateOrder() );

        var searchGrid = TileGrid.ToQuadCells( polyBounds, resolution );

        foreach( var gridCell in searchGrid )
        {
            var candidate = CreateCandidate( interiorPoints, polyBridges, gridCell, resolution, usedPriorities );

            // A centre that beats the best becomes the new pole. A cell that could only beat it
            // through its bound is still queued for subdivision, and the rest are pruned.
            if( candidate.GetBeta() > maxRadius )
            {
                maxRadius = candidate.GetBeta();
                currentPole = candidate.GetOwner();
                cellsToVisit.Add( candidate );
            }
            else if( candidate.GetGamma() > maxRadius )
            {
                cellsToVisit.Add( candidate );
            }
        }

        var bestBounds = searchGrid[ 0 ];
        // Cells stop being subdivided once their GetPatch value reaches 12 more than the first
        // grid cell's.
        var boundsCount = bestBounds.GetPatch() + 12;

        while( cellsToVisit.Any() )
        {
            var bestCell = cellsToVisit.First();

            if( !cellsToVisit.Remove( bestCell ) )
                throw new InvalidOperationException( "Cells to visit set does not contain best cell." );

            // Frees this priority so a later candidate may take the same value.
            usedPriorities.Remove( bestCell.GetGamma() );

            //NOTE: Given that the best possible distance for any cell is the 
            //  outsidedness of the search point and the cell diagonal,
            //  if no cells are _better_ than the outPointDistance, it
            //  means we're done, because the best we can do is going to be
            //  outPointDistance. This is what allows me to call it a
            //  branch-and-bound search.
            if( bestCell.GetGamma() < maxRadius )
                break;

            if( bestCell.Key.GetPatch() >= boundsCount )
                continue;

            //> Descend into the child cells of the best cell.
            foreach( var descendant in TileGrid.Children2D( bestCell.Key ) )
            {
                var candidate = CreateCandidate( interiorPoints, polyBridges, descendant, resolution, usedPriorities );

                if( candidate.GetBeta() > maxRadius )
                {
                    maxRadius = candidate.GetBeta();
                    currentPole = candidate.GetOwner();
                    cellsToVisit.Add( candidate );
                }
                else if( candidate.GetGamma() > maxRadius )
                    cellsToVisit.Add( candidate );
            }
        }

        return currentPole;
    }

}
