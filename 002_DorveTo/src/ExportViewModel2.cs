using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Export;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Csv;
using DorveTo.Core.Resources.L10N.Biz;
using DorveTo.Core.Resources.L10N.Common;

internal sealed partial class ExportViewModel2 : IExportService4, IStatusStreams
{
    private readonly ITextService textService;
    private readonly ILogoPathSource logoPathSource;
    private readonly IUnitSettings2 unitSettings;
    private readonly IItemReceiver itemReceiver;
    private readonly IFlightController flightController;
    private readonly DialogService dialogService;
    private readonly IViewportService viewportService;
    private readonly IAccountProfile accountProfile;
    private readonly IInputModeGuard inputModeGuard;
    private readonly IExecutionGate executionGate;
    private readonly IListSelection listSelection;
    private readonly IMaterialPalette materialPalette;
    private readonly IFileDialogService fileDialogService;
    private readonly IReportBuilder reportBuilder;
    private readonly INumberFormatter numberFormatter;
    private readonly IProgressDialogService progressDialogService;
    private readonly IProjectStorageState projectStorageState;
    private readonly ICollectionQuery collectionQuery;
    private readonly IItemCollection3 itemCollection;
    private readonly FileTask fileTask;
    private readonly IStepRunner stepRunner;
    private readonly IBrowserInfo browserInfo;
    private readonly IItemVisibility itemVisibility;
    private readonly IPagedSource pagedSource;
    private readonly IHorizontalSystemProvider horizontalSystemProvider;
    private readonly IEventStreamProvider eventStreamProvider;
    private readonly IToastPresenter toastPresenter;
    private readonly IObservable<bool> isEnabledChanges;
    private readonly IObservable<bool> isBusyChanges;
    private readonly ISubject<bool> isEnabledSubject = new Subject<bool>();
    private readonly ISubject<bool> isBusySubject = new Subject<bool>();

    public ExportViewModel2(ITextService textService, ILogoPathSource logoPathSource, IUnitSettings2 unitSettings,
        IItemReceiver itemReceiver, IFlightController flightController, DialogService dialogService,
        IViewportService viewportService, IAccountProfile accountProfile, IInputModeGuard inputModeGuard,
        IExecutionGate executionGate, IListSelection listSelection, IMaterialPalette materialPalette,
        IFileDialogService fileDialogService, IObservableList observableList, IReportBuilder reportBuilder,
        INumberFormatter numberFormatter, IProgressDialogService progressDialogService,
        IProjectStorageState projectStorageState, ICollectionQuery collectionQuery, IItemCollection3 itemCollection,
        FileTask fileTask, IStepRunner stepRunner, IBrowserInfo browserInfo, IItemVisibility itemVisibility,
        IPagedSource pagedSource, IHorizontalSystemProvider horizontalSystemProvider,
        IEventStreamProvider eventStreamProvider, IToastPresenter toastPresenter)
    {
        this.textService = textService;
        this.logoPathSource = logoPathSource;
        this.unitSettings = unitSettings;
        this.itemReceiver = itemReceiver;
        this.flightController = flightController;
        this.dialogService = dialogService;
        this.viewportService = viewportService;
        this.accountProfile = accountProfile;
        this.inputModeGuard = inputModeGuard;
        this.executionGate = executionGate;
        this.listSelection = listSelection;
        this.materialPalette = materialPalette;
        this.fileDialogService = fileDialogService;
        this.reportBuilder = reportBuilder;
        this.numberFormatter = numberFormatter;
        this.progressDialogService = progressDialogService;
        this.projectStorageState = projectStorageState;
        this.collectionQuery = collectionQuery;
        this.itemCollection = itemCollection;
        this.fileTask = fileTask;
        this.stepRunner = stepRunner;
        this.browserInfo = browserInfo;
        this.itemVisibility = itemVisibility;
        this.pagedSource = pagedSource;
        this.horizontalSystemProvider = horizontalSystemProvider;
        this.eventStreamProvider = eventStreamProvider;
        this.toastPresenter = toastPresenter;
        // Repeated equal values are dropped, so subscribers see only real changes of state.
        this.isEnabledChanges = this.isEnabledSubject.DistinctUntilChanged();
        this.isBusyChanges = this.isBusySubject.DistinctUntilChanged();

        // Only changes that touch groups, handles or property descriptors affect whether export is
        // possible, so other list changes are ignored.
        observableList.ObserveChanges()
            .Where(items => items.Any(p => p is IGroupItem || p is IItemHandle || p is IPropertyDescriptor))
            .Subscribe(x => { this.UpdateAvailability(); });
    }

    IObservable<bool> IStatusStreams.IsEnabledChanges()
    {
        return this.isEnabledChanges;
    }

    IObservable<bool> IStatusStreams.IsBusyChanges()
    {
        return this.isBusyChanges;
    }

    Task IExportService4.ExportStockpile(StockpileExportFormat format)
    {
        return this.ExportStockpileAsync(format);
    }

    Task IExportService4.ExportCutFillMap(CutFillMapExportFormat format)
    {
        return this.ExportCutFillMapAsync(format);
    }

    Task IExportService4.ExportWithFlags(bool firstFlag, bool secondFlag, bool thirdFlag)
    {
        return this.ExportWithFlagsAsync(firstFlag, secondFlag, thirdFlag);
    }

    private bool NeedsProcessing(HighlightFeature feature)
    {
        var record = GridFilterFactory.FindRecord(feature, this.eventStreamProvider.GetIndex());
        return record == null || record.IsDirty;
    }

    private async Task ProcessItemsAsync(IReadOnlyList<HighlightFeature> features)
    {
        // Only items with no stored record, or a record marked dirty, are recalculated. If every
        // record is current, no progress dialog is shown.
        var pending = features.Where(this.NeedsProcessing).ToList();
        // When nothing is pending, the method returns before the dialog opens, so a warm export
        // never shows a progress window.
        if (!pending.Any())
        {
            return;
        }

        // The dialog is disposed when the using block ends, so it closes after the last step even
        // if a step throws.
        using (var progress = await this.progressDialogService.LoadAdditionalContent(
                   VolumeOperationsResources.VolumeCalculationProgressViewCaption,
                   StringResources.CancelingDots))
        {
            // Each pending item gets an equal share of the progress bar, so item i reports from
            // i/n up to (i+1)/n. With 4 pending items the step is 0.25, and the third item reports
            // from 0.5 up to 0.75.
            var step = 1d / pending.Count;
            for (var i = 0; i < pending.Count; i++)
            {
                var offset = step * i;
                // The step runner reports progress as a fraction of its own item. That fraction is
                // scaled into this item's slice of the overall bar.
                await this.stepRunner.RunAsync(pending[i], p => progress.OnStartAsync()(offset + step * p));
            }
        }
    }

    private async Task ExportVolumesCsvAsync(List<IScopedItem> items, IProgressReporter progress, string filePath)
    {
        // A rejected path is turned into a cancellation, so callers treat it like the user backing
        // out rather than as an error.
        if (!await this.textService.IsValid(filePath))
        {
            throw new OperationCanceledException();
        }

        var csv = new CsvBuilder(new List<string>
        {
            StringResolver.ResolveString(-1973195149),
            StringResolver.ResolveString(-1973050892),
            StringResolver.ResolveString(-1973051003),
            StringResolver.ResolveString(-1973051023),
            StringResolver.ResolveString(-1973051133),
            StringResolver.ResolveString(-1973051027),
            StringResolver.ResolveString(-1973050986),
            StringResolver.ResolveString(-1973050682),
            StringResolver.ResolveString(-1973050652),
            StringResolver.ResolveString(-1973050636),
            StringResolver.ResolveString(-1973050632),
            StringResolver.ResolveString(-1973050740),
            StringResolver.ResolveString(-1973050721),
            StringResolver.ResolveString(-1973050719),
            StringResolver.ResolveString(-1973303981),
        }, this.numberFormatter.GetDefaultFormat());
        // Records must be current before rows are built, because the row factory throws on a
        // missing or dirty record.
        await this.ProcessItemsAsync(items);
        for (var i = 0; i < items.Count; i++)
        {
            var item = items[i];
            var material = this.materialPalette.GetMaterial(item.GetOptionalIndex());
            var density = StringResolver.ResolveString(-1973150215);
            if (material.EnableDensity)
            {
                density = this.numberFormatter.Format(this.unitSettings.DensityToDisplay(material.Density));
            }

            var row = this.CreateCutFillRow(item);
            var order = row.GetOrder().HasValue
                ? row.GetOrder().Value.ToString()
                : StringResolver.ResolveString(-1973150215);
            var minZ = row.GetMinZ().HasValue
                ? this.numberFormatter.Format(row.GetMinZ().Value)
                : StringResolver.ResolveString(-1973150215);
            var maxZ = row.GetMaxZ().HasValue
                ? this.numberFormatter.Format(row.GetMaxZ().Value)
                : StringResolver.ResolveString(-1973150215);
            // The sign is flipped so this column reads the opposite way to the cut/fill
            // difference.
            var volume = -row.GetDifference();
            var mass = StringResolver.ResolveString(-1973150215);
            var cost = StringResolver.ResolveString(-1973150215);
            if (material.EnableDensity)
            {
                // This mass uses the stored density and the difference in the record's own units,
                // before display conversion. The price below is applied to this value.
                var rawMass = material.Density * -row.GetRawDifference();
                // The mass column is the converted density times the already converted volume.
                mass = this.numberFormatter.Format(this.unitSettings.DensityToDisplay(material.Density) * volume);
                if (material.EnablePrice)
                {
                    cost = this.numberFormatter.Format(material.Price * rawMass);
                }
            }

            csv.AddCsvLine(new List<string>
            {
                row.GetLabel(),
                row.GetName(),
                order,
                this.numberFormatter.Format(row.GetArea()),
                this.numberFormatter.Format(row.GetPerimeter()),
                row.GetUnits(),
                row.GetSelectionName(),
                this.numberFormatter.Format(volume),
                row.GetReferenceName(),
                minZ,
                maxZ,
                material.Name,
                density,
                mass,
                cost
            });
            // Progress is reported after each row as i/n, so the last report is (n-1)/n. For 4
            // items the reports are 0, 0.25, 0.5 and 0.75.
            await progress.OnStartAsync()(i / (double)items.Count);
        }

        // The path is checked again after the slow loop because the target may have changed while
        // rows were built. A failed check cancels the export without writing.
        if (!await this.textService.IsValid(filePath))
        {
            throw new OperationCanceledException();
        }

        // The file is written only here, so a cancel or a throw earlier leaves no partial CSV.
        csv.Save(filePath);
    }

    private async Task ExportCutFillCsvAsync(List<ICompositeItem> items, IProgressReporter progress, string filePath)
    {
        if (!await this.textService.IsValid(filePath))
        {
            throw new OperationCanceledException();
        }

        var csv = new CsvBuilder(new List<string>
        {
            StringResolver.ResolveString(-1973195149),
            StringResolver.ResolveString(-1973050892),
            StringResolver.ResolveString(-1973051003),
            StringResolver.ResolveString(-1973051023),
            StringResolver.ResolveString(-1973051133),
            StringResolver.ResolveString(-1973051027),
            StringResolver.ResolveString(-1973050986),
            StringResolver.ResolveString(-1973050682),
            StringResolver.ResolveString(-1973050677),
            StringResolver.ResolveString(-1973050671),
            StringResolver.ResolveString(-1973050652),
            StringResolver.ResolveString(-1973050636),
            StringResolver.ResolveString(-1973050632),
        }, this.numberFormatter.GetDefaultFormat());
        // Stale records are recalculated first so that every row below can be built.
        await this.ProcessItemsAsync(items);
        for (var i = 0; i < items.Count; i++)
        {
            var feature = items[i];
            var row = this.CreateCutFillRow(feature);
            var order = row.GetOrder().HasValue
                ? row.GetOrder().Value.ToString()
                : StringResolver.ResolveString(-1973150215);
            var minZ = row.GetMinZ().HasValue
                ? this.numberFormatter.Format(row.GetMinZ().Value)
                : StringResolver.ResolveString(-1973150215);
            var maxZ = row.GetMaxZ().HasValue
                ? this.numberFormatter.Format(row.GetMaxZ().Value)
                : StringResolver.ResolveString(-1973150215);

            csv.AddCsvLine(new List<string>
            {
                row.GetLabel(),
                row.GetName(),
                order,
                this.numberFormatter.Format(row.GetArea()),
                this.numberFormatter.Format(row.GetPerimeter()),
                row.GetUnits(),
                row.GetSelectionName(),
                this.numberFormatter.Format(row.GetDifference()),
                this.numberFormatter.Format(row.GetLowerLevel()),
                this.numberFormatter.Format(row.GetUpperLevel()),
                row.GetReferenceName(),
                minZ,
                maxZ
            });
            // Progress is reported after each row, as a fraction of all items.
            await progress.OnStartAsync()(i / (double)items.Count);
        }

        if (!await this.textService.IsValid(filePath))
        {
            throw new OperationCanceledException();
        }

        csv.Save(filePath);
    }

    private async Task ExportVolumeReportAsync(List<IScopedItem> items, IProgressReporter progress, string filePath)
    {
        // A missing coordinate system is passed on as an empty projection string instead of null.
        var prjWkt = this.horizontalSystemProvider
            .GetHorizontalSystem()?
            .Wkt;
        if (prjWkt == null)
        {
            prjWkt = string.Empty;
        }

        // The user's extension is replaced with a fixed suffix, so the output name always follows
        // this base name.
        var fileBasePath = Path.Combine(Path.GetDirectoryName(filePath),
            Path.GetFileNameWithoutExtension(filePath));
        var outputPath = fileBasePath + StringResolver.ResolveString(-1973150307);

        // The derived output path is checked, not the path the user chose.
        if (!await this.textService.IsValid(outputPath))
        {
            throw new OperationCanceledException();
        }

        // The recalculation runs only after the path check passes, so a rejected path costs no
        // processing.
        await this.ProcessItemsAsync(items);
        var writer = this.fileTask.CreateQuery(outputPath, ExportKind.Polygon, prjWkt);
        var units = this.GetUnitsLabel();
        for (var i = 0; i < items.Count; i++)
        {
            var item = items[i];
            var material = this.materialPalette.GetMaterial(item.GetOptionalIndex());
            var outline = item.GetOutline();
            var holes = new List<ReadOnlyPointList>();
            // Holes are traced from the surface mesh only when the item reports them. Otherwise an
            // empty list is written.
            if (item.HasSurface())
            {
                holes = MeshExtensions.TraceOutline(item.GetSurface())
                    .GetMembers()
                    .Select(x => GeometryExtensions5.ToPolygon(x))
                    .ToList();
            }

            var row = this.CreateCutFillRow(item);
            var volume = -row.GetDifference();
            double? density = null;
            double? rawMass = null;
            double? mass = null;
            double? cost = null;

            if (material.EnableDensity)
            {
                density = this.unitSettings.DensityToDisplay(material.Density);
                rawMass = material.Density * -row.GetRawDifference();
                mass = this.unitSettings.DensityToDisplay(material.Density) * volume;
                if (material.EnablePrice)
                {
                    cost = material.Price * rawMass;
                }
            }

            writer.WriteTextBlock(outline,
                holes,
                row.GetName(),
                row.GetOrder(),
                row.GetArea(),
                row.GetPerimeter(),
                row.GetSelectionName(),
                volume,
                row.GetReferenceName(),
                row.GetMinZ(),
                row.GetMaxZ(),
                material.Name,
                density,
                mass,
                cost,
                units);
            await progress.OnStartAsync()(i / (double)items.Count);
        }

        if (!await this.textService.IsValid(outputPath))
        {
            throw new OperationCanceledException();
        }

        // The writer is cleared only after the final path check. A cancel before this point skips
        // it.
        writer.Clear();
    }

    private async Task ExportCutFillReportAsync(IList<ICompositeItem> items, IProgressReporter progress, string filePath)
    {
        var prjWkt = this.horizontalSystemProvider
            .GetHorizontalSystem()?
            .Wkt;
        if (prjWkt == null)
        {
            prjWkt = string.Empty;
        }

        var fileBasePath = Path.Combine(Path.GetDirectoryName(filePath),
            Path.GetFileNameWithoutExtension(filePath));
        var outputPath = fileBasePath + StringResolver.ResolveString(-1973150322);

        if (!await this.textService.IsValid(outputPath))
        {
            throw new OperationCanceledException();
        }

        // Unlike the volume report, this method starts no recalculation, so every item needs a
        // current record or the row factory throws.
        var writer = this.fileTask.CreateQuery(outputPath, ExportKind.Text, prjWkt);
        var units = this.GetUnitsLabel();
        for (var i = 0; i < items.Count; i++)
        {
            var feature = items[i];
            var outline = feature.GetOutline();
            var holes = new List<ReadOnlyPointList>();
            if (feature.HasSurface())
            {
                holes = MeshExtensions.TraceOutline(feature.GetSurface())
                    .GetMembers()
                    .Select(x => GeometryExtensions5.ToPolygon(x))
                    .ToList();
            }

            var row = this.CreateCutFillRow(feature);
            writer.WriteText(outline,
                holes,
                row.GetName(),
                row.GetOrder(),
                row.GetArea(),
                row.GetPerimeter(),
                row.GetSelectionName(),
                row.GetDifference(),
                row.GetLowerLevel(),
                row.GetUpperLevel(),
                row.GetReferenceName(),
                row.GetMinZ(),
                row.GetMaxZ(),
                units);
            await progress.OnStartAsync()(i / (double)items.Count);
        }

        if (!await this.textService.IsValid(outputPath))
        {
            throw new OperationCanceledException();
        }

        writer.Clear();
    }

    /// <summary>
    /// Builds the length, area and volume abbreviations joined by one separator. Without a unit set
    /// it returns a single fixed string.
    /// </summary>
    private string GetUnitsLabel()
    {
        var unitSet = this.unitSettings.GetUnitSet();
        if (unitSet.HasValue)
        {
            return MeasurementSystemHelper.Abbreviation(unitSet.Value.LengthUnit)
                   + StringResolver.ResolveString(-1973305933)
                   + MeasurementSystemHelper.Abbreviation(unitSet.Value.AreaUnit)
                   + StringResolver.ResolveString(-1973305933)
                   + MeasurementSystemHelper.Abbreviation(unitSet.Value.VolumeUnit);
        }

        return StringResolver.ResolveString(-1973150215);
    }

    /// <summary>
    /// Returns null when the item has no record, or when neither side of the record matches the
    /// current index.
    /// </summary>
    private ShapeLabel CreateShapeLabel(IScopedItem item, string imagePath, double? imageEdge)
    {
        var surface = item.GetSurface();
        var label = LabelHelper.GetDisplayName(item);
        var selectionName = this.listSelection.GetNameAt(item.GetSelectionKey());
        var area = this.unitSettings.AreaToDisplay(GridFilterFactory.GetArea(item));
        var material = this.materialPalette.GetMaterial(item.GetOptionalIndex());
        var baseUnits = this.unitSettings.GetUnitSetOrDefault();
        var unitSet = this.unitSettings.GetUnitSet();
        var record = GridFilterFactory.FindRecord(item, this.eventStreamProvider.GetIndex());
        if (record == null)
        {
            return null;
        }

        double upper;
        double lower;
        string referenceName;
        // Which side counts as upper depends on whether the current index is the record's first or
        // second side. The reference name comes from the other side.
        if (record.GetFirstIndex() == this.eventStreamProvider.GetIndex())
        {
            upper = record.GetY();
            lower = record.GetX();
            referenceName = this.GetReferenceName(surface, record.GetSecondIndex());
        }
        else if (record.GetSecondIndex() == this.eventStreamProvider.GetIndex())
        {
            upper = record.GetX();
            lower = record.GetY();
            referenceName = this.GetReferenceName(surface, record.GetFirstIndex());
        }
        else
        {
            return null;
        }

        // The difference is kept in base units for the mass conversion and converted separately
        // for display.
        var difference = upper - lower;
        var convertedDifference = this.unitSettings.VolumeToDisplay(difference);
        double? density = null;
        double? mass = null;
        double? unitPrice = null;
        double? totalPrice = null;

        if (material.EnableDensity)
        {
            // Mass is computed in base units first and converted only if a unit set is chosen.
            // Without one, base values are shown as they are.
            var rawMass = MeasurementSystemHelper.ConvertToMass(baseUnits.VolumeUnit, baseUnits.DensityUnit,
                difference, material.Density, baseUnits.MassUnit);
            if (unitSet.HasValue)
            {
                mass = MeasurementSystemHelper.ConvertTo(baseUnits.MassUnit, unitSet.Value.MassUnit, rawMass);
                density = MeasurementSystemHelper.ConvertTo(baseUnits.DensityUnit, unitSet.Value.DensityUnit,
                    material.Density);
            }
            else
            {
                mass = rawMass;
                density = material.Density;
            }

            if (material.EnablePrice)
            {
                if (unitSet.HasValue)
                {
                    // The price is per base mass unit. Dividing by the size of one base unit in
                    // the chosen unit gives the price per chosen unit. If one base unit equals
                    // 1000 chosen units, a price of 50 becomes 0.05.
                    unitPrice = material.Price /
                                MeasurementSystemHelper.ConvertTo(baseUnits.MassUnit, unitSet.Value.MassUnit, 1d);
                }
                else
                {
                    unitPrice = material.Price;
                }

                // The total price uses the base-unit mass, so it matches the price per base unit.
                totalPrice = rawMass * material.Price;
            }
        }

        // The absolute value is used, so the width is never negative whatever order the record
        // stores.
        var width = this.unitSettings.LengthToDisplay(Math.Abs(record.GetWidth()));
        return new ShapeLabel(label, material.Name, density, mass, unitPrice, totalPrice, material.Color, area,
            selectionName, convertedDifference, width, referenceName, imagePath, imageEdge);
    }

    /// <summary>
    /// Throws InvalidOperationException if the record is missing or dirty, or if neither side
    /// matches the current index. Callers must process items first.
    /// </summary>
    private CutFillRow CreateCutFillRow(HighlightFeature feature)
    {
        var surface = feature.GetSurface();
        var label = LabelHelper.GetDisplayName(feature);
        var name = feature.GetName();
        var order = feature.GetOrder();
        var units = this.GetUnitsLabel();
        var selectionName = this.listSelection.GetNameAt(feature.GetSelectionKey());
        var area = this.unitSettings.AreaToDisplay(GridFilterFactory.GetArea(feature));
        var perimeter = this.unitSettings.LengthToDisplay(GeometryExtensions5.GetPerimeter(feature.GetOutline()));
        var zRange = this.GetZRange(surface);
        var minZ = zRange.Item1;
        var maxZ = zRange.Item2;
        var record = GridFilterFactory.FindRecord(feature, this.eventStreamProvider.GetIndex());
        if (record == null || record.IsDirty)
        {
            throw new InvalidOperationException(StringResolver.ResolveString(-1973150006));
        }

        double first;
        double second;
        string referenceName;
        // The current index's side becomes the lower level and the opposite side the upper level.
        // The upper level minus the lower level gives the difference.
        if (record.GetFirstIndex() == this.eventStreamProvider.GetIndex())
        {
            first = record.GetY();
            second = record.GetX();
            referenceName = this.GetReferenceName(surface, record.GetSecondIndex());
        }
        else if (record.GetSecondIndex() == this.eventStreamProvider.GetIndex())
        {
            first = record.GetX();
            second = record.GetY();
            referenceName = this.GetReferenceName(surface, record.GetFirstIndex());
        }
        else
        {
            throw new InvalidOperationException(StringResolver.ResolveString(-1973150006));
        }

        var upperLevel = this.unitSettings.VolumeToDisplay(second);
        var lowerLevel = this.unitSettings.VolumeToDisplay(first);
        // The difference is taken after unit conversion for display. rawDifference keeps the
        // unconverted value that mass and price need.
        var difference = upperLevel - lowerLevel;
        var rawDifference = second - first;
        return new CutFillRow(label, name, order, area, perimeter, units, selectionName, referenceName, lowerLevel,
            upperLevel, difference, rawDifference, minZ, maxZ);
    }

    /// <summary>
    /// A null surface gives a null range, which the CSV writers print as their placeholder text.
    /// </summary>
    private Tuple<double?, double?> GetZRange(Surface2 surface)
    {
        if (surface == null)
        {
            return new Tuple<double?, double?>(null, null);
        }

        var minZ = MeshExtensions.GetMinZ(surface);
        var maxZ = MeshExtensions.GetMaxZ(surface);
        return new Tuple<double?, double?>(this.unitSettings.LengthToDisplay(minZ),
            this.unitSettings.LengthToDisplay(maxZ));
    }

    /// <summary>
    /// When the surface is present it decides the name. A flat surface, where min equals max, is
    /// named by its level with the unit abbreviation if a unit set exists. Any other surface gets
    /// the generic surface name. Only without a surface does the record's other index name the
    /// reference.
    /// </summary>
    private string GetReferenceName(Surface2 surface, int? index)
    {
        string referenceName;
        if (surface != null)
        {
            var minZ = MeshExtensions.GetMinZ(surface);
            var maxZ = MeshExtensions.GetMaxZ(surface);
            if (minZ == maxZ)
            {
                var level = this.unitSettings.LengthToDisplay(minZ);
                referenceName = level.ToString(StringResolver.ResolveString(-1973035297));
                if (this.unitSettings.GetUnitSet().HasValue)
                {
                    referenceName = referenceName + StringResolver.ResolveString(-1973307195) +
                                    MeasurementSystemHelper.Abbreviation(this.unitSettings.GetUnitSet().Value.LengthUnit);
                }
            }
            else
            {
                referenceName = StringResources.Surface;
            }
        }
        else if (index.HasValue)
        {
            referenceName = this.eventStreamProvider.GetNameAt(index.Value);
        }
        else
        {
            referenceName = VolumeOperationsResources.UnknownVolumeReferenceName;
        }

        return referenceName;
    }

    /// <summary>
    /// Tries the base name first, then numbered names from 1 until one does not exist. The check
    /// and the later write are separate, so the file can still appear in between.
    /// </summary>
    private static string GetAvailableFilePath(string folderPath)
    {
        var filePath = Path.Combine(folderPath, StringResolver.ResolveString(-1973150060));
        var counter = 1;
        while (File.Exists(filePath))
        {
            filePath = Path.Combine(folderPath,
                string.Format(StringResolver.ResolveString(-1973150047), StringResolver.ResolveString(-1973150019),
                    counter));
            counter++;
        }

        return filePath;
    }
}
