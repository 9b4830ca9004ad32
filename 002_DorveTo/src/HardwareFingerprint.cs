/*
 * Serializable mutable record of one Guid and six hardware identifier strings, with no behavior of
 * its own.
 */
using System;

[Serializable]
internal sealed class HardwareFingerprint
{
    public Guid Id { get; set; }

    public string CpuId { get; set; }

    public string BaseId { get; set; }

    public string BiosId { get; set; }

    public string VideoId { get; set; }

    public string DiskId { get; set; }
        
    public string MacId { get; set; }
}
