using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// Imports files into the open project: the user picks them in the file browser (which remembers
/// the last folder), or drops them; the import coordinator routes each by its extension.
/// </summary>
internal sealed class ImportService
{
    /// <summary>Lists every file; the coordinator reports the ones it cannot import.</summary>
    private const string AllFilesFilter = "*.*|*.*";

    private readonly ITextService _fileBrowser;
    private readonly IStringBatchProcessor _importCoordinator;

    public ImportService(ITextService fileBrowser, IStringBatchProcessor importCoordinator)
    {
        _fileBrowser = fileBrowser;
        _importCoordinator = importCoordinator;
    }

    /// <summary>The files picked in the browser; empty when the user picks none.</summary>
    public Task<IReadOnlyCollection<string>> GetPropertiesToImportBySelection()
    {
        return _fileBrowser.GetSuggestions(string.Empty, 1, AllFilesFilter);
    }

    public Task ImportAsync(IReadOnlyCollection<string> files)
    {
        return _importCoordinator.ProcessBatchAsync(files);
    }
}
