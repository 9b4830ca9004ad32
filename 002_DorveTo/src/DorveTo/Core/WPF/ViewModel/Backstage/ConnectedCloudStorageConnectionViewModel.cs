using GalaSoft.MvvmLight.Command;
using PostSharp.Patterns.Model;
using PostSharp.Patterns.Threading;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using DorveTo.Core.Common.Domain.Storage;

namespace DorveTo.Core.WPF.ViewModel.Backstage
{
    /// <summary>
    /// Viewmodel for connected cloud providers on the Backstage "Connected Services" view. Manages actions that you can
    /// perform on connected connections.
    /// </summary>
    [NotifyPropertyChanged]
    internal class ConnectedCloudStorageConnectionViewModel
    {
        /// <summary>
        /// The path to the icon of the connection on the form "pack://application:,,,/assetname.ext"
        /// </summary>
        public string IconSourceUri { get; set; }

        public string Header { get; set; }
        public string Account { get; set; }

        private StorageType storageType;

        public StorageType StorageType
        {
            get => storageType;
            set => storageType = value;
        }

        /// <summary>
        /// Marked so the PostSharp NotifyPropertyChanged aspect skips its dependency analysis for
        /// this property, which it would otherwise run on every member of the class.
        /// </summary>
        [SafeForDependencyAnalysis]
        public ICommand DisconnectCommand { get; set; }

        /// <summary>
        /// Status text shown for this connection; MessageButtonCommand supplies the action for its
        /// button.
        /// </summary>
        public ConnectionMessageDto ConnectionMessage { get; set; }

        [SafeForDependencyAnalysis]
        public ICommand MessageButtonCommand { get; set; }

        /// <summary>
        /// The matching provider entry from the available connections, used for pairing.
        /// </summary>
        public AvailableCloudStorageConnectionViewModel AvailablePairedConnection { get; set; }
    }
}
