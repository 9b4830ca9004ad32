using System.Windows.Controls;
using DorveTo.Core.WPF.ViewModel.ViewModel.ShareProject;

namespace DorveTo.Vs.WPF.View.CloudStorage
{
    /// <summary>
    /// ShareProjectView.xaml の相互作用ロジック
    /// </summary>
    public partial class ShareProjectView : UserControl
    {
        public ShareProjectView()
        {
            InitializeComponent();
        }

        private void ShareMemberPermissions_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Needing both added and removed items skips a selection that replaces nothing, such
            // as the first value set, so the command runs only when one permission is swapped for
            // another.
            if (e.AddedItems.Count > 0 && e.RemovedItems.Count > 0)
            {
                // The ComboBox's DataContext is the member row; this local hides the DataContext
                // property, and either cast throws if the types differ.
                ProjectShareMemberViewModel DataContext = (ProjectShareMemberViewModel)((ComboBox)sender).DataContext;

                ((ShareProjectViewModel)this.ShareMembersList.DataContext).EditShareMemberPermissionCommand.Execute(DataContext);
            }
        }
    }
}
