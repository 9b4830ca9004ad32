/// <summary>
/// Puts awaitable file operations and user prompts behind one contract. Copy, rename and text
/// writing take paths, while the prompt methods take a title and a message and return a bool or a
/// MessageBoxResult.
/// </summary>
interface IFileDialogService {
    System.Threading.Tasks.Task CopyFileAsync(string source, string destination);
    System.Threading.Tasks.Task<bool> ConfirmOverwriteAsync(string title, string message);
    System.Threading.Tasks.Task<bool> TryDeleteAsync(string title, string message);
    System.Threading.Tasks.Task RenameAsync(string source, string destination);
    /// <summary>
    /// Unlike a file check on a path, this takes a title and a message, the same as the prompt
    /// methods.
    /// </summary>
    System.Threading.Tasks.Task<bool> ExistsAsync(string title, string message);
    System.Threading.Tasks.Task<DorveTo.Core.Common.Domain.MessageBox.MessageBoxResult> ShowMessageBoxAsync(string title, string message);
    System.Threading.Tasks.Task WriteTextAsync(string path, string text);
}
