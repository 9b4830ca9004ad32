using System.Windows;
using System.Windows.Controls;

namespace DorveTo.Core.WPF.View.View.ImportSettings
{
    /// <summary>
    /// Interaction logic for ImportPointCloudSettingsView.xaml
    /// </summary>
    public partial class ImportPointCloudSettingsView : UserControl
    {
        /// <summary>
        /// Layout and bindings live in the XAML.
        /// </summary>
        public ImportPointCloudSettingsView()
        {
            InitializeComponent();
        }
    }
}
