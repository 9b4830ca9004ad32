using System.Threading.Tasks;

internal interface ITimedOperation
{
    Task Prepare();
    /// <summary>
    /// Elapsed is passed to each step; Prepare comes before the first Advance.
    /// </summary>
    Task Advance(double elapsed);
}
