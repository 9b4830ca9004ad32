/*
 * Pushes the flight heading, in degrees, into a flag setter each time the controller's item stream
 * emits. The subscription is made in the constructor, so updates begin once the object is built.
 * Enabling only forwards to the setter.
 */
using System;
using System.Threading.Tasks;

internal sealed class ReloadCoordinator2 : IAsyncToggle
{
    private readonly IFlagSetter4 flagSetter;
    private readonly IFlightController flightController;

    public ReloadCoordinator2(IFlagSetter4 flagSetter, IRecordingStatus recordingStatus, IFlightController flightController)
    {
        this.flagSetter = flagSetter;
        this.flightController = flightController;
        flightController.ObserveItems().Subscribe(_ => Reload());
    }

    Task IAsyncToggle.SetEnabledAsync(bool enabled)
    {
        flagSetter.SetEnabled(enabled);
        return Task.CompletedTask;
    }

    private void Reload()
    {
        // Any exception while reading or converting the heading is swallowed, so a failed read
        // leaves the previous value and keeps the subscription alive.
        try
        {
            var angle = flightController.GetHeading();
            flagSetter.SetValue(angle.ToDegrees());
        }
        catch (Exception)
        {
        }
    }
}
