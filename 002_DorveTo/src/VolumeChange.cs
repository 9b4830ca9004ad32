using System;

/// <summary>
/// A volume change saved with a surface by the first project file version: the volume added (fill)
/// and removed (cut).
/// </summary>
[Serializable]
internal sealed class VolumeChange
{
    public double AddedVolume { get; set; }

    public double RemovedVolume { get; set; }
}
