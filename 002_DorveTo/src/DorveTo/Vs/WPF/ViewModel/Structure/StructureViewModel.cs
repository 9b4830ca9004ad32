/*
 * Keeps this view model and a naming selection service in step in both directions. Edits to the
 * descriptor, number and number-use properties go to the service through async calls, each gated
 * by a shared propagation flag. The service's NamingInfoChanged stream pushes new naming back
 * through SetNamingInfo, which writes those same properties inside a scope activated on that flag
 * and turns the naming controls on or off. Two commands ask the service to apply descriptors or
 * types to the selected items.
 */
using System;
using Unity;
using PostSharp.Patterns.Model;
using DorveTo.Core.WPF.ViewModel.Infrastructure;
using DorveTo.Vs.WPF.ViewModel.Layer;
using DorveTo.Core.Common.Domain.NamingInfo;

namespace DorveTo.Vs.WPF.ViewModel.Structure
{
    [NotifyPropertyChanged]
    internal class StructureViewModel : ViewModelBase
    {
        private readonly INamingSelectionService _structureFeatureService;
        /// <summary>
        /// Each setter helper checks this before it calls the service, and it starts out true, so
        /// edits made in the view are forwarded.
        /// </summary>
        private readonly PropagationFlag _mustPropagateNamingInfoToService = true;

        #region ViewModel-Properties

        public LayerViewModel LayerViewModel { get; }

        /// <summary>Follows the naming of the active structure kind.</summary>
        public StructureViewModel(Core.WPF.ViewModel.Contract.IViewModelObservables viewModelObservables, INamingSelectionService structureFeatureService,
            LayerViewModel layerViewModel)
            : base(viewModelObservables, true)
        {
            _structureFeatureService = structureFeatureService;
            LayerViewModel = layerViewModel;
            // Subscribed in the constructor, so naming changes the service publishes afterwards
            // arrive in SetNamingInfo.
            structureFeatureService.NamingInfoChanged.Subscribe(SetNamingInfo);
        }

        /// <summary>Names the selected items after the active naming.</summary>
        public System.Windows.Input.ICommand ApplyNamesCommand => new RelayCommand(UpdateStructureFeatures);

        /// <summary>Shows or hides the names of the selected items' kinds.</summary>
        public System.Windows.Input.ICommand ApplyNameVisibilityCommand => new RelayCommand(UpdateJalvalorStructureTypeAssignability);

        private string _descriptor;
        public string ActiveDescriptor
        {
            get => _descriptor;
            // Stores the value first and then forwards it, so the getter returns the new value
            // even before the service call finishes.
            set
            {
                _descriptor = value;
                SetActiveDescriptor(value);
            }
        }

        /// <summary>
        /// Async void, so the setter returns without waiting for Rename and cannot see its outcome.
        /// </summary>
        private async void SetActiveDescriptor(string activeDescriptor)
        {
            if (_mustPropagateNamingInfoToService)
                await _structureFeatureService
                    .Rename(activeDescriptor);
        }

        private int _activeNumber;
        public int ActiveNumber
        {
            get => _activeNumber;
            set
            {
                _activeNumber = value;
                SetActiveNumber(value);
            }
        }

        private async void SetActiveNumber(int activeNumber)
        {
            if (_mustPropagateNamingInfoToService)
                await _structureFeatureService
                    .SetItemIndex(activeNumber);
        }

        private bool _isUseActiveLineNumberEnabled;
        public bool UseActiveNumber
        {
            get => _isUseActiveLineNumberEnabled;
            set
            {
                _isUseActiveLineNumberEnabled = value;
                SetUseActiveNumber(value);
            }
        }

        private async void SetUseActiveNumber(bool useActiveNumber)
        {
            if (_mustPropagateNamingInfoToService)
                await _structureFeatureService
                    .SetItemEnabled(useActiveNumber);
        }

        private void SetNamingInfo(NamingInfo activeInfo)
        {
            // The assignments below go through the same setters that call the service, and this
            // scope is activated on the flag those setters check.
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateNamingInfoToService, this))
            {
                // With no active naming the fields reset: the descriptor becomes empty, the number
                // 0 and number use off, and the controls are disabled.
                if (activeInfo == null)
                {
                    ActiveDescriptor = string.Empty;
                    ActiveNumber = 0;
                    UseActiveNumber = false;
                    EnableNamingControls = false;
                    return;
                }

                ActiveDescriptor = activeInfo.Descriptor;
                ActiveNumber = activeInfo.Number;
                UseActiveNumber = activeInfo.UseNumber;
                // Any non-null info turns the controls back on.
                EnableNamingControls = true;
            }
        }

        private async void UpdateStructureFeatures()
        {
            {
                await _structureFeatureService.ApplyDescriptors();
            }
        }

        private async void UpdateJalvalorStructureTypeAssignability()
        {
            await _structureFeatureService.ApplyTypes();
        }
        #endregion

        #region Parameter-based initialization

        /// <summary>
        /// Only SetNamingInfo sets this here, and its setter never calls the service.
        /// </summary>
        private bool _enableNamingControls;
        public bool EnableNamingControls
        {
            get => _enableNamingControls;
            set
            {
                _enableNamingControls = value;
            }
        }
        #endregion
    }
}
