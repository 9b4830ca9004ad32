/*
 * Code-behind for the settings view's file drop zone. DragEnter highlights the border only when
 * the drag carries files, and DragLeave or Drop clear it. A drop passes the file paths to the
 * SettingsViewModel in DataContext.
 */
namespace DorveTo.Vs.WPF.View.Backstage
{
	using System.Windows;
	using System.Windows.Media;
	using DorveTo.Vs.WPF.ViewModel.Backstage;

	public partial class SettingsView
	{
		public SettingsView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Alpha 128 of 255 makes this gray roughly half transparent over the background.
		/// </summary>
		private static readonly SolidColorBrush DataFileDropZoneHighlightBrush = new SolidColorBrush(Color.FromArgb(128, 187, 187, 187));

		private void DragDropBorder_OnDragEnter(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				DragDropBorder.Background = DataFileDropZoneHighlightBrush;
			}
		}

		private void DragDropBorder_OnDragLeave(object sender, DragEventArgs e) => HideDropZoneHighlightBorder();

		/// <summary>
		/// Hides the drop zone highlight border.
		/// </summary>
		private void HideDropZoneHighlightBorder() => DragDropBorder.Background = Brushes.Transparent;

		/// <summary>
		/// The highlight is cleared first so it goes away even when the dropped data holds no
		/// files.
		/// </summary>
		private void DragDropBorder_OnDrop(object sender, DragEventArgs e)
		{
			HideDropZoneHighlightBorder();

			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				// The handler assumes DataContext is a SettingsViewModel, and the cast throws if
				// it is anything else.
				string[] draggedFilePaths = (string[])e.Data.GetData(DataFormats.FileDrop);

				((SettingsViewModel)DataContext).HandleCompanyLogoDragAndDrop(draggedFilePaths);
			}
		}
	}
}
