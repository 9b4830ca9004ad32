/*
 * Shows progress in two separate ways. The first is an embedded progress bar in the active main
 * view, fed by a ProgressViewModel through RunAsync, CheckAsync and Reset. The second is a
 * standalone window managed by BeginSessionAsync and EndSessionAsync. The main view comes from the
 * injected factory on first use and is cached after that. Each of the two kinds keeps its own
 * state in a field.
 */
using System;
using System.Threading.Tasks;
using PostSharp.Patterns.Threading;
using DorveTo.Core.WPF.View.Ribbon;
using DorveTo.Core.WPF.View.View.Progress;
using DorveTo.Core.WPF.ViewModel;

internal sealed class ProgressService : IProgressOperations, IAsyncCommands3
{
	private readonly Func<IMainView> _mainViewFactory;

	private    IMainView                _mainView;
	private    IStatusReporter          _progressViewModel;
	private    ProgressBarWindowView    _progressBarWindow;

	public ProgressService(Func<IMainView> mainViewFactory)
	{
		_mainViewFactory = mainViewFactory;
	}

	private IMainView GetMainView()
	{
		// The factory runs at most once, and only when a display call first needs the view.
		return _mainView ?? (_mainView = _mainViewFactory());
	}

	private IMainView GetActiveMainView()
	{
		return this.GetMainView().ActiveMainView;
	}

	#region Method overrided with Advices

	/// <summary>
	/// PostSharp's [Dispatched] aspect marshals these calls to the UI thread, where the WPF
	/// controls below may be touched.
	/// </summary>
	[Dispatched]
	Task IAsyncCommands3.RunAsync(string title, string initialMessage)
	{
		var progressViewModel = new ProgressViewModel(title, initialMessage);
		// Each run replaces the stored view model, so later CheckAsync calls report on the latest
		// run.
		this._progressViewModel = progressViewModel;

		this.ReportProgressOnAssignedControl(progressViewModel);

		return Task.CompletedTask;
	}

	[Dispatched]
	Task IProgressOperations.BeginSessionAsync(string title, string message)
	{
		// An open window is reused by updating its texts rather than opening a second one.
		if (!(this._progressBarWindow is null))
		{
			this._progressBarWindow.UpdateTexts(title, message);
		}
		else
		{
			this._progressBarWindow = ProgressBarWindowView.Show(title, message);
		}

		return Task.CompletedTask;
	}

	[Dispatched]
	Task IProgressOperations.EndSessionAsync()
	{
		this.TryCloseProgressBarWindow();

		return Task.CompletedTask;
	}

	[Dispatched]
	void IAsyncCommands3.Reset()
	{
		// Only the embedded bar is hidden. _progressViewModel is kept, so CheckAsync still works
		// after Reset.
		this.TerminateProgressReporting();
	}

	[Dispatched]
	Task<bool> IAsyncCommands3.CheckAsync(double percentage, string message)
	{
		// RunAsync must have run first, or the view model is null. While IsCancelled is true, the
		// call returns true without changing the display.
		if (this._progressViewModel.IsCancelled()) return Task.FromResult(true);

		// The percentage arrives as a fraction: 0.25 becomes level 25.
		this._progressViewModel.SetLevel(percentage * 100);
		this._progressViewModel.SetLabel(message);

		// False tells the caller the run was not cancelled.
		return Task.FromResult(false);
	}

	#endregion

	#region Further advicing and private methods

	private void ReportProgressOnAssignedControl(ProgressViewModel progressViewModel)
	{
		var mainView = this.GetActiveMainView();
		mainView.ProgressBarEmbeddedView.DataContext = progressViewModel;
		mainView.ProgressBarEmbeddedView.Visibility  = System.Windows.Visibility.Visible;
	}

	private void TerminateProgressReporting()
	{
		var mainView = this.GetActiveMainView();
		mainView.ProgressBarEmbeddedView.Visibility = System.Windows.Visibility.Collapsed;
	}

	private void TryCloseProgressBarWindow()
	{
		if (!(this._progressBarWindow is null))
		{
			this._progressBarWindow.Close();
			// Clearing the field lets the next BeginSessionAsync open a new window, and makes a
			// repeated EndSessionAsync do nothing.
			this._progressBarWindow = null;
		}
	}

	#endregion
}
