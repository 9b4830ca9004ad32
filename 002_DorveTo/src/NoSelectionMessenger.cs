/*
 * Shows a "nothing selected" notice for each of the three IAsyncNameChecker operations.
 * CreateAsync reports that no boundary is selected, RenameAsync that no surface is selected, and
 * DeleteAsync that neither is selected. Each private helper reads a caption and a message format
 * from ProjectTreeResources and formats the message with the platform newline and the given name.
 * It then passes the message and caption to CopyFileAsync of the injected dialog service and
 * returns that call's task unchanged, so awaiting the checker awaits the dialog service.
 */
using System.Threading.Tasks;

// ==============================================================================================================================================
// This class shows the messages displayed when no surface or boundary is selected.
// ==============================================================================================================================================
internal sealed class NoSelectionMessenger : IAsyncNameChecker
{
    // ==========================================================================================================================================
    // FIELDS
    // ==========================================================================================================================================

    private readonly IFileDialogService _dialogService;



    // ==========================================================================================================================================
    // CONSTRUCTORS
    // ==========================================================================================================================================

    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    public NoSelectionMessenger(IFileDialogService dialogService)
    {
        // This is the only state the class keeps, and every notice goes through it.
        _dialogService = dialogService;
    }



    // ==========================================================================================================================================
    // METHODS - INTERFACE IMPLEMENTATION
    // ==========================================================================================================================================

    /// <inheritdoc/>
    Task IAsyncNameChecker.CreateAsync(string name)
    {
        // The create operation uses the no-boundary notice, while rename and delete use the other
        // two.
        return ShowNoBoundarySelectedAsync(name);
    }

    /// <inheritdoc/>
    Task IAsyncNameChecker.RenameAsync(string name)
    {
        return ShowNoSurfaceSelectedAsync(name);
    }

    /// <inheritdoc/>
    Task IAsyncNameChecker.DeleteAsync(string name)
    {
        return ShowNoBoundaryOrSurfaceSelectedAsync(name);
    }



    // ==========================================================================================================================================
    // PRIVATE METHODS
    // ==========================================================================================================================================

    private Task ShowNoBoundarySelectedAsync(string name)
    {
        var cap = DorveTo.Core.Resources.L10N.Biz.ProjectTreeResources.NoBoundarySelectedCaption;
        // The format gets Environment.NewLine as argument 0 and the name as argument 1;
        // string.Format throws FormatException if the resource refers to any placeholder above
        // {1}.
        var msg = string.Format(DorveTo.Core.Resources.L10N.Biz.ProjectTreeResources.NoBoundarySelectedMessage, System.Environment.NewLine, name);
        // The message goes first and the caption second, matching the argument order that all
        // three helpers use.
        return _dialogService.CopyFileAsync(msg, cap);
    }

    /// <summary>
    /// The same pattern as the boundary helper, but with the no-surface caption and format.
    /// </summary>
    private Task ShowNoSurfaceSelectedAsync(string name)
    {
        var cap = DorveTo.Core.Resources.L10N.Biz.ProjectTreeResources.NoSurfaceSelectedCaption;
        var msg = string.Format(DorveTo.Core.Resources.L10N.Biz.ProjectTreeResources.NoSurfaceSelectedMessage, System.Environment.NewLine, name);
        return _dialogService.CopyFileAsync(msg, cap);
    }

    /// <summary>
    /// The same pattern again, with the combined no-boundary-or-surface caption and format.
    /// </summary>
    private Task ShowNoBoundaryOrSurfaceSelectedAsync(string name)
    {
        var cap = DorveTo.Core.Resources.L10N.Biz.ProjectTreeResources.NoBoundaryOrSurfaceSelectedCaption;
        var msg = string.Format(DorveTo.Core.Resources.L10N.Biz.ProjectTreeResources.NoBoundaryOrSurfaceSelectedMessage, System.Environment.NewLine, name);
        return _dialogService.CopyFileAsync(msg, cap);
    }
}
