/*
 * Keeps a slider position from 0 to 2 and a graphics card name in step with a graphics settings
 * store. The constructor subscribes to the store's name and setting changes, and setting changes
 * are mapped Low, Normal and High to 0, 1 and 2. A slider write while the propagation flag reads
 * true marks the settings dirty. Closing the settings, or an update signal, saves a dirty value
 * back as a GraphicsSetting.
 */
using System;
using System.Windows.Input;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Domain.Graphics;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Core.WPF.ViewModel.Backstage;

[NotifyPropertyChanged]
internal partial class GraphicsSettingsViewModel : ViewModelBase
{
    #region Fields
    private readonly IGraphicsSettingsStore _graphicsSettingsFeatureService;
    /// <summary>
    /// Starts true through conversion; the slider setter reads it to decide dirtiness, and
    /// store-driven updates hand it to the propagation scope.
    /// </summary>
    private readonly PropagationFlag _mustPropagateChangesToService = true;

    private bool _graphicsSettingsAreDirty;
    private bool _graphicsSettingsHaveBeenOpenedAtLeastOnce;
    #endregion

    /// <summary>Follows the graphics settings store: the card's name and the active setting.</summary>
    public GraphicsSettingsViewModel(IViewModelObservables viewModelObservables, IGraphicsSettingsStore graphicsSettingsFeatureService)
        : base(viewModelObservables, true)
    {
        _graphicsSettingsFeatureService = graphicsSettingsFeatureService;
        CopyGraphicsCardNameCommand = CreateCopyGraphicsCardNameCommand();
        OpenGraphicsCardSupportPageCommand = CreateOpenGraphicsCardSupportPageCommand();
        graphicsSettingsFeatureService.NameChanges().Subscribe(OnActiveGraphicsCardNameChanged);
        graphicsSettingsFeatureService.SettingChanges().Subscribe(OnActiveGraphicsSettingChanged);
    }

    #region View Model Properties
    /// <summary>
    /// The slider position (0 to 2). A position the user picks marks the settings dirty; they are
    /// saved when the settings close.
    /// </summary>
    public int SelectedGraphicsSettingSliderValue
    {
        get => _selectedGraphicsSettingSliderValue;
        set
        {
            _selectedGraphicsSettingSliderValue = value;
            // Marks a pending change only while the propagation flag reads true; the value itself
            // is stored either way.
            if (_mustPropagateChangesToService) _graphicsSettingsAreDirty = true;
        }
    }

    public string ActiveGraphicsCardName { get; private set; }

    [SafeForDependencyAnalysis]
    public ICommand CopyGraphicsCardNameCommand { get; }

    [SafeForDependencyAnalysis]
    public ICommand OpenGraphicsCardSupportPageCommand { get; }
    #endregion

    #region Setup Tasks
    public void HandleGraphicsSettingsClosed()
    {
        // Example: the user moves the slider to 2, and closing saves High and clears the flag;
        // closing again with no change saves nothing.
        if (_graphicsSettingsAreDirty)
        {
            SaveGraphicsSettings();
            // Cleared right after the save starts, not after it completes, since
            // SaveGraphicsSettings returns here at its first await.
            _graphicsSettingsAreDirty = false;
        }
    }
    #endregion

    #region Private Methods

    private static int GetSliderValueForGraphicsSetting(GraphicsSetting graphicsSetting)
    {
        switch (graphicsSetting)
        {
            case GraphicsSetting.Low:
                return 0;
            case GraphicsSetting.Normal:
                return 1;
            case GraphicsSetting.High:
                return 2;
            default:
                // Any GraphicsSetting other than Low, Normal and High throws, so the slider only
                // receives 0, 1 or 2 from the store.
                throw new ArgumentOutOfRangeException(nameof(graphicsSetting), graphicsSetting, null);
        }
    }

    private static GraphicsSetting GetGraphicsSettingForSliderValue(int graphicsSetting)
    {
        switch (graphicsSetting)
        {
            case 0:
                return GraphicsSetting.Low;
            case 1:
                return GraphicsSetting.Normal;
            case 2:
                return GraphicsSetting.High;
            default:
                throw new ArgumentOutOfRangeException(nameof(graphicsSetting), graphicsSetting, null);
        }
    }

    private async void SaveGraphicsSettings()
    {
        // Reads the slider at save time, so the latest position is what gets stored; for example,
        // 1 becomes Normal.
        await _graphicsSettingsFeatureService.SaveSetting(GetGraphicsSettingForSliderValue(SelectedGraphicsSettingSliderValue));
    }

    #endregion

    #region Data-Retrieval Tasks
    private void OnActiveGraphicsCardNameChanged(string name)
    {
        ActiveGraphicsCardName = name;
    }

    private void OnActiveGraphicsSettingChanged(GraphicsSetting setting)
    {
        // The slider write runs inside a scope made from the propagation flag, which the setter
        // consults before marking the settings dirty.
        using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
        {
            SelectedGraphicsSettingSliderValue = GetSliderValueForGraphicsSetting(setting);
        }
    }

    /// <summary>An update of the settings saves the pending change, as closing them does.</summary>
    private void HandleGraphicsSettingsUpdated()
    {
        HandleGraphicsSettingsClosed();
    }

    private void OnGraphicsSettingsUpdated(int signal)
    {
        // The signal value is ignored; any update goes through the same dirty check and save as
        // closing.
        HandleGraphicsSettingsUpdated();
    }
    #endregion

    #region Command Tasks
    private async void OnCopyGraphicsCardNameCommand()
    {
        await _graphicsSettingsFeatureService.SetName(ActiveGraphicsCardName);
    }

    private async void OnOpenGraphicsCardSupportPageCommand()
    {
        await _graphicsSettingsFeatureService.Reset();
    }
    #endregion
}
