using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Export;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.ToastNotification;
using DorveTo.Core.Resources.L10N.Biz;
using DorveTo.Core.Resources.L10N.Common;

/// <summary>
/// The profile export's entry points: whether there are profiles to export, and the export of
/// them to CSV or DXF files chosen by the user.
/// </summary>
internal sealed partial class ProfileExporter
{
    /// <summary>
    /// Export is offered while the project shows at least one profile line.
    /// </summary>
    private void OnSomeThingChanged()
    {
        _shouldEnableSubject.OnNext(_collectionQuery.GetItemsOrDefault(null).OfType<IStyledLayer>().Any());
    }

    /// <summary>
    /// Asks for the file, then writes each profile line (one file for each, beside the chosen
    /// name) under a progress dialog. A cancelled dialog or a cancelled export ends quietly.
    /// </summary>
    private async Task Export(ProfileExportFormat format)
    {
        if (!await _inputModeGuard.CanEnterMode(InputMode.Default))
        {
            return;
        }

        var layers = _collectionQuery.GetItemsOrDefault(null).OfType<IStyledLayer>().ToList();
        if (layers.Count == 0)
        {
            return;
        }

        string fileType;
        switch (format)
        {
            case ProfileExportFormat.Csv:
                fileType = StringResources.Text + ".csv";
                break;
            case ProfileExportFormat.Dxf:
                fileType = ImportExportResources.ExportFileTypeAutoCad + ".dxf";
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(format), format, null);
        }

        var exportPath = await _textService.Apply(fileType, 1, false);
        if (string.IsNullOrEmpty(exportPath))
        {
            return;
        }

        try
        {
            using (var progress = await _progressDialogService.LoadAdditionalContent(ImportExportResources.ExportProgressViewCaption, StringResources.CancelingDots))
            {
                if (format == ProfileExportFormat.Csv)
                {
                    await ExportAsCsv(layers, progress, exportPath);
                }
                else
                {
                    await ExportAsDrawing(layers, progress, exportPath);
                }
            }

            await _toastPresenter.ShowToastAsync(ToastNotificationType.Success, string.Format(MessageResources.ExportProfile_SuccessToast, Path.GetFileName(exportPath)));
        }
        catch (Exception exception) when (exception is TaskCanceledException || exception is OperationCanceledException)
        {
        }
    }
}
