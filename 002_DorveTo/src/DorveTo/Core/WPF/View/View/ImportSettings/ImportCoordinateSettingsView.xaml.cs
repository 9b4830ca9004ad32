using System.Windows;
using System.Windows.Controls;

namespace DorveTo.Core.WPF.View.View.ImportSettings
{
    /// <summary>
    /// Interaction logic for ImportCoordinateSettingsView.xaml
    /// </summary>
    public partial class ImportCoordinateSettingsView : UserControl
    {
        /// <summary>
        /// Layout and bindings live in the XAML.
        /// </summary>
        public ImportCoordinateSettingsView()
        {
            InitializeComponent();
        }
    }
}
