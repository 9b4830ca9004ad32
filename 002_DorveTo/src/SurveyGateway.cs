/*
 * Implements the file-dialog interface by forwarding each call and its two strings to one
 * dialog-service call, returning that call's result. A status-monitor scope is started before each
 * dialog call and stays open until the dialog's task completes.
 */
using System;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.MessageBox;

internal sealed class SurveyGateway : IFileDialogService
{
	private readonly IStatusMonitor _statusMonitor;

	private readonly IDialogService _dialogService;

	public SurveyGateway(IStatusMonitor statusMonitor, IDialogService dialogService)
	{
		_statusMonitor = statusMonitor;
		_dialogService = dialogService;
	}

	async Task IFileDialogService.CopyFileAsync(string tag, string text)
	{
		// The scope is disposed only after the awaited dialog finishes or throws, so the monitor
		// covers the whole time the dialog is shown.
		using (_statusMonitor.Start())
		{
			await _dialogService.ShowInfo(tag, text);
		}
	}

	async Task<bool> IFileDialogService.ConfirmOverwriteAsync(string tag, string title)
	{
		using (_statusMonitor.Start())
		{
			return await _dialogService.ConfirmAction(tag, title);
		}
	}

	async Task<bool> IFileDialogService.TryDeleteAsync(string tag, string text)
	{
		using (_statusMonitor.Start())
		{
			return await _dialogService.ConfirmDelete(tag, text);
		}
	}

	async Task IFileDialogService.RenameAsync(string tag, string text)
	{
		using (_statusMonitor.Start())
		{
			await _dialogService.ShowError(tag, text);
		}
	}

	/// <summary>
	/// The url is passed as the dialog's second string, and the dialog's confirmation is returned
	/// as the result.
	/// </summary>
	async Task<bool> IFileDialogService.ExistsAsync(string tag, string url)
	{
		using (_statusMonitor.Start())
		{
			return await _dialogService.ConfirmOverwrite(tag, url);
		}
	}

	async Task<MessageBoxResult> IFileDialogService.ShowMessageBoxAsync(string tag, string text)
	{
		using (_statusMonitor.Start())
		{
			return await _dialogService.ShowMessage(tag, text);
		}
	}

	async Task IFileDialogService.WriteTextAsync(string tag, string text)
	{
		using (_statusMonitor.Start())
		{
			await _dialogService.ShowWarning(tag, text);
		}
	}
}
