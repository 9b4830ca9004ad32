using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PostSharp.Patterns.Model;
using DorveTo.Vs.WPF.ViewModel.Main;

namespace DorveTo.Vs.WPF.View.MiddleView
{
    /// <summary>
    /// VsMiddleView.xaml の相互作用ロジック
    /// </summary>
    public partial class VsMiddleView : UserControl
    {
        public VsMiddleView()
        {
            InitializeComponent();

            // The embedded progress bar starts collapsed and takes no layout space until something
            // shows it.
            this.ProgressBarEmbeddedViewUserControl.Visibility = Visibility.Collapsed;
        }

        public Core.WPF.View.View.Progress.ProgressBarEmbeddedView ProgressBarEmbeddedView => ProgressBarEmbeddedViewUserControl;

        public Core.WPF.View.View.Progress.ProjectLoadingProgressView ProjectLoadingProgressView =>
            ProjectLoadingProgressViewUserControl;

        /// <summary>
        /// A visual can have only one parent, so Add throws while the viewport is still in another
        /// Panel; a parent that is not a Panel is not detached here.
        /// </summary>
        public void SetViewPort3D(Core.WPF.View.View.Viewport3D.Viewport3D viewPort3D)
        {
            // Remove from original Panel or next Add is failed.
            if (VisualTreeHelper.GetParent(viewPort3D) is Panel panelParent)
            {
                panelParent.Children.Remove(viewPort3D);
            }
            // Add new hosting parent.
            this.ViewPort3DHost.Children.Add(viewPort3D);
        }

        protected void OnDragEnter(object sender, DragEventArgs e)
        {
            // The highlight appears only for drags that carry files.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                DropZoneHighlightBorderControl.Visibility = Visibility.Visible;
            }
        }

        protected void OnDragLeave(object sender, DragEventArgs e)
        {
            HideDropZoneHighlightBorder();
        }

        protected void OnDragAndDrop(object sender, DragEventArgs e)
        {
            HideDropZoneHighlightBorder();

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // FileDrop data is an array of file paths; the cast throws if the DataContext is
                // not a VsMainViewModel.
                String[] files = (String[])e.Data.GetData(DataFormats.FileDrop);
                ((VsMainViewModel)this.DataContext).OnDragAndDrop(files);
            }
        }

        private void HideDropZoneHighlightBorder()
        {
            // Hidden keeps the border's layout space, unlike the Collapsed progress bar, so
            // showing it again does not shift the layout.
            DropZoneHighlightBorderControl.Visibility = Visibility.Hidden;
        }
    }
}
