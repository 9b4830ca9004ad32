using PostSharp.Patterns.Model;

using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Core.WPF.ViewModel
{
    /// <summary>
    /// The aspect raises change notifications for LatestNotification, since its setter does not
    /// call them itself.
    /// </summary>
    [NotifyPropertyChanged]
    internal class ToastNotificationViewModel : ViewModelBase
    {
        private ToastNotificationDataModel _latestNotification;

        public ToastNotificationDataModel LatestNotification
        {
            get { return _latestNotification; }
            // The toast presenter replaces it with each toast it shows.
            set { _latestNotification = value; }
        }

        public ToastNotificationViewModel(IViewModelObservables viewModelObservables)
            : base(viewModelObservables, true)
        {
        }
    }
}
