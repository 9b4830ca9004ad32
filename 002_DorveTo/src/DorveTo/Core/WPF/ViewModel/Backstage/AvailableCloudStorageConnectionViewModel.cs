using PostSharp.Patterns.Model;
using System.Windows.Input;
using DorveTo.Core.Common.Domain.Storage;

namespace DorveTo.Core.WPF.ViewModel.Backstage
{
    /// <summary>
    /// PostSharp's NotifyPropertyChanged aspect raises PropertyChanged for each property setter, so
    /// the plain get/set bodies still notify bindings on the backstage screen.
    /// </summary>
    [NotifyPropertyChanged]
    internal class AvailableCloudStorageConnectionViewModel
    {
        private string _iconSourceUri;

        public string IconSourceUri
        {
            get { return _iconSourceUri; }
            set { _iconSourceUri = value; }
        }

        private string _header;

        public string Header
        {
            get { return _header; }
            set { _header = value; }
        }
        /// <summary>
        /// No property exposes this field, so bindings cannot read the storage kind directly.
        /// </summary>
        private StorageType _cloudStorageType;


        private string _connectButtonHeader;

        public string ConnectButtonHeader
        {
            get { return _connectButtonHeader; }
            set { _connectButtonHeader = value; }
        }
        private ICommand _connectCommand;

        public ICommand ConnectCommand
        {
            get { return _connectCommand; }
            set { _connectCommand = value; }
        }
        /// <summary>
        /// Starts true and has no property, so nothing shown changes or reads it.
        /// </summary>
        private bool _isAvailable = true;

        /// <summary>
        /// Replacing the message object notifies bindings; changes inside the existing object
        /// depend on that type's own notification.
        /// </summary>
        private ConnectionMessageDto _connectionMessage;

        public ConnectionMessageDto ConnectionMessage
        {
            get { return _connectionMessage; }
            set { _connectionMessage = value; }
        }
        private ICommand _messageButtonCommand;

        public ICommand MessageButtonCommand
        {
            get { return _messageButtonCommand; }
            set { _messageButtonCommand = value; }
        }
    }
}
