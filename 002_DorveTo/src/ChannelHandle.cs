/// <summary>
/// The handle that a ChannelSlot keeps beside its weak owner and delegate.
/// </summary>
internal struct ChannelHandle
{
}
