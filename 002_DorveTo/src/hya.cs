/// <summary>
/// The compass that MappingBootstrap maps to IFlagSetter4: ReloadCoordinator2 shows or hides it
/// (the navigation tab's show/hide compass commands) and turns it to the camera's heading.
/// </summary>
internal sealed class hya : IFlagSetter4
{
    // No view in the build shows the compass (CompassView is placed nowhere): its state is kept here.
    private bool enabled;
    private double headingDegrees;

    void IFlagSetter4.SetEnabled(bool enabled) => this.enabled = enabled;

    void IFlagSetter4.SetValue(double value) => headingDegrees = value;
}
