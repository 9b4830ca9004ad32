using System;
using System.Windows.Input;
using Dropbox.Api;
using PostSharp.Patterns.Model;
using PostSharp.Patterns.Threading;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Core.WPF.ViewModel.ViewModel.Dropbox
{
	/// <summary>
	/// The aspect raises change notifications for the visibility flags and headers, so the menu
	/// updates when they are set. The two command properties opt out of this.
	/// </summary>
	[NotifyPropertyChanged]
	internal class MoveToDropboxButtonsViewModel : ViewModelBase
	{
		private readonly DropboxProjectFeatureService _dropboxProjectFeatureService;

		/// <summary>
		/// <see cref="MoveToTeamDropboxButtonHeader"/>.
		/// </summary>
		private string? _moveToTeamDropboxButtonHeader;

		/// <summary>
		/// <see cref="MoveToPersonalDropboxButtonHeader"/>.
		/// </summary>
		private string? _moveToPersonalDropboxButtonHeader;

		/// <summary>
		/// Follows the Dropbox folders that the open project can move to.
		/// </summary>
		public MoveToDropboxButtonsViewModel(IViewModelObservables viewModelObservables, DropboxProjectFeatureService dropboxProjectFeatureService,
			IChangeStream moveToDropboxFolders)
			: base(viewModelObservables, true)
		{
			_dropboxProjectFeatureService = dropboxProjectFeatureService;
			moveToDropboxFolders.ObserveChanges().Subscribe(folders => DeterminePresentingDropboxfolderOptions(folders));
		}

		/// <summary>
		/// Whether the "move to team dropbox" menu item is shown.
		/// </summary>
		public bool IsMoveToTeamDropboxButtonVisible { get; private set; }

		/// <summary>
		/// Whether the "move to personal dropbox" menu item is shown.
		/// </summary>
		public bool IsMoveToPersonalDropboxButtonVisible { get; private set; }

		/// <summary>
		/// Property <c>MoveToTeamDropboxButtonHeader</c> to bind the menu item header.
		/// </summary>
		public string? MoveToTeamDropboxButtonHeader
		{
			get => _moveToTeamDropboxButtonHeader;
			// The setter stays private so only DeterminePresentingDropboxfolderOptions changes the
			// header, together with the visibility flag.
			private set => _moveToTeamDropboxButtonHeader = value;
		}

		/// <summary>
		/// Property <c>MoveToPersonalDropboxButtonHeader</c> to bind the menu item header.
		/// </summary>
		public string? MoveToPersonalDropboxButtonHeader
		{
			get => _moveToPersonalDropboxButtonHeader;
			private set => _moveToPersonalDropboxButtonHeader = value;
		}

		/// <summary>
		/// Property bound to the "File>Move to team dropbox folder ->".
		/// </summary>
		[IgnoreAutoChangeNotification]
		public ICommand MoveToTeamDropboxCommand => PropertyBindingExtensions.BindProperty(
			new RelayCommand(
				async () =>
				{
					// The command can run only while IsInProjectRunNonBusy is true. BindProperty
					// ties it to that property so the menu item re-enables when the flag changes.
					// Each read of the property builds a new command.
					await _dropboxProjectFeatureService.SyncAsync();
				},
				() => IsInProjectRunNonBusy),
			this,
			viewModel => viewModel.IsInProjectRunNonBusy);

		/// <summary>
		/// Property bound to the "File>Move to personal dropbox folder ->".
		/// </summary>
		[IgnoreAutoChangeNotification]
		public ICommand MoveToPersonalDropboxCommand => PropertyBindingExtensions.BindProperty(
			new RelayCommand(
				async () =>
				{
					await _dropboxProjectFeatureService.SaveAsync();
				},
				() => IsInProjectRunNonBusy),
			this,
			viewModel => viewModel.IsInProjectRunNonBusy);

		/// <summary>
		/// Updates the menu header fields and the visibility of the menu items.
		/// </summary>
		/// <param name="canMoveToDropbox">
		/// Folder tuple. If a folder (in the order of the view menu appearance) is not null a dropbox
		/// folder exists.
		/// </param>
		private void DeterminePresentingDropboxfolderOptions(
			(string? TeamDropboxProjectFolder, string? PersonalDropboxProjectFolder)
				canMoveToDropbox)
		{
			string? teamDropboxProjectFolder = canMoveToDropbox.TeamDropboxProjectFolder;
			string? personalDropboxProjectFolder = canMoveToDropbox.PersonalDropboxProjectFolder;
			// Visibility depends only on null. An empty folder string still shows the menu item.
			IsMoveToTeamDropboxButtonVisible = teamDropboxProjectFolder != null;
			IsMoveToPersonalDropboxButtonVisible = personalDropboxProjectFolder != null;

			// Also, update the headers.
			MoveToTeamDropboxButtonHeader = teamDropboxProjectFolder;
			// The header shows the folder path itself, so a hidden item keeps a null header. Keep
			// these assignments in step with the visibility flags above, or a shown item could get
			// an empty header.
			MoveToPersonalDropboxButtonHeader = personalDropboxProjectFolder;
		}
	}
}
