/*
 * Base class that implements INotifyPropertyChanged for derived models, which call
 * OnPropertyChanged from their property setters.
 */
namespace DorveTo.Core.Common.Toolkit.Dependency
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    public abstract class PropertyChangedNotifierBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When called from a setter with no argument, CallerMemberName supplies that property's
        /// name.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the event to a local means a handler removed after the null check cannot
            // make the invoke fail.
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
