/*
 * Code-behind for the new-project view; its only code is the constructor, which builds the
 * markup-defined element tree through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using DorveTo.Core.WPF.ViewModel;

namespace DorveTo.Core.WPF.View.View.Backstage
{
    /// <summary>
    /// Interaction logic for NewProjectView.xaml
    /// </summary>
    public partial class NewProjectView
    {
        #region Constructor

        public NewProjectView()
        {
            InitializeComponent();
        }
        #endregion Constructor
    }
}
