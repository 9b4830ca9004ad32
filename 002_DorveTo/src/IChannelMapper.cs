/// <summary>
/// Maps a stepped start-to-end range from one ColorChannels to another, with an offset and a clamp
/// flag, returning AssemblyInfo.
/// </summary>
internal interface IChannelMapper
{
    AssemblyInfo MapRange(
        ColorChannels source,
        int start,
        int end,
        int step,
        ColorChannels target,
        int offset,
        bool clamp);
}
