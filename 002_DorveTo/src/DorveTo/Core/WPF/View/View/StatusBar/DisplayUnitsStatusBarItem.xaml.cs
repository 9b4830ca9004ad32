using System.Windows.Controls;

namespace DorveTo.Core.WPF.View.View.StatusBar
{
    /// <summary>
    /// Interaction logic for DisplayUnitsStatusBarItem.xaml
    /// </summary>
    public partial class DisplayUnitsStatusBarItem : UserControl
    {
        /// <summary>
        /// Status-bar item view; the content and bindings come from its markup.
        /// </summary>
        public DisplayUnitsStatusBarItem()
        {
            InitializeComponent();
        }
    }
}
