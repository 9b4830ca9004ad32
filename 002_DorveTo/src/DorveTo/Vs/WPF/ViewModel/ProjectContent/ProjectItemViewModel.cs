using DorveTo.Core.Common.Facade;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Vs.WPF.ViewModel.ProjectContent
{
    /// <summary>
    /// View model for one project item row; the display Name is derived from Descriptor and Number,
    /// so those two are the values to set.
    /// </summary>
    internal class ProjectItemViewModel : PureViewModelBase
    {
        private bool _isPinned;
        private string _name;
        private string _descriptor;

        private int? _number;
        private bool _isSelected;
        private bool _isVisible;

        private readonly int _id;
        private readonly bool _canSetVisibility;
        private readonly string _iconSource;
        private readonly ProjectContentViewModel _parentVM;

        /// <summary>
        /// A null isVisible means the item has no visibility toggle: IsVisible starts false and
        /// CanSetVisibility stays false for the item's lifetime.
        /// </summary>
        public ProjectItemViewModel(int id, string descriptor, int? number,
            bool isSelected, bool? isVisible, string iconSource, bool isPinned, ProjectContentViewModel parentVM)
        {
            IsPinned = isPinned;

            _id = id;
            // Descriptor is set before Number, so the Name built here uses a null Number; setting
            // Number then rebuilds Name unless number is null too.
            Descriptor = descriptor;
            Number = number;

            IsSelected = isSelected;
            IsVisible = isVisible ?? false;
            _canSetVisibility = isVisible != null;

            _iconSource = iconSource;
            _parentVM = parentVM;
        }

        public int Id => _id;

        public string Descriptor
        {
            get { return _descriptor; }
            set
            {
                if (value == _descriptor) { return; }

                _descriptor = value;
                // Name is rebuilt whenever either part changes, so it never needs to be set
                // directly to stay consistent.
                Name = DisplayNameFacade.GetDisplayName(Descriptor, Number);
                OnPropertyChanged(nameof(Descriptor));
            }
        }

        public int? Number
        {
            get { return _number; }
            set
            {
                if (value == _number) { return; }

                _number = value;
                Name = DisplayNameFacade.GetDisplayName(Descriptor, Number);
                OnPropertyChanged(nameof(Number));
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (value == _name) { return; }

                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value == _isSelected) { return; }

                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (value == _isVisible) { return; }

                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        public bool IsPinned
        {
            get { return _isPinned; }
            set
            {
                if (value == _isPinned) { return; }

                _isPinned = value;
                OnPropertyChanged(nameof(IsPinned));
            }
        }

        /// <summary>
        /// Fixed at construction; changing IsVisible later does not alter this flag.
        /// </summary>
        public bool CanSetVisibility => _canSetVisibility;

        public string IconSource => _iconSource;

        public ProjectContentViewModel ParentVM => _parentVM;
    }
}
