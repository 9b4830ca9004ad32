/*
 * Sorts a batch of file paths by lowercased extension into buckets, loads the importable ones into
 * the item repository, and reports the rest in one dialog message. If FileBatchRunner finds
 * sibling files for the batch, nothing is sorted yet. The step controller first runs a download
 * step (TryDownloadFiles), and that step's completion calls Import again with downloadFirst false.
 * Preprocess and group files go to collaborators that call back into Import for the files they
 * produce. The local SyncAsync does the final insert, cloud apply, message and document display,
 * either at once or as a step controller's completion.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.ImportPreprocess;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Validation;
using DorveTo.Core.Resources.L10N.Biz;
using DorveTo.Core.Resources.L10N.Common;

/// <summary>
/// All fields are injected collaborators, and per-batch state lives only in Import's local
/// variables and closures.
/// </summary>
internal sealed class ImportCoordinator : IStringBatchProcessor
{
    private readonly IDropboxService dropboxService;
    private readonly IItemRepository2 itemRepository;
    private readonly IVisibility visibility;
    private readonly IDocumentModel documentModel;
    private readonly IStepController stepController;
    private readonly IStringValidator stringValidator;
    private readonly IFileDialogService fileDialogService;
    private readonly IGroupProcessor groupProcessor;
    private readonly IStringFilter stringFilter;

    public ImportCoordinator(
        IDropboxService dropboxService,
        IItemRepository2 itemRepository,
        IVisibility visibility,
        IDocumentModel documentModel,
        IStepController stepController,
        IStringValidator stringValidator,
        IFileDialogService fileDialogService,
        IGroupProcessor groupProcessor,
        IStringFilter stringFilter)
    {
        this.dropboxService = dropboxService;
        this.itemRepository = itemRepository;
        this.visibility = visibility;
        this.documentModel = documentModel;
        this.stepController = stepController;
        this.stringValidator = stringValidator;
        this.fileDialogService = fileDialogService;
        this.groupProcessor = groupProcessor;
        this.stringFilter = stringFilter;
    }

    /// <summary>
    /// Always passes true, so a batch that needs no download is synced directly instead of through
    /// a finish step.
    /// </summary>
    Task IStringBatchProcessor.ProcessBatchAsync(IReadOnlyCollection<string> fileNames)
    {
        return Import(fileNames, true);
    }

    /// <summary>
    /// Returns one text block with a section for each non-empty list, in fixed order: no
    /// photogrammetry, too large, generic XML, unsupported. Each section is a resource message, a
    /// heading, then one bare file name per line and a blank line. With all lists empty the result
    /// is the empty string. For example, a single too-large "C:\t\big.obj" gives the too-large
    /// section with the line "big.obj".
    /// </summary>
    private static string BuildMessage(List<string> terrainMeshesWithoutExtension, List<string> xmlsNotSupported, List<string> filesNotSupported, List<string> filesTooLarge)
    {
        string message = string.Empty;
        string failedFile = null;
        if (terrainMeshesWithoutExtension.Any())
        {
            // Only this section formats its message with a newline argument; the other sections
            // join message and heading with a resolved separator string.
            message += string.Format(ImportExportResources.NoPhotogrammetryMessage, Environment.NewLine) + Environment.NewLine + Environment.NewLine + ImportExportResources.TheseFilesHaveNotBeenImportedMessage;
            foreach (var failed in terrainMeshesWithoutExtension)
            {
                failedFile = failed;
                message += Environment.NewLine + Path.GetFileName(failedFile);
            }

            message += Environment.NewLine + Environment.NewLine;
        }

        if (filesTooLarge.Any())
        {
            message += ImportExportResources.TerrainsTooLargeMessage + StringResolver.ResolveString(-1973307195) + ImportExportResources.TheseFilesHaveNotBeenImportedMessage;
            foreach (var failed in filesTooLarge)
            {
                message += Environment.NewLine + Path.GetFileName(failed);
            }

            message += Environment.NewLine + Environment.NewLine;
        }

        if (xmlsNotSupported.Any())
        {
            message += ImportExportResources.GenericXmlNotSupportedMessage + StringResolver.ResolveString(-1973307195) + ImportExportResources.TheseFilesHaveNotBeenImportedMessage;
            foreach (var failed in xmlsNotSupported)
            {
                message += Environment.NewLine + Path.GetFileName(failed);
            }

            message += Environment.NewLine + Environment.NewLine;
        }

        if (filesNotSupported.Any())
        {
            message += ImportExportResources.UnsupportedFileFormatMessage + StringResolver.ResolveString(-1973307195) + ImportExportResources.TheseFilesHaveNotBeenImportedMessage;
            foreach (var failed in filesNotSupported)
            {
                message += Environment.NewLine + Path.GetFileName(failed);
            }

            message += Environment.NewLine + Environment.NewLine;
        }

        return message;
    }

    /// <summary>
    /// Exact, case-sensitive comparison against each resolved key, so callers must lowercase first,
    /// as Import does.
    /// </summary>
    private static bool MatchesExtension(string extension, params int[] extensionKeys)
    {
        return extensionKeys.Any(key => extension == StringResolver.ResolveString(key));
    }

    private async Task Import(IReadOnlyCollection<string> files, bool downloadFirst)
    {
        // A batch with sibling files is handed whole to the download step and nothing below runs
        // in this call.
        if (FileBatchRunner.FindSiblingFiles(files).Any())
        {
            DownloadFiles(files);
            return;
        }

        // Read before any insert, so that ShowDocumentIfFilled can tell whether this import is
        // what gave the document an extent.
        var skipFinish = documentModel.HasExtent();
        var itemFiles = new List<string>();
        var groupFiles = new List<string>();
        var cloudFiles = new List<string>();
        var filesToPreprocess = new List<string>();
        var noPhotogrammetryFiles = new List<string>();
        var genericXmlFiles = new List<string>();
        var tooLargeFiles = new List<string>();
        var unsupportedFiles = new List<string>();
        // Stays null until LoadItemsAsync below. SyncAsync reads it through its closure and is
        // only called or configured after that assignment.
        List<ImportResult> imported = null;

        foreach (var file in files)
        {
            var extension = Path.GetExtension(file)?.ToLower();
            if (MatchesExtension(extension, -1973153169))
            {
                // Files with this extension count as items only when the validator accepts them;
                // otherwise they are reported under the generic XML message.
                if (stringValidator.Validate(file))
                {
                    itemFiles.Add(file);
                }
                else
                {
                    genericXmlFiles.Add(file);
                }
            }
            else if (MatchesExtension(extension, -1973044038, -1973043981, -1973044466, -1973044357, -1973153195, -1973153192))
            {
                itemFiles.Add(file);
            }
            else if (MatchesExtension(extension, -1973152115, -1973152112))
            {
                groupFiles.Add(file);
            }
            else if (MatchesExtension(extension, -1973052221, -1973052007, -1973152089, -1973090473, -1973051912, -1973152086, -1973152079))
            {
                // Matches is tested before Excludes. A file that neither accepts is reported as
                // having no photogrammetry.
                if (stringFilter.Matches(file))
                {
                    cloudFiles.Add(file);
                }
                else if (stringFilter.Excludes(file))
                {
                    filesToPreprocess.Add(file);
                }
                else
                {
                    noPhotogrammetryFiles.Add(file);
                }
            }
            else if (!MatchesExtension(extension, -1973152188, -1973152181, -1973050810, -1973050800, -1973050701, -1973152162))
            {
                unsupportedFiles.Add(file);
            }
        }

        // Captures the bucket variables themselves, so whatever Filter leaves in tooLargeFiles
        // through its ref argument is what gets reported. The steps run in this order: insert the
        // loaded items, apply each cloud file, show the message, then maybe show the document.
        async Task SyncAsync()
        {
            await itemRepository.InsertItemsAsync(imported);
            foreach (var cloudFile in cloudFiles)
            {
                await stringFilter.ApplyAsync(cloudFile);
            }

            await ShowNotImportedMessage(noPhotogrammetryFiles, genericXmlFiles, unsupportedFiles, tooLargeFiles);
            ShowDocumentIfFilled(skipFinish);
        }

        // Both hand-offs re-enter Import with true for the files they produce, so those files are
        // sorted and synced in their own calls.
        stringFilter.Filter(f => Import(f, true), filesToPreprocess, ref tooLargeFiles);
        groupProcessor.ProcessGroups(groupFiles, f => Import(f, true));
        imported = await itemRepository.LoadItemsAsync(itemFiles);

        var hasDeferredFiles = filesToPreprocess.Any() || groupFiles.Any();
        // When only deferred work came out of this batch, it returns without syncing and leaves
        // the rest to the re-entrant calls.
        if (!(itemFiles.Any() || cloudFiles.Any()) && hasDeferredFiles)
        {
            return;
        }

        // True means sync now. False is the rerun after the download step, and there the sync
        // waits for a finish step.
        if (downloadFirst)
        {
            await SyncAsync();
            return;
        }

        var readyFiles = new List<string>();
        readyFiles.AddRange(itemFiles);
        readyFiles.AddRange(cloudFiles);
        // With nothing importable, the finish step lists the rejected files instead. For example,
        // a batch holding one unsupported file yields readyFiles holding just that file.
        if (readyFiles.Count == 0)
        {
            readyFiles.AddRange(genericXmlFiles);
            readyFiles.AddRange(noPhotogrammetryFiles);
            readyFiles.AddRange(unsupportedFiles);
        }

        // The work function returns null, so this step only labels the files as ready to insert
        // and runs SyncAsync on completion.
        stepController.Configure(
            (_) => null,
            SyncAsync,
            false,
            new Dictionary<ImportPreprocessState, string> { { ImportPreprocessState.Finished, StringResources.ReadyToInsert } },
            readyFiles,
            _ => readyFiles);
    }

    private void DownloadFiles(IReadOnlyCollection<string> files)
    {
        // Work is the download with its cancel callback. Completion reruns Import with false, so
        // the downloaded batch ends at a finish step.
        stepController.Configure(
            isCancelled => TryDownloadFiles(files, isCancelled),
            () => Import(files, false),
            true,
            new Dictionary<ImportPreprocessState, string> { { ImportPreprocessState.Busy, StringResources.DownloadingFiles } },
            files,
            _ => files.ToList());
    }

    /// <summary>
    /// Maps each path to its root path, skipping nulls and repeats. It then waits synchronously for
    /// FileBatchRunner to go through the batch, reporting progress only for mapped paths. It
    /// returns null whether the run finishes or is cancelled.
    /// </summary>
    private ValidationMessage TryDownloadFiles(IReadOnlyCollection<string> files, Func<double, bool> isCancelled)
    {
        try
        {
            IDictionary<string, string> masterFilesPath = new ConcurrentDictionary<string, string>();
            foreach (var filePath in files)
            {
                var downloadedFile = dropboxService.GetRootPathForLocalPath(filePath);
                if (downloadedFile != null && !masterFilesPath.ContainsKey(filePath))
                {
                    masterFilesPath.Add(filePath, downloadedFile);
                }
            }

            _ = FileBatchRunner.ProcessFilesAsync(files, (path) =>
            {
                if (!masterFilesPath.ContainsKey(path))
                {
                    return null;
                }

                return LocalDropboxPathHelper.GetDownloadProgress(masterFilesPath[path], path);
            }, (downloaded, total, current, count) =>
            {
                // Scales progress into 0.05 to 1.0. For example, 3 of 4 gives 0.05 + 0.75 × 0.95 =
                // 0.7625. A true result from isCancelled throws, and the catch below ends the
                // download early.
                var normalizedVal = 0.05 + ((double)downloaded / (double)total) * 0.95;
                if (isCancelled(normalizedVal))
                {
                    throw new OperationCanceledException();
                }

                return Task.CompletedTask;
            }).GetAwaiter().GetResult();
        }
        catch (OperationCanceledException)
        {
        }

        return null;
    }

    /// <summary>
    /// Opens the dialog only when BuildMessage returns a non-empty text, so a batch with no
    /// rejected files shows nothing.
    /// </summary>
    private async Task ShowNotImportedMessage(List<string> terrainMeshesWithoutExtension, List<string> xmlsNotSupported, List<string> filesNotSupported, List<string> filesTooLarge)
    {
        var message = BuildMessage(terrainMeshesWithoutExtension, xmlsNotSupported, filesNotSupported, filesTooLarge);
        if (!string.IsNullOrEmpty(message))
        {
            var caption = ImportExportResources.CouldNotImportFileCaption;
            await fileDialogService.RenameAsync(message, caption);
        }
    }

    /// <summary>
    /// Shows the view only when the document had no extent before this import and has one now.
    /// </summary>
    private void ShowDocumentIfFilled(bool skipFinish)
    {
        if (!skipFinish && documentModel.HasExtent())
        {
            visibility.Show();
        }
    }
}
