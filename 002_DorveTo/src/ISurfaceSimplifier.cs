using System.Threading.Tasks;
using DorveTo.Vs.Engine.Feature.Contract.Transform;

/// <summary>
/// Set the bounds, spacing and method first, then run; ApplyAsync commits and ResetAsync discards.
/// </summary>
interface ISurfaceSimplifier
{
    Task SetTopAsync(double top);

    Task SetBottomAsync(double bottom);

    Task SetSpacingAsync(double spacing);

    Task SetSimplifyTypeAsync(SimplifyType type, double value);

    Task RunSimplificationAsync();

    Task CancelAsync();

    Task ResetAsync();

    Task ApplyAsync();
}
