using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Export;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.ToastNotification;
using DorveTo.Core.Common.Domain.ViewportMode;
using DorveTo.Core.Resources.L10N.Biz;
using DorveTo.Core.Resources.L10N.Common;

/// <summary>
/// The stockpile and cut/fill exports' entry points: whether there is anything to export, the CSV
/// and shapefile exports under a progress dialog, and the stockpile PDF report with its overview
/// and per-pile images.
/// </summary>
internal sealed partial class ExportViewModel2
{
    /// <summary>
    /// The overview and the pile images are captured square, this many pixels on a side.
    /// </summary>
    private const int CaptureSize = 1200;

    /// <summary>
    /// The first stream tells whether there are stockpiles to export, the second whether there are
    /// cut/fill maps.
    /// </summary>
    private void UpdateAvailability()
    {
        var items = this.itemCollection.GetBaseItems().ToList();
        this.isEnabledSubject.OnNext(items.OfType<IScopedItem>().Any());
        this.isBusySubject.OnNext(items.OfType<ICompositeItem>().Any());
    }

    private Task ExportStockpileAsync(StockpileExportFormat format)
    {
        return this.ExportItemsAsync<IScopedItem>(() =>
            {
                switch (format)
                {
                    case StockpileExportFormat.Csv:
                        return StringResources.Text + ".csv";
                    case StockpileExportFormat.Shp:
                        return ImportExportResources.ExportFileTypeShapeFile + ".shp";
                    default:
                        throw new ArgumentOutOfRangeException(nameof(format), format, null);
                }
            },
            MessageResources.ExportStockpile_SuccessToast,
            (items, progress, filePath) => format == StockpileExportFormat.Csv
                ? this.ExportVolumesCsvAsync(items, progress, filePath)
                : this.ExportVolumeReportAsync(items, progress, filePath));
    }

    private Task ExportCutFillMapAsync(CutFillMapExportFormat format)
    {
        return this.ExportItemsAsync<ICompositeItem>(() =>
            {
                switch (format)
                {
                    case CutFillMapExportFormat.Csv:
                        return StringResources.Text + ".csv";
                    default:
                        throw new ArgumentOutOfRangeException(nameof(format), format, null);
                }
            },
            MessageResources.ExportCutFill_SuccessToast,
            (items, progress, filePath) => this.ExportCutFillCsvAsync(items, progress, filePath));
    }

    /// <summary>
    /// The stockpile PDF report; the flags choose its material table, pile table and pile details
    /// pages, in that order.
    /// </summary>
    private Task ExportWithFlagsAsync(bool materialTable, bool pileTable, bool pileDetails)
    {
        return this.ExportItemsAsync<IScopedItem>(() => $"{"pdf"}{".pdf"}",
            MessageResources.ExportStockpile_SuccessToast,
            (items, progress, filePath) => this.ExportStockpileReportAsync(items, progress, filePath,
                materialTable, pileTable, pileDetails));
    }

    /// <summary>
    /// An export of the project's items of one kind: nothing happens outside the default input mode
    /// or without such an item; the file type is asked for only then, and the export runs on the
    /// path the save dialog gives.
    /// </summary>
    private async Task ExportItemsAsync<T>(Func<string> fileType, string successToast,
        Func<List<T>, IProgressReporter, string, Task> export)
    {
        if (!await this.inputModeGuard.CanEnterMode(InputMode.Default))
        {
            return;
        }

        var items = this.itemCollection.GetBaseItems().OfType<T>().ToList();
        if (items.Count == 0)
        {
            return;
        }

        // A null or empty path means the save dialog was cancelled.
        var filePath = await this.textService.Apply(fileType(), 1, false);
        if (string.IsNullOrEmpty(filePath))
        {
            return;
        }

        await this.RunExportAsync(filePath, successToast, progress => export(items, progress, filePath));
    }

    /// <summary>
    /// Runs one export under the export progress dialog and shows the success toast. A cancel ends
    /// quietly; any other failure is shown to the user and logged.
    /// </summary>
    private async Task RunExportAsync(string filePath, string successToast, Func<IProgressReporter, Task> export)
    {
        try
        {
            using (var progress = await this.progressDialogService.LoadAdditionalContent(
                       ImportExportResources.ExportProgressViewCaption,
                       ImportExportResources.ExportProgressViewCancelCaption))
            {
                await export(progress);
            }

            await this.toastPresenter.ShowToastAsync(ToastNotificationType.Success,
                string.Format(successToast, Path.GetFileName(filePath)));
        }
        catch (Exception ex)
        {
            if (!(ex is OperationCanceledException))
            {
                await this.fileDialogService.RenameAsync(
                    string.Format(MessageResources.ExportFailed_WarningMessage, "\"" + filePath + "\"",
                        StringResolver.ResolveString(-1973052241) + ex.Message),
                    MessageResources.ExportFailed_WarningCaption);
                ExceptionReporter.LogException(ex, false);
            }
        }
    }

    /// <summary>
    /// Captures the overview of all piles and, for the details page, each pile from above into the
    /// temporary folder, then has the report builder write the PDF. The viewport mode is restored
    /// afterwards.
    /// </summary>
    private async Task ExportStockpileReportAsync(List<IScopedItem> items, IProgressReporter progress,
        string filePath, bool materialTable, bool pileTable, bool pileDetails)
    {
        if (!await this.textService.IsValid(filePath))
        {
            throw new OperationCanceledException();
        }

        // The labels need current records, so stale ones are recalculated first.
        await this.ProcessItemsAsync(items);
        var directory = this.browserInfo.GetDescription();
        Directory.CreateDirectory(directory);
        var viewportMode = this.viewportService.GetViewportMode();
        this.viewportService.SetViewportMode(ViewportMode.Mode2D);
        try
        {
            var overviewPath = GetAvailableFilePath(directory);
            var overviewEdge = this.CaptureFromAbove(items.SelectMany(x => x.GetOutline()).ToList(), overviewPath);
            var labels = new List<ShapeLabel>();
            for (var i = 0; i < items.Count; i++)
            {
                // A pile gets its own image only when the details page is wanted; the builder
                // leaves out the detail sheet of a pile without one.
                string imagePath = null;
                double? imageEdge = null;
                if (pileDetails)
                {
                    imagePath = GetAvailableFilePath(directory);
                    imageEdge = this.CaptureFromAbove(items[i].GetOutline().ToList(), imagePath);
                }

                var label = this.CreateShapeLabel(items[i], imagePath, imageEdge);
                if (label != null)
                {
                    labels.Add(label);
                }

                await progress.OnStartAsync()(i / (double)items.Count);
            }

            var message = this.reportBuilder.BuildReport(directory, filePath, this.accountProfile.GetDisplayName(),
                this.accountProfile.Email, string.Empty, this.projectStorageState.GetTitle(),
                this.logoPathSource.GetDisplayText(), materialTable, pileTable, pileDetails,
                this.executionGate.IsBusy(), overviewPath, overviewEdge, this.unitSettings.GetUnitSet(),
                this.materialPalette.GetName(), labels);
            // The builder returns the reason when the file could not be saved, and null on success.
            if (message != null)
            {
                throw new IOException(message);
            }
        }
        finally
        {
            this.viewportService.SetViewportMode(viewportMode);
        }
    }

    /// <summary>
    /// Flies the camera over the square around the points, captures the view into the file and
    /// returns the square's edge length in display units.
    /// </summary>
    private double CaptureFromAbove(IReadOnlyList<Point2D> points, string path)
    {
        var minX = points.Min(p => p.X);
        var minY = points.Min(p => p.Y);
        var maxX = points.Max(p => p.X);
        var maxY = points.Max(p => p.Y);
        var edge = Math.Max(maxX - minX, maxY - minY);
        var centerX = (minX + maxX) / 2;
        var centerY = (minY + maxY) / 2;
        double minZ;
        double maxZ;
        // The vertical range comes from the terrain at the square's corners.
        using (var source = this.pagedSource.GetItemAt(null, 100))
        {
            var heights = new List<double>
            {
                source.ComputeRangeValue(centerX - edge / 2, centerY - edge / 2),
                source.ComputeRangeValue(centerX - edge / 2, centerY + edge / 2),
                source.ComputeRangeValue(centerX + edge / 2, centerY - edge / 2),
                source.ComputeRangeValue(centerX + edge / 2, centerY + edge / 2)
            };
            minZ = heights.Min();
            maxZ = heights.Max();
        }

        this.flightController.SetOptions(new Envelope(centerX - edge / 2, centerY - edge / 2, minZ,
            centerX + edge / 2, centerY + edge / 2, maxZ));
        using (var capture = this.dialogService.BeginCapture())
        {
            if (!capture.Capture(path, CaptureSize, CaptureSize))
            {
                throw new IOException(path);
            }
        }

        return this.unitSettings.LengthToDisplay(edge);
    }
}
