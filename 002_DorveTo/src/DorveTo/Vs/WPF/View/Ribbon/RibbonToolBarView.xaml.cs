using System.Windows.Controls;

namespace DorveTo.Vs.WPF.View.Ribbon
{
    /// <summary>
    /// Interaction logic for RibbonToolBarView.xaml
    /// </summary>
    public partial class RibbonToolBarView : UserControl
    {
        /// <summary>
        /// Loads the toolbar's XAML layout when the control is created.
        /// </summary>
        public RibbonToolBarView()
        {
            // Named elements declared in the XAML are null before this call.
            InitializeComponent();
        }
    }
}
