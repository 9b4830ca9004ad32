/*
 * Backs the export panel: it offers localized lists of export formats, keeps the chosen format of
 * each kind in step with a settings service, tracks which exports are allowed, and turns each UI
 * command into one call on an export service. The format lists are built once in the constructor,
 * which then starts loading the saved formats without awaiting them. Setting an Active*Format
 * property stores the value and, when the shared propagation flag reads true, writes it to the
 * settings service; the initial load assigns through the same properties inside a scope opened on
 * that flag. Each command starts an async void method, so the UI regains control before the export
 * finishes.
 */
using System;
using System.Collections.Generic;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Domain.Export;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Enum;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Core.WPF.ViewModel.ViewModel
{
  [NotifyPropertyChanged]
  internal partial class ExportViewModel : ViewModelBase
  {
    /// <summary>
    /// Used both for profile exports and as the source of the profiles-exportable stream subscribed
    /// in the constructor.
    /// </summary>
    private readonly IExportService _exportProfilesFeatureService;
    /// <summary>
    /// Handles survey exports and check-point exports.
    /// </summary>
    private readonly IExportService3 _exportService;
    private readonly IExportService2 _exportTerrainService;
    /// <summary>
    /// Reads the saved formats at start-up and receives every later format change that passes the
    /// propagation check.
    /// </summary>
    private readonly IExportService5 _exportSettingFeatureService;
    /// <summary>
    /// The viewport and profile-view copy and save commands each map to one call on this session:
    /// begin, end, restart or flush.
    /// </summary>
    private readonly IAsyncSession _exportViewportFeatureService;
    private readonly IExportService4 _exportVolumeFeatureService;
    /// <summary>
    /// Starts true and is read by all four Set*ExportFormat methods before they call the settings
    /// service; the start-up load passes it to NoPropertyChangedPropagationScope.
    /// </summary>
    private readonly PropagationFlag _mustPropagateChangesToService = true;
    /// <summary>
    /// Each list pairs every value of its enum with a description in the application culture;
    /// assigned only in the constructor.
    /// </summary>
    private IEnumerable<EnumValueDescription<SurveyExportFormat>> _surveyExportFormats;
    private IEnumerable<EnumValueDescription<TerrainImageExportFormat>> _terrainImageExportFormats;
    private IEnumerable<EnumValueDescription<StockpileExportFormat>> _stockpilesExportFormats;
    private IEnumerable<EnumValueDescription<ProfileExportFormat>> _profilesExportFormats;
    /// <summary>
    /// These keep enum defaults until InitializeViewModelAsync has awaited the saved settings.
    /// </summary>
    private SurveyExportFormat _activeSurveyExportFormat;
    private TerrainImageExportFormat _activeTerrainImageExportFormat;
    private StockpileExportFormat _activeStockpilesExportFormat;
    private ProfileExportFormat _activeProfilesExportFormat;
    /// <summary>
    /// The Allows* flags start false and change only through the On*AllowedChanged handlers.
    /// </summary>
    private bool _allowsExportSurvey;
    private bool _allowsExportTerrainImage;
    private bool _allowsExportTerrainElevation;
    private bool _allowsExportStockpiles;
    private bool _allowsExportCheckPoints;
    private bool _allowsExportCutFillMap;
    private bool _allowsExportProfiles;
    /// <summary>
    /// These three checkbox states are passed, in this order, to the stockpile PDF export.
    /// </summary>
    private bool _isMaterialTableChecked;
    private bool _isPileTableChecked;
    private bool _isPileDetailsChecked;

    /// <summary>
    /// The export formats offered are the formats' own lists; the ones last chosen are loaded
    /// from the export settings.
    /// </summary>
    public ExportViewModel(Contract.IViewModelObservables viewModelObservables, IExportService exportProfilesFeatureService, IExportService3 exportService,
      IExportService2 exportTerrainService, IExportService5 exportSettingFeatureService, IAsyncSession exportViewportFeatureService,
      IExportService4 exportVolumeFeatureService)
      : base(viewModelObservables, true)
    {
      this._exportProfilesFeatureService = exportProfilesFeatureService;
      this._exportService = exportService;
      this._exportTerrainService = exportTerrainService;
      this._exportSettingFeatureService = exportSettingFeatureService;
      this._exportViewportFeatureService = exportViewportFeatureService;
      this._exportVolumeFeatureService = exportVolumeFeatureService;
      // The culture is read once, so the format descriptions do not follow a later culture change.
      var culture = CultureHelper.GetApplicationCulture();
      this._surveyExportFormats = EnumL10NDescriptionFacade.GetAllValuesAndL10NDescriptions<SurveyExportFormat>(culture);
      this._terrainImageExportFormats = EnumL10NDescriptionFacade.GetAllValuesAndL10NDescriptions<TerrainImageExportFormat>(culture);
      this._stockpilesExportFormats = EnumL10NDescriptionFacade.GetAllValuesAndL10NDescriptions<StockpileExportFormat>(culture);
      this._profilesExportFormats = EnumL10NDescriptionFacade.GetAllValuesAndL10NDescriptions<ProfileExportFormat>(culture);
      // Only the profiles handler is wired here, so AllowsExportProfiles is the only Allows* flag
      // this constructor ties to an observable.
      exportProfilesFeatureService.ObserveExportable().Subscribe(this.OnProfilesExportAllowedChanged);
      // Not awaited: the constructor returns before the saved formats arrive, and a format the
      // user picks first can be overwritten when they do.
      this.InitializeViewModelAsync();
    }

    public SurveyExportFormat ActiveSurveyExportFormat
    {
      get => this._activeSurveyExportFormat;
      // The field is written before the settings call, so the getter and PostSharp's change
      // notification reflect the new value even when it is not passed on.
      set
      {
        this._activeSurveyExportFormat = value;
        this.SetActiveSurveyExportFormat(value);
      }
    }

    public TerrainImageExportFormat ActiveTerrainImageExportFormat
    {
      get => this._activeTerrainImageExportFormat;
      set
      {
        this._activeTerrainImageExportFormat = value;
        this.SetActiveTerrainImageExportFormat(value);
      }
    }

    public StockpileExportFormat ActiveStockpileExportFormat
    {
      get => this._activeStockpilesExportFormat;
      set
      {
        this._activeStockpilesExportFormat = value;
        this.SetActiveStockpileExportFormat(value);
      }
    }

    public ProfileExportFormat ActiveProfileExportFormat
    {
      get => this._activeProfilesExportFormat;
      set
      {
        this._activeProfilesExportFormat = value;
        this.SetActiveProfileExportFormat(value);
      }
    }

    /// <summary>
    /// The private setter lets only this class change the flag; PostSharp's NotifyPropertyChanged
    /// still raises the change for bindings.
    /// </summary>
    public bool AllowsExportSurvey
    {
      get => this._allowsExportSurvey;
      private set => this._allowsExportSurvey = value;
    }

    public bool AllowsExportImage
    {
      get => this._allowsExportTerrainImage;
      private set => this._allowsExportTerrainImage = value;
    }

    public bool AllowsExportElevation
    {
      get => this._allowsExportTerrainElevation;
      private set => this._allowsExportTerrainElevation = value;
    }

    public bool AllowsExportStockpile
    {
      get => this._allowsExportStockpiles;
      private set => this._allowsExportStockpiles = value;
    }

    public bool AllowsExportCheckPoints
    {
      get => this._allowsExportCheckPoints;
      private set => this._allowsExportCheckPoints = value;
    }

    public bool AllowsExportCutFillMap
    {
      get => this._allowsExportCutFillMap;
      private set => this._allowsExportCutFillMap = value;
    }

    public bool AllowsExportProfiles
    {
      get => this._allowsExportProfiles;
      private set => this._allowsExportProfiles = value;
    }

    /// <summary>
    /// Plain state with no service call; it is read only when the stockpile PDF command runs.
    /// </summary>
    public bool IsMaterialTableChecked
    {
      get => this._isMaterialTableChecked;
      set => this._isMaterialTableChecked = value;
    }

    public bool IsPileTableChecked
    {
      get => this._isPileTableChecked;
      set => this._isPileTableChecked = value;
    }

    public bool IsPileDetailsChecked
    {
      get => this._isPileDetailsChecked;
      set => this._isPileDetailsChecked = value;
    }

    /// <summary>
    /// SafeForDependencyAnalysis tells PostSharp not to verify this getter's dependencies; the list
    /// itself never changes after construction.
    /// </summary>
    [SafeForDependencyAnalysis]
    public IEnumerable<EnumValueDescription<SurveyExportFormat>> SurveyExportFormats => this._surveyExportFormats;

    [SafeForDependencyAnalysis]
    public IEnumerable<EnumValueDescription<TerrainImageExportFormat>> TerrainImageExportFormats => this._terrainImageExportFormats;

    [SafeForDependencyAnalysis]
    public IEnumerable<EnumValueDescription<StockpileExportFormat>> StockpileExportFormats => this._stockpilesExportFormats;

    [SafeForDependencyAnalysis]
    public IEnumerable<EnumValueDescription<ProfileExportFormat>> ProfileExportFormats => this._profilesExportFormats;

    /// <summary>
    /// Each read of a command property builds a new RelayCommand, so a binding that reads it again
    /// gets a different instance.
    /// </summary>
    [SafeForDependencyAnalysis]
    public System.Windows.Input.ICommand ExportSurvey => new RelayCommand(() => this.ExportSurveyAsync());

    [SafeForDependencyAnalysis]
    public System.Windows.Input.ICommand ExportStockpiles => new RelayCommand(() => this.ExportStockpilesAsync());

    [SafeForDependencyAnalysis]
    public System.Windows.Input.ICommand ExportCutFillMaps => new RelayCommand(() => this.ExportCutFillMapsAsync());

    [SafeForDependencyAnalysis]
    public System.Windows.Input.ICommand ExportStockpilesToPdf => new RelayCommand(() => this.ExportStockpilesToPdfAsync());

    [SafeForDependencyAnalysis]
    public System.Windows.Input.ICommand ExportProfilesCommand => new RelayCommand(() => this.ExportProfilesAsync());

    [SafeForDependencyAnalysis]
    public System.Windows.Input.ICommand ExportTerrainImage => new RelayCommand(() => this.ExportTerrainImageAsync());

    [SafeForDependencyAnalysis]
    public System.Windows.Input.ICommand ExportTerrainElevation => new RelayCommand(() => this.ExportTerrainElevationAsync());

    /// <summary>
    /// Despite the command names, copy and save of the viewport and profile view map to the
    /// session's Begin, End, Restart and Flush calls.
    /// </summary>
    [SafeForDependencyAnalysis]
    public System.Windows.Input.ICommand CopyViewportCommand => new RelayCommand(() => this.CopyViewportOperation());

    [SafeForDependencyAnalysis]
    public System.Windows.Input.ICommand SaveViewportAsImageCommand => new RelayCommand(() => this.SaveViewportAsImagesOperation());

    [SafeForDependencyAnalysis]
    public System.Windows.Input.ICommand CopyProfileViewCommand => new RelayCommand(() => this.CopyProfileViewOperation());

    [SafeForDependencyAnalysis]
    public System.Windows.Input.ICommand SaveProfileViewAsImageCommand => new RelayCommand(() => this.SaveProfileViewAsImagesOperation());

    [SafeForDependencyAnalysis]
    public System.Windows.Input.ICommand CheckPointsCommand => new RelayCommand(() => this.CheckPointsOperation());

    /// <summary>
    /// Assigns through the public properties rather than the fields, so each setter and its
    /// notification run for the loaded values.
    /// </summary>
    private async void InitializeViewModelAsync()
    {
      ExportFormatSettings exportSettingContentAsync = await this._exportSettingFeatureService.GetExportSettingContentAsync();
      // Whether the four assignments below are sent back to the settings service depends on what
      // the flag reads while this scope is active.
      using (NoPropertyChangedPropagationScope.Activate(this._mustPropagateChangesToService, this))
      {
        this.ActiveSurveyExportFormat = exportSettingContentAsync.GetSurveyFormat();
        this.ActiveTerrainImageExportFormat = exportSettingContentAsync.GetTerrainImageFormat();
        this.ActiveStockpileExportFormat = exportSettingContentAsync.GetStockpileFormat();
        this.ActiveProfileExportFormat = exportSettingContentAsync.GetProfileFormat();
      }
    }

    private async void SetActiveSurveyExportFormat(SurveyExportFormat surveyExportFormat)
    {
      // The flag is read through its StructBox<bool> and bool conversions; when it reads false,
      // only the field set by the property keeps the choice.
      if ((bool)(StructBox<bool>)this._mustPropagateChangesToService)
        await this._exportSettingFeatureService.SetSurveyExportFormatAsync(surveyExportFormat);
    }

    private async void SetActiveTerrainImageExportFormat(
      TerrainImageExportFormat terrainImageExportFormat)
    {
      if ((bool)(StructBox<bool>)this._mustPropagateChangesToService)
        await this._exportSettingFeatureService.SetTerrainImageExportFormatAsync(terrainImageExportFormat);
    }

    private async void SetActiveStockpileExportFormat(
      StockpileExportFormat stockpileExportFormat)
    {
      // The stockpile choice is stored through the service's stockpile PDF setter.
      if ((bool)(StructBox<bool>)this._mustPropagateChangesToService)
        await this._exportSettingFeatureService.SetStockPilePdfExportFormatAsync(stockpileExportFormat);
    }

    private async void SetActiveProfileExportFormat(ProfileExportFormat profileExportFormat)
    {
      if ((bool)(StructBox<bool>)this._mustPropagateChangesToService)
        await this._exportSettingFeatureService.SetProfileExportFormatAsync(profileExportFormat);
    }

    /// <summary>
    /// Sets the same property as OnProfilesExportAllowedChanged; the constructor subscribes the
    /// latter.
    /// </summary>
    private void OnProfileExportAllowedChanged(bool allowed)
    {
      this.AllowsExportProfiles = allowed;
    }

    private void OnSurveyExportAllowedChanged(bool allowed)
    {
      this.AllowsExportSurvey = allowed;
    }

    private void OnCheckPointsExportAllowedChanged(bool allowed)
    {
      this.AllowsExportCheckPoints = allowed;
    }

    private void OnElevationExportAllowedChanged(bool allowed)
    {
      this.AllowsExportElevation = allowed;
    }

    private void OnImageExportAllowedChanged(bool allowed)
    {
      this.AllowsExportImage = allowed;
    }

    private void OnStockpileExportAllowedChanged(bool allowed)
    {
      this.AllowsExportStockpile = allowed;
    }

    private void OnCutFillMapExportAllowedChanged(bool allowed)
    {
      this.AllowsExportCutFillMap = allowed;
    }

    /// <summary>
    /// Runs for each value the profiles-exportable stream pushes, enabling or disabling the profile
    /// export.
    /// </summary>
    private void OnProfilesExportAllowedChanged(bool allowed)
    {
      this.AllowsExportProfiles = allowed;
    }

    private async void ExportSurveyAsync()
    {
      ExportViewModel exportViewModel = this;
      // The format is read when the command runs, so it is whatever the user chose last, or the
      // enum default if the settings load has not finished.
      await exportViewModel._exportService.ExportAsync(exportViewModel.ActiveSurveyExportFormat);
    }

    private async void ExportStockpilesAsync()
    {
      ExportViewModel exportViewModel = this;
      await exportViewModel._exportVolumeFeatureService.ExportStockpile(exportViewModel.ActiveStockpileExportFormat);
    }

    private async void ExportTerrainImageAsync()
    {
      ExportViewModel exportViewModel = this;
      await exportViewModel._exportTerrainService.ExportImage(exportViewModel.ActiveTerrainImageExportFormat);
    }

    private async void ExportTerrainElevationAsync()
    {
      ExportViewModel exportViewModel = this;
      // Elevation always exports as Tif; no user choice is consulted.
      await exportViewModel._exportTerrainService.ExportElevation(TerrainElevationExportFormat.Tif);
    }

    private async void ExportCutFillMapsAsync()
    {
      ExportViewModel exportViewModel = this;
      // Cut/fill maps always export as Csv.
      await exportViewModel._exportVolumeFeatureService.ExportCutFillMap(CutFillMapExportFormat.Csv);
    }

    private async void ExportStockpilesToPdfAsync()
    {
      ExportViewModel exportViewModel = this;
      // The order is material table, pile table, pile details; the format chosen in
      // ActiveStockpileExportFormat is not passed here.
      await exportViewModel._exportVolumeFeatureService.ExportWithFlags(exportViewModel.IsMaterialTableChecked, exportViewModel.IsPileTableChecked, exportViewModel.IsPileDetailsChecked);
    }

    private async void ExportProfilesAsync()
    {
      ExportViewModel exportViewModel = this;
      await exportViewModel._exportProfilesFeatureService.ExportProfileAsync(exportViewModel.ActiveProfileExportFormat);
    }

    private async void CopyViewportOperation()
    {
      await this._exportViewportFeatureService.BeginAsync();
    }

    private async void SaveViewportAsImagesOperation()
    {
      await this._exportViewportFeatureService.EndAsync();
    }

    private async void CopyProfileViewOperation()
    {
      await this._exportViewportFeatureService.RestartAsync();
    }

    private async void SaveProfileViewAsImagesOperation()
    {
      await this._exportViewportFeatureService.FlushAsync();
    }

    private async void CheckPointsOperation()
    {
      // Takes no format; the export service chooses the output itself.
      await this._exportService.ExportCheckPointsAsync();
    }
  }
}
