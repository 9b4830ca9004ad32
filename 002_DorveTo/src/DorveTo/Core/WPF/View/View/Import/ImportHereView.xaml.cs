using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorveTo.Core.WPF.View.View.Import
{
    /// <summary>
    /// Interaction logic for ImportHereView.xaml
    /// </summary>
    public partial class ImportHereView : UserControl
    {
        /// <summary>
        /// Code-behind only; the panel's content comes from XAML.
        /// </summary>
        public ImportHereView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Bindable so the owner can provide the browse command; its default is null.
        /// </summary>
        private static readonly DependencyProperty BrowseForFilesToImportCommandProperty =
            DependencyProperty.Register(nameof(BrowseForFilesToImportCommand), typeof(ICommand), typeof(ImportHereView));

        public ICommand BrowseForFilesToImportCommand
        {
            get => (ICommand)this.GetValue(BrowseForFilesToImportCommandProperty);
            set => SetValue(BrowseForFilesToImportCommandProperty, value);
        }
    }
}
