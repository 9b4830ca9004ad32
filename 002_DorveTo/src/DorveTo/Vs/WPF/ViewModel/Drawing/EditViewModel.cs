namespace DorveTo.Vs.WPF.ViewModel.Drawing
{
	using System;
  using System.Text;

  using PostSharp.Patterns.Model;

  using DorveTo.Core.Common.Domain.GuiProfile;
  using DorveTo.Core.Common.Domain.MeasurementSystem;
  using DorveTo.Core.Common.Facade;
  using System.Windows.Input;

  using DorveTo.Core.WPF.ViewModel.Contract;
  using DorveTo.Core.WPF.ViewModel.Infrastructure;

  using ViewModelBase = DorveTo.Core.WPF.ViewModel.Infrastructure.ViewModelBase;
  using InputMode = DorveTo.Core.Common.Domain.Input.InputMode;

  /// <summary>
  /// EditViewModel provides properties for the GUI of an editing command.  This class contains
  /// properties for editing the location of a vertex or surface, and properties that determine the
  /// operations of the editing command.
  /// </summary>
  [NotifyPropertyChanged]
  internal class EditViewModel
    : InputModeViewModelBase
  {
    #region Private constants

    /// <summary>
    /// {0} takes the unit abbreviation. The number part always shows two decimals.
    /// </summary>
    private const string CoordinateFormatTemplate = "0.00 {0}";

    #endregion

    #region Private fields

    private readonly IPointSelector _editVertexService;

    private readonly InputModeFeatureService _inputModeFeatureService;

    private readonly SurfaceFeatureService _surfaceFeatureService;

    private readonly PropagationFlag _mustPropagateChangesToService;

    /// <summary>
    /// The location of the vertex being edited.
    /// </summary>
    private Vector32? _editableVertexLocationForDisplay;

    /// <summary>
    /// The previous <see cref="InputMode"/> that was to be used while editing vertices.
    /// </summary>
    private InputMode _lastEditInputMode = InputMode.Default;

    /// <summary>
    /// Stores whether the selection allows for editing a vertex.
    /// </summary>
    private bool SelectionAllowsForEditingVertex;

    /// <summary>
    /// Stores whether the selection allows for the
    /// <see cref="DorveTo.Core.Common.Domain.Input.InputMode.InterpolateZ"/> input mode.
    /// </summary>
    private bool SelectionAllowsForInterpolatingZ;

    /// <summary>
    /// Stores whether the selection allows for selecting all vertices.
    /// </summary>
    private bool SelectionAllowsSelectAllVertices;

    /// <summary>
    /// Stores whether the selection allows for editing a surface.
    /// </summary>
    private bool SelectionAllowsEditingSurface;

    /// <summary>
    /// Stores whether the selection and the terrain allow for automatically flipping edges.
    /// </summary>
    private bool SelectionAndTerrainAllowsAutoFlipEdges;

    private bool ShowEditProfileButton;

    private bool ShowEditVertexButtons;

    private bool ShowEditSurfaceButton;

    private bool ShowAutoFlipEdgesButton;

    private bool ShowSurfaceClipInside;

    private bool IsInterpolateZVisible;

    private bool IsEditXYVisible;

    private bool IsEditZVisible;

    private bool BusyEditingVertex;

    private string CoordinateFormat;

    private double MaximumElevationForSpinner;

    #endregion

    /// <summary>
    /// Follows the input mode, the point under edit and the tier of the licence; a mode or a point
    /// reported by a service is shown without being sent back.
    /// </summary>
    public EditViewModel(
      IViewModelObservables viewModelObservables,
      IViewModelInputModeKeeper viewModelInputModeKeeper,
      IPointSelector editVertexService,
      InputModeFeatureService inputModeFeatureService,
      SurfaceFeatureService surfaceFeatureService)
      : base(viewModelObservables, viewModelInputModeKeeper, false)
    {
      this._editVertexService = editVertexService;
      this._inputModeFeatureService = inputModeFeatureService;
      this._surfaceFeatureService = surfaceFeatureService;
      this._mustPropagateChangesToService = true;

      inputModeFeatureService.ObserveInputMode().Subscribe(this.ActiveInputMode_Changed);
      editVertexService.ObserveSelectedPoint().Subscribe(this.SetEditableVertexLocationForDisplay);
      viewModelObservables.ActiveGuiProfileObservable.Subscribe(this.GuiProfile_Changed);

      this.InitializeViewModelBase();
    }

    #region Commands

    // The ribbon's vertex editing and surface buttons run the handlers below.
    public ICommand SetEditVertexCommand => new RelayCommand(this.SetEditVertex);

    public ICommand EditVertex_EditXYCommand => new RelayCommand(this.EditVertex_EditXY);

    public ICommand EditVertex_EditZCommand => new RelayCommand(this.EditVertex_EditZ);

    public ICommand ApplyEditVertexCommand => new RelayCommand(this.ApplyEditVertex);

    public ICommand RebuildSurfaceFeaturesCommand => new RelayCommand(this.RebuildSurfaceFeatures);

    public ICommand UpdateSurfaceFeaturesCommand => new RelayCommand(this.UpdateSurfaceFeatures);

    public ICommand ResetSurfaceFeaturesCommand => new RelayCommand(this.ResetSurfaceFeatures);

    #endregion

    #region All Xaml Properties

    /// <summary>
    /// Gets whether the edit vertex buttons are visible. (Not persistent.)
    /// </summary>
    public bool AreEditVertexButtonsVisible
    {
      get
      {
        return this.ActiveInputMode == InputMode.OnTerrainEditing
        || this.ActiveInputMode == InputMode.XYEditing
        || this.ActiveInputMode == InputMode.ZEditing
        || this.ActiveInputMode == InputMode.InterpolateZ;
      }
    }

    /// <summary>
    /// Gets whether the edit vertex spinners are visible. (Not persistent.)
    /// </summary>
    public bool AreEditVertexSpinnersVisible
    {
      get
      {
        // Unlike the buttons, the spinners also show for ProfileLineEditing.
        return this.ActiveInputMode == InputMode.OnTerrainEditing
        || this.ActiveInputMode == InputMode.XYEditing
        || this.ActiveInputMode == InputMode.ZEditing
        || this.ActiveInputMode == InputMode.InterpolateZ
        || this.ActiveInputMode == InputMode.ProfileLineEditing;
      }
    }

    /// <summary>
    /// Gets whether the Z spinner is visible. (Not persistent.)
    /// </summary>
    public bool IsEditZSpinnerVisible
    {
      get
      {
        return this.ActiveInputMode == InputMode.OnTerrainEditing
        || this.ActiveInputMode == InputMode.XYEditing
        || this.ActiveInputMode == InputMode.ZEditing
        || this.ActiveInputMode == InputMode.InterpolateZ;
      }
    }

    /// <summary>
    /// Gets whether the active input mode allows for selecting all vertices. (Not persistent.)
    /// </summary>
    [SafeForDependencyAnalysis]
    public bool ModeAllowsSelectAllVertices
    {
      get
      {
        return this.ActiveInputMode == InputMode.OnTerrainEditing
          || this.ActiveInputMode == InputMode.XYEditing
          || this.ActiveInputMode == InputMode.ZEditing
          || this.ActiveInputMode == InputMode.ProfileLineEditing;
      }
    }

    /// <summary>
    /// Gets whether the select all vertices checkbox is enabled. (Not persistent.)
    /// </summary>
    [SafeForDependencyAnalysis]
    public bool AllowSelectAllVertices
    {
      get
      {
        // Both the current selection and the active mode must permit it.
        return this.SelectionAllowsSelectAllVertices
          && this.ModeAllowsSelectAllVertices;
      }
    }

    /// <summary>
    /// Gets whether the contextual edit ribbon group is visible. (Not persistent.)
    /// </summary>
    public bool ContextualEditRibbonGroupIsVisible
    {
      get
      {
        return this.SelectionAllowsForEditingVertex
          || this.SelectionAllowsEditingSurface;
      }
    }

    #endregion

    #region All Ribbon Persisted Properties

    /// <summary>
    /// Gets the format of the coordinates of the vertex being edited for display
    /// in the GUI. (Not persistent.)
    /// </summary>
    [SafeForDependencyAnalysis]
    public string CoordinateFormatForDisplay
    {
      get { return this.CoordinateFormat; }
      private set { this.CoordinateFormat = value; }
    }

    /// <summary>
    /// Gets or sets the X coordinate of the vertex being edited as displayed
    /// in the GUI. (Not persistent.)
    /// </summary>
    [SafeForDependencyAnalysis]
    public double? XValue
    {
      get
      {
        if (!this._editableVertexLocationForDisplay.HasValue)
        {
          return null;
        }
        return this._editableVertexLocationForDisplay.Value.X;
      }

      set
      {
        // Starts as null. If either the typed value or the current location is null, the location
        // becomes null and clears all three coordinates, not just X.
        Vector32? editableVertexLocationForDisplay = null;
        if (value != null && this._editableVertexLocationForDisplay != null)
        {
          editableVertexLocationForDisplay = new Vector32(
            value.Value,
            this._editableVertexLocationForDisplay.Value.Y,
            this._editableVertexLocationForDisplay.Value.Z);
        };
        this.SetEditableVertexLocation(editableVertexLocationForDisplay);
      }
    }

    /// <summary>
    /// Gets or sets the Y coordinate of the vertex being edited as displayed
    /// in the GUI. (Not persistent.)
    /// </summary>
    [SafeForDependencyAnalysis]
    public double? YValue
    {
      get
      {
        if (!this._editableVertexLocationForDisplay.HasValue)
        {
          return null;
        }
        return this._editableVertexLocationForDisplay.Value.Y;
      }

      set
      {
        // As with XValue, a null Y or a missing current location clears the whole location.
        Vector32? editableVertexLocationForDisplay = null;
        if (value != null && this._editableVertexLocationForDisplay != null)
        {
          editableVertexLocationForDisplay = new Vector32(
            this._editableVertexLocationForDisplay.Value.X,
            value.Value,
            this._editableVertexLocationForDisplay.Value.Z);
        };
        this.SetEditableVertexLocation(editableVertexLocationForDisplay);
      }
    }

    /// <summary>
    /// Gets or sets the Z coordinate of the vertex being edited as displayed
    /// in the GUI. (Not persistent.)
    /// </summary>
    [SafeForDependencyAnalysis]
    public double? ZValue
    {
      get
      {
        if (!this._editableVertexLocationForDisplay.HasValue)
        {
          return null;
        }
        return this._editableVertexLocationForDisplay.Value.Z;
      }

      set
      {
        // As with XValue, a null Z or a missing current location clears the whole location.
        Vector32? editableVertexLocationForDisplay = null;
        if (value != null && this._editableVertexLocationForDisplay != null)
        {
          editableVertexLocationForDisplay = new Vector32(
            this._editableVertexLocationForDisplay.Value.X,
            this._editableVertexLocationForDisplay.Value.Y,
            value.Value);
        };
        this.SetEditableVertexLocation(editableVertexLocationForDisplay);
      }
    }

    /// <summary>
    /// Gets whether the X text box is enabled. (Not persistent.)
    /// </summary>
    [SafeForDependencyAnalysis]
    public bool IsEditXEnabled
    {
      get
      {
        // A coordinate box is enabled only while a vertex location exists and the mode allows XY
        // editing.
        if (this.XValue != null)
        {
          return this.ActiveInputMode == InputMode.OnTerrainEditing
            || this.ActiveInputMode == InputMode.XYEditing
            || this.ActiveInputMode == InputMode.ProfileLineEditing;
        }

        return false;
      }
    }

    /// <summary>
    /// Gets whether the Y text box is enabled. (Not persistent.)
    /// </summary>
    [SafeForDependencyAnalysis]
    public bool IsEditYEnabled
    {
      get
      {
        if (this.YValue != null)
        {
          return this.ActiveInputMode == InputMode.OnTerrainEditing
            || this.ActiveInputMode == InputMode.XYEditing
            || this.ActiveInputMode == InputMode.ProfileLineEditing;
        }

        return false;
      }
    }

    /// <summary>
    /// Gets whether the Z text box is enabled. (Not persistent.)
    /// </summary>
    [SafeForDependencyAnalysis]
    public bool IsEditZEnabled
    {
      get
      {
        // Z can be typed only in ZEditing. OnTerrainEditing and InterpolateZ show the Z spinner
        // but keep it read-only.
        if (this.ZValue != null)
        {
          return this.ActiveInputMode == InputMode.ZEditing;
        }

        return false;
      }
    }

    #endregion

    #region protected override void OnDisplayMeasurementSystemChanged

    protected override void OnDisplayMeasurementSystemChanged(
      UnitSet? oldMeasurementSystem,
      UnitSet? newMeasurementSystem)
    {
      // The spinner ceiling uses a larger number for non-metric systems. A null system also gets
      // the non-metric value 30000.
      this.MaximumElevationForSpinner = newMeasurementSystem.HasValue
        && newMeasurementSystem.Value.MeasurementSystem == MeasurementSystem.Metric
          ? 10000
          : 30000;

      // Both the old and new unit sets are needed to convert. If either is null, the stored
      // location keeps its old numbers unchanged.
      if (this._editableVertexLocationForDisplay != null && newMeasurementSystem != null && oldMeasurementSystem != null)
      {
        // The field is written directly and not through SetEditableVertexLocation. This changes
        // only the display units and sends no new point to the edit vertex service.
        this._editableVertexLocationForDisplay = new Vector32(
          MeasurementSystemHelper.Convert(
            this._editableVertexLocationForDisplay.Value.X,
            oldMeasurementSystem.Value.LengthUnit,
            newMeasurementSystem.Value.LengthUnit),
          MeasurementSystemHelper.Convert(
            this._editableVertexLocationForDisplay.Value.Y,
            oldMeasurementSystem.Value.LengthUnit,
            newMeasurementSystem.Value.LengthUnit),
          MeasurementSystemHelper.Convert(
            this._editableVertexLocationForDisplay.Value.Z,
            oldMeasurementSystem.Value.LengthUnit,
            newMeasurementSystem.Value.LengthUnit));
      };

      // With no unit set the suffix is empty, and the format becomes "0.00 " followed by nothing.
      var abbreviation = newMeasurementSystem != null
        ? MeasurementSystemHelper.Abbreviation(newMeasurementSystem.Value.LengthUnit)
        : string.Empty;

      // Example: an abbreviation "m" gives the format "0.00 m", so 12.345 shows as "12.35 m".
      this.CoordinateFormatForDisplay =
        string.Format(CoordinateFormatTemplate, abbreviation);
    }

    #endregion

    #region private void SetEditableVertexLocation

    /// <summary>
    /// Updates the location of the vertex being edited, whose location is stored in the
    /// control GUI. This method is called after the user has changed the location parameters.
    /// </summary>
    /// <param name="newVertexLocation">The new location to set on the vertex.</param>
    private async void SetEditableVertexLocation(Vector32? newVertexLocation)
    {
      // Reference-equal or value-equal locations skip both the store and the service call. This
      // stops a setter that writes back the same value from selecting the point a second time.
      if (newVertexLocation != this._editableVertexLocationForDisplay)
      {
        this._editableVertexLocationForDisplay = newVertexLocation;
        // A null location still clears the stored value, so the X, Y and Z getters return null. No
        // selection request goes to the service for it.
        if (newVertexLocation != null)
        {
          // This is async void, so an exception from SelectPointAsync is not returned to the
          // property setter that called it.
          await this._editVertexService.SelectPointAsync(newVertexLocation.Value);
        }
      }
    }

    #endregion

    #region private void SetEditVertex

    private async void SetEditVertex(bool editVertexEnabled)
    {
      // Nothing is sent to the service while propagation is suppressed. This prevents a loop when
      // the mode change came from the service itself.
      if (this._mustPropagateChangesToService)
      {
        // Disabling vertex editing always falls back to InputMode.Default.
        var newInputModeToUse = InputMode.Default;
        if (editVertexEnabled)
        {
          // InterpolateZ is only restored while the selection still allows it. Otherwise ZEditing
          // is used, so a stale InterpolateZ mode is never re-entered.
          if (this.SelectionAllowsForInterpolatingZ == false
              && this._lastEditInputMode == InputMode.InterpolateZ)
          {
            newInputModeToUse = InputMode.ZEditing;
          }
          else
          {
            newInputModeToUse = this._lastEditInputMode;
          }
        }
        await this._inputModeFeatureService.SetInputModeAsync(newInputModeToUse);
      }
    }

    /// <summary>
    /// Sets the location without calling the service. Use this for locations that come from the
    /// service, so they are not sent back to it.
    /// </summary>
    private void SetEditableVertexLocationForDisplay(Vector32? location)
    {
      this._editableVertexLocationForDisplay = location;
    }

    private void SelectionAllowsForEditingVertex_Changed(bool selectionAllowsForEditingVertex)
    {
      this.SelectionAllowsForEditingVertex = selectionAllowsForEditingVertex;
    }

    private void SelectionAllowsForInterpolatingZ_Changed(bool allowed)
    {
      this.SelectionAllowsForInterpolatingZ = allowed;
    }

    private void SelectionAllowsSelectAllVertices_Changed(bool allowed)
    {
      this.SelectionAllowsSelectAllVertices = allowed;
    }

    private void SelectionAllowsEditingSurface_Changed(bool selectionAllowsForEditingSurface)
    {
      this.SelectionAllowsEditingSurface = selectionAllowsForEditingSurface;
    }

    private void SelectionAndTerrainAllowsAutoFlipEdges_Changed(bool selectionAllowsAndSurfaceAllows)
    {
      this.SelectionAndTerrainAllowsAutoFlipEdges = selectionAllowsAndSurfaceAllows;
    }

    private void ShowEditProfileButton_Changed(bool show)
    {
      this.ShowEditProfileButton = show;
    }

    private void ShowEditVertexButtons_Changed(bool show)
    {
      this.ShowEditVertexButtons = show;
    }

    private void ShowEditSurfaceButton_Changed(bool atleastRidgeAndEditSurfacePossible)
    {
      this.ShowEditSurfaceButton = atleastRidgeAndEditSurfacePossible;
    }

    private void ShowAutoFlipEdgesButton_Changed(bool atleastMountainAndAutoFlipPossible)
    {
      this.ShowAutoFlipEdgesButton = atleastMountainAndAutoFlipPossible;
    }

    private void ShowSurfaceClipInside_Changed(bool ridgeAndClipInsidePossible)
    {
      this.ShowSurfaceClipInside = ridgeAndClipInsidePossible;
    }

    private void IsInterpolateZVisible_Changed(bool ridgeAndAllowsInterpolateZ)
    {
      this.IsInterpolateZVisible = ridgeAndAllowsInterpolateZ;
    }

    private void GuiProfile_Changed(GuiProfile guiProfile)
    {
      // The XY and Z editors share one visibility flag, which depends only on the Ridge profile.
      var isVisible = ViewModelBase.DoesGuiProfileSupport(GuiProfile.Ridge, guiProfile);

      this.IsEditXYVisible = isVisible;

      this.IsEditZVisible = isVisible;
    }

    private void ActiveInputMode_Changed(InputMode activeInputMode)
    {
      // The mode came from outside, so the flag updates in this scope must not be pushed back to
      // the input mode service.
      using (NoPropertyChangedPropagationScope.Activate(this._mustPropagateChangesToService, this))
      {
        // This set of modes decides which mode SetEditVertex restores later. ProfileLineEditing is
        // not in it, so it is never remembered as the last edit mode.
        if (activeInputMode == InputMode.OnTerrainEditing
            || activeInputMode == InputMode.XYEditing
            || activeInputMode == InputMode.ZEditing
            || activeInputMode == InputMode.InterpolateZ)
        {
          // Only a vertex editing mode overwrites the remembered mode. Leaving editing keeps the
          // previous value for the next re-enable.
          this._lastEditInputMode = activeInputMode;
          this.BusyEditingVertex = true;
        }
        else
        {
          this.BusyEditingVertex = false;
        }
      }
    }

    private async void RebuildSurfaceFeatures()
    {
      await this._surfaceFeatureService.RebuildAsync();
    }

    private async void UpdateSurfaceFeatures()
    {
      await this._surfaceFeatureService.RefreshAsync();
    }

    private async void ResetSurfaceFeatures()
    {
      await this._surfaceFeatureService.ClearAsync();
    }

    private void SetEditVertex()
    {
      this.ActiveInputMode = InputMode.OnTerrainEditing;
    }

    private void EditVertex_EditXY()
    {
      this.ActiveInputMode = InputMode.XYEditing;
    }

    private void EditVertex_EditZ()
    {
      this.ActiveInputMode = InputMode.ZEditing;
    }

    private async void ApplyEditVertex()
    {
      // Clears the service's selection and does not touch the stored location. The X, Y and Z
      // values keep showing until the location is replaced.
      await this._editVertexService.ClearSelectionAsync();
    }

    #endregion
  }
}
