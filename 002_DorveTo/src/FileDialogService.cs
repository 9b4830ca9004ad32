/*
 * Wraps the standard open, save and folder dialogs behind two service interfaces and returns each
 * result as an already-completed task. Each method builds a dialog, shows it modally and yields
 * null or an empty result on cancel. Both save-path methods share one helper that also derives a
 * file extension from the filter entry selected when the dialog closed.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Win32;
using PostSharp.Patterns.Threading;

/// <summary>
/// 標準ダイアログ関連の機能を提供します。
/// </summary>
[Dispatched]
internal sealed class FileDialogService : ITextFileService, IFileResolver
{
    /// <summary>
    /// Keeps only the path from the helper's pair, so the caller gets null when the user cancels.
    /// </summary>
    Task<string> IFileResolver.ResolveAsync(string filter, int filterIndex, string initialDirectory, string defaultFileName)
    {
        var tuple = SaveFileDialogStatic(filter, filterIndex, initialDirectory, defaultFileName);

        return Task.FromResult(tuple?.Item1);
    }

    /// <summary>
    /// Returns the chosen path, or null on cancel.
    /// </summary>
    Task<string> ITextFileService.ReadTextAsync(string filter, int filterIndex, string initialDirectory, string title)
    {
        var dialog =
            new OpenFileDialog()
            {
                Filter = filter,
                FilterIndex = filterIndex,
                InitialDirectory = initialDirectory,
                Title = title,
                ValidateNames = false
            };

        string filePath = null;
        if (dialog.ShowDialog() == true)
        {
            filePath = dialog.FileName;
        }
        return Task.FromResult(filePath);
    }

    /// <summary>
    /// Cancel yields an empty array rather than null, so callers can enumerate the result without a
    /// null check.
    /// </summary>
    Task<string[]> ITextFileService.ReadLinesAsync(string filter, int filterIndex, string initialDirectory, string title)
    {
        var dialog =
            new OpenFileDialog()
            {
                Filter = filter,
                FilterIndex = filterIndex,
                InitialDirectory = initialDirectory,
                Title = title,
                Multiselect = true,
                CheckFileExists = true,
                CheckPathExists = true,
                ValidateNames = false
            };
        string[] filePaths = Array.Empty<string>();
        if (dialog.ShowDialog() == true)
        {
            filePaths = dialog.FileNames;
        }
        return Task.FromResult(filePaths);
    }

    /// <summary>
    /// Uses the WinForms folder picker, preselecting defaultDirectory, and returns the chosen
    /// folder or null.
    /// </summary>
    Task<string> ITextFileService.ReadEncodedTextAsync(string defaultDirectory, string description)
    {
        var dialog = new System.Windows.Forms.FolderBrowserDialog()
        {
            Description = description,
            SelectedPath = defaultDirectory
        };
        string selectedPath = null;
        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            selectedPath = dialog.SelectedPath;
        }
        return Task.FromResult(selectedPath);
    }

    /// <summary>
    /// The extension is filled even when the path is null after a cancel.
    /// </summary>
    Task<Tuple<string, string>> IFileResolver.ResolveWithNameAsync(string filter, int filterIndex, string initialDirectory, string defaultFileName)
    {
        var tuple = SaveFileDialogStatic(filter, filterIndex, initialDirectory, defaultFileName);

        return Task.FromResult(tuple);
    }

    static Tuple<string, string> SaveFileDialogStatic(string filter, int filterIndex, string initialDirectory, string defaultFileName)
    {
        string filePath = null;
        var dialog =
            new SaveFileDialog()
            {
                Filter = filter,
                FilterIndex = filterIndex,
                InitialDirectory = initialDirectory,
                FileName = defaultFileName
            };
        if (dialog.ShowDialog() == true)
        {
            filePath = dialog.FileName.Trim();
        }

        // Reads FilterIndex after the dialog closes, so the extension follows the filter the user
        // last picked.
        var extension = RetrieveExtensionFromFilter(dialog.Filter, dialog.FilterIndex);

        return Tuple.Create(filePath, extension);
    }

    /// <summary>
    /// Filter entries alternate description and pattern, and FilterIndex is 1-based, so entry n's
    /// pattern sits at 2n-1. With "Text|*.txt;*.log" and index 1, this gives "*.txt" and then
    /// ".txt". An index of 0 maps to -1 and throws.
    /// </summary>
    static string RetrieveExtensionFromFilter(string filter, int filterIndex)
    {
        var filters = filter.Split('|');
        var index = filterIndex * 2 - 1;

        return filters[index].Split(';')[0].Trim(' ', '*');
    }
}
