/*
 * Holds the data and commands shown for one cloud storage connection option in a backstage view.
 * PostSharp's NotifyPropertyChanged aspect on the class adds change notification to the
 * properties, so the plain field-backed setters are enough for WPF bindings to refresh. Every
 * value, commands included, is assigned from outside.
 */
using PostSharp.Patterns.Model;
using System.Windows.Input;
using DorveTo.Core.Common.Domain.Storage;

namespace DorveTo.Core.WPF.ViewModel.Backstage
{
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
        private StorageType _cloudStorageType;

        /// <summary>
        /// Exposes the _cloudStorageType field under a different name, so renames must touch both.
        /// </summary>
        public StorageType StorageType
        {
            get { return _cloudStorageType; }
            set { _cloudStorageType = value; }
        }


        private string _connectButtonHeader;

        public string ConnectButtonHeader
        {
            get { return _connectButtonHeader; }
            set { _connectButtonHeader = value; }
        }
        private ICommand _connectCommand;

        /// <summary>
        /// Stays null until a caller assigns it, as does MessageButtonCommand.
        /// </summary>
        public ICommand ConnectCommand
        {
            get { return _connectCommand; }
            set { _connectCommand = value; }
        }
        /// <summary>
        /// Starts true; the connect button is disabled while a connection error or an open
        /// connection wizard stands.
        /// </summary>
        private bool _isAvailable = true;

        /// <summary>
        /// Reads and writes _isAvailable, so the enabled state and availability are one value.
        /// </summary>
        public bool IsConnectButtonEnabled
        {
            get { return _isAvailable; }
            set { _isAvailable = value; }
        }

        private ConnectionMessageDto _connectionMessage;

        /// <summary>
        /// Replacing this object, rather than changing its members, is what raises a notification
        /// for the bound message.
        /// </summary>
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
