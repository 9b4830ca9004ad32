/*
 * Code-behind for the open-project view; its only code is the constructor, which builds the
 * markup-defined element tree through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using DorveTo.Core.WPF.ViewModel;

namespace DorveTo.Core.WPF.View.View.Backstage
{
    /// <summary>
    /// Interaction logic for OpenProjectView.xaml
    /// </summary>
    public partial class OpenProjectView
    {
        #region Constructor

        public OpenProjectView()
        {
            InitializeComponent();
        }

        #endregion Constructor
    }
}
