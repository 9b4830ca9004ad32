/*
 * Exposes five help commands for data binding, each wrapping a private handler that starts one
 * asynchronous call on the injected service and drops the returned task without awaiting it.
 * PostSharp's NotifyPropertyChanged aspect on the class adds property change notification. The
 * service field is the only state, set once in the constructor and read by every handler.
 */
using System.Windows.Input;
using Microsoft.Win32;
using PostSharp.Aspects;
using PostSharp.Patterns.Model;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using DorveTo.Core.Common.Domain;
using DorveTo.Core.Common.Toolkit;
using DorveTo.Core.WPF.View;

namespace DorveTo.Core.WPF.ViewModel
{
	[NotifyPropertyChanged]
	internal class HelpViewModel
	{
		/// <summary>
		/// Every handler calls one method on this field, so a null service only fails when a
		/// command is run, as a NullReferenceException.
		/// </summary>
		private readonly IAsyncCommands _helpFeatureService;


		/// <summary>
		/// Public, so that the container can build it (it is registered by its own type); the
		/// service is stored as given, with no null check.
		/// </summary>
		public HelpViewModel(IAsyncCommands helpFeatureService)
		{
			_helpFeatureService = helpFeatureService;
		}

		// The ribbon's help buttons run the handlers below.
		public ICommand CommandLineInterfaceCommand => new RelayCommand(ExecuteCommandLineInterface);
		/// <summary>
		/// Like the property above, this expression-bodied getter builds a new RelayCommand on
		/// every read, so two reads give two distinct command objects.
		/// </summary>
		public ICommand SoftwareLicenseCommand => new RelayCommand(ExecuteSoftwareLicense);
		public ICommand GettingStartedCommand => new RelayCommand(ExecuteGettingStarted);
		public ICommand ViewingSplitScreenCommand => new RelayCommand(ExecuteViewingSplitScreen);
		public ICommand ViewingTilesCommand => new RelayCommand(ExecuteViewingTiles);

		/// <summary>
		/// The discard returns control at once; any exception from the OpenAsync task is not
		/// observed here.
		/// </summary>
		[SuppressMessage("ReSharper", "UnusedMember.Local", Justification = "For data binding access in XAML")]
		[SuppressMessage("ReSharper", "UnusedMember.External", Justification = "For data binding access in XAML")]
		[SuppressMessage("Style", "IDE0051:Remove unused private members", Justification = "Not unused")]
		private void ExecuteCommandLineInterface() { _ = _helpFeatureService.OpenAsync(); }

		/// <summary>
		/// Starts SaveAsync on the service in the same fire-and-forget way.
		/// </summary>
		[SuppressMessage("ReSharper", "UnusedMember.Local", Justification = "For data binding access in XAML")]
		[SuppressMessage("ReSharper", "UnusedMember.External", Justification = "For data binding access in XAML")]
		[SuppressMessage("Style", "IDE0051:Remove unused private members", Justification = "Not unused")]
		private void ExecuteSoftwareLicense() { _ = _helpFeatureService.SaveAsync(); }

		/// <summary>
		/// Starts ExportAsync on the service in the same fire-and-forget way.
		/// </summary>
		[SuppressMessage("ReSharper", "UnusedMember.Local", Justification = "For data binding access in XAML")]
		[SuppressMessage("ReSharper", "UnusedMember.External", Justification = "For data binding access in XAML")]
		[SuppressMessage("Style", "IDE0051:Remove unused private members", Justification = "Not unused")]
		private void ExecuteGettingStarted() { _ = _helpFeatureService.ExportAsync(); }

		/// <summary>
		/// Starts ImportAsync on the service in the same fire-and-forget way.
		/// </summary>
		[SuppressMessage("ReSharper", "UnusedMember.Local", Justification = "For data binding access in XAML")]
		[SuppressMessage("ReSharper", "UnusedMember.External", Justification = "For data binding access in XAML")]
		[SuppressMessage("Style", "IDE0051:Remove unused private members", Justification = "Not unused")]
		private void ExecuteViewingSplitScreen() { _ = _helpFeatureService.ImportAsync(); }

		/// <summary>
		/// Starts CloseAsync on the service in the same fire-and-forget way.
		/// </summary>
		[SuppressMessage("ReSharper", "UnusedMember.Local", Justification = "For data binding access in XAML")]
		[SuppressMessage("ReSharper", "UnusedMember.External", Justification = "For data binding access in XAML")]
		[SuppressMessage("Style", "IDE0051:Remove unused private members", Justification = "Not unused")]
		private void ExecuteViewingTiles() { _ = _helpFeatureService.CloseAsync(); }

	}
}
