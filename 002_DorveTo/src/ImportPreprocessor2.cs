/*
 * Turns a group of point-cloud files into survey outputs in two stages, both run through the step
 * controller. ProcessGroups reads each file into a zone, scaling its progress to that file's
 * share, then resolves the zones into surveys and calls Import for each one on completion. Import
 * reserves up to four output file names, builds default settings, and registers callbacks with the
 * controller to validate, finish, preview paths and save settings. Validate picks a coordinate
 * system and runs one validation pass per enabled output, recording timing metrics, while
 * SaveSettingsAsync sends the settings through the remote gateway and rebuilds them from the
 * reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.ImportPreprocess;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Domain.PointCloud;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Validation;

using Resources = DorveTo.Core.Resources.L10N;

internal sealed class ImportPreprocessor2 : IGroupProcessor
{
    /// <summary>
    /// Suffixes appended to a survey label to build output file names, resolved once for the type;
    /// the main suffix is shared by the three prefixed outputs.
    /// </summary>
    private static readonly string OutputFileSuffix = StringResolver.ResolveString(-1973050379);
    private static readonly string AuxiliaryOutputFileSuffix = StringResolver.ResolveString(-1973050489);

    /// <summary>
    /// Collaborators are stored once and shared by every import started from this instance.
    /// </summary>
    private readonly ICoordinateSystemService coordinateSystemService;
    private readonly IFileCleaner fileCleaner;
    private readonly IRemoteGateway remoteGateway;
    private readonly IStepController stepController;
    private readonly IMeasurementValidator measurementValidator;
    private readonly IProjectStorageState projectStorageState;
    private readonly ICoordinateSystemFactory2 coordinateSystemFactory;

    public ImportPreprocessor2(
        ICoordinateSystemService coordinateSystemService,
        IFileCleaner fileCleaner,
        IRemoteGateway remoteGateway,
        IStepController stepController,
        IMeasurementValidator measurementValidator,
        IProjectStorageState projectStorageState,
        ICoordinateSystemFactory2 coordinateSystemFactory)
    {
        this.coordinateSystemService = coordinateSystemService;
        this.fileCleaner = fileCleaner;
        this.remoteGateway = remoteGateway;
        this.stepController = stepController;
        this.measurementValidator = measurementValidator;
        this.projectStorageState = projectStorageState;
        this.coordinateSystemFactory = coordinateSystemFactory;
    }

    /// <summary>
    /// Runs in two steps: the first delegate reads and resolves the files, and the second imports
    /// the resulting surveys once the controller finishes.
    /// </summary>
    void IGroupProcessor.ProcessGroups(IReadOnlyList<string> filePaths, Func<IReadOnlyCollection<string>, Task> onImportDone)
    {
        // Shared by both delegates. It stays null when reading is cancelled, and the completion
        // delegate then imports nothing.
        IReadOnlyList<PointCloudSurvey> analyzes = null;
        IDictionary<ImportPreprocessState, string> stateProgressViewCaptions =
            new Dictionary<ImportPreprocessState, string>()
            {
                {
                    ImportPreprocessState.Busy,
                    Resources.Biz.ImportExportResources.AnalyzePointCloudProgressViewCaption
                }
            };

        stepController.Configure(
            progress =>
            {
                try
                {
                    var zones = new List<SurveyZone>();
                    // With no files the loop is skipped and ResolveInputs receives an empty zone
                    // list, which also avoids dividing by zero.
                    if (filePaths.Count > 0)
                    {
                        // Each file owns an equal slice of overall progress; with 4 files the step
                        // is 0.25.
                        double progressStep = 1d / filePaths.Count;
                        for (int index = 0; index < filePaths.Count; index++)
                        {
                            double baseProgress = index * progressStep;
                            SurveyZone zone = measurementValidator.CreateInput(
                                filePaths[index],
                                fileProgress =>
                                {
                                    // Maps the file's own progress into its slice: index 2 at 0.5
                                    // gives 0.5 + 0.5 * 0.25 = 0.625. A true return from the
                                    // controller's callback is treated as a cancel request.
                                    if (progress(baseProgress + fileProgress * progressStep))
                                    {
                                        // Thrown inside the per-file callback to unwind out of
                                        // CreateInput; it is swallowed below, so a cancel leaves
                                        // analyzes null instead of failing.
                                        throw new OperationCanceledException(StringResolver.ResolveString(-1973153269));
                                    }
                                });
                            zones.Add(zone);
                        }
                    }
                    analyzes = measurementValidator.ResolveInputs(zones);
                }
                catch (OperationCanceledException)
                {
                }
                // The work step yields null whether it completes or is cancelled; the outcome
                // reaches the next step only through analyzes.
                return null;
            },
            () =>
            {
                if (analyzes != null)
                {
                    foreach (PointCloudSurvey analyze in analyzes)
                    {
                        // Each survey gets its own controller configuration and its own set of
                        // reserved output names.
                        Import(analyze, onImportDone);
                    }
                }
                return Task.CompletedTask;
            },
            true,
            stateProgressViewCaptions,
            filePaths,
            _ => filePaths.ToList());
    }

    /// <summary>
    /// Prepares one survey's import. It reserves output paths and builds initial settings, then
    /// wires up the callbacks; the names are reserved before any user choice and are released only
    /// for the outputs that end up selected.
    /// </summary>
    private void Import(PointCloudSurvey analyze, Func<IReadOnlyCollection<string>, Task> onImportDone)
    {
        IDictionary<ImportPreprocessState, string> stateProgressViewCaptions = CreateStateProgressViewCaptions();
        string outputFolder = projectStorageState.GetFileName();
        string baseFileName = analyze.GetLabel() + OutputFileSuffix;
        // Three prefixed variants of the same base name are reserved so they cannot collide with
        // existing files or with each other.
        string firstOutputPath = fileCleaner.AllocateFileName(
            Path.Combine(outputFolder, StringResolver.ResolveString(-1973152781) + baseFileName));
        string secondOutputPath = fileCleaner.AllocateFileName(
            Path.Combine(outputFolder, StringResolver.ResolveString(-1973152889) + baseFileName));
        string thirdOutputPath = fileCleaner.AllocateFileName(
            Path.Combine(outputFolder, StringResolver.ResolveString(-1973152886) + baseFileName));
        // The auxiliary output has its own suffix and no prefix.
        string auxiliaryFileName = analyze.GetLabel() + AuxiliaryOutputFileSuffix;
        string auxiliaryOutputPath = fileCleaner.AllocateFileName(Path.Combine(outputFolder, auxiliaryFileName));

        var settings = new SurveySettings();
        // Refraction and the auxiliary (magnetic) output start enabled only for trimmed surveys.
        settings.SetRefractionEnabled(analyze.IsTrimmed());
        settings.SetMagneticEnabled(analyze.IsTrimmed());
        // Of the three main outputs, only the second (ShowGrid) is selected by default.
        settings.SetTiltCorrected(false);
        settings.SetShowGrid(true);
        settings.SetShowLabels(false);
        settings.SetHorizontalSystem(null);
        settings.SortedAvailableCoordinateSystems = coordinateSystemService.GetAllHorizontalSystems().ToList();
        // Starts clean so that defaults alone do not mark the settings as changed.
        settings.SetDirty(false);
        settings.SetAutoSelect(false);
        // Snap-to-grid starts on when the survey's system equals the default horizontal system
        // under ==, and Validate then uses that default.
        settings.SetSnapToGrid(analyze.GetCoordinateSystem() == coordinateSystemService.GetDefaultHorizontalSystem());
        settings.ManuallySelectedMeasurementSystem = null;
        settings.SetExcludedCodes(new HashSet<byte>());

        stepController.ConfigureWithContext(
            (flags, progress) => Validate(
                analyze,
                firstOutputPath,
                secondOutputPath,
                thirdOutputPath,
                auxiliaryOutputPath,
                flags,
                progress),
            flags =>
            {
                // The completion delegate gets the final settings back as the flag provider. The
                // cast assumes the controller passes along a SurveySettings instance.
                var result = (SurveySettings)flags;
                var outputPaths = new List<string>();
                if (result.GetTiltCorrected())
                {
                    outputPaths.Add(firstOutputPath);
                    // Releasing hands the reserved name back to the file cleaner once the output
                    // is kept; unselected outputs keep their reservation.
                    fileCleaner.ReleaseFileName(firstOutputPath);
                }
                if (result.GetShowGrid())
                {
                    outputPaths.Add(secondOutputPath);
                    fileCleaner.ReleaseFileName(secondOutputPath);
                }
                if (result.GetShowLabels())
                {
                    outputPaths.Add(thirdOutputPath);
                    fileCleaner.ReleaseFileName(thirdOutputPath);
                }
                if (result.GetMagneticEnabled())
                {
                    outputPaths.Add(auxiliaryOutputPath);
                    fileCleaner.ReleaseFileName(auxiliaryOutputPath);
                }
                // The order of the reported paths is fixed as first, second, third, auxiliary,
                // matching the checks above.
                return onImportDone(outputPaths);
            },
            false,
            stateProgressViewCaptions,
            analyze.GetTags(),
            flags =>
            {
                // Same selection as the completion delegate but with no releases, so it can be
                // called to list the expected outputs without side effects.
                var result = (SurveySettings)flags;
                var outputPaths = new List<string>();
                if (result.GetTiltCorrected())
                {
                    outputPaths.Add(firstOutputPath);
                }
                if (result.GetShowGrid())
                {
                    outputPaths.Add(secondOutputPath);
                }
                if (result.GetShowLabels())
                {
                    outputPaths.Add(thirdOutputPath);
                }
                if (result.GetMagneticEnabled())
                {
                    outputPaths.Add(auxiliaryOutputPath);
                }
                return outputPaths;
            },
            settings,
            flags => SaveSettingsAsync(analyze, flags),
            Resources.Common.StringResources.Settings);
    }

    /// <summary>
    /// A fresh caption map per import, covering the settings, busy and finished states, where the
    /// read step above has only a busy caption.
    /// </summary>
    private IDictionary<ImportPreprocessState, string> CreateStateProgressViewCaptions()
    {
        return new Dictionary<ImportPreprocessState, string>
               {
                   {
                       ImportPreprocessState.Settings,
                       Resources.Common.StringResources.ImportPointCloud
                   },
                   {
                       ImportPreprocessState.Busy,
                       Resources.Biz.ImportExportResources
                          .BusyImportPreprocessBoxStatusText
                   },
                   {
                       ImportPreprocessState.Finished,
                       Resources.Common.StringResources.ReadyToInsert
                   }
               };
    }

    /// <summary>
    /// Returns the first failing validation message or null when every pass succeeds. It throws
    /// ArgumentException when no coordinate system can be chosen.
    /// </summary>
    private ValidationMessage Validate(
        PointCloudSurvey analyze,
        string firstOutputPath,
        string secondOutputPath,
        string thirdOutputPath,
        string auxiliaryOutputPath,
        IFlagProvider flags,
        Func<double, bool> progress)
    {
        var settings = (SurveySettings)flags;
        HorizontalCoordinateSystem coordinateSystem = null;
        // Precedence is snap-to-grid, then an explicit horizontal system looked up by Epsg, then
        // the default for a manually chosen measurement system.
        if (settings.GetSnapToGrid())
        {
            coordinateSystem = coordinateSystemService.GetDefaultHorizontalSystem();
        }
        else if (settings.GetHorizontalSystem() != null)
        {
            coordinateSystem = coordinateSystemService.LookupHorizontalSystem(settings.GetHorizontalSystem().Epsg);
        }
        else if (settings.ManuallySelectedMeasurementSystem.HasValue)
        {
            coordinateSystem = coordinateSystemService.GetDefaultHorizontalSystemFor(settings.ManuallySelectedMeasurementSystem.Value);
        }
        if (coordinateSystem == null)
        {
            throw new ArgumentException(StringResolver.ResolveString(-1973152867));
        }

        // Average of the survey's coordinate values scaled by 1.1; an average of 2.0 gives 2.2.
        // LINQ Average throws on an empty sequence.
        double averageSpacing = analyze.GetCoordinates().Average() * 1.1;

        // Meter is the fallback unit when the system has no measurement system and is not
        // geographic.
        LengthUnit lengthUnit = LengthUnit.Meter;
        MeasurementSystem? measurementSystem = coordinateSystem.MeasurementSystem;
        UnitSet? unitSet = measurementSystem.HasValue
            ? MeasurementSystemFacade.GetDefaultUnitSet(measurementSystem.Value)
            : (UnitSet?)null;
        if (unitSet.HasValue)
        {
            lengthUnit = unitSet.Value.LengthUnit;
        }
        else if (coordinateSystem.Type == HorizontalCoordinateSystemType.Geographic)
        {
            lengthUnit = LengthUnit.Degree;
        }
        // The converted value feeds only the spacing report entry; validation itself still
        // receives the unconverted averageSpacing.
        double spacingInMeters = MeasurementSystemHelper.ConvertTo(lengthUnit, LengthUnit.Meter, averageSpacing);

        var spacingEntry = new MetricEntry<double> { Name = StringResolver.ResolveString(-1973152933) };
        spacingEntry.SetValue(spacingInMeters);
        var anyOutputEntry = new MetricEntry<bool> { Name = StringResolver.ResolveString(-1973152910) };
        anyOutputEntry.SetValue(settings.GetTiltCorrected() || settings.GetShowGrid() || settings.GetShowLabels());
        var auxiliaryEntry = new MetricEntry<bool> { Name = StringResolver.ResolveString(-1973153006) };
        auxiliaryEntry.SetValue(settings.GetMagneticEnabled());
        var sourceEntry = new MetricEntry<string> { Name = StringResolver.ResolveString(-1973152970) };
        sourceEntry.SetValue(analyze.GetSourceId());
        // One entry array is shared by every timed call in this validation run.
        IReportEntry[] reportEntries = { spacingEntry, anyOutputEntry, auxiliaryEntry, sourceEntry };

        var outputFlags = new List<bool> { settings.GetTiltCorrected(), settings.GetShowGrid(), settings.GetShowLabels() };
        int stepCount;
        // With no main output selected, stepCount is 1 so the division below stays valid for an
        // auxiliary-only pass.
        if (!outputFlags.Any(flag => flag))
        {
            stepCount = 1;
        }
        else
        {
            stepCount = outputFlags.Count(flag => flag);
        }
        int counter = 0;

        // Places each pass in its own slice. With 2 passes, counter 1 and value 0.5 this gives
        // 0.25 + 0.5 = 0.75. counter is read when invoked, so it tracks the current pass.
        Func<double, bool> stepProgress = value => progress(value / stepCount + (double)counter / stepCount);

        Func<string, string, bool, ISet<byte>, ValidationMessage> runValidation = (outputPath, auxiliaryPath, isSecondary, excludedCodes) =>
        {
            if (excludedCodes == null)
            {
                // Passes with no explicit exclusions use the fixed set {7, 18}; only the third
                // output uses the user's excluded codes.
                excludedCodes = new HashSet<byte> { 7, 18 };
            }
            var serviceCall = new TimedServiceCall(
                StringResolver.ResolveString(-1973153231),
                string.Empty,
                ApplicationInfo.Application,
                true,
                reportEntries);
            ValidationMessage validationMessage = measurementValidator.Validate(
                analyze,
                outputPath,
                auxiliaryPath,
                coordinateSystem,
                averageSpacing,
                excludedCodes,
                isSecondary,
                stepProgress);
            if (validationMessage == null)
            {
                try
                {
                    // An auxiliary-only pass has an empty output path, so the auxiliary file is
                    // opened instead.
                    string createdPath = string.IsNullOrEmpty(outputPath) ? auxiliaryPath : outputPath;
                    // Width and height of the created output are recorded on the timed call before
                    // it is disposed. Failures here are only logged and do not change the
                    // validation result.
                    using (IPropertyBag propertyBag = coordinateSystemFactory.CreateHorizontalSystem(createdPath, null))
                    {
                        int width = propertyBag.GetWidth();
                        int height = propertyBag.GetHeight();
                        serviceCall.AddProperty<int>(StringResolver.ResolveString(-1973152809), width);
                        serviceCall.AddProperty<int>(StringResolver.ResolveString(-1973152795), height);
                        serviceCall.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionReporter.LogError(ex, false);
                }
            }
            // Incremented whether or not the pass failed, so the next pass starts in the next
            // progress slice.
            counter++;
            return validationMessage;
        };

        // The auxiliary file is written together with the first enabled main output only; after
        // any main pass it is cleared so it is not produced twice.
        bool includeAuxiliary = settings.GetMagneticEnabled();
        if (settings.GetTiltCorrected())
        {
            ValidationMessage validationMessage = runValidation(firstOutputPath, includeAuxiliary ? auxiliaryOutputPath : string.Empty, false, null);
            includeAuxiliary = false;
            if (validationMessage != null)
            {
                return validationMessage;
            }
        }
        if (settings.GetShowGrid())
        {
            // Only the second output is validated with isSecondary set to true.
            ValidationMessage validationMessage = runValidation(secondOutputPath, includeAuxiliary ? auxiliaryOutputPath : string.Empty, true, null);
            includeAuxiliary = false;
            if (validationMessage != null)
            {
                return validationMessage;
            }
        }
        if (settings.GetShowLabels())
        {
            ValidationMessage validationMessage = runValidation(thirdOutputPath, includeAuxiliary ? auxiliaryOutputPath : string.Empty, false, settings.GetExcludedCodes());
            includeAuxiliary = false;
            if (validationMessage != null)
            {
                return validationMessage;
            }
        }
        // Reached with includeAuxiliary still true only when no main output ran, giving a
        // standalone auxiliary pass.
        if (includeAuxiliary)
        {
            ValidationMessage validationMessage = runValidation(string.Empty, auxiliaryOutputPath, false, null);
            if (validationMessage != null)
            {
                return validationMessage;
            }
        }

        return null;
    }

    /// <summary>
    /// Sends the current settings to the remote gateway and builds a new SurveySettings from the
    /// reply, which the controller receives as the updated flags.
    /// </summary>
    private async Task<IFlagProvider> SaveSettingsAsync(PointCloudSurvey analyze, IFlagProvider flags)
    {
        var settings = (SurveySettings)flags;
        IReadOnlyDictionary<byte, long> countsByClass = analyze.GetCountsByClass();
        // Classes with a zero point count are left out, and each kept class is named from its
        // code.
        List<PointCloudClass> classes = countsByClass
            .Where(pair => pair.Value != 0L)
            .Select(pair =>
            {
                var pointCloudClass = new PointCloudClass();
                pointCloudClass.SetCode(pair.Key);
                pointCloudClass.SetName(PointCloudClassificationHelper.GetPointCloudClassificationName(pair.Key));
                pointCloudClass.PointsCount = pair.Value;
                return pointCloudClass;
            })
            .ToList();

        ISet<byte> excludedCodes = settings.GetExcludedCodes();
        // Null excluded codes are sent as an empty list, not null.
        List<int> excludedCodeList = excludedCodes?.Select(code => (int)code).ToList();
        if (excludedCodeList == null)
        {
            excludedCodeList = new List<int>();
        }

        var options = new CoordinateSystemOptions(
            settings.GetRefractionEnabled(),
            settings.GetMagneticEnabled(),
            settings.GetTiltCorrected(),
            settings.GetShowGrid(),
            settings.GetShowLabels(),
            settings.GetHorizontalSystem(),
            settings.SortedAvailableCoordinateSystems.ToList(),
            classes,
            settings.GetAutoSelect(),
            settings.ManuallySelectedMeasurementSystem,
            settings.GetSnapToGrid(),
            excludedCodeList);

        // The four output flags, the horizontal system, auto-select and the manual measurement
        // system come from the returned settings, so the remote side decides them.
        ProjectSettings savedSettings = await remoteGateway.SaveAsync(options);

        // The returned source bytes replace the excluded codes, and duplicates collapse in the
        // set.
        HashSet<byte> sourceCodes = savedSettings.GetSourceBytes().ToHashSet();
        var result = new SurveySettings();
        result.SetRefractionEnabled(settings.GetRefractionEnabled());
        result.SetTiltCorrected(savedSettings.GetShowLabels());
        result.SetShowGrid(savedSettings.GetShowNorthArrow());
        result.SetShowLabels(savedSettings.GetShowScale());
        result.SetMagneticEnabled(savedSettings.GetShowGrid());
        result.SetHorizontalSystem(savedSettings.GetCoordinateSystem());
        // Refraction, the available systems list and snap-to-grid are carried over from the input
        // settings unchanged.
        result.SortedAvailableCoordinateSystems = settings.SortedAvailableCoordinateSystems;
        result.SetCountsByCode(countsByClass);
        result.SetExcludedCodes(sourceCodes);
        result.SetAutoSelect(savedSettings.IsAutoDetectEnabled());
        result.ManuallySelectedMeasurementSystem = savedSettings.ManuallySelectedMeasurementSystem;
        result.SetSnapToGrid(settings.GetSnapToGrid());
        // A legacy-format reply marks the result as dirty.
        result.SetDirty(savedSettings.IsLegacyFormat());
        return result;
    }
}
