/*
 * Plain data holders that pair a weakly referenced owner and delegate with a handle; none of them
 * has behaviour.
 */
using System;

internal sealed class ChannelSlot
{
    public WeakReference Owner;
    public WeakReference Delegate;
    public ChannelHandle Handle;
}

internal sealed class ChannelHolder
{
    public ChannelSlotRecord Slot;
}

internal sealed class ChannelSlotRecord
{
    public WeakReference Owner;
    public WeakReference Delegate;
    public SlotHandle Handle;
}
