using System.Windows.Controls;

namespace DorveTo.Core.WPF.View.View.TerrainState
{
    /// <summary>
    /// Interaction logic for TerrainStateBarView.xaml
    /// </summary>
    public partial class TerrainStateBarView : UserControl
    {
        /// <summary>
        /// Bar view for terrain state; the content and bindings come from its markup.
        /// </summary>
        public TerrainStateBarView()
        {
            InitializeComponent();
        }
    }
}
