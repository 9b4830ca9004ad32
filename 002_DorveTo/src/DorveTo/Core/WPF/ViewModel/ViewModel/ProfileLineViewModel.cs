using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.WPF.Common.Color;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Core.WPF.ViewModel.ViewModel
{
    /// <summary>
    /// The profile view under the viewport: it passes the cursor along the profile, the viewport
    /// section and the terrain states to compare to the profile line overlay, and copies the view.
    /// </summary>
    [NotifyPropertyChanged]
    internal class ProfileLineViewModel : ViewModelBase
    {
        private readonly IDrawingCommands _profileLineFeatureService;
        private readonly IAsyncSession _exportViewportFeatureService;
        private int _selectedProfileId;

        /// <summary>
        /// Follows the profile overlay's feed: each state of the profile view it reports becomes the
        /// profiles to plot, the legend and the terrain states that can be added.
        /// </summary>
        public ProfileLineViewModel(IViewModelObservables viewModelObservables, IDrawingCommands profileLineFeatureService, IAsyncSession exportViewportFeatureService,
            IFeedStreams profileFeed)
            : base(viewModelObservables, true)
        {
            _profileLineFeatureService = profileLineFeatureService;
            _exportViewportFeatureService = exportViewportFeatureService;
            profileFeed.ItemChanges().Subscribe(ShowProfiles);
        }

        /// <summary>The profiles to plot; null while no profile line is shown.</summary>
        public PlotableProfileInfo Profiles { get; private set; }

        public List<ProfileLegendEntryDataModel> ProfileLegend { get; private set; } = new List<ProfileLegendEntryDataModel>();

        public List<KeyValuePair<int, string>> AddableStates { get; private set; } = new List<KeyValuePair<int, string>>();

        public string DistanceUnit { get; private set; } = string.Empty;

        private void ShowProfiles(ItemChange change)
        {
            // A null change, or one without a profile line, clears the view.
            if (change == null || !change.VisualizedProfileItemId.HasValue)
            {
                Profiles = null;
                ProfileLegend = new List<ProfileLegendEntryDataModel>();
                AddableStates = new List<KeyValuePair<int, string>>();
                return;
            }

            var layers = change.GetLayers();
            Profiles = new PlotableProfileInfo(change.SelectionChanged,
                layers.Select(layer => new PlotableProfileLineItem(layer.GetLayerId(), layer.Name, layer.Color, layer.GetSource(), layer.GetVisible())).ToList());
            var presetColors = DrawColors.PresetColors.Select(color => color.ToMediaColor()).ToArray();
            ProfileLegend = layers
                .Select(layer => new ProfileLegendEntryDataModel(layer.GetLayerId(), layer.Name, layer.GetVisible(),
                    new RelayCommand(() => RemoveState(layer.GetLayerId())), layer.Color.ToMediaColor(), presetColors))
                .ToList();
            AddableStates = change.AvailableEntries;
            if (change.LengthUnit.HasValue) DistanceUnit = change.LengthUnit.Value.Abbreviation();
        }

        /// <summary>States are added while a project can be edited.</summary>
        public bool AllowAddTerrainState => IsEnabled;

        /// <summary>Adds the terrain state passed as the command parameter to the profile.</summary>
        public ICommand AddStateCommand => new Microsoft.Expression.Interactivity.Core.ActionCommand(
            parameter => { if (parameter is int stateId) _profileLineFeatureService.SetItemColor(stateId); });

        public ICommand SelectPreviousProfileCommand => new RelayCommand(() => SelectProfile(_selectedProfileId - 1));

        public ICommand SelectNextProfileCommand => new RelayCommand(() => SelectProfile(_selectedProfileId + 1));

        public void RemoveState(int stateId) => _profileLineFeatureService.RemoveItem(stateId);

        public void SetStateColor(int stateId, System.Windows.Media.Color color) => _profileLineFeatureService.SetColor(stateId, color.ToColor());

        public void UpdateViewportFocusPoint(double position) => _profileLineFeatureService.ShowMarker(position);

        public void UpdateViewportFocusPointAndPosition(double position, double from, double to) => _profileLineFeatureService.ShowMeasurement(position, from, to);

        public void UpdateViewportPosition(double from, double to) => _profileLineFeatureService.MoveSelection(from, to);

        public void HandleFocusLost() => _profileLineFeatureService.ClearOverlay();

        /// <summary>The same copy as the export group's "copy profile".</summary>
        public void CopyProfileViewToClipBoard() => _exportViewportFeatureService.RestartAsync();

        private void SelectProfile(int profileId)
        {
            if (profileId < 0)
            {
                return;
            }

            _selectedProfileId = profileId;
            _profileLineFeatureService.SelectItem(profileId);
        }
    }
}
