using System;
using System.Threading.Tasks;

/// <summary>
/// Builds the outline ring of the survey items: the primary results from every entity, the
/// secondary ones from the visible items only; the async forms follow the given angle and report
/// their progress.
/// </summary>
internal interface IAsyncSolver
{
    ItemSequence GetPrimaryResult();

    ItemSequence GetSecondaryResult();

    Task<ItemSequence> SolveAsync(Angle angle, Func<double, Task> progress);

    Task<ItemSequence> SolveWithProgressAsync(Angle angle, Func<double, Task> progress);
}
