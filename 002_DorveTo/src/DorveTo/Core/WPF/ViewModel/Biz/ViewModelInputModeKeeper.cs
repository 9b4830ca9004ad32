/*
 * Keeps the view model's input mode in step with InputModeFeatureService in both directions. Modes
 * pushed by the service are applied with the flag closed, so they are only recorded as confirmed
 * and not sent back. Modes set from the view are sent to the service, and if it refuses one, the
 * property reverts to the last confirmed mode.
 */
using System;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Toolkit.Dependency;
using DorveTo.Core.WPF.ViewModel.Contract;

namespace DorveTo.Core.WPF.ViewModel.Biz
{
    /// <remarks>It also implements recursion protection for the proxied properties.</remarks>
    class ViewModelInputModeKeeper : PropertyChangedNotifierBase, IViewModelInputModeKeeper
    {
        readonly InputModeFeatureService _inputModeFeatureService;
        InputMode _confirmedInputMode, _activeInputMode;
        readonly CriticalSectionFlag _mustPropagateInputModeToServiceTrafficLight = new CriticalSectionFlag(true);

        public ViewModelInputModeKeeper(InputModeFeatureService inputModeFeatureService)
        {
            _inputModeFeatureService = inputModeFeatureService;
            inputModeFeatureService.ObserveInputMode().Subscribe(
                activeInputMode =>
                {
                    // The setter runs SetActiveInputMode synchronously up to its first await. With
                    // the flag closed, the condition stops before any await, so the pushed mode is
                    // recorded as confirmed while this scope is still held.
                    using (_mustPropagateInputModeToServiceTrafficLight.CloseScope())
                        ActiveInputMode = activeInputMode;
                }
            );
        }

        public InputMode ActiveInputMode
        {
            get => _activeInputMode;
            set
            {
                if (_activeInputMode != value)
                {
                    _activeInputMode = value;
                    SetActiveInputMode(value);
                    OnPropertyChanged(nameof(ActiveInputMode));
                }
            }
        }

        async void SetActiveInputMode(InputMode activeInputMode)
        {
            if (_mustPropagateInputModeToServiceTrafficLight.IsOpen() &&
                !await _inputModeFeatureService.SetInputModeAsync(activeInputMode))
            {
                // Reverting with the flag closed keeps the old mode from being sent to the service
                // again; the setter then re-records it as confirmed and raises PropertyChanged.
                using (_mustPropagateInputModeToServiceTrafficLight.CloseScope())
                    ActiveInputMode = _confirmedInputMode;
            }
            else
                _confirmedInputMode = activeInputMode;
        }
    }
}
