using System.Windows.Controls;

namespace DorveTo.Core.WPF.View.View.Backstage
{
    /// <summary>
    /// Interaction logic for GraphicsSettingsView.xaml
    /// </summary>
    public partial class GraphicsSettingsView
    {
        /// <summary>
        /// All content is defined in markup.
        /// </summary>
        public GraphicsSettingsView()
        {
            InitializeComponent();
        }
    }
}
