/*
 * Drives a button that prompts the user to connect Dropbox. The constructor subscribes to the
 * connection stream, and each emitted set of connections recomputes whether the button should
 * show. The command opens the connections pane in the backstage view and can run only while
 * IsAppLicensed is true.
 */
namespace DorveTo.Core.WPF.ViewModel.ViewModel.Dropbox {
	using System;
	using System.Windows.Input;

	using PostSharp.Patterns.Model;

	using DorveTo.Core.WPF.ViewModel.Contract;
	using DorveTo.Core.WPF.ViewModel.Infrastructure;
	using DorveTo.Vs.WPF.ViewModel.Backstage;

	[NotifyPropertyChanged]
	class ConnectYourDropboxButtonViewModel : ViewModelBase {
		private bool _isConnectYourDropboxButtonVisible;
		private readonly VsBackstageViewModel _backstageViewModel;

		/// <summary>The button is shown while no Dropbox account is connected.</summary>
		public ConnectYourDropboxButtonViewModel(IViewModelObservables viewModelObservables, VsBackstageViewModel backstageViewModel,
			IDropboxService2 cloudStorageConnectionFeatureService)
			: base(viewModelObservables, true) {
			_backstageViewModel = backstageViewModel;
			// The button shows when the pair is null or has no connected Dropbox connection. For
			// example, a null pair gives null != true, which is true, so the button appears.
			cloudStorageConnectionFeatureService.ObserveConnections().Subscribe(connections =>
				SetConnectYourDropboxButtonVisibilityTo(connections.GetConnectionsPair()?.HasConnectedDropboxConnection != true));
		}

		public bool IsConnectYourDropboxButtonVisible {
			get => _isConnectYourDropboxButtonVisible;
			private set => _isConnectYourDropboxButtonVisible = value;
		}

		/// <summary>
		/// Each read builds a new RelayCommand and passes it to BindProperty with IsAppLicensed as
		/// the watched property.
		/// </summary>
		[IgnoreAutoChangeNotification]
		public ICommand OpenConnectionsInBackstageCommand {
			get {
				return PropertyBindingExtensions.BindProperty(
					new RelayCommand(
						() =>
						{
							_backstageViewModel.OpenConnectionsPane();
						},
						() => IsAppLicensed),
					this,
					x => x.IsAppLicensed);
			}
		}

		private void SetConnectYourDropboxButtonVisibilityTo(bool mustShowButton) {
			IsConnectYourDropboxButtonVisible = mustShowButton;
		}

		private void OpenConnectionsInBackstage() {
			_backstageViewModel.OpenConnectionsPane();
		}

		private bool CanOpenConnectionsInBackstage() {
			return IsAppLicensed;
		}
	}
}
