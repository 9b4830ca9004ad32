/*
 * Serializable record describing one machine: fingerprint, name, processor, memory in megabytes,
 * video card and any detected virtual machine.
 */
using System;

[Serializable]
internal sealed class DeviceInfo3
{
    public HardwareFingerprint DeviceId { get; set; }

    public string Name { get; set; }

    public string CpuName { get; set; }

    public int RamInMB { get; set; }

    public string VideoCardName { get; set; }

    public string DetectedVirtualMachine { get; set; }
}
