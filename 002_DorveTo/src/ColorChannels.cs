/// <summary>
/// The channel layout of an image surface.
/// </summary>
internal enum ColorChannels
{
    None,
    Rgba
}
