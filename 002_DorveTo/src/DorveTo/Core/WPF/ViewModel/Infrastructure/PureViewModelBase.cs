using DorveTo.Core.Common.Toolkit.Dependency;

namespace DorveTo.Core.WPF.ViewModel.Infrastructure
{
    /// <summary>
    /// The base of the list items and data models: change notification only, without the
    /// application state (mode, units, licence) that ViewModelBase follows.
    /// </summary>
    internal abstract class PureViewModelBase : PropertyChangedNotifierBase
    {
    }
}
