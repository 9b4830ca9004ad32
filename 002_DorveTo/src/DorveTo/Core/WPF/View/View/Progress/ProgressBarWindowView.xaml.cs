/*
 * A non-modal progress window backed by a ProgressBarViewModel. The public Show builds the view
 * model from a caption and a message, makes the main window the owner and returns the open window.
 * The caller keeps that window to change its texts later with UpdateTexts.
 */
using System.Windows;
using DorveTo.Core.WPF.ViewModel.Progress;

namespace DorveTo.Core.WPF.View.View.Progress
{
    /// <summary>
    /// ProgressBarWindowView.xaml の相互作用ロジック
    /// </summary>
    public partial class ProgressBarWindowView
    {
        public ProgressBarWindowView(ProgressBarViewModel viewModel)
        {
            InitializeComponent();

            this.DataContext = viewModel;
        }

        public static ProgressBarWindowView Show(string caption, string message)
        {
            return Show(Application.Current.MainWindow, caption, message);
        }

        public void UpdateTexts(string caption, string message)
        {
            // The cast assumes DataContext is still the ProgressBarViewModel set in the
            // constructor; any other type makes it throw InvalidCastException.
            var vm = (ProgressBarViewModel)DataContext;
            vm.Title = caption;
            vm.ProgressText = message;
        }

        private static ProgressBarWindowView Show(Window owner, string caption, string message)
        {
            var view = new ProgressBarWindowView(ProgressBarViewModel.Create(caption, message));
            view.Owner = owner;
            // Show is non-modal, so this returns at once while the window stays open.
            view.Show();
            return view;
        }
    }
}
