using PostSharp.Patterns.Model;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Core.WPF.ViewModel.ViewModel
{
    /// <summary>
    /// The ribbon's volume group: calculates the volumes of the project's items through the volume
    /// service, while the project can be edited.
    /// </summary>
    [NotifyPropertyChanged]
    internal class VolumeViewModel : ViewModelBase
    {
        private readonly IJobScheduler _volumeFeatureService;

        public VolumeViewModel(IViewModelObservables viewModelObservables, IJobScheduler volumeFeatureService)
            : base(viewModelObservables, true)
        {
            _volumeFeatureService = volumeFeatureService;
        }

        /// <summary>Each read builds a new command whose can-execute state follows IsEnabled.</summary>
        [IgnoreAutoChangeNotification]
        public RelayCommand CalculateVolumeCommand => new RelayCommand(
            CalculateVolume,
            () => IsEnabled).BindProperty(this, x => x.IsEnabled);

        private async void CalculateVolume()
        {
            await _volumeFeatureService.CalculateAll();
        }
    }
}
