/*
 * Runs a project session through its three lifecycle calls, each on the UI thread. Start reads a
 * project identifier from the text stream and, when one is present, passes it as a Guid to the
 * session service; Stop flushes that stream. Restart runs prompts and state checks that can each
 * end it early, then reopens the document session, clears the session service and may close the
 * stream.
 */
using PostSharp.Patterns.Threading;
using System;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.ApplicationMode;
using DorveTo.Core.Common.Domain.MessageBox;
using DorveTo.Core.Resources.L10N.Biz;

internal sealed class ProjectSessionController : IAsyncLifecycle
{
    private readonly IGuiModeSource guiModeSource;
    private readonly ITextStream textStream;
    private readonly ISessionService sessionService;
    private readonly IDocumentSession documentSession;
    private readonly IFileDialogService fileDialogService;
    private readonly Cache2 cache;
    private readonly IStateFlags stateFlags;

    public ProjectSessionController(
        IGuiModeSource guiModeSource,
        ITextStream textStream,
        ISessionService sessionService,
        IDocumentSession documentSession,
        IFileDialogService fileDialogService,
        Cache2 cache,
        IStateFlags stateFlags)
    {
        this.guiModeSource = guiModeSource;
        this.textStream = textStream;
        this.sessionService = sessionService;
        this.documentSession = documentSession;
        this.fileDialogService = fileDialogService;
        this.cache = cache;
        this.stateFlags = stateFlags;
    }

    [UIThread]
    async Task IAsyncLifecycle.Start()
    {
        var projectId = await this.textStream.ReadTextAsync();

        if (string.IsNullOrEmpty(projectId))
        {
            return;
        }

        this.stateFlags.IsLoaded();

        // Guid.Parse throws FormatException if the non-empty text is not a well-formed GUID.
        await this.sessionService.Close(Guid.Parse(projectId));
    }

    [UIThread]
    async Task IAsyncLifecycle.Stop()
    {
        await this.textStream.FlushAsync();

        this.stateFlags.IsLoaded();
    }

    [UIThread]
    async Task IAsyncLifecycle.Restart()
    {
        // Only these two modes get the sign-out prompt; other modes go straight to the
        // unsaved-changes check.
        if (this.guiModeSource.GetGuiMode() == ApplicationGuiMode.NoCanvas ||
            this.guiModeSource.GetGuiMode() == ApplicationGuiMode.Normal)
        {
            if (!await this.fileDialogService.ExistsAsync(
                    string.Format(
                        LicenseResources.CloseProjectToSignOutMessage,
                        Environment.NewLine),
                    LicenseResources.CloseProjectToSignOutCaption))
            {
                return;
            }

            // A true result also ends the restart before any state or session changes.
            if (await this.cache.CanCloseAsync())
            {
                return;
            }
        }

        // Runs only when the flags are enabled, a status can be read and that status names a
        // project.
        if (this.stateFlags.IsEnabled() &&
            this.stateFlags.TryReadStatus(out var projectName, out var isModified) &&
            !string.IsNullOrEmpty(projectName))
        {
            var save = false;

            if (isModified)
            {
                var message = string.Format(
                    GeneralProjectFunctionsResources.UnsavedChangesWarningMessage,
                    Environment.NewLine,
                    projectName);

                var projectSaveResult = await this.fileDialogService.ShowMessageBoxAsync(
                    message,
                    GeneralProjectFunctionsResources.UnsavedChangesWarningCaption);

                // Yes sets save, Cancel abandons the restart, and any other result, such as No,
                // leaves save false.
                switch (projectSaveResult)
                {
                    case MessageBoxResult.Yes:
                        save = true;
                        break;
                    case MessageBoxResult.Cancel:
                        return;
                }
            }

            // An unmodified project also reaches here, always with save false.
            this.stateFlags.SetActive(save);
        }

        await this.documentSession.OpenAsync();

        this.sessionService.Clear();

        // The stream is closed only when the flags report visible, after the session service has
        // been cleared.
        if (this.stateFlags.IsVisible())
        {
            await this.textStream.CloseAsync();
        }
    }
}
