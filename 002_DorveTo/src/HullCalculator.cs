/*
 * Computes convex or concave hulls through an asynchronous solver and hands any non-null result to
 * the converter factory. Which solver result or solve method is used depends on whether any item
 * node currently has a point-like selection. The concave path shows a cancellable progress dialog
 * for the whole solve and treats cancellation as a silent no-op.
 */
using System.Threading.Tasks;

using PostSharp.Aspects;

using DorveTo.Core.Common.Domain.CoordinateSystem;

using DorveTo.Core.Resources.L10N.Biz;

internal sealed class HullCalculator : ITimedOperation
{
    private readonly IAsyncSolver _solver;
    private readonly IItemCollection3 _items;
    private readonly IProgressDialogService _progressDialogService;
    private readonly IConverterFactory _converterFactory;

    public HullCalculator(
        IAsyncSolver solver,
        IItemCollection3 items,
        IProgressDialogService progressDialogService,
        IConverterFactory converterFactory)
    {
        _solver = solver;
        _items = items;
        _progressDialogService = progressDialogService;
        _converterFactory = converterFactory;
    }

    async Task ITimedOperation.CreateConvexHull()
    {
        await CreateConvexHullCore();
    }

    async Task ITimedOperation.CreateConcaveHull(double degrees)
    {
        await CreateConcaveHullCore(degrees);
    }

    private Task CreateConvexHullCore()
    {
        // The convex hull needs no waiting: a ready result is read synchronously and a completed
        // task is returned.
        var result = HasSelectedPointItem()
            ? _solver.GetSecondaryResult()
            : _solver.GetPrimaryResult();

        if (result != null)
        {
            _converterFactory.CreateFromMde(result);
        }

        return Task.CompletedTask;
    }

    private async Task CreateConcaveHullCore(double degrees)
    {
        var isSelectionBased = HasSelectedPointItem();
        var angle = Angle.FromDegrees(degrees);

        ItemSequence result;

        // The dialog is disposed when this using block ends, so it closes before the conversion
        // below runs, and it also closes on cancellation.
        using (var progress = await _progressDialogService.LoadAdditionalContent(
            ProgressBarResources.HullCalculationProgressViewCaption,
            ProgressBarResources.HullCalculationProgressViewCancelCaption))
        {
            try
            {
                result = isSelectionBased
                ? await _solver.SolveWithProgressAsync(
                    angle,
                    (value) =>
                    {
                        // Each progress value is forwarded through the delegate returned by
                        // OnStartAsync, which is fetched again for every report.
                        return progress.OnStartAsync().Invoke(value);
                    })
                : await _solver.SolveAsync(
                    angle,
                    (value) =>
                    {
                        return progress.OnStartAsync().Invoke(value);
                    });
            }
            catch (System.OperationCanceledException)
            {
                // Cancellation returns without converting anything.
                return;
            }
        }

        if (result != null)
        {
            _converterFactory.CreateFromMde(result);
        }
    }

    private bool HasSelectedPointItem()
    {
        // Returns true as soon as any node's selection is one of the five point-like types, and
        // false for an empty collection.
        foreach (var node in _items.GetItems())
        {
            if (node.SelectedItem is PointElement ||
                node.SelectedItem is IPointSymbol ||
                node.SelectedItem is IMarkerStyle ||
                node.SelectedItem is IStyledItem ||
                node.SelectedItem is IStrokeStyleProvider)
            {
                return true;
            }
        }

        return false;
    }
}
