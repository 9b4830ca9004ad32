using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Core.WPF.ViewModel
{
    /// <summary>
    /// Every setter raises a change notification even when the new value equals the old one, so
    /// bound views refresh on any assignment.
    /// </summary>
    internal class TerrainStateDataModel : PureViewModelBase
    {
        private string _header;
        private bool _canDelete;
        private bool _canRename;
        private int _terrainStateId;

        public string Header
        {
            get { return _header; }
            set
            {
                _header = value;
                OnPropertyChanged(nameof(Header));
            }
        }

        public bool CanDelete
        {
            get { return _canDelete; }
            set
            {
                _canDelete = value;
                OnPropertyChanged(nameof(CanDelete));
            }
        }

        public bool CanRename
        {
            get { return _canRename; }
            set
            {
                _canRename = value;
                OnPropertyChanged(nameof(CanRename));
            }
        }

        /// <summary>
        /// Identifies which saved terrain state this entry stands for; the other properties only
        /// describe how it is shown and handled.
        /// </summary>
        public int TerrainStateId
        {
            get { return _terrainStateId; }
            set
            {
                _terrainStateId = value;
                OnPropertyChanged(nameof(TerrainStateId));
            }
        }
    }
}
