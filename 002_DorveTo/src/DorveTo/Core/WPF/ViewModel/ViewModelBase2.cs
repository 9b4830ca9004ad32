using DorveTo.Core.Common.Toolkit.Dependency;

namespace DorveTo.Core.WPF.ViewModel
{
    /// <summary>
    /// The base of the progress view models that the user can cancel: change notification and the
    /// cancel flag, without the application state that ViewModelBase follows.
    /// </summary>
    internal abstract class ViewModelBase2 : PropertyChangedNotifierBase
    {
        public bool IsCancelled { get; protected set; }
    }
}
