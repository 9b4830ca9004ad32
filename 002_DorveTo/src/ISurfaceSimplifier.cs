/*
 * Asynchronous surface simplification: setters for top, bottom and spacing, simplify and run
 * steps, plus cancel, boundary conversion and apply, all returning Task.
 */
using System.Threading.Tasks;
using DorveTo.Vs.Engine.Feature.Contract.Transform;

interface ISurfaceSimplifier
{
    Task SetTopAsync(double top);

    Task SetBottomAsync(double bottom);

    Task SetSpacingAsync(double spacing);

    Task SimplifyAsync(SimplifyType simplifyType, double tolerance);

    Task RunSimplificationAsync();

    Task CancelAsync();

    Task ConvertToBoundaryAsync();

    Task ApplyAsync();
}
