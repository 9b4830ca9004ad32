using DorveTo.Core.WPF.ViewModel;

/// <summary>
/// The compass that MappingBootstrap maps to IFlagSetter4: ReloadCoordinator2 shows or hides it
/// (the navigation tab's show/hide compass commands) and turns it to the camera's heading.
/// </summary>
internal sealed class ViewportCompassBinder : IFlagSetter4
{
    // The viewport's view model, whose compass Viewport3D shows over the viewport.
    private readonly Viewport3DViewModel viewModel;

    public ViewportCompassBinder(Viewport3DViewModel viewModel) => this.viewModel = viewModel;

    void IFlagSetter4.SetEnabled(bool enabled) => viewModel.IsCompassVisible = enabled;

    void IFlagSetter4.SetValue(double value) => viewModel.CompassAngleDegrees = value;
}
