/*
 * Decides which file paths the import pipeline takes, prepares them and sets up their import
 * steps. It accepts zalveren survey files whose grid has data, and numeric text raster files.
 * ApplyAsync first makes sure the document has a horizontal coordinate system. It reads one from
 * the file or asks the user, and only then creates a label item. Filter turns each parsed item's
 * bounds into metres and rejects items larger than the document allows. Each remaining item gets a
 * step-controller step whose validator and, when needed, coordinate-system dialog are built in
 * ShowCoordinateSystemBox.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.ImportPreprocess;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Common.Toolkit.Validation;
using DorveTo.Core.Resources.L10N.Biz;
using DorveTo.Core.Resources.L10N.Common;

/// <summary>
/// Holds only the readonly injected collaborators below and keeps no other state between calls, so
/// each method works from the document model, the selection and the services it is handed.
/// </summary>
internal sealed class FileImportService : IStringFilter
{
    private readonly ICoordinateSystemService i_CoordinateSystemService;
    private readonly IStepController i_StepController;
    private readonly IRemoteGateway i_RemoteGateway;
    private readonly IListSelection i_ListSelection;
    private readonly IFileDialogService i_FileDialogService;
    private readonly ICoordinateSystemSink i_CoordinateSystemSink;
    private readonly IItemFactory i_ItemFactory;
    private readonly IProjectStorageState i_ProjectStorageState;
    /// <summary>
    /// Used for several jobs: probing grids in Matches, reading a file's horizontal system, and
    /// opening grids or compound sources to measure width and height.
    /// </summary>
    private readonly ICoordinateSystemFactory2 i_CoordinateSystemFactory;
    private readonly IStatisticsProvider i_StatisticsProvider;
    /// <summary>
    /// Supplies both the current coordinate system, checked by EnsureCoordinateSystem, and the
    /// maximum extent used by Filter.
    /// </summary>
    private readonly IDocumentModel i_DocumentModel;
    private readonly IValidationRules2 i_ValidationRules;
    private readonly IEventStreamProvider i_EventStreamProvider;

    /// <summary>
    /// Stores each dependency as given, with no null checks, so a null argument only fails later
    /// when that member is first used.
    /// </summary>
    public FileImportService(
        ICoordinateSystemService coordinateSystemService,
        IStepController stepController,
        IRemoteGateway remoteGateway,
        IListSelection listSelection,
        IFileDialogService fileDialogService,
        ICoordinateSystemSink coordinateSystemSink,
        IItemFactory itemFactory,
        IProjectStorageState projectStorageState,
        ICoordinateSystemFactory2 coordinateSystemFactory,
        IStatisticsProvider statisticsProvider,
        IDocumentModel documentModel,
        IValidationRules2 validationRules,
        IEventStreamProvider eventStreamProvider
    )
    {
        i_CoordinateSystemService = coordinateSystemService;
        i_StepController = stepController;
        i_RemoteGateway = remoteGateway;
        i_ListSelection = listSelection;
        i_FileDialogService = fileDialogService;
        i_CoordinateSystemSink = coordinateSystemSink;
        i_ItemFactory = itemFactory;
        i_ProjectStorageState = projectStorageState;
        i_CoordinateSystemFactory = coordinateSystemFactory;
        i_StatisticsProvider = statisticsProvider;
        i_DocumentModel = documentModel;
        i_ValidationRules = validationRules;
        i_EventStreamProvider = eventStreamProvider;
    }

    #region Can Import

    /// <summary>
    /// A zalveren file qualifies only if the created grid reports it can import/export; the grid
    /// is disposed in either case. A numeric text path is accepted without opening it.
    /// </summary>
    bool IStringFilter.Matches(string filePath)
    {
        if (i_ValidationRules.IsZalveRenFile(filePath))
        {
            using (var elevationGrid = i_CoordinateSystemFactory.CreateCoordinateSystem(filePath, null, 0f))
            {
                if (elevationGrid.HasData())
                {
                    return true;
                }
            }
        }

        if (i_ValidationRules.IsNumericText(filePath))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The out value is discarded; only success matters. Because || short-circuits,
    /// TryGetDisplayName runs only when TryGetCode fails, and a path is excluded when either lookup
    /// succeeds.
    /// </summary>
    bool IStringFilter.Excludes(string filePath)
    {
        string name;
        return i_CoordinateSystemFactory.TryGetCode(filePath, out name) || i_CoordinateSystemFactory.TryGetDisplayName(filePath, out name);
    }

    #endregion

    #region Preprocess Files

    /// <summary>
    /// A path that matches neither rule falls through and does nothing. OperationCanceledException,
    /// thrown by EnsureCoordinateSystem when the user picks nothing, ends the call quietly and
    /// skips label creation. Any other exception reaches the caller.
    /// </summary>
    async Task IStringFilter.ApplyAsync(string filePath)
    {
        try
        {
            // Zalveren is tested first, so a path matching both rules is handled only as survey
            // data.
            if (i_ValidationRules.IsZalveRenFile(filePath))
            {
                await PreprocessZalveRen(filePath);
            }
            else if (i_ValidationRules.IsNumericText(filePath))
            {
                await PreprocessRasterData(filePath);
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    #endregion

    #region Preprocess ZalveRen

    /// <summary>
    /// Items are parsed from pathList and copied with ToList before the loop. Each one either lands
    /// in errorFilePathList or gets a step through ShowCoordinateSystemBox. Only Add is used on the
    /// ref list, so the caller keeps the same list it passed in.
    /// </summary>
    void IStringFilter.Filter(Func<IReadOnlyCollection<string>, Task> importCallback, List<string> pathList, ref List<string> errorFilePathList)
    {
        foreach (var item in i_ValidationRules.ParseValidationItems(pathList).ToList())
        {
            try
            {
                Rectangle2 bounds;
                LengthUnit lengthUnit;

                if (item.GetCoordinateSystem() != null)
                {
                    // WithParameters derives a destination system from the item's system and the
                    // centre of its bounds. The bounds are reprojected only when that result
                    // differs from the item's own system.
                    var destinationCs = i_CoordinateSystemService.WithParameters(item.GetCoordinateSystem(), item.GetBounds().GetCenter());

                    if (destinationCs != item.GetCoordinateSystem())
                    {
                        // Both ends are wrapped with ellipsoidal height so the transformation is
                        // built between matching three-dimensional variants of the two systems.
                        var transformation = i_CoordinateSystemService.CreateTransformationBetween(
                            CoordinateSystemFacade.WithEllipsoidalHeight(item.GetCoordinateSystem()),
                            CoordinateSystemFacade.WithEllipsoidalHeight(destinationCs));

                        // All corners are transformed and a new box is taken around them. If the
                        // transformation rotates or skews the area, this box can be larger than
                        // the original rectangle.
                        bounds = GeometryExtensions.BoundsOf(GeometryExtensions.Corners(item.GetBounds()).Select(corner => transformation.Convert(corner)).ToList());

                        var measurementSystem = destinationCs.MeasurementSystem;
                        // The unit follows the destination system's measurement system, so the
                        // extent below is read in that system's default length unit. Without a
                        // measurement system it falls back to metres.
                        lengthUnit = measurementSystem.HasValue ? MeasurementSystemFacade.DefaultLengthUnit(measurementSystem.Value) : LengthUnit.Meter;
                    }
                    else
                    {
                        bounds = item.GetBounds();

                        var measurementSystem = item.GetCoordinateSystem().MeasurementSystem;
                        lengthUnit = measurementSystem.HasValue ? MeasurementSystemFacade.DefaultLengthUnit(measurementSystem.Value) : LengthUnit.Meter;
                    }
                }
                else
                {
                    // Without a coordinate system the raw bounds are treated as metres, so the
                    // conversion below starts from metres.
                    bounds = item.GetBounds();
                    lengthUnit = LengthUnit.Meter;
                }

                var width = MeasurementSystemHelper.ConvertTo(lengthUnit, LengthUnit.Meter, bounds.GetWidth());
                var height = MeasurementSystemHelper.ConvertTo(lengthUnit, LengthUnit.Meter, bounds.GetHeight());

                // Both extents are compared in metres against the document's maximum extent;
                // exceeding it in either direction rejects the file. Example: bounds 3000 x 500 in
                // feet become about 914 x 152 m, so only a threshold below 914 m rejects the file.
                if (width > i_DocumentModel.GetMaximumExtent() || height > i_DocumentModel.GetMaximumExtent())
                {
                    // A rejected item gets no step; the caller only receives its path in the error
                    // list.
                    errorFilePathList.Add(item.GetFilePath());
                }
                else
                {
                    ShowCoordinateSystemBox(importCallback, item);
                }
            }
            catch (Exception ex)
            {
                // Any failure while computing bounds still produces a step, so the item stays
                // visible. The validator rethrows the caught exception when the step controller
                // calls it, and accepting the step imports the target path.
                var columns = new List<string> { GetTargetPath(item) };
                var states = CreateStateTexts();

                i_StepController.Configure(
                    accept => throw ex,
                    () => importCallback(columns),
                    false,
                    states,
                    item.GetBoundingInformation(),
                    t => columns);
            }
        }
    }

    /// <summary>
    /// Runs only after EnsureCoordinateSystem has succeeded, so the document has a coordinate
    /// system before the numeric label is created. A null label means the import failed. The
    /// caption and message, with a line break passed as the format argument, then go to
    /// RenameAsync.
    /// </summary>
    private async Task PreprocessZalveRen(string filePath)
    {
        await EnsureCoordinateSystem(filePath);

        var name = ProductSettings.TrimLeading(filePath);
        var selectedCount = i_ListSelection.GetSelectedCount();
        var flag = new TextFlag(filePath, true);
        var missingCount = i_StatisticsProvider.GetMissingCount();
        var index = i_EventStreamProvider.GetIndex();

        if (i_ItemFactory.CreateNumericLabel(name, null, selectedCount, index, true, flag, missingCount, null, 0d) == null)
        {
            var text = string.Format(ImportExportResources.CouldNotImportRasterMessage, Environment.NewLine);
            await i_FileDialogService.RenameAsync(text, ImportExportResources.CouldNotImportRasterCaption);
        }
    }

    #endregion

    #region Preprocess Raster Files

    /// <summary>
    /// Matches the zalveren path except that it creates a float label and passes the total count
    /// instead of the missing count.
    /// </summary>
    private async Task PreprocessRasterData(string filePath)
    {
        await EnsureCoordinateSystem(filePath);

        var name = ProductSettings.TrimLeading(filePath);
        var selectedCount = i_ListSelection.GetSelectedCount();
        var flag = new TextFlag(filePath, true);
        var totalCount = i_StatisticsProvider.GetTotalCount();
        var index = i_EventStreamProvider.GetIndex();

        // Same failure handling as zalveren, reusing the raster failure message and caption.
        if (i_ItemFactory.CreateFloatLabel(name, null, selectedCount, index, true, flag, totalCount, 0f, Colors.Black, 12, null) == null)
        {
            var text = string.Format(ImportExportResources.CouldNotImportRasterMessage, Environment.NewLine);
            await i_FileDialogService.RenameAsync(text, ImportExportResources.CouldNotImportRasterCaption);
        }
    }

    /// <summary>
    /// Returns at once when the document already has a coordinate system, so only the first
    /// imported file without one can set it. A system read from the file is used directly.
    /// Otherwise the user chooses from all horizontal systems, and an explicit choice takes
    /// priority over a manual measurement system. If neither is given, OperationCanceledException
    /// is thrown and no label is created.
    /// </summary>
    private async Task EnsureCoordinateSystem(string filePath)
    {
        if (i_DocumentModel.GetCoordinateSystem() != null)
        {
            return;
        }

        HorizontalCoordinateSystem coordinateSystem = null;

        // The property bag is disposed as soon as the system has been read from it. Only the
        // resulting system is kept for the sink call.
        using (var propertyBag = i_CoordinateSystemFactory.CreateHorizontalSystem(filePath, null))
        {
            coordinateSystem = i_CoordinateSystemService.GetHorizontalSystem(propertyBag);
        }

        if (coordinateSystem == null)
        {
            var settings = new CoordinateSettings(null, i_CoordinateSystemService.GetAllHorizontalSystems().ToList(), false, null);
            var result = await i_RemoteGateway.ConfigureImportCoordinateSettingsForm(settings);

            if (result.GetSelectedCoordinateSystem() != null)
            {
                coordinateSystem = result.GetSelectedCoordinateSystem();
            }
            else if (result.ManuallySelectedMeasurementSystem.HasValue)
            {
                coordinateSystem = i_CoordinateSystemService.GetDefaultHorizontalSystemFor(result.ManuallySelectedMeasurementSystem.Value);
            }
            else
            {
                throw new OperationCanceledException();
            }
        }

        // Reached only with a non-null system, since a cancelled choice throws above.
        i_CoordinateSystemSink.SetCoordinateSystem2(coordinateSystem);
    }

    #endregion

    #region Coordinate System Box

    /// <summary>
    /// Builds two report entries, resolution and description, that the validators pass into their
    /// timed call. Elevation data is validated through the grid path and other data through the
    /// compound-source path. Items without a coordinate system get a step with editable display
    /// settings and a dialog. Items with one get a plain step that validates against their fixed
    /// system.
    /// </summary>
    private void ShowCoordinateSystemBox(Func<IReadOnlyCollection<string>, Task> importCallback, ImportItem item)
    {
        var targetPath = GetTargetPath(item);

        var entries = new List<IReportEntry>();

        var resolutionEntry = new MetricEntry<double>();
        resolutionEntry.Name = StringResolver.ResolveString(-1973152933);
        resolutionEntry.SetValue(item.GetResolution());
        entries.Add(resolutionEntry);

        var descriptionEntry = new MetricEntry<string>();
        descriptionEntry.Name = StringResolver.ResolveString(-1973152970);
        descriptionEntry.SetValue(item.GetDescription());
        entries.Add(descriptionEntry);

        if (item.GetCoordinateSystem() == null)
        {
            Func<IFlagProvider, Func<double, bool>, ValidationMessage> check;
            if (item.IsElevationData())
            {
                // The settings argument is cast to SurveyDisplaySettings, so the step controller
                // must pass back the display settings type configured below or the cast throws.
                check = (settings, accept) => ValidateCurrentCoordinateSystem(item, targetPath, entries, GetManualCoordinateSystemFromInput((SurveyDisplaySettings)settings), accept);
            }
            else
            {
                check = (settings, accept) => ValidateCurrentCoordinateSystemFallback(item, targetPath, entries, GetManualCoordinateSystemFromInput((SurveyDisplaySettings)settings), accept);
            }

            var columns = new List<string> { targetPath };

            // The user starts with no system selected, both north flags off and no manual
            // measurement system. Every horizontal system is offered, and InputRequired is passed
            // as the text shown for the empty choice.
            var displaySettings = new SurveyDisplaySettings();
            displaySettings.SetMagneticNorthEnabled(false);
            displaySettings.ManuallySelectedMeasurementSystem = null;
            displaySettings.SetTrueNorthEnabled(false);
            displaySettings.SetSelectedCoordinateSystem(null);
            displaySettings.SortedAvailableCoordinateSystems = i_CoordinateSystemService.GetAllHorizontalSystems().ToList();

            var states = CreateStateTexts();

            i_StepController.ConfigureWithContext(
                check,
                t => importCallback(columns),
                false,
                states,
                item.GetBoundingInformation(),
                t => columns,
                displaySettings,
                t => ShowCoordinateSystemDialog(item, t),
                StringResources.InputRequired);
            // The early return keeps an item without a coordinate system from also getting the
            // fixed-system step below.
            return;
        }

        Func<Func<double, bool>, ValidationMessage> validate;
        if (item.IsElevationData())
        {
            validate = accept => ValidateCurrentCoordinateSystem(item, targetPath, entries, item.GetCoordinateSystem(), accept);
        }
        else
        {
            validate = accept => ValidateCurrentCoordinateSystemFallback(item, targetPath, entries, item.GetCoordinateSystem(), accept);
        }

        var knownColumns = new List<string> { targetPath };
        var knownStates = CreateStateTexts();

        i_StepController.Configure(
            validate,
            () => importCallback(knownColumns),
            false,
            knownStates,
            item.GetBoundingInformation(),
            t => knownColumns);
    }

    /// <summary>
    /// The timed call starts before validation and is disposed only after width and height are
    /// recorded. A null message means the range check passed, and only then is the grid opened to
    /// read its size. Failures while opening or measuring are logged and not rethrown, so the
    /// method always returns the validation result unchanged.
    /// </summary>
    private ValidationMessage ValidateCurrentCoordinateSystem(ImportItem item, string targetPath, List<IReportEntry> entries, HorizontalCoordinateSystem coordinateSystem, Func<double, bool> accept)
    {
        var call = new TimedServiceCall(StringResolver.ResolveString(-1973152572), string.Empty, ApplicationInfo.Application, true, entries.ToArray());
        var validationMessage = i_ValidationRules.ValidateCoordinateRange(item.GetBoundingInformation(), targetPath, coordinateSystem, accept);

        if (validationMessage == null)
        {
            try
            {
                using (var elevationGrid = i_CoordinateSystemFactory.CreateCoordinateSystem(targetPath, null, 0f))
                {
                    var width = elevationGrid.GetWidth();
                    var height = elevationGrid.GetHeight();
                    call.AddProperty(StringResolver.ResolveString(-1973152809), width);
                    call.AddProperty(StringResolver.ResolveString(-1973152795), height);
                    call.Dispose();
                }
            }
            catch (Exception ex)
            {
                ExceptionReporter.LogError(ex, false);
            }
        }

        return validationMessage;
    }

    /// <summary>
    /// Same flow as ValidateCurrentCoordinateSystem, but it checks with ValidateCoordinateEntry and
    /// measures a compound source instead of an elevation grid.
    /// </summary>
    private ValidationMessage ValidateCurrentCoordinateSystemFallback(ImportItem item, string targetPath, List<IReportEntry> entries, HorizontalCoordinateSystem coordinateSystem, Func<double, bool> accept)
    {
        var call = new TimedServiceCall(StringResolver.ResolveString(-1973152557), string.Empty, ApplicationInfo.Application, true, entries.ToArray());
        var validationMessage = i_ValidationRules.ValidateCoordinateEntry(item.GetBoundingInformation(), targetPath, coordinateSystem, accept);

        if (validationMessage == null)
        {
            try
            {
                using (var rasterSource = i_CoordinateSystemFactory.CreateCompoundCoordinateSystem(targetPath, null))
                {
                    var width = rasterSource.GetWidth();
                    var height = rasterSource.GetHeight();
                    call.AddProperty(StringResolver.ResolveString(-1973152809), width);
                    call.AddProperty(StringResolver.ResolveString(-1973152795), height);
                    call.Dispose();
                }
            }
            catch (Exception ex)
            {
                ExceptionReporter.LogError(ex, false);
            }
        }

        return validationMessage;
    }

    /// <summary>
    /// When the magnetic north flag is on, the manual measurement system decides the result: its
    /// default horizontal system, or null if none was chosen. With the flag off, the explicitly
    /// selected system is returned, which may also be null. Null settings give null.
    /// </summary>
    private HorizontalCoordinateSystem GetManualCoordinateSystemFromInput(SurveyDisplaySettings result)
    {
        if (result == null)
        {
            return null;
        }

        if (result.IsMagneticNorthEnabled())
        {
            var measurementSystem = result.ManuallySelectedMeasurementSystem;

            if (measurementSystem != null)
            {
                return i_CoordinateSystemService.GetDefaultHorizontalSystemFor(result.ManuallySelectedMeasurementSystem.Value);
            }

            return null;
        }

        return result.GetSelectedCoordinateSystem();
    }

    /// <summary>
    /// A new dictionary is built on every call, so each configured step owns its own state texts.
    /// </summary>
    private IDictionary<ImportPreprocessState, string> CreateStateTexts()
    {
        var texts = new Dictionary<ImportPreprocessState, string>
        {
            { ImportPreprocessState.Settings, StringResources.ImportTerrain },
            { ImportPreprocessState.Busy, ImportExportResources.BusyImportPreprocessBoxStatusText },
            { ImportPreprocessState.Finished, StringResources.ReadyToInsert },
        };
        return texts;
    }

    /// <summary>
    /// Appends a suffix to the item's path that depends on whether the item is elevation data,
    /// joins it under the project storage file name and trims the end. If the item's path is
    /// absolute, Path.Combine returns it and ignores the folder.
    /// </summary>
    private string GetTargetPath(ImportItem item)
    {
        var folder = i_ProjectStorageState.GetFileName();
        string path;

        if (item.IsElevationData())
        {
            var fileName = item.GetFilePath() + StringResolver.ResolveString(-1973050379);
            path = ProductSettings.TrimTrailing(Path.Combine(folder, fileName));
        }
        else
        {
            var fileName = item.GetFilePath() + StringResolver.ResolveString(-1973050489);
            path = ProductSettings.TrimTrailing(Path.Combine(folder, fileName));
        }

        return path;
    }

    /// <summary>
    /// The dialog is seeded from the current settings, and a new SurveyDisplaySettings object is
    /// returned rather than changing the one passed in. The list of available systems is carried
    /// over from the current settings, not from the dialog result.
    /// </summary>
    private async Task<IFlagProvider> ShowCoordinateSystemDialog(ImportItem item, IFlagProvider settings)
    {
        var current = (SurveyDisplaySettings)settings;

        var coordinateSettings = new CoordinateSettings(
            current.GetSelectedCoordinateSystem(),
            current.SortedAvailableCoordinateSystems.ToList(),
            current.IsMagneticNorthEnabled(),
            current.ManuallySelectedMeasurementSystem);

        var result = await i_RemoteGateway.ConfigureImportCoordinateSettingsForm(coordinateSettings);

        var updated = new SurveyDisplaySettings();
        updated.SetSelectedCoordinateSystem(result.GetSelectedCoordinateSystem());
        updated.SortedAvailableCoordinateSystems = current.SortedAvailableCoordinateSystems;
        updated.SetMagneticNorthEnabled(result.IsMagneticNorthEnabled());
        updated.ManuallySelectedMeasurementSystem = result.ManuallySelectedMeasurementSystem;
        updated.SetTrueNorthEnabled(result.IsTrueNorthEnabled());
        return updated;
    }

    #endregion
}
