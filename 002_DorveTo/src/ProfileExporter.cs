/*
 * Exports per-layer profile data either as CSV tables or as line drawings, one output file per
 * layer. For each layer, Export builds one series per selected index, plus the index from the
 * event stream provider. It can convert their coordinates between the two configured length units,
 * reduces the points with a tolerance, and writes them through a CsvBuilder or a drawing surface.
 * The constructor routes relevant list-change batches to OnItemsChanged, and _shouldEnableSubject
 * backs the stream returned by ObserveExportable. ExportAsCsv and ExportAsDrawing differ only in
 * the useCsv flag they pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Export;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Common.Toolkit.Csv;

internal sealed partial class ProfileExporter : IExportService
{
    private readonly ITextService _textService;

    private readonly IUnitSettings2 _unitSettings;

    private readonly IUnitConverter2 _unitConverter;

    private readonly IInputModeGuard _inputModeGuard;

    private readonly IFileDialogService _fileDialogService;

    private readonly INumberFormatter _numberFormatter;

    private readonly IItemProvider _itemProvider;

    private readonly IIndexSource _indexSource;

    private readonly IProgressDialogService _progressDialogService;

    private readonly ICollectionQuery _collectionQuery;

    private readonly IEventStreamProvider _eventStreamProvider;

    private readonly IToastPresenter _toastPresenter;

    private readonly IObservable<bool> _shouldEnable;

    /// <summary>
    /// Backing subject for the exportable-state stream; _shouldEnable exposes it only as an
    /// IObservable so callers cannot push values.
    /// </summary>
    private readonly ISubject<bool> _shouldEnableSubject = new Subject<bool>();

    public ProfileExporter(ITextService textService,
                           IUnitSettings2 unitSettings,
                           IUnitConverter2 unitConverter,
                           IInputModeGuard inputModeGuard,
                           IFileDialogService fileDialogService,
                           IObservableList observableList,
                           INumberFormatter numberFormatter,
                           IItemProvider itemProvider,
                           IIndexSource indexSource,
                           IProgressDialogService progressDialogService,
                           ICollectionQuery collectionQuery,
                           IEventStreamProvider eventStreamProvider,
                           IToastPresenter toastPresenter)
    {
        _textService = textService;
        _unitSettings = unitSettings;
        _unitConverter = unitConverter;
        _inputModeGuard = inputModeGuard;
        _fileDialogService = fileDialogService;

        _numberFormatter = numberFormatter;
        _itemProvider = itemProvider;
        _indexSource = indexSource;
        _progressDialogService = progressDialogService;
        _collectionQuery = collectionQuery;
        _eventStreamProvider = eventStreamProvider;
        _toastPresenter = toastPresenter;

        _shouldEnable = _shouldEnableSubject;

        // Only change batches containing at least one group item, item handle or property
        // descriptor reach OnItemsChanged; other batches are dropped. The subscription is not
        // stored, so it lives as long as the observable list keeps it.
        observableList.ObserveChanges()
                      .Where(x => x.Any(y => y is IGroupItem || y is IItemHandle || y is IPropertyDescriptor))
                      .Subscribe(OnItemsChanged);
    }

    IObservable<bool> IExportService.ObserveExportable() => _shouldEnable;

    Task IExportService.ExportProfileAsync(ProfileExportFormat a) => Export(a);

    private async Task Export(bool useCsv,
                              IList<IStyledLayer> layers,
                              IProgressReporter progress,
                              string exportPath)
    {
        // Directory plus bare file name, kept so that per-layer file names can be built when
        // several layers are exported.
        var filePathWithoutExtension = Path.Combine(Path.GetDirectoryName(exportPath),
                                                    Path.GetFileNameWithoutExtension(exportPath));
        var extension = Path.GetExtension(exportPath);

        // A set, so a duplicate index yields only one series. Adding the provider's index
        // guarantees at least one series, which series.First() in the CSV branch relies on. Series
        // order follows the set's enumeration, which HashSet does not specify.
        var selectedIndices = _indexSource.GetSelectedIndices()
                                          .ToHashSet();
        selectedIndices.Add(_eventStreamProvider.GetIndex());
        var colors = _indexSource.GetColorMap();
        // Point-reduction tolerance, expressed in meters until it is converted below.
        var tolerance = 0.01;

        Func<double, double> convertLengthBetweenSystemsFunction = null;

        // Conversion is set up only when both unit sets have values and their length units differ;
        // otherwise convertLengthBetweenSystemsFunction stays null and points pass through
        // unchanged.
        if (_unitSettings.GetUnitSet().HasValue)
        {
            if (_unitSettings.GetUnitSet2().HasValue)
            {
                if (_unitSettings.GetUnitSet2().Value.LengthUnit !=
                    _unitSettings.GetUnitSet().Value.LengthUnit)
                {
                    convertLengthBetweenSystemsFunction = NormalizeDisplayedUnitValue;
                    // The 0.01 meter tolerance is restated in the length unit of GetUnitSet; for
                    // millimeters it would become 10.
                    tolerance = MeasurementSystemHelper.ConvertTo(LengthUnit.Meter,
                                                                  _unitSettings.GetUnitSet().Value.LengthUnit,
                                                                  tolerance);
                }
            }
        }

        // Reads the unit settings on every call, so it is only safe while both unit sets have
        // values, which is true whenever it is assigned above.
        double NormalizeDisplayedUnitValue(double a) =>
            MeasurementSystemHelper.ConvertTo(_unitSettings.GetUnitSet2().Value.LengthUnit,
                                              _unitSettings.GetUnitSet().Value.LengthUnit, a);

        // Both X and Y go through the same length conversion; only called when the conversion
        // function is non-null.
        Point2D ScalePoint(Point2D b) =>
            new Point2D(convertLengthBetweenSystemsFunction(b.X), convertLengthBetweenSystemsFunction(b.Y));

        List<Tuple<string, Color, ReadOnlyFrameList>> GetSeries(IStyledLayer layer)
        {
            var series = new List<Tuple<string, Color, ReadOnlyFrameList>>();

            foreach (var index in selectedIndices)
            {
                var triples = _itemProvider.GetFrames(layer, index);
                var triple = triples;

                if (convertLengthBetweenSystemsFunction != null)
                {
                    triple = GeometryExtensions4.MakeValidPath(triples.Select(ScalePoint));
                }

                var legend = _eventStreamProvider.GetNameAt(index);
                // Indices without an entry in the color map are drawn in black.
                var color = colors.ContainsKey(index)
                                    ? colors[index]
                                    : Colors.Black;

                series.Add(new Tuple<string, Color, ReadOnlyFrameList>(legend, color, triple));
            }

            var filteredCollection = new List<Tuple<string, Color, ReadOnlyFrameList>>();

            // For CSV, every series must be sampled at the same row indices so that each CSV row
            // lines up across columns.
            if (useCsv)
            {
                var indexSet = new HashSet<int>();

                foreach (var localSeries in series)
                {
                    var displayRowSetForUniqueLocation = new HashSet<double>();

                    // Only the X values kept by ExecuteWithDelay are recorded, and rows are
                    // matched back by exact double equality of X.
                    foreach (var point in DelayedOperations.ExecuteWithDelay(localSeries.Item3, tolerance, default(int?)))
                    {
                        displayRowSetForUniqueLocation.Add(point.X);
                    }

                    // Each series contributes the row indices of its kept points to one shared
                    // set. Example: series A keeps X 0 and 2 from rows with X 0, 1, 2, 3, marking
                    // rows 0 and 2; series B keeps row 3; the union is {0, 2, 3}.
                    for (var displayRowIndex = 0;
                         displayRowIndex < localSeries.Item3.Count;
                         displayRowIndex++)
                    {
                        if (displayRowSetForUniqueLocation.Contains(localSeries.Item3[displayRowIndex].X))
                        {
                            indexSet.Add(displayRowIndex);
                        }
                    }
                }

                var indexList = indexSet.ToList();
                // Sorting restores the original point order, since the HashSet gives no order.
                indexList.Sort();

                foreach (var localSeries in series)
                {
                    var triples = GeometryExtensions4.WrapPath(indexList.Select(a => localSeries.Item3[a]));

                    filteredCollection.Add(new Tuple<string, Color, ReadOnlyFrameList>(localSeries.Item1,
                                               localSeries.Item2, triples));
                }
            }
            else
            {
                // Drawings don't need aligned rows, so each series is reduced on its own.
                foreach (var localSeries in series)
                {
                    var triples = DelayedOperations.ExecuteWithDelay(localSeries.Item3, tolerance, default(int?));

                    filteredCollection.Add(new Tuple<string, Color, ReadOnlyFrameList>(localSeries.Item1,
                                               localSeries.Item2, triples));
                }
            }

            return filteredCollection;
        }

        var count = (double)layers.Count;
        var done = 0d;

        foreach (var layer in layers)
        {
            string filePath;

            // A single layer is written straight to the chosen path. With several layers, the path
            // is the base name, a resolved separator, the layer label with '#' replaced by '_',
            // and the original extension. For example, for a layer "A#1" and the path p.csv, the
            // new name starts with p and ends with A_1.csv. GetUniqueFilePath then avoids clashing
            // with an existing file.
            if (layers.Count == 1)
            {
                filePath = exportPath;
            }
            else
            {
                var label = LabelHelper.GetDisplayName(layer).Replace('#', '_');
                filePath = string.Concat(filePathWithoutExtension, StringResolver.ResolveString(-1973312676), label, extension);
                filePath = FileUtilities.GetUniqueFilePath(filePath, Array.Empty<string>());
            }

            if (useCsv)
            {
                var series = GetSeries(layer);
                var format = _numberFormatter.GetDefaultFormat();
                // The first column holds X, followed by one Y column per series, headed by its
                // legend.
                var columns = new List<string> { StringResolver.ResolveString(-1973151043) };
                columns.AddRange(series.Select(a => a.Item1));

                var internalCsvBuilder = new CsvBuilder(columns, format);

                // Row count comes from the first series; every series was cut to the same sorted
                // index list in GetSeries.
                var rowCount = series.First()
                                     .Item3.Count;

                for (var rowIndex = 0; rowIndex < rowCount; rowIndex++)
                {
                    var csvBuilderListOfLine = new List<string>(columns.Count);
                    var firstTriple = series[0]
                       .Item3[rowIndex];

                    // X is taken from the first series only, on the assumption that aligned rows
                    // share their X position.
                    csvBuilderListOfLine.Add(_numberFormatter.Format(firstTriple.X));

                    for (var seriesIndex = 0; seriesIndex < series.Count; seriesIndex++)
                    {
                        var point = series[seriesIndex]
                           .Item3[rowIndex];
                        csvBuilderListOfLine.Add(_numberFormatter.Format(point.Y));
                    }

                    internalCsvBuilder.AddCsvLine(csvBuilderListOfLine);
                }

                // The file is written only if the text service accepts the path; otherwise this
                // layer is skipped, but progress still advances.
                if (await _textService.IsValid(filePath))
                {
                    internalCsvBuilder.Save(filePath);
                }
            }
            else
            {
                // Falls back to a default unit set when none is configured, and a new surface is
                // created for each layer.
                var unitSet = _unitSettings.GetUnitSetOrDefault();
                var drawingSurface = _unitConverter.GetLengthSetter(unitSet.LengthUnit);

                foreach (var localSeries in GetSeries(layer))
                {
                    // One line per series, using the series color and legend at normal thickness.
                    drawingSurface.DrawKiwLine(localSeries.Item3, localSeries.Item2, LineThickness.Normal,
                                               localSeries.Item1, false);
                }

                if (await _textService.IsValid(filePath))
                {
                    drawingSurface.DrawLabel(filePath);
                }
            }

            // Progress is reported as a fraction of layers done; with 3 layers it is 1/3, 2/3,
            // then 1.
            done++;
            await progress.OnStartAsync()(done / count);
        }
    }

    /// <summary>
    /// Any qualifying change batch is handled the same way; the item contents are not inspected
    /// here.
    /// </summary>
    private void OnItemsChanged(IReadOnlyList<IPayloadReceiver> items) => OnSomeThingChanged();

    private Task ExportAsCsv(IList<IStyledLayer> layers, IProgressReporter progress, string exportPath) =>
        Export(true, layers, progress, exportPath);

    private Task ExportAsDrawing(IList<IStyledLayer> layers, IProgressReporter progress, string exportPath) =>
        Export(false, layers, progress, exportPath);
}
