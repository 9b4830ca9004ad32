/*
 * View model for an import dialog where the user either picks a horizontal coordinate system from
 * a list or ticks "don't know" and chooses a measurement system by hand. The constructor seeds
 * both paths, SelectCoordinateSystemCommand changes the pick, and GetIsRunButtonEnabled decides
 * which of the two choices must be present before the run command can execute. Run and Cancel end
 * the dialog by setting DialogResult, which stays null until then. Change notifications come from
 * the PostSharp NotifyPropertyChanged aspect on the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Resources.L10N.Common;
using PostSharp.Patterns.Model;
using System.Reactive.Subjects;

namespace DorveTo.Core.WPF.ViewModel.ImportSettings
{
  [NotifyPropertyChanged]
  internal partial class ImportCoordinateSettingsViewModel
  {
    #region SERVICES


    #endregion

    #region FIELDS

    bool _isDontKnowCsChecked;

    MeasurementSystem? _manuallySelectedMeasurementSystem;

    HorizontalCoordinateSystem _selectedCoordinateSystem;
    CoordinateSystemListViewModel<HorizontalCoordinateSystemListItem>
      _sortedAvailableCoordinateSystems;


    Boolean? _dialogResult;
    #endregion

    #region CONSTRUCTOR

    internal
    ImportCoordinateSettingsViewModel
    (
      HorizontalCoordinateSystem selectedCoordinateSystem,
      IReadOnlyList<HorizontalCoordinateSystem> sortedAvailableCoordinateSystems,
      bool dontKnowCs,
      MeasurementSystem? manuallySelectedMeasurementSystem
    )
    {
      // The flag is set before the selection because its setter clears SelectedCoordinateSystem;
      // the reverse order would wipe the selection just passed in.
      IsDontKnowCsChecked = dontKnowCs;
      ManuallySelectedMeasurementSystem = manuallySelectedMeasurementSystem;
      SelectedCoordinateSystem = selectedCoordinateSystem;
      // Each available system is wrapped in a list item in the order it is given.
      _sortedAvailableCoordinateSystems = new
        CoordinateSystemListViewModel<HorizontalCoordinateSystemListItem>
      ( sortedAvailableCoordinateSystems.Select( cs => new HorizontalCoordinateSystemListItem( cs ) ) );
    }

    #endregion

    #region PROPERTIES AND INDEXERS

    [SafeForDependencyAnalysis]
    public
    HorizontalCoordinateSystem
    SelectedCoordinateSystem
    {
      get
      {
        return _selectedCoordinateSystem;
      }
      set
      {
        _selectedCoordinateSystem = value;
      }
    }

    [SafeForDependencyAnalysis]
    public
    string
    SelectedCoordinateSystemName
    {
      get
      {
        // A null selection, or a selection with a null description, shows the Undefined resource
        // text.
        return SelectedCoordinateSystem?.Description
        ??
          StringResources.Undefined;
      }
    }

    public
    CoordinateSystemListViewModel<HorizontalCoordinateSystemListItem>
    SortedAvailableCoordinateSystems
    {
      get
      {
        return _sortedAvailableCoordinateSystems;
      }
    }

    public
    bool
    IsDontKnowCsChecked
    {
      get
      {
        return _isDontKnowCsChecked;
      }
      set
      {
        // Any write clears the selection, whether ticking or unticking, so after unticking the run
        // button stays disabled until a new system is picked.
        SelectedCoordinateSystem = null;

        _isDontKnowCsChecked = value;
      }
    }

    /// <summary>The measurement system picked by hand, used while the coordinate system is unknown.</summary>
    public
    MeasurementSystem?
    ManuallySelectedMeasurementSystem
    {
      get
      {
        return _manuallySelectedMeasurementSystem;
      }
      set
      {
        _manuallySelectedMeasurementSystem = value;
      }
    }

    /// <summary>True when the user runs the import, false when they cancel; null while the dialog is open.</summary>
    public
    bool?
    DialogResult
    {
      get
      {
        return _dialogResult;
      }
      private set
      {
        _dialogResult = value;
      }
    }

    [SafeForDependencyAnalysis]
    public
    bool
    IsRunButtonEnabled => GetIsRunButtonEnabled();

    /// <summary>
    /// Each read returns a new command that only sets DialogResult to false.
    /// </summary>
    public
    System.Windows.Input.ICommand
    CancelCommand => new RelayCommand( Cancel );

    /// <summary>Picks the coordinate system of the list item given as the parameter.</summary>
    public
    System.Windows.Input.ICommand
    SelectCoordinateSystemCommand => new RelayCommand2<HorizontalCoordinateSystemListItem>( OnCoordinateSystemChanged );

    [SafeForDependencyAnalysis]
    public
    MeasurementSystem?
    DerivedMeasurementSystem
    {
      get
      {
        // Null while nothing is selected; otherwise the selected system's own measurement system.
        return SelectedCoordinateSystem != null ?
          SelectedCoordinateSystem.MeasurementSystem
        :
          null;
      }
    }

    [IgnoreAutoChangeNotification]
    public
    System.Windows.Input.ICommand
    RunCommand
    {
      get
      {
        // The command's execute action sets DialogResult to true, and its can-execute check reads
        // IsRunButtonEnabled.
        var command = new RelayCommand
        (
          () => { DialogResult = true; },
          () => IsRunButtonEnabled
        );
        // A new command is built on every read and passed to BindProperty together with
        // IsRunButtonEnabled, and BindProperty's result is what the view receives.
        return PropertyBindingExtensions.BindProperty( command, this, vm => vm.IsRunButtonEnabled );
      }
    }
    #endregion

    #region READ-ONLY PROPERTIES
    #endregion

    #region METHODS
    #region COMMAND PREDICATES

    bool
    GetIsRunButtonEnabled()
    {
      // With "don't know" ticked, a measurement system alone enables running, even with no
      // coordinate system. With it unticked, a coordinate system is required and the measurement
      // system is ignored.
      return
        IsDontKnowCsChecked ?
          ManuallySelectedMeasurementSystem != null
        :
          SelectedCoordinateSystem != null;
    }
    #endregion

    void
    OnCoordinateSystemChanged
    (
      HorizontalCoordinateSystemListItem csli
    )
    {
      // A null item leaves the current selection unchanged.
      if ( csli != null )
      {
        SelectedCoordinateSystem = csli.CoordinateSystem;
      }
    }

    void
    Cancel()
    {
      DialogResult = false;
    }

    /// <summary>
    /// Sets the same result as the run command's execute action.
    /// </summary>
    void
    Run()
    {
      DialogResult = true;
    }

    /// <summary>
    /// Returns the same value as the run command's can-execute check.
    /// </summary>
    bool
    IsRunEnabled()
    {
      return IsRunButtonEnabled;
    }
    #endregion
  }
}
