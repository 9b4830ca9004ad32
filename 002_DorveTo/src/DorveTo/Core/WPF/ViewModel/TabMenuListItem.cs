using System.ComponentModel;
using System.Windows.Input;

namespace DorveTo.Core.WPF.ViewModel
{
    /// <summary>
    /// One entry of a backstage tab menu: a header and icon under a group heading. A selectable
    /// entry shows its page when selected; one that cannot be selected only runs its command.
    /// </summary>
    public class TabMenuListItem : INotifyPropertyChanged
    {
        private bool _isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Group { get; set; }

        public string Header { get; set; }

        public string IconSourceUri { get; set; }

        public bool CanBeSelected { get; set; } = true;

        public ICommand Command { get; set; }

        /// <summary>Raises PropertyChanged only when the value changes.</summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                    return;
                _isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }
    }
}
