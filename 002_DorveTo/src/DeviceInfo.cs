/*
 * A plain mutable holder for device ID and name, product version, user Guid and a DateTime, with
 * no logic.
 */
using System;

internal sealed class DeviceInfo
{
    public string DeviceId { get; set; }
    public string DeviceName { get; set; }
    public string ProductVersion { get; set; }
    public Guid UserId { get; set; }
    public DateTime UtcNow { get; set; }
}
