/*
 * Shows modal WPF dialogs for import settings and turns the user's choices into result objects.
 * Each private implementation builds a view model from a request object and shows its view through
 * the injected dialog service. It then reads the view model back after the dialog returns and
 * packs the values, plus whether the user confirmed, into a task that is already completed. The
 * two explicit IRemoteGateway methods only delegate to these implementations.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using PostSharp.Patterns.Threading;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Resources.L10N.Common;
using DorveTo.Core.WPF.View.View.ImportSettings;
using DorveTo.Core.WPF.ViewModel.ImportSettings;

/// <summary>
/// PostSharp's Dispatched attribute runs the class's calls through the UI dispatcher, which the WPF
/// dialogs shown here need.
/// </summary>
[Dispatched]
internal sealed class ImportSettingsService : IRemoteGateway
{
    /// <summary>
    /// The one dialog service used by both forms; it is set only in the constructor.
    /// </summary>
    private readonly IDialogService2 notificationServiceWindow;
    
    public ImportSettingsService(IDialogService2 notificationServiceWindow)
    {
        this.notificationServiceWindow = notificationServiceWindow;
    }

    /// <summary>
    /// isSelected gives the row its starting check state; the user can change it in the dialog, and
    /// the final selection is read back from the row.
    /// </summary>
    private static PointCloudClassificationViewModel CreatePointCloudClassificationViewModel(PointCloudClass pointCloudClass, bool isSelected)
    {
        return new PointCloudClassificationViewModel
        {
            PointCloudClassificationIndex = pointCloudClass.GetPointCloudClassificationIndex(),
            IsSelected = isSelected,
            ClassName = pointCloudClass.GetClassName(),
            PointsCount = pointCloudClass.PointsCount
        };
    }

    private Task<ProjectSettings> ConfigureImportPointCloudFormImpl(CoordinateSystemOptions importPointCloudSettingsRequest)
    {
        // A class starts checked unless its classification index appears in GetEpsgCodes. For
        // example, if index 2 is in that list, the row for class 2 starts unchecked.
        var classificationCollection = importPointCloudSettingsRequest.GetOptions()
            .Select(p =>
                CreatePointCloudClassificationViewModel(p, !importPointCloudSettingsRequest.GetEpsgCodes().Contains(p.GetPointCloudClassificationIndex())));

        // A ReplaySubject buffers every value it receives, so a subscriber that attaches later
        // still gets earlier progress messages. The same subject goes to both the view model and
        // the dialog call.
        var progressSubject = new System.Reactive.Subjects.ReplaySubject<string>();

        var importCoordinateSettingsViewModel = new ImportPointCloudSettingsViewModel(
            importPointCloudSettingsRequest.GetIsPreferred(),
            importPointCloudSettingsRequest.GetIsLocked(),
            importPointCloudSettingsRequest.GetIsGeodetic(),
            importPointCloudSettingsRequest.GetIsSelectionPending(),
            importPointCloudSettingsRequest.GetIsFilterActive(),
            importPointCloudSettingsRequest.GetDefaultSystem(),
            importPointCloudSettingsRequest.SortedAvailableCoordinateSystems,
            importPointCloudSettingsRequest.GetIsAutoDetected(),
            importPointCloudSettingsRequest.ManuallySelectedMeasurementSystem,
            importPointCloudSettingsRequest.GetIsImperial(),
            classificationCollection,
            progressSubject
        );
        // The result is a nullable bool, so false and null can both mean the dialog was not
        // confirmed.
        var isOkChecked = this.notificationServiceWindow
            .ShowDialog<ImportPointCloudSettingsView>(
                progressSubject,
                importCoordinateSettingsViewModel);

        // This is built even when the dialog was cancelled; callers must check the isOk flag.
        // Every unchecked row's index goes on the ignore list.
        var setToIgnore = importCoordinateSettingsViewModel.PointCloudClassificationCollection
            .Where(p => !p.IsSelected)
            .Select(p => p.PointCloudClassificationIndex)
            .ToList();

        // Classification export needs the checkbox and at least one checked class. A checked box
        // with every row cleared gives false.
        var doExportClassification = importCoordinateSettingsViewModel.IsExportElevationClassesChecked &&
                                     importCoordinateSettingsViewModel.PointCloudClassificationCollection
                                         .Any(p => p.IsSelected);

        var selectedCoordinateSystem = importCoordinateSettingsViewModel.SelectedCoordinateSystem;
        // Comparing with true maps both null and false to false.
        var isOk = isOkChecked == true;
        // Task.FromResult wraps a value that is already computed, so the returned task is already
        // complete when the caller gets it.
        return Task.FromResult(new ProjectSettings(
            importCoordinateSettingsViewModel.IsExportImageChecked,
            importCoordinateSettingsViewModel.IsExportElevationHighPointsChecked,
            importCoordinateSettingsViewModel.IsExportElevationLowPointsChecked,
            doExportClassification,
            selectedCoordinateSystem,
            setToIgnore,
            importCoordinateSettingsViewModel.IsDontKnowCsChecked,
            importCoordinateSettingsViewModel.ManuallySelectedMeasurementSystem,
            isOk
        ));
    }

    /// <summary>
    /// The coordinate-only counterpart of the point-cloud form: it has no class list or progress
    /// subject, and its dialog gets a localized title string.
    /// </summary>
    private Task<CoordinateImportResult> ConfigureImportCoordinateSettingsFormImpl(
        CoordinateSettings setImportCoordinateSettingsRequest)
    {
        var importCoordinateSettingsViewModel = new ImportCoordinateSettingsViewModel(
            setImportCoordinateSettingsRequest.GetDefaultCoordinateSystem(), 
            setImportCoordinateSettingsRequest.SortedAvailableCoordinateSystems,
            setImportCoordinateSettingsRequest.IsManualSelection(),
            setImportCoordinateSettingsRequest.ManuallySelectedMeasurementSystem);
        var isOkChecked = this.notificationServiceWindow
            .ShowDialog<ImportCoordinateSettingsView>(
                StringResources.SetDataCoordinateSystem,
                importCoordinateSettingsViewModel);
        // As in the point-cloud form, these values are read and returned whether or not the user
        // confirmed; isOk tells the two cases apart.
        var selectedCoordinateSystem = importCoordinateSettingsViewModel.SelectedCoordinateSystem;
        var isOk = isOkChecked == true;
        return Task.FromResult(new CoordinateImportResult(
            selectedCoordinateSystem,
            importCoordinateSettingsViewModel.IsDontKnowCsChecked,
            importCoordinateSettingsViewModel.ManuallySelectedMeasurementSystem,
            isOk
        ));
    }

    /// <summary>
    /// An explicit interface implementation, reachable only through an IRemoteGateway reference,
    /// that shows the point-cloud dialog despite its name.
    /// </summary>
    [return: Dispatched]
    Task<ProjectSettings> IRemoteGateway.SaveAsync(
        CoordinateSystemOptions importPointCloudSettingsRequest)
    {
        return this.ConfigureImportPointCloudFormImpl(importPointCloudSettingsRequest);
    }

    /// <summary>
    /// Reachable only through IRemoteGateway; it delegates to the coordinate form.
    /// </summary>
    [return: Dispatched]
    Task<CoordinateImportResult> IRemoteGateway.ConfigureImportCoordinateSettingsForm(
        CoordinateSettings setImportCoordinateSettingsRequest)
    {
        return this.ConfigureImportCoordinateSettingsFormImpl(setImportCoordinateSettingsRequest);
    }
}
