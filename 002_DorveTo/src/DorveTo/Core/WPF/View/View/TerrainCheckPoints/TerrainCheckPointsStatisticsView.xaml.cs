using System.Windows.Controls;

namespace DorveTo.Core.WPF.View.View.TerrainCheckPoints
{
    /// <summary>
    /// Interaction logic for TerrainCheckPointsStatisticsView.xaml
    /// </summary>
    public partial class TerrainCheckPointsStatisticsView : UserControl
    {
        /// <summary>
        /// Statistics view for terrain check points; all content is defined in markup.
        /// </summary>
        public TerrainCheckPointsStatisticsView()
        {
            InitializeComponent();
        }
    }
}
