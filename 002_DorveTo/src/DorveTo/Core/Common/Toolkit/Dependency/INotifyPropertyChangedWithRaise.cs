namespace DorveTo.Core.Common.Toolkit.Dependency
{
    using System.ComponentModel;

    /// <summary>
    /// An object that tells of its property changes and lets others raise the notice.
    /// </summary>
    internal interface INotifyPropertyChangedWithRaise : INotifyPropertyChanged
    {
        void OnPropertyChanged(string propertyName);
    }
}
