using System.Windows.Controls;

namespace DorveTo.Core.WPF.View.View.StatusBar
{
    /// <summary>
    /// Interaction logic for CursorCoordinatesStatusBarItem.xaml
    /// </summary>
    public partial class CursorCoordinatesStatusBarItem : UserControl
    {
        /// <summary>
        /// Status-bar item view; the content and bindings come from its markup.
        /// </summary>
        public CursorCoordinatesStatusBarItem()
        {
            InitializeComponent();
        }
    }
}
