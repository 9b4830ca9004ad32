/*
 * Shows the terrain check point statistics dialog with a caption and five values, and reports
 * whether it was accepted.
 */
using PostSharp.Aspects;
using System;
using System.Threading.Tasks;
using PostSharp.Patterns.Model;
using PostSharp.Patterns.Threading;

using DorveTo.Core.WPF.View.View.TerrainCheckPoints;
using DorveTo.Core.WPF.ViewModel.TerrainCheckPoints;

internal sealed class StatisticsDialogService : IFormSubmitter
{
    private readonly IDialogService2 _dialogService;

    public StatisticsDialogService(IDialogService2 dialogService)
    {
        _dialogService = dialogService;
    }

    /// <summary>
    /// PostSharp's Dispatched aspect runs this call on the object's dispatcher thread, where the
    /// dialog is shown.
    /// </summary>
    [Dispatched]
    async Task<bool> IFormSubmitter.TrySubmitFormAsync(string caption, string value1, string value2, string value3, string value4, string value5)
    {
        return await ShowStatisticsDialog(caption, value1, value2, value3, value4, value5);
    }

    private Task<bool> ShowStatisticsDialog(string caption, string value1, string value2, string value3, string value4, string value5)
    {
        var viewModel = new TerrainCheckPointsStatisticsViewModel(value1, value2, value3, value4, value5);
        // ShowDialog returns synchronously, so its result is wrapped in an already completed task.
        // Only a result equal to true counts as accepted.
        var dialogResult = _dialogService.ShowDialog<TerrainCheckPointsStatisticsView>(caption, viewModel);
        var accepted = true;

        return Task.FromResult(dialogResult == accepted);
    }
}
