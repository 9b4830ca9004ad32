/*
 * Keeps the no-data colour, no-data tolerance and transparency shown for the selected images in
 * step with an IDisplaySettingsWriter, and offers commands for clearing the selection, applying
 * defaults and clipping. Values arrive from three IPaletteObservables streams, are converted to
 * display units and assigned to the bound properties. Those property setters convert back and call
 * the writer. Each property is paired with its own PropagationFlag; the setter checks the flag and
 * the incoming handler assigns inside a NoPropertyChangedPropagationScope built on that flag. The
 * clip button's icon, header and action all test the same canClip/canUnclip pair.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Resources.L10N.Common;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;
using static DorveTo.Core.WPF.ViewModel.Common.ViewConstants;

namespace DorveTo.Core.WPF.ViewModel.ViewModel
{
    /// <summary>
    /// Represents a context for performing tasks relative to a mosaic image.
    /// </summary>
    [NotifyPropertyChanged]
    internal partial class MosaicToolsViewModel : ViewModelBase
    {
        private readonly IDisplaySettingsWriter _mosaicService;
        /// <summary>
        /// Checked by SetNoDataColorForSelectedImageItems before writing to the service, and handed
        /// to the scope that NoDataColorChanged opens; the two fields below pair the same way with
        /// tolerance and transparency.
        /// </summary>
        private readonly PropagationFlag _mustPropagateNoDataColorToService = true;
        private readonly PropagationFlag _mustPropagateNoDataToleranceToService = true;
        private readonly PropagationFlag _mustPropagateImageTransparencyToService = true;
        /// <summary>
        /// Holds the same array as TolerancePercentages, so a SelectedToleranceIndex is a position
        /// in it and in ToleranceOptions alike.
        /// </summary>
        private readonly int[] _allowedTolerancePercentages;

        // Fields
        private bool _canClip;
        private bool _canUnclip;
        private bool _enableNoData;
        private bool _enableTransparency;
        private bool _clipButtonIsVisible;
        private bool _enableOrderButtons;

        private Color? _noDataColor;
        private float? _imageTransparency;
        private IReadOnlyList<string> _toleranceOptions;

        /// <summary>
        /// -1 means no entry in ToleranceOptions matches, either at start or when the images'
        /// tolerance is not one of the offered values.
        /// </summary>
        private int _selectedToleranceIndex;

        /// <summary>The no-data tolerances offered, in percent of the full colour range.</summary>
        private static readonly int[] TolerancePercentages = { 0, 5, 10, 20, 30, 40, 50 };

        /// <summary>Follows the no-data colour, tolerance and transparency of the selected images.</summary>
        public MosaicToolsViewModel(IViewModelObservables viewModelObservables, IDisplaySettingsWriter mosaicService, IPaletteObservables selectedImageSettings)
            : base(viewModelObservables, true)
        {
            _mosaicService = mosaicService;
            _allowedTolerancePercentages = TolerancePercentages;
            // Builds labels such as "20 %" in the same order as the percentages, so a list
            // position maps straight back to a percentage.
            ToleranceOptions = Array.ConvertAll(TolerancePercentages, percentage => percentage + " %");
            // Set on the field, not the property, so construction calls nothing on the service.
            _selectedToleranceIndex = -1;
            // From here on, each value pushed by these streams runs the matching handler below.
            selectedImageSettings.ColorChanges().Subscribe(NoDataColorChanged);
            selectedImageSettings.IndexChanges().Subscribe(NoDataToleranceChanged);
            selectedImageSettings.OpacityChanges().Subscribe(ImageTransparencyChanged);
        }

        public bool ClipButtonIsVisible
        {
            get => _clipButtonIsVisible;
            private set => _clipButtonIsVisible = value;
        }

        public bool EnableTransparency
        {
            get => _enableTransparency;
            private set => _enableTransparency = value;
        }

        public bool EnableNoData
        {
            get => _enableNoData;
            private set => _enableNoData = value;
        }

        public bool EnableOrderButtons
        {
            get => _enableOrderButtons;
            private set => _enableOrderButtons = value;
        }

        /// <summary>The no-data colour of the selected images; a colour set here goes to them.</summary>
        public Color? NoDataColor
        {
            get => _noDataColor;
            // The field is stored before forwarding, so the binding reads the new colour even when
            // forwarding is skipped.
            set { _noDataColor = value; SetNoDataColorForSelectedImageItems(value); }
        }

        public int SelectedToleranceIndex
        {
            get => _selectedToleranceIndex;
            set { _selectedToleranceIndex = value; SetNoDataToleranceForSelectedImageItems(value); }
        }

        /// <summary>The transparency of the selected images, 0 to 100.</summary>
        public float? ImageTransparency
        {
            get => _imageTransparency;
            set { _imageTransparency = value; SetTransparencyForSelectedImageItems(value); }
        }

        /// <summary>
        /// Each read of these properties creates a new RelayCommand around the same private method.
        /// </summary>
        public ICommand ClearSelectionCommand => new RelayCommand(ClearSelection);

        public ICommand ApplyDefaultsCommand => new RelayCommand(ApplyDefaults);

        public ICommand ClipImageCommand => new RelayCommand(ClipImage);

        public ICommand SetNoDataToBlackCommand => new RelayCommand(SetNoDataToBlack);

        public ICommand SetNoDataToWhiteCommand => new RelayCommand(SetNoDataToWhite);

        #region ClipButtonIconSource (get)

        /// <summary>
        /// PostSharp attribute that lets the NotifyPropertyChanged aspect accept this getter, which
        /// reads fields through a static helper.
        /// </summary>
        [SafeForDependencyAnalysis]
        public string ClipButtonIconSource
        {
            get
            {
                return GetClipButtonIconForDisplay(_canClip, _canUnclip);
            }
        }
        #endregion // ClipButtonIconSource (get)

        #region  ClipButtonHeaderForDisplay (get)

        [SafeForDependencyAnalysis]
        public string ClipButtonHeaderForDisplay
        {
            get
            {
                return GetClipButtonHeaderForDisplay(_canClip, _canUnclip);
            }
        }
        #endregion // ClipButtonHeaderForDisplay (get)

        #region ToleranceOptions (property)

        public IReadOnlyList<string> ToleranceOptions
        {
            get { return _toleranceOptions; }
            private set { _toleranceOptions = value; }
        }
        #endregion // ToleranceOptions (property)

        #region Private


        /// <summary>
        /// Set NoData color for selected image items
        /// </summary>
        private async void SetNoDataColorForSelectedImageItems(Color? noDataColor)
        {
            if (_mustPropagateNoDataColorToService && noDataColor.HasValue)
            {
                // Copies the channels one by one from the WPF colour into the toolkit's own Color
                // type.
                var color = Core.Common.Toolkit.Color.Color.FromArgb(noDataColor.Value.A, noDataColor.Value.R, noDataColor.Value.G, noDataColor.Value.B);
                await _mosaicService.SetBackground(color);
            }
        }

        /// <summary>
        /// Set NoData color tolerance for selected image items
        /// </summary>
        private async void SetNoDataToleranceForSelectedImageItems(int noDataToleranceIndex)
        {
            if (_mustPropagateNoDataToleranceToService && noDataToleranceIndex != -1)
            {
                // Turns a percentage into a 0 to 255 byte, with the cast truncating: 20 % gives
                // 255 × 0.2 = 51, while 5 % gives 12.75, stored as 12. The resulting byte is what
                // SetOpacity receives.
                var color = (byte)((Byte.MaxValue) * (_allowedTolerancePercentages[noDataToleranceIndex] / 100d));
                await _mosaicService.SetOpacity(color);
            }
        }

        /// <summary>
        /// Set transparency for selected image items
        /// </summary>
        private async void SetTransparencyForSelectedImageItems(float? imageTransparency)
        {
            if (_mustPropagateImageTransparencyToService && imageTransparency.HasValue)
            {
                // The property holds 0 to 100 and the service takes a fraction: 25 becomes 0.25
                // for SetScale.
                var transparency = (float)(imageTransparency.Value / 100.0);
                await _mosaicService.SetScale(transparency);
            }
        }

        private void ShowClip(bool isVisible)
        {
            ClipButtonIsVisible = isVisible;
        }

        private void EnableTransparencyChanged(bool enabled)
        {
            EnableTransparency = enabled;
        }

        private void EnableNoDataChanged(bool enabled)
        {
            EnableNoData = enabled;
        }

        private void EnableOrderButtonsChanged(bool enabled)
        {
            EnableOrderButtons = enabled;
        }

        private void NoDataColorChanged(Core.Common.Toolkit.Color.Color? noData)
        {
            // A null colour from the stream clears the property; a value is copied channel by
            // channel into a WPF colour.
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateNoDataColorToService, this))
            {
                if (noData.HasValue)
                {
                    var value = noData.Value;
                    NoDataColor = Color.FromArgb(value.Alpha, value.Red, value.Green, value.Blue);
                }
                else
                {
                    NoDataColor = null;
                }
            }
        }

        private void NoDataToleranceChanged(byte? tolerance)
        {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateNoDataToleranceToService, this))
            {
                // Starts at -1 so a null tolerance, or one that fits no offered percentage, leaves
                // nothing selected.
                int selectedIndex = -1;
                if (tolerance.HasValue)
                {
                    for (int i = 0; i < _allowedTolerancePercentages.Length; i++)
                    {
                        // Repeats the exact formula and truncation of
                        // SetNoDataToleranceForSelectedImageItems, so a byte written from this
                        // list is found again: 12 matches index 1 (5 %). A byte such as 13 matches
                        // nothing.
                        byte val = (byte)(Byte.MaxValue * (_allowedTolerancePercentages[i] / 100d));
                        if (tolerance.Value == val)
                        {
                            selectedIndex = i;
                            break;
                        }
                    }
                }
                // Assigned even when -1, which clears the selection; the setter makes no service
                // call for -1.
                SelectedToleranceIndex = selectedIndex;
            }
        }

        private void ImageTransparencyChanged(float? transparency)
        {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateImageTransparencyToService, this))
            {
                // Scales the stream's fraction to the 0 to 100 display range, the reverse of
                // SetTransparencyForSelectedImageItems: 0.4 becomes 40. Null stays null.
                ImageTransparency = transparency != null ? transparency.Value * 100f : (float?)null;
            }
        }

        /// <summary>
        /// These two fields feed ClipButtonIconSource, ClipButtonHeaderForDisplay and ClipImage.
        /// </summary>
        private void ClipStateChanged(bool canClip)
        {
            _canClip = canClip;
        }

        private void UnclipStateChanged(bool canUnclip)
        {
            _canUnclip = canUnclip;
        }
        #endregion // Private helpers
     
        #region public helpers

        private async void ClearSelection()
        {
            await _mosaicService.ClearSelection();
        }

        private async void ApplyDefaults()
        {
            await _mosaicService.ApplyDefaults();
        }

        /// <summary>
        /// The state test here is the same one GetClipButtonIconForDisplay and
        /// GetClipButtonHeaderForDisplay use, so the action matches what the button shows.
        /// </summary>
        private async void ClipImage()
        {
            // With only unclip available the button unclips. In every other state it calls Refresh.
            if ((!_canClip) && (_canUnclip))
            {
                await _mosaicService.Reload();
            }
            else
            {
                await _mosaicService.Refresh();
            }
        }

        private void SetNoDataToBlack()
        {
            // Goes through the NoDataColor setter, so the colour is sent to the service whenever
            // its flag allows.
            NoDataColor = Colors.Black;
        }

        private void SetNoDataToWhite()
        {
            NoDataColor = Colors.White;
        }

        private static string GetClipButtonIconForDisplay(bool canClip, bool canUnclip)
        {
            // Only the case where unclip is possible and clip is not shows the unclip icon; the
            // other three combinations, including both false, show clip.
            if ((!canClip) && (canUnclip))
            {
                return ResourceFacade.ImageRootUri + IconNames.UnClip;
            }
            else
            {
                return ResourceFacade.ImageRootUri + IconNames.Clip;
            }
        }

        private static string GetClipButtonHeaderForDisplay(bool canClip, bool canUnclip)
        {
            // Same four-way choice as the icon, so header and icon always agree.
            if ((!canClip) && (canUnclip))
            {
                return StringResources.Unclip;
            }
            else
            {
                return StringResources.Clip;
            }
        }
        #endregion public helpers
    }
}
