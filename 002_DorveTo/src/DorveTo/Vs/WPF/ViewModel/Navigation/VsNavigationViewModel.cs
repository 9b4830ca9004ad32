/*
 * Backs the navigation tool dock. It mirrors the viewport's 2D/3D mode and underground state as
 * reported by the flight-commands service, and sends user changes to those properties back to that
 * service. Fly-through loop, speed, seek, pause, resume and stop go to the playback controller,
 * and compass visibility goes to the toggle service. Flight patterns, activation, cancel and stop
 * go to the flight-commands service. Values that arrive from the service are assigned inside a
 * propagation scope built from a flag that the setters check before calling the service. Enabled
 * state and the 2D/3D flags combine the mode with IsInNormalProjectRun and IsAppBusy.
 */
using System.Windows.Input;
using System;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Domain.Navigation;
using DorveTo.Core.Common.Domain.ViewportMode;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.WPF.ViewModel;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Vs.WPF.ViewModel.Navigation
{
  /// <summary>The ViewModel for the left "Navigation and Filtering" tool dock.</summary>
  [NotifyPropertyChanged]
  internal partial class VsNavigationViewModel : ViewModelBase
  {
    /// <summary>
    /// OnDisplayMeasurementSystemChanged fills this template with the velocity unit's abbreviation:
    /// an abbreviation A gives "0 A", and having no measurement system gives "0 " with a trailing
    /// space.
    /// </summary>
    private const string SpeedDisplayFormatTemplate = "0 {0}" ;
    private readonly IAsyncToggle _compassService ;
    private readonly IFlightCommands _motorNavigationFeatureService ;
    private readonly IPlaybackController _navigationService ;
    /// <summary>
    /// SetUnderGroundMode checks this flag before it calls the flight-commands service.
    /// OnUnderGroundModeChanged passes the same flag to NoPropertyChangedPropagationScope around
    /// its assignment, which links a value reported by the service to this check.
    /// </summary>
    private readonly PropagationFlag _mustPropagateIsUnderGroundModeEnabledToService = true;
    /// <summary>
    /// This plays the same role for the viewport mode, between SetActiveViewportMode and
    /// OnViewportModeChanged.
    /// </summary>
    private readonly PropagationFlag _mustPropagateActiveViewportModeToService = true;

    private ProjectViewComponentsViewModel _projectViewComponentsViewModel ;
    private bool _isUnderGroundModeActive ;
    private bool _isLoopFlyThroughActive ;
    private ViewportMode _activeViewportMode ;
    private bool _isInNormalProjectRun ;
    private string _speedDisplayFormat ;
    private double _distanceCovered ;
    private double _lastTimeStamp ;
    private double _speedForCalculation ;
    private double _speedForDisplay ;
    private bool _isWaitingForFreezeToCompleteBeforeEnableSelectionMode ;

    /// <summary>
    /// The ProjectViewComponentsViewModel that contains the various ViewModels for the dockable tools which are displayed in
    /// the context of all projectviews. Currently, these are the NavigationViewModel (for the left dock) and the
    /// FilterViewModel (for the right dock).
    /// </summary>
    public ProjectViewComponentsViewModel ProjectViewComponentsViewModel => _projectViewComponentsViewModel ;

    /// <summary>
    /// Follows the viewport's mode and underground state; the fly-through plays through the
    /// playback controller, and the project view's components ride along for the status bar.
    /// </summary>
    public VsNavigationViewModel( Core.WPF.ViewModel.Contract.IViewModelObservables viewModelObservables , IAsyncToggle compassService ,
                                  IFlightCommands motorNavigationFeatureService , IPlaybackController navigationService ,
                                  ProjectViewComponentsViewModel projectViewComponentsViewModel )
      : base( viewModelObservables , true )
    {
      _compassService = compassService ;
      _motorNavigationFeatureService = motorNavigationFeatureService ;
      _navigationService = navigationService ;
      _projectViewComponentsViewModel = projectViewComponentsViewModel ;
      // The services are stored before subscribing because the handlers assign properties whose
      // setters call _motorNavigationFeatureService. A value pushed during Subscribe would
      // otherwise meet an unassigned field.
      motorNavigationFeatureService.ObserveViewportMode().Subscribe( OnViewportModeChanged ) ;
      motorNavigationFeatureService.ObserveActive().Subscribe( OnUnderGroundModeChanged ) ;
    }

    /// <summary>The viewport's mode; a mode set here goes to the viewport.</summary>
    public ViewportMode ActiveViewportMode
    {
      get => _activeViewportMode ;
      set
      {
        // The field is written before the call, so the getter already returns the new mode while
        // the service call is under way, and also when the propagation flag skips that call.
        _activeViewportMode = value ;
        SetActiveViewportMode( value ) ;
      }
    }

    /// <summary>
    /// Whether set by the view or by OnUnderGroundModeChanged, the value is stored and handed to
    /// SetUnderGroundMode, which forwards it to the flight-commands service only when its
    /// propagation flag allows.
    /// </summary>
    public bool IsUnderGroundModeActive
    {
      get => _isUnderGroundModeActive ;
      set
      {
        _isUnderGroundModeActive = value ;
        SetUnderGroundMode( value ) ;
      }
    }

    /// <summary>
    /// The loop setting is kept locally so SeekFlyThroughCommand can read it, and it is also sent
    /// to the playback controller through SetLoopAsync.
    /// </summary>
    public bool LoopFlyThrough
    {
      get => _isLoopFlyThroughActive ;
      set
      {
        _isLoopFlyThroughActive = value ;
        SetFlyThroughLoop( value ) ;
      }
    }

    /// <summary>The fly-through's speed, in the display unit.</summary>
    public double SpeedForDisplay
    {
      get => _speedForDisplay ;
      set
      {
        // Any write, including the unit conversion in OnDisplayMeasurementSystemChanged, also
        // sends the value to the playback controller through SetFlyThroughSpeed.
        _speedForDisplay = value ;
        SetFlyThroughSpeed( value ) ;
      }
    }

    /// <summary>The 2D/3D switch can be used in a normal project run while the app is idle.</summary>
    public bool ActiveModeCommandTogglable => IsEnabled ;

    /// <summary>
    /// Each read of these command properties builds a new RelayCommand, so a binding receives a
    /// fresh instance on every read.
    /// </summary>
    public ICommand ShowCompassCommand => new RelayCommand( () => SetCompassVisible( true ) ) ;

    public ICommand HideCompassCommand => new RelayCommand( () => SetCompassVisible( false ) ) ;

    /// <summary>See <see cref="ViewModelBase.IsEnabled"/>.</summary>
    public override bool IsEnabled => IsInNormalProjectRun
      ? ! IsAppBusy
      : false ;

    /// <summary>Convenience method</summary>
    [SafeForDependencyAnalysis]
    public bool Is2DModeActive
    {
      get
      {
        // Depends.Guard is a PostSharp marker whose block never runs at run time. It only tells
        // the NotifyPropertyChanged analysis which properties this getter depends on, so a change
        // to any of them raises a notification for this one.
        if( Depends.Guard )
        {
          Depends.On( ActiveModeCommandTogglable ) ;
          Depends.On( IsInNormalProjectRun ) ;
          Depends.On( ActiveViewportMode ) ;
        }

        // Outside a normal project run this is false even in 2D mode, so Is2DModeActive and
        // Is3DModeActive can both be false but never both true.
        return ( ActiveViewportMode == ViewportMode.Mode2D ) && IsInNormalProjectRun ;
      }
    }

    /// <summary>Convenience method</summary>
    [SafeForDependencyAnalysis]
    public bool Is3DModeActive
    {
      get
      {
        if( Depends.Guard )
        {
          Depends.On( ActiveModeCommandTogglable ) ;
          Depends.On( IsInNormalProjectRun ) ;
          Depends.On( ActiveViewportMode ) ;
        }

        return ( ActiveViewportMode == ViewportMode.Mode3D ) && IsInNormalProjectRun ;
      }
    }

    /// <summary>This format string encompasses the velocity unit used to display the speed.</summary>
    public string SpeedDisplayFormat
    {
      get => _speedDisplayFormat ;
      set => _speedDisplayFormat = value ;
    }

    /// <summary>
    /// For the active mode, the status-bar image comes from a fixed relative path. For the inactive
    /// mode, StringResolver supplies the path. In both cases the path is appended to
    /// ResourceFacade.ImageRootUri.
    /// </summary>
    [SafeForDependencyAnalysis]
    public string Mode3DStatusBarImageSourceUri
      => ActiveViewportMode == ViewportMode.Mode3D
        ? ResourceFacade.ImageRootUri + "ViewModes/Mode3DStatusBar.png"
        : ResourceFacade.ImageRootUri + StringResolver.ResolveString( -1973097842 ) ;

    [SafeForDependencyAnalysis]
    public string Mode2DStatusBarImageSourceUri
      => ActiveViewportMode == ViewportMode.Mode2D
        ? ResourceFacade.ImageRootUri + "ViewModes/Mode2DStatusBar.png"
        : ResourceFacade.ImageRootUri + StringResolver.ResolveString( -1973097920 ) ;

    /// <summary>
    /// This is true only when the view is enabled (a normal project run with the app not busy) and
    /// the mode is 3D.
    /// </summary>
    public bool IsEnabledBecause3D => IsEnabled && ( ActiveViewportMode == ViewportMode.Mode3D ) ;

    /// <summary>
    /// Called when the new DisplayMeasurementSystem is not equal to the old DisplayMeasurementSystem.
    /// Updates the display unit of speed and the speed value on the display.
    /// </summary>
    /// <param name="oldMeasurementSystem">The old display measurement system before the new display measurement system is set.</param>
    /// <param name="newMeasurementSystem">The new display measurement system.</param>
    protected override void OnDisplayMeasurementSystemChanged( UnitSet? oldMeasurementSystem , UnitSet? newMeasurementSystem )
    {
      var displayUnit = string.Empty ;
      // Without a new system, the unit stays empty and the speed is untouched. A new system
      // without an old one only sets the unit. With both, the current speed is converted from the
      // old velocity unit to the new one, and that write through SpeedForDisplay also reaches the
      // playback controller.
      if( newMeasurementSystem.HasValue )
      {
        displayUnit = MeasurementSystemHelper.Abbreviation( newMeasurementSystem.Value.VelocityUnit ) ;
        if( oldMeasurementSystem.HasValue )
          SpeedForDisplay = MeasurementSystemHelper.ConvertTo( oldMeasurementSystem.Value.VelocityUnit ,
                                                               newMeasurementSystem.Value.VelocityUnit ,
                                                               SpeedForDisplay ) ;
      }

      SpeedDisplayFormat = string.Format( SpeedDisplayFormatTemplate , displayUnit ) ;
    }


    private async void SetFlyThroughLoop( bool loop )
      => await _navigationService.SetLoopAsync( loop ) ;

    private async void SetFlyThroughSpeed( double speed )
      => await _navigationService.SetVolumeAsync( speed ) ;

    private async void SetCompassVisible( bool isShown ) => await _compassService.SetEnabledAsync( isShown ) ;

    private async void SetUnderGroundMode( bool isActive )
    {
      // The flag is checked before the await; when it is false, the method returns without calling
      // the service.
      if( _mustPropagateIsUnderGroundModeEnabledToService )
        await _motorNavigationFeatureService.SetActive( isActive ) ;
    }

    private async void SetActiveViewportMode( ViewportMode viewportMode )
    {
      if( _mustPropagateActiveViewportModeToService )
        await _motorNavigationFeatureService.SetViewportMode( viewportMode ) ;
    }

    private void OnUnderGroundModeChanged( bool isEnabled )
    {
      // Inside this scope the assignment runs the normal setter, including SetUnderGroundMode,
      // with the flag handed to the scope. The using block disposes the scope when it ends, even
      // if the assignment throws.
      using( NoPropertyChangedPropagationScope.Activate( _mustPropagateIsUnderGroundModeEnabledToService , this ) )
      {
        IsUnderGroundModeActive = isEnabled ;
      }
    }

    private void OnViewportModeChanged( ViewportMode navigationMode )
    {
      using( NoPropertyChangedPropagationScope.Activate( _mustPropagateActiveViewportModeToService , this ) )
      {
        // The same pattern applies here: the mode from the service is stored and passed to the
        // setter inside a scope built from the viewport-mode flag.
        ActiveViewportMode = navigationMode ;
      }
    }

    // The ribbon's navigation and fly-through buttons.
    public ICommand SetViewportMode2DCommand => new RelayCommand( OnSetViewportMode2DCommandExecuted ) ;
    /// <summary>
    /// Each command calls its handler below, and each handler forwards to one of the three
    /// services.
    /// </summary>
    public ICommand SetViewportMode3DCommand => new RelayCommand( OnSetViewportMode3DCommandExecuted ) ;
    public ICommand ActivateFlightCommand => new RelayCommand( OnActivateFlightCommandExecuted ) ;
    public ICommand CancelFlightCommand => new RelayCommand( OnCancelFlightCommandExecuted ) ;
    public ICommand FlyLineCommand => new RelayCommand( OnFlyLineCommandExecuted ) ;
    public ICommand FlyArcCommand => new RelayCommand( OnFlyArcCommandExecuted ) ;
    public ICommand FlyCircleCommand => new RelayCommand( OnFlyCircleCommandExecuted ) ;
    public ICommand FlyOvalCommand => new RelayCommand( OnFlyOvalCommandExecuted ) ;
    public ICommand PauseFlyThroughCommand => new RelayCommand( OnPauseFlyThroughCommandExecuted ) ;
    public ICommand ResumeFlyThroughCommand => new RelayCommand( OnResumeFlyThroughCommandExecuted ) ;
    public ICommand StopFlyThroughCommand => new RelayCommand( OnStopFlyThroughCommandExecuted ) ;
    public ICommand SeekFlyThroughCommand => new RelayCommand( OnSeekFlyThroughCommandExecuted ) ;

    /// <summary>
    /// The result of these calls is discarded, so a handler returns as soon as the call returns.
    /// </summary>
    private void OnStopFlyThroughCommandExecuted() => _navigationService.StopAsync() ;
    private void OnResumeFlyThroughCommandExecuted() => _navigationService.ResumeAsync() ;
    private void OnActivateFlightCommandExecuted() => _motorNavigationFeatureService.Activate() ;

    /// <summary>A mode switch ends a fly-through that is under way.</summary>
    private void OnSetViewportModeCommandExecuted() => _motorNavigationFeatureService.Stop() ;

    private void OnSetViewportMode2DCommandExecuted()
    {
      // The mode is set first, so the setter sends it to the flight-commands service before Stop
      // is called. The 3D handler follows the same order.
      ActiveViewportMode = ViewportMode.Mode2D ;
      OnSetViewportModeCommandExecuted() ;
    }

    private void OnSetViewportMode3DCommandExecuted()
    {
      ActiveViewportMode = ViewportMode.Mode3D ;
      OnSetViewportModeCommandExecuted() ;
    }

    private void OnCancelFlightCommandExecuted() => _motorNavigationFeatureService.Cancel() ;
    /// <summary>
    /// Each fly-pattern command only selects the pattern on the flight-commands service; none of
    /// them calls Activate.
    /// </summary>
    private void OnFlyArcCommandExecuted() => _motorNavigationFeatureService.SetPattern( FlyPattern.Arc ) ;
    private void OnFlyCircleCommandExecuted() => _motorNavigationFeatureService.SetPattern( FlyPattern.Circle ) ;
    private void OnFlyLineCommandExecuted() => _motorNavigationFeatureService.SetPattern( FlyPattern.Line ) ;
    private void OnFlyOvalCommandExecuted() => _motorNavigationFeatureService.SetPattern( FlyPattern.Oval ) ;
    private void OnPauseFlyThroughCommandExecuted() => _navigationService.PauseAsync() ;
    /// <summary>
    /// Seek passes the current display-unit speed and the local loop setting, so it uses the values
    /// last stored in those properties.
    /// </summary>
    private void OnSeekFlyThroughCommandExecuted() => _navigationService.SeekAsync( SpeedForDisplay , LoopFlyThrough ) ;
  }
}
