using System.Windows;
using PostSharp.Patterns.Model;

using DorveTo.Core.WPF.ViewModel.ViewModel.ShareProject;
using DorveTo.Core.WPF.ViewModel.ViewModel.Dropbox;

namespace DorveTo.Core.WPF.ViewModel.ViewModel
{
    /// <summary>
    /// View Model for the <see cref="DorveTo.Core.WPF.ViewModel.View.RibbonToolBar"/>. 
    /// </summary>
    [NotifyPropertyChanged]
    internal class RibbonToolBarViewModel
    {
        /// <summary>
        /// Public, so the container can build it; the three button view models are taken as given
        /// and never replaced afterwards.
        /// </summary>
        public RibbonToolBarViewModel( 
            ConnectYourDropboxButtonViewModel connectYourDropboxButtonViewModel,
            MoveToDropboxButtonsViewModel moveToDropboxButtonsViewModel,
            ShareProjectButtonViewModel shareProjectButtonViewModel
        )
        {
            this.ConnectYourDropboxButtonViewModel = connectYourDropboxButtonViewModel;
            this.MoveToDropboxButtonsViewModel = moveToDropboxButtonsViewModel;
            this.ShareProjectButtonViewModel = shareProjectButtonViewModel;
        }

        /// <summary>
        /// Get-only, so [NotifyPropertyChanged] raises no change for the reference itself; bindings
        /// track changes inside each button view model.
        /// </summary>
        public ConnectYourDropboxButtonViewModel ConnectYourDropboxButtonViewModel { get; }

        public MoveToDropboxButtonsViewModel MoveToDropboxButtonsViewModel { get; }

        public ShareProjectButtonViewModel ShareProjectButtonViewModel { get; }
    }
}
