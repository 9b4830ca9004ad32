using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.CutFillMap;

/// <summary>
/// Styles the selected cut/fill maps and refreshes them.
/// </summary>
internal interface CutFillMapFeatureService
{
    Task SetColorForSelectedCutFillMapItemsAsync(CutFillColors cutFillColors);

    /// <summary>
    /// Both values are in display units.
    /// </summary>
    Task SetMinAndStretchToForSelectedCutFillMapItemsAsync(double min, double stretchTo);

    Task SetReferenceStateForSelectedCutFillMapItemsAsync(int referenceStateId);

    Task RetryCutFillMapItemsRefreshAsync();
}
