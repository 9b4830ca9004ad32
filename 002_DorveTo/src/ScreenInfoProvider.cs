/// <summary>
/// The view information that MappingBootstrap maps to IViewEyeProvider.
/// </summary>
internal sealed class ScreenInfoProvider : IViewEyeProvider
{
    // Nothing calls GetViewEye or reads the record's three values: they stay at their defaults.
    IEnvironmentInfo IViewEyeProvider.GetViewEye() => new IEnvironmentInfo();
}
