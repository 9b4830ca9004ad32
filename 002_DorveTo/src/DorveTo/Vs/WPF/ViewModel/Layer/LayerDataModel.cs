/*
 * Holds a layer's header text, editability flag and numeric id as bindable properties, each setter
 * storing the value and then raising a change notification.
 */
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Vs.WPF.ViewModel.Layer {
    class LayerDataModel: PureViewModelBase {
        private string _header;
        private bool _isEditable;
        private int _layerId;

        /// <summary>
        /// The notification is raised on every assignment, even when the new value equals the old
        /// one.
        /// </summary>
        public string Header {  get => _header; set { _header= value; OnPropertyChanged(nameof(Header)); } }
        public bool IsEditable { get => _isEditable; set { _isEditable= value; OnPropertyChanged(nameof(IsEditable)); } }
        public int LayerId { get => _layerId; set { _layerId= value; OnPropertyChanged(nameof(LayerId)); } }
    }
}
