/*
 * Drives the project-loading progress panel and the reprojecting indicator on the active main
 * view. RunAsync must run before CheckAsync, since it creates the progress view model that
 * CheckAsync reads; Reset only collapses the panel and keeps that model. Initialize and Shutdown
 * toggle the reprojecting view independently of the progress panel.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using PostSharp.Patterns.Threading;
using DorveTo.Core.WPF.View.Ribbon;
using DorveTo.Core.WPF.View.View.Progress;
using DorveTo.Core.WPF.ViewModel;

/// <summary>
/// PostSharp's Dispatched attribute marshals the calls onto the UI thread that owns the views.
/// </summary>
[Dispatched]
internal sealed class ProjectLoadingPresenter : ILocalSource, IAsyncCommands3, IRenderLifecycle2
{
    private readonly Func<IMainView> mainViewProvider;

    private IMainView mainView;

    /// <summary>
    /// Holds the model from the latest RunAsync and stays null until the first call.
    /// </summary>
    private IStatusReporter viewModel;

    public ProjectLoadingPresenter(Func<IMainView> mainViewProvider)
    {
        this.mainViewProvider = mainViewProvider;
    }

    /// <summary>
    /// Calls the provider on first access only and caches the result.
    /// </summary>
    private IMainView MainView => mainView ?? (mainView = mainViewProvider());

    private IMainView ActiveMainView => MainView.ActiveMainView;

    private ProjectLoadingProgressView ProgressView => ActiveMainView.ProjectLoadingProgressView;

    Task IAsyncCommands3.RunAsync(string title, string message)
    {
        ProjectLoadingProgressViewModel progressViewModel = new ProjectLoadingProgressViewModel();
        viewModel = progressViewModel;
        UpdateView(progressViewModel);
        return Task.CompletedTask;
    }

    void IAsyncCommands3.Reset()
    {
        HideView();
    }

    Task<bool> IAsyncCommands3.CheckAsync(double progress, string note)
    {
        // When the view model reports cancelled, the update is skipped and true is returned.
        if (viewModel.IsCancelled())
        {
            return Task.FromResult(true);
        }

        // The fraction is scaled to a percentage, so a progress of 0.35 sets a level of 35.0.
        viewModel.SetLevel(progress * 100.0);
        viewModel.SetLabel(note);
        return Task.FromResult(false);
    }

    void IRenderLifecycle2.Initialize()
    {
        ShowReprojectingView();
    }

    void IRenderLifecycle2.Shutdown()
    {
        HideReprojectingView();
    }

    private void UpdateView(ProjectLoadingProgressViewModel progressViewModel)
    {
        // The data context is assigned before the panel is shown, so it appears already bound to
        // the new model.
        ProgressView.DataContext = progressViewModel;
        ProgressView.Visibility = Visibility.Visible;
    }

    private void HideView()
    {
        ProgressView.Visibility = Visibility.Collapsed;
    }

    private void ShowReprojectingView()
    {
        ActiveMainView.ShowProjectReprojectingView(true);
    }

    private void HideReprojectingView()
    {
        ActiveMainView.ShowProjectReprojectingView(false);
    }
}
