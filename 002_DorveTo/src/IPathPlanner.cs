/*
 * Yields Vector32 points for a LineSegment from a start point with a step.
 */
using System.Collections.Generic;

internal interface IPathPlanner
{
    IEnumerable<Vector32> PlanRoute(LineSegment segment, Vector32 start, double step);
}
