/*
 * Supplies a per-product temporary folder path that is computed lazily and cached. Refresh creates
 * the folder and stores its path in a text setting, while RefreshAsync and every error reported by
 * the error source delete it recursively. Deletion is best-effort because any exception is
 * swallowed.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using DorveTo.Core.Common.Facade;

/// <summary>
/// Provides the application's temporary folder and deletes it after errors.
/// </summary>
internal sealed class TempFolderCleaner : IBrowserInfo, IAsyncRefreshable
{
    /// <summary>
    /// Null until the first GetTempFolder call; after that the path never changes, even if the
    /// override directory appears later.
    /// </summary>
    private string tempFolder;
    private readonly ITextSetting textSetting;

    public TempFolderCleaner(IErrorSource errorSource, ITextSetting textSetting)
    {
        this.textSetting = textSetting;
        // Each error emitted triggers a delete, and the subscription handle is not stored.
        errorSource.ObserveErrors().Subscribe(exception => DeleteTempFolder());
    }

    private string GetTempFolder()
    {
        if (tempFolder == null)
        {
            string folderName = AppPaths.GetProductName() + StringResolver.ResolveString(-1973059213);
            string tempPath = Path.GetTempPath();
            tempFolder = Path.Combine(tempPath, folderName);
            string overridePath = SpecialSettingsHelper.GetTempDirectoryOverride();
            // Directory.Exists returns false for null, empty or missing paths, so the override
            // applies only when it names an existing directory.
            if (Directory.Exists(overridePath))
            {
                tempFolder = Path.Combine(overridePath, folderName);
            }
        }
        return tempFolder;
    }

    string IBrowserInfo.GetDescription()
    {
        return GetTempFolder();
    }

    void IAsyncRefreshable.Refresh()
    {
        PathHelper.EnsureFolder(GetTempFolder());
        textSetting.SetValue(GetTempFolder());
    }

    Task IAsyncRefreshable.RefreshAsync()
    {
        DeleteTempFolder();
        return Task.CompletedTask;
    }

    private void DeleteTempFolder()
    {
        // If deletion fails partway, for example on a locked file, the error is ignored and some
        // contents may remain.
        try
        {
            if (Directory.Exists(GetTempFolder()))
            {
                Directory.Delete(GetTempFolder(), true);
            }
        }
        catch (Exception)
        {
        }
    }
}
