using System.Threading.Tasks;

internal interface ITimedOperation
{
    Task CreateConvexHull();
    /// <summary>
    /// Builds the concave hull; the concavity angle is given in degrees.
    /// </summary>
    Task CreateConcaveHull(double angleInDegrees);
}
