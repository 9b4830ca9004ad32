/*
 * Mutable data holder for a device id, product version text and user Guid.
 */
using System;

internal sealed class DeviceProfile
{
    public string DeviceId { get; set; }

    public string ProductVersion { get; set; }

    public Guid UserId { get; set; }
}
