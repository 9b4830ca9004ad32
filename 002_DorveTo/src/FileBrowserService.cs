using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.ToastNotification;
using DorveTo.Core.Resources.L10N.Biz;
using DorveTo.Core.Resources.L10N.Common;

/// <summary>
/// Implements ITextService explicitly, so these members are reachable only through an ITextService
/// reference.
/// </summary>
internal sealed class FileBrowserService : ITextService
{
    private readonly IDropboxService3 _dropboxService;
    private readonly IFileDialogService _fileDialogService;
    private readonly ITextFileService _textFileService;
    private readonly IToastPresenter _toastPresenter;
    private readonly IFileResolver _fileResolver;

    public FileBrowserService(IDropboxService3 dropboxService, IFileDialogService fileDialogService, ITextFileService textFileService, IToastPresenter toastPresenter, IFileResolver fileResolver)
    {
        _dropboxService = dropboxService;
        _fileDialogService = fileDialogService;
        _textFileService = textFileService;
        _toastPresenter = toastPresenter;
        _fileResolver = fileResolver;
    }

    async Task<string> ITextService.GetDefault()
    {
        string description = MessageResources.NewProject_BrowseForFolderDialogDescription;
        string path = _dropboxService.GetDropboxTeamPath();

        string value;
        try
        {
            value = await _textFileService.ReadEncodedTextAsync(path, description);
        }
        catch (Exception ex)
        {
            ExceptionReporter.LogError(ex, false);
            return null;
        }

        // An empty result means no folder was chosen; saving it would overwrite the remembered
        // location.
        if (!string.IsNullOrEmpty(value))
        {
            _dropboxService.SetLocalSharedFolderPath(value);
        }

        return value;
    }

    async Task<string> ITextService.Describe(string path, int mode, string extension)
    {
        try
        {
            // The mode argument is ignored here; 1 is always passed.
            return await _textFileService.ReadTextAsync(path, 1, extension, StringResources.Open);
        }
        catch (Exception ex)
        {
            ExceptionReporter.LogError(ex, false);
            return null;
        }
    }

    async Task<string> ITextService.Localize(string path, int mode, string filter)
    {
        string text = _dropboxService.GetLastRemotePath();

        string result;
        try
        {
            result = await _textFileService.ReadTextAsync(path, 1, text, filter);
        }
        catch (Exception ex)
        {
            await _toastPresenter.ShowToastAsync(ToastNotificationType.Failure, string.Format(MessageResources.BrowseFile_FailToast, ex.Message));
            ExceptionReporter.LogError(ex, false);
            _dropboxService.SetLastRemotePath(_dropboxService.GetDocumentsFolder());
            return null;
        }

        if (!string.IsNullOrEmpty(result))
        {
            // Only the containing folder is remembered, so the next dialog opens beside the chosen
            // file.
            string directoryName = Path.GetDirectoryName(result);
            _dropboxService.SetLastRemotePath(directoryName);
        }

        return result;
    }

    async Task<string> ITextService.Format(string path, int mode)
    {
        string text = _dropboxService.GetPersonalRootFullName();

        string result;
        try
        {
            result = await _textFileService.ReadTextAsync(path, 0, text, StringResources.Open);
        }
        catch (Exception ex)
        {
            await _toastPresenter.ShowToastAsync(ToastNotificationType.Failure, string.Format(MessageResources.BrowseFile_FailToast, ex.Message));
            ExceptionReporter.LogError(ex, false);
            _dropboxService.SetPersonalRootFullName(_dropboxService.GetDocumentsFolder());
            return null;
        }

        if (!string.IsNullOrEmpty(result))
        {
            string directoryName = Path.GetDirectoryName(result);
            _dropboxService.SetPersonalRootFullName(directoryName);
        }

        return result;
    }

    async Task<string> ITextService.Apply(string path, int filterIndex, bool appendExtension)
    {
        string text = _dropboxService.GetLastLocalPath();

        Tuple<string, string> tuple;
        try
        {
            tuple = await _fileResolver.ResolveWithNameAsync(path, filterIndex, text, null);
        }
        catch (Exception ex)
        {
            await _toastPresenter.ShowToastAsync(ToastNotificationType.Failure, string.Format(MessageResources.BrowseSavePath_FailToast, ex.Message));
            ExceptionReporter.LogError(ex, false);
            // After a dialog failure the remembered folder is reset to the default, so the next
            // attempt does not start from the location that may have caused it.
            _dropboxService.SetLastLocalPath(_dropboxService.GetDocumentsFolder());
            return null;
        }

        string result = null;
        // Item1 is the chosen path and Item2 the extension used when appending; a null tuple or
        // empty path means the dialog was cancelled, so null is returned and the stored folder is
        // left unchanged.
        if (tuple != null && !string.IsNullOrEmpty(tuple.Item1))
        {
            result = tuple.Item1;
            string directoryName = Path.GetDirectoryName(result);
            _dropboxService.SetLastLocalPath(directoryName);
            if (appendExtension)
            {
                result = AppendExtensionName(result, tuple.Item2);
            }
        }

        return result;
    }

    async Task<string> ITextService.Translate(string folder, int option, string initialPath)
    {
        // A caller-supplied initialPath takes precedence over the remembered team path.
        string text = !string.IsNullOrEmpty(initialPath) ? initialPath : _dropboxService.GetDropboxTeamPath();

        string result;
        try
        {
            string filter = StringResolver.ResolveString(-1973052623) + ProductSettings.ProductKeyword();
            result = await _fileResolver.ResolveAsync(folder, option, text, filter);
        }
        catch (Exception ex)
        {
            await _toastPresenter.ShowToastAsync(ToastNotificationType.Failure, string.Format(MessageResources.BrowseSavePath_FailToast, ex.Message));
            ExceptionReporter.LogError(ex, false);
            _dropboxService.SetLocalSharedFolderPath(_dropboxService.GetDocumentsFolder());
            return null;
        }

        if (!string.IsNullOrEmpty(result))
        {
            string directoryName = Path.GetDirectoryName(result);
            _dropboxService.SetLocalSharedFolderPath(directoryName);
        }

        return result;
    }

    async Task<IReadOnlyCollection<string>> ITextService.GetSuggestions(string path, int mode, string filter)
    {
        string text = _dropboxService.GetLastRemotePath();

        List<string> list;
        try
        {
            list = new List<string>(await _textFileService.ReadLinesAsync(path, 1, text, filter));
        }
        catch (Exception ex)
        {
            await _toastPresenter.ShowToastAsync(ToastNotificationType.Failure, string.Format(MessageResources.BrowseFile_FailToast, ex.Message));
            ExceptionReporter.LogError(ex, false);
            _dropboxService.SetLastRemotePath(_dropboxService.GetDocumentsFolder());
            // Returns an empty list rather than null, so callers can enumerate the result without
            // a null check.
            return new List<string>();
        }

        // For a multi-select, the folder of the first file is remembered; all files are assumed to
        // share one folder.
        if (list.Any())
        {
            string directoryName = Path.GetDirectoryName(list[0]);
            _dropboxService.SetLastRemotePath(directoryName);
            return list;
        }

        return list;
    }

    /// <summary>
    /// Expects non-null path and ext; a null ext makes EndsWith throw.
    /// </summary>
    private static string AppendExtensionName(string path, string ext)
    {
        string result = path;
        // The check is case-sensitive, so "a.XML" with ext ".xml" still gets ".xml" appended,
        // giving "a.XML.xml".
        if (!path.EndsWith(ext))
        {
            // For the two Estl extensions a trailing ".txt" is replaced rather than kept, e.g.
            // "survey.txt" becomes "survey" plus ext instead of "survey.txt" plus ext.
            if (ext.Equals(EstlFormat.Ext, StringComparison.OrdinalIgnoreCase) || ext.Equals(EstlFormat.Ext2, StringComparison.OrdinalIgnoreCase))
            {
                if (path.EndsWith(".txt"))
                {
                    result = path.Substring(0, path.Length - 4) + ext;
                    return result;
                }
            }

            // Any other name just gets ext appended, e.g. "points" with ".csv" becomes
            // "points.csv".
            result += ext;
        }

        return result;
    }

    async Task<bool> ITextService.IsValid(string path)
    {
        // A file that is not locked passes at once, with no prompt.
        if (FileUtilities.IsFileLocked(path))
        {
            string messageTxt = string.Format(ImportExportResources.OutputFileLockedMessage, path, Environment.NewLine, StringResources.Yes, StringResources.No);
            string text = ImportExportResources.OutputFileLockedCaption;
            // Retries recursively: each time the user agrees, the lock is checked again, so it
            // returns true only once the file is no longer locked, and false as soon as the user
            // declines.
            if (await _fileDialogService.TryDeleteAsync(messageTxt, text) && await ((ITextService)this).IsValid(path))
            {
                return true;
            }

            return false;
        }

        return true;
    }
}
