/*
 * Runs a survey export from the user's format choice to a written file and a result toast. The
 * interface entry point passes through an input-mode check and coordinate-system checks, asks for
 * a target path, then hands the path to doExport2. doExport2 checks for locked files, groups the
 * enabled blocks by layer name, builds the exporter for the chosen format, and drives it under a
 * modal progress dialog. The chosen format is stored in exportFormatSelector only after doExport2
 * returns. A second entry point gathers point locations, imports them as measurement records under
 * a cancellable progress dialog, and saves them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Export;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Domain.ToastNotification;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Resources.L10N.Biz;
using DorveTo.Core.Resources.L10N.Common;

/// <summary>
/// 用于测量数据的导出功能调用类。功能包括：
/// 1. 检查导出目标文件是否被占用
/// 2. 显示导出进度的模态等待UI
/// 3. 根据导出类型，创建出正确的导出执行器
/// 4. 显示导出成功的Toast提示
/// </summary>
internal sealed class SurveyExportHandler : IExportService3
{
    readonly IExportFormatSelector exportFormatSelector;

    readonly IInputModeGuard inputModeGuard;

    readonly ICoordinateTransform coordinateTransform;

    /// <summary>
    /// Save Dialog
    /// </summary>
    readonly ITextService textService;

    readonly IPointImporter pointImporter;

    readonly IUnitSettings2 unitSettings;

    readonly IUnitConverter2 unitConverter;

    readonly ICoordinateSystemFactory coordinateSystemFactory;

    /// <summary>
    /// Maps a block's layer id to the name used as the grouping key in func.
    /// </summary>
    readonly IListSelection listSelection;

    /// <summary>
    /// 系统MessageBox
    /// </summary>
    readonly IFileDialogService fileDialogService;

    /// <summary>
    /// 当前工区的坐标信息
    /// </summary>
    readonly IHorizontalSystemSource horizontalSystemSource;

    readonly IProjectStorageState projectStorageState;

    readonly IDataProvider dataProvider;

    /// <summary>
    /// 简单模态等待框
    /// </summary>
    readonly IProgressDialogService progressDialogService;

    readonly INumberFormatter numberFormatter;

    readonly IPagedSource pagedSource;

    readonly IHorizontalSystemProvider horizontalSystemProvider;

    readonly IEventStreamProvider eventStreamProvider;

    /// <summary>
    /// Toast通知
    /// </summary>
    readonly IToastPresenter toastPresenter;

    readonly FileTask fileTask;

    /// <summary>
    /// Every dependency is stored as given, with no null checks, and later calls rely on each one
    /// being set.
    /// </summary>
    public SurveyExportHandler(
        ITextService textService, IPointImporter pointImporter, IUnitSettings2 unitSettings, IUnitConverter2 unitConverter,
        IExportFormatSelector exportFormatSelector, IInputModeGuard inputModeGuard, ICoordinateTransform coordinateTransform, ICoordinateSystemFactory coordinateSystemFactory,
        IListSelection listSelection, IFileDialogService fileDialogService, IHorizontalSystemSource horizontalSystemSource, IProjectStorageState projectStorageState, IDataProvider dataProvider, IProgressDialogService progressDialogService, INumberFormatter numberFormatter, IPagedSource pagedSource, IHorizontalSystemProvider horizontalSystemProvider, IEventStreamProvider eventStreamProvider, IToastPresenter toastPresenter, FileTask fileTask)
    {
        this.exportFormatSelector = exportFormatSelector;
        this.inputModeGuard = inputModeGuard;
        this.coordinateTransform = coordinateTransform;
        this.textService = textService;
        this.pointImporter = pointImporter;
        this.unitSettings = unitSettings;
        this.unitConverter = unitConverter;
        this.coordinateSystemFactory = coordinateSystemFactory;
        this.listSelection = listSelection;
        this.fileDialogService = fileDialogService;
        this.horizontalSystemSource = horizontalSystemSource;
        this.projectStorageState = projectStorageState;
        this.dataProvider = dataProvider;
        this.progressDialogService = progressDialogService;
        this.numberFormatter = numberFormatter;
        this.pagedSource = pagedSource;
        this.horizontalSystemProvider = horizontalSystemProvider;
        this.eventStreamProvider = eventStreamProvider;
        this.toastPresenter = toastPresenter;
        this.fileTask = fileTask;
    }

    /// <summary>
    /// 执行导出操作
    /// </summary>
    [AsyncInterception]
    async Task IExportService3.ExportAsync(SurveyExportFormat lexportFormat)
    {
        // All the checks and the export itself live in tryPrepareExportSurveys, so this entry
        // point only awaits it.
        await tryPrepareExportSurveys(lexportFormat);
    }

    /// <summary>
    /// 检查导出条件，选取导出路径并开始实际导出
    /// </summary>
    async Task tryPrepareExportSurveys(SurveyExportFormat lexportFormat)
    {
        // If the input guard refuses to enter the default mode, the export stops here without a
        // message.
        if (!await inputModeGuard.CanEnterMode(InputMode.Default))
        {
            return;
        }

        //如果当前没有有效的工区坐标系，在Xml导出模式下，是无法计算导出选项的
        if (lexportFormat == SurveyExportFormat.Xml && this.horizontalSystemSource.GetHorizontalSystem() == null)
        {
            // LandXML output needs a project horizontal system, so the user gets a failure toast
            // and nothing is exported.
            await toastPresenter.ShowToastAsync(ToastNotificationType.Failure, string.Format(MessageResources.ExportLandXMLFailed_NoCs, StringResolver.ResolveString(-1973052241)));
        }
        else if (lexportFormat == SurveyExportFormat.Kml && (this.horizontalSystemSource.GetHorizontalSystem() == null || this.horizontalSystemSource.GetHorizontalSystem().Type == HorizontalCoordinateSystemType.Local))
        {
            // KML needs a system that is not of the Local type, so both a missing system and a
            // local one end here with a failure toast.
            await toastPresenter.ShowToastAsync(ToastNotificationType.Failure, string.Format(MessageResources.ExportToKml_FailToast, StringResolver.ResolveString(-1973090293)));
        }
        else
        {
            // The filter string for the format goes to the save dialog, and a null or empty result
            // counts as cancel.
            var LexportPath = await textService.Apply(exportFormatPaths1(lexportFormat), 1, false);
            if (!string.IsNullOrEmpty(LexportPath))
            {
                await doExport2(LexportPath, lexportFormat);

                // The format is stored only after doExport2 returns, including when it returned
                // early or reported a failure.
                exportFormatSelector.SetSurveyFormat(lexportFormat);
            }
        }
    }

    /// <summary>
    /// 获取对应导出格式的文件类型过滤器
    /// </summary>
    /// <param name="lexportFormat">导出的格式类型</param>
    /// <returns></returns>
    string exportFormatPaths1(SurveyExportFormat lexportFormat)
    {
        // Each case returns a label plus extension for the save dialog, for example the CSV case
        // yields the Text resource followed by ".csv".
        switch (lexportFormat)
        {
            case SurveyExportFormat.Dxf: return $"{ImportExportResources.ExportFileTypeAutoCad}{".dxf"}";
            case SurveyExportFormat.Xml: return StringResolver.ResolveString(-1973151180);
            case SurveyExportFormat.Shp: return $"{ImportExportResources.ExportFileTypeShapeFile}{".shp"}";
            case SurveyExportFormat.Csv: return $"{StringResources.Text}{".csv"}"; 
            case SurveyExportFormat.Kml: return $"{"kml"}{".kml"}";
            // Any format outside the five handled cases throws before a dialog is shown.
            default: throw new ArgumentOutOfRangeException("exportFormat 非法", lexportFormat, null);
        }
    }

    /// <summary>
    /// 检查目标文件是否被占用，被占用时询问用户是否重试
    /// </summary>
    /// <returns>目标文件可以写入则返回true</returns>
    async Task<bool> tryExportSurveys1(string lexportPath, SurveyExportFormat lexportFormat)
    {
        // tryGetValidExportPath returns true when a file is locked, so this branch is the locked
        // case and finalOutputPath names the blocking file.
        if (tryGetValidExportPath(lexportPath, lexportFormat, out var finalOutputPath))
        {
            var message = string.Format(ImportExportResources.OutputFileLockedMessage, finalOutputPath, Environment.NewLine, StringResources.Yes, StringResources.No);
            var result = await fileDialogService.TryDeleteAsync(message, ImportExportResources.OutputFileLockedCaption);
            if (result)
            {
                // Each retry calls this method again, so it loops until no file is locked or the
                // user declines.
                return await tryExportSurveys1(lexportPath, lexportFormat);
            }

            // Declining stops the export, and doExport2 returns without creating an exporter.
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// 检查导出路径对应的文件是否被占用。
    /// 具体来说，一个目标格式的文件有多种拓展：例如Shp有多种文件，所以需要检查所有文件
    /// </summary>
    /// <param name="exportPath">需要检查的导出路径</param>
    /// <param name="exportFormat">目标导出格式</param>
    /// <param name="valideOutputPathIfNotExists">被占用的文件路径</param>
    /// <returns>是否有文件被占用</returns>
    bool tryGetValidExportPath(string exportPath, SurveyExportFormat exportFormat, out string valideOutputPathIfNotExists)
    {
        // The out value stays null whenever the method returns false.
        valideOutputPathIfNotExists = null;
        // A shapefile export writes sibling files, so each one is checked in the order .shx, .dbf,
        // .prj, .shp, and the first locked file is reported.
        if (exportFormat == SurveyExportFormat.Shp)
        {
            // For a chosen path "roads.shp", the checks cover "roads.shx", "roads.dbf",
            // "roads.prj" and "roads.shp" in the same folder.
            var directory = Path.GetDirectoryName(exportPath);
            var filename = Path.GetFileNameWithoutExtension(exportPath);
            var file4 = Path.Combine(directory, filename + ".shx");
            if (FileUtilities.IsFileLocked(file4))
            {
                valideOutputPathIfNotExists = file4;
                return true;
            }
            var file1 = Path.Combine(directory, filename + ".dbf");
            if (FileUtilities.IsFileLocked(file1))
            {
                valideOutputPathIfNotExists = file1;
                return true;
            }
            var file2 = Path.Combine(directory, filename + ".prj");
            if (FileUtilities.IsFileLocked(file2))
            {
                valideOutputPathIfNotExists = file2;
                return true;
            }
            var file3 = Path.Combine(directory, filename + ".shp");
            if (FileUtilities.IsFileLocked(file3))
            {
                valideOutputPathIfNotExists = file3;
                return true;
            }
        }
        else if (FileUtilities.IsFileLocked(exportPath))
        {
            valideOutputPathIfNotExists = exportPath;
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// 获取有效的Survey集合，按分组名称归类
    /// </summary>
    IDictionary<string, ICollection<IPropertyProvider>> func(out int lexportSurveyCount)
    {
        IDictionary<string, ICollection<IPropertyProvider>> selectedSurveyList = new Dictionary<string, ICollection<IPropertyProvider>>();
        var groundversion = new StateFlagVisitor();
        // A single visitor instance is reused across the whole filter. Each block is visited,
        // and GetEnabled is read straight afterwards, so the result reflects the block just
        // visited.
        var groundSurveyList = dataProvider.GetBlocks(null).Where(a =>
        {
            a.Accept(groundversion);
            return groundversion.GetEnabled();
        }).ToList();
        // The count covers every enabled block, including ones that end up in the same group, and
        // later sets the progress step size.
        lexportSurveyCount = groundSurveyList.Count;

        foreach (var groundSurvey in groundSurveyList)
        {
            var lgroupId = groundSurvey.GetLayerId();
            // Blocks whose layer ids map to the same name are merged into one list, and each list
            // is created on first use.
            var lgroupCode = listSelection.GetNameAt(lgroupId);
            if (!selectedSurveyList.ContainsKey(lgroupCode))
            {
                selectedSurveyList.Add(lgroupCode, new List<IPropertyProvider>());
            }

            selectedSurveyList[lgroupCode].Add(groundSurvey);
        }

        return selectedSurveyList;
    }

    /// <summary>
    /// 执行具体的导出操作，具体来说，执行导出包括以下几个阶段：
    /// 1) 检查目标文件是否被占用
    /// 2) 创建导出执行器
    /// 3) 弹出一个模态进度条窗体
    /// 4) 执行导出...(实际文件导出)
    /// 5) 弹出导出成功的Toast消息
    /// </summary>
    /// <param name="landXmlExportPath">导出文件路径</param>
    /// <param name="exportFormat">导出类型</param>
    async Task doExport2(string landXmlExportPath, SurveyExportFormat exportFormat)
    {
        try
        {
            // A false result means a file is still locked and the user declined to retry, so
            // nothing is written.
            if (!await tryExportSurveys1(landXmlExportPath, exportFormat))
            {
                return;
            }

            //先生成Survey列表，如果没有Survey就不继续操作
            var surveys = func(out var lexportSurveyCount);
            // If no enabled block was found, the method returns silently with no toast, and the
            // division below never runs with a zero count.
            if (surveys.Any(s => s.Value.Count > 0))
            {
                //生成导出器
                SurveyExportBase lexportor = null;
                switch (exportFormat)
                {
                    // Each exporter gets the horizontal system from horizontalSystemProvider,
                    // while the checks in tryPrepareExportSurveys used horizontalSystemSource.
                    case SurveyExportFormat.Dxf: lexportor = new DxfSurveyExport(horizontalSystemProvider.GetHorizontalSystem(), landXmlExportPath, surveys); break;
                    case SurveyExportFormat.Shp: lexportor = new ProjectDocument(horizontalSystemProvider.GetHorizontalSystem(), landXmlExportPath, surveys); break;
                    case SurveyExportFormat.Csv: lexportor = new CsvSurveyExport(horizontalSystemProvider.GetHorizontalSystem(), landXmlExportPath, surveys); break;
                    // The XML exporter also receives the project location and the product version
                    // string.
                    case SurveyExportFormat.Xml: lexportor = new XmlSurveyExport(projectStorageState.GetLocation(), ProductInfoHelper.ProductVersion.ToString(), horizontalSystemProvider.GetHorizontalSystem(), landXmlExportPath, surveys); break;
                    case SurveyExportFormat.Kml: lexportor = new ViewState(horizontalSystemProvider.GetHorizontalSystem(), landXmlExportPath, surveys); break;
                }
                // ToolBase.Create wraps the exporter with the formatting, unit, coordinate and
                // notification services it uses while processing.
                var lprogress = ToolBase.Create(lexportor, numberFormatter, unitSettings, eventStreamProvider, fileTask, unitConverter, coordinateSystemFactory, coordinateTransform, listSelection, toastPresenter);

                //创建进度条显示窗体
                using (var lcaller = await progressDialogService.LoadAdditionalContent(ImportExportResources.ExportProgressViewCaption, ImportExportResources.ExportProgressViewCaption))
                {
                    // Each processed survey adds one step of this size, for example 4 surveys give
                    // 0.25 per step.
                    var precent = 1d / lexportSurveyCount;
                    Func<int, Task> lreportDo = (task) =>
                    {
                        // The callback turns the processed count into a fraction, for example 2 of
                        // 4 surveys gives 2 × 0.25 = 0.5.
                        var value = task * precent;
                        // OnStartAsync is called on every report, and the delegate it returns is
                        // invoked with the fraction.
                        return lcaller.OnStartAsync().Invoke(value);
                    };

                    //注册进度处理器并等待导出执行器完成
                    await lprogress.ProcessAllAsync(lreportDo);
                    // The lock check runs again after ProcessAllAsync because the files may have been
                    // locked while the export was running. It uses the stored format from
                    // exportFormatSelector, not the argument. For a fresh format that store is
                    // only updated after doExport2 returns, so the check may use the previous
                    // format.
                    if (await tryExportSurveys1(landXmlExportPath, exportFormatSelector.GetSurveyFormat()))
                    {
                        // Execute runs only after the second lock check passes, and the success
                        // toast follows it.
                        lprogress.Execute();
                        //弹出Toast消息
                        var exportShortPath = Path.GetFileName(landXmlExportPath);
                        var message = string.Format(MessageResources.ExportSurvey_SuccessToast, exportShortPath);
                        await toastPresenter.ShowToastAsync(ToastNotificationType.Success, message);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            //如果取消了是预期内的异常，不需要显示错误信息
            if (!(ex is TaskCanceledException || ex is OperationCanceledException))
            {
                // Any other exception, including the ArgumentOutOfRangeException from the filter
                // switch, is shown in a warning dialog with the quoted path and the exception
                // message.
                await fileDialogService.RenameAsync(
                    string.Format(MessageResources.ExportFailed_WarningMessage, "\"" + landXmlExportPath + "\"", StringResolver.ResolveString(-1973052241) + ex.Message),
                    MessageResources.ExportFailed_WarningCaption);
                // The exception is logged after the dialog returns, and cancellations are neither
                // shown nor logged.
                ExceptionReporter.LogException(ex, false);
            }
        }
    }

    /// <summary>
    /// 计算点要素的测量数据并保存
    /// </summary>
    [AsyncInterception]
    async Task IExportService3.ExportCheckPointsAsync()
    {
        // The same input-mode check as the survey export applies here.
        if (!await inputModeGuard.CanEnterMode(InputMode.Default))
        {
            return;
        }

        // The block list is built once and then filtered twice by type.
        var blocks = dataProvider.GetBlocks(null).ToList();
        var layers = new List<Tuple<string, int?, Vector32>>();
        // Each point element adds one tuple holding its name, order and location.
        foreach (var point in blocks.OfType<PointElement>().ToList())
        {
            layers.Add(new Tuple<string, int?, Vector32>(point.GetName(), point.GetOrder(), point.GetLocation()));
        }

        // A point symbol adds one tuple for each entry from GetLayers, and every tuple repeats the
        // symbol's name and order.
        foreach (var symbol in blocks.OfType<IPointSymbol>().ToList())
        {
            foreach (var layer in symbol.GetLayers())
            {
                layers.Add(new Tuple<string, int?, Vector32>(symbol.GetName(), symbol.GetOrder(), layer));
            }
        }

        List<MeasurementRecord> records;
        try
        {
            using (var progress = await progressDialogService.LoadAdditionalContent(StringResources.CalculatingDots, StringResources.CancelingDots))
            using (var source = pagedSource.GetItemAt(null, 100))
            {
                // The progress delegate from OnStartAsync is passed to the importer, and both the
                // dialog and the paged source are disposed when the import ends.
                records = await pointImporter.ImportPointsAsync(layers, source, progress.OnStartAsync());
            }
        }
        catch (OperationCanceledException)
        {
            // Cancelling during the import returns before anything is saved.
            return;
        }

        // The save runs outside the try block, so an exception thrown here is not caught by this
        // method.
        await pointImporter.SavePoints(records, false);
    }
}
