/*
 * Wraps native handles in two value types. MatchingCriteria reads values from a CoreFoundation
 * dictionary, and KeyboardEvent reads fields of a libinput keyboard event through P/Invoke.
 * Neither struct releases its pointer, so the handle must stay valid while any copy of the struct
 * is in use.
 */
using System;

using System.Runtime.InteropServices;

// ReSharper disable IdentifierTypo

#pragma warning disable CS1591
#pragma warning disable SA1649
#pragma warning disable SA1402

internal struct MatchingCriteria
{
    /// <summary>
    /// CFDictionary handle; a default instance holds zero.
    /// </summary>
    private IntPtr pointer;

    public MatchingCriteria(IntPtr pointer) : this()
    {
        this.SetHandle(pointer);
    }

    public IntPtr GetHandle() => this.pointer;

    public void SetHandle(IntPtr value) => this.pointer = value;

    public int Count => CoreFoundation.CFDictionaryGetCount(this.GetHandle());

    public double GetDoubleProperty(string value)
    {
        // Wraps the key in a CFString, looks it up, and reads the value found as a CFNumber of
        // double type into result.
        IntPtr p = CoreFoundation.CFDictionaryGetValue(this.GetHandle(), CoreFoundation.CreateCFString(value));
        CoreFoundation.CFNumberGetValue(p, CoreFoundation.CFNumberType.Double, out double result);

        return result;
    }
}

internal struct KeyboardEvent
{
    private readonly IntPtr pointer;

    /// <summary>
    /// Each import binds a libinput C function with the cdecl convention, and each takes the
    /// keyboard event pointer.
    /// </summary>
    [DllImport("libinput", EntryPoint = "libinput_event_keyboard_get_time", CallingConvention = CallingConvention.Cdecl)]
    private static extern uint libinput_event_keyboard_get_time(IntPtr @event);

    [DllImport("libinput", EntryPoint = "libinput_event_keyboard_get_base_event", CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr libinput_event_keyboard_get_base_event(IntPtr @event);

    [DllImport("libinput", EntryPoint = "libinput_event_keyboard_get_seat_key_count", CallingConvention = CallingConvention.Cdecl)]
    private static extern uint libinput_event_keyboard_get_seat_key_count(IntPtr @event);

    [DllImport("libinput", EntryPoint = "libinput_event_keyboard_get_key", CallingConvention = CallingConvention.Cdecl)]
    private static extern uint libinput_event_keyboard_get_key(IntPtr @event);

    [DllImport("libinput", EntryPoint = "libinput_event_keyboard_get_key_state", CallingConvention = CallingConvention.Cdecl)]
    private static extern KeyState libinput_event_keyboard_get_key_state(IntPtr @event);

    /// <summary>
    /// Returns the generic libinput event behind this keyboard event as a raw pointer.
    /// </summary>
    public IntPtr GetBaseEvent() => libinput_event_keyboard_get_base_event(this.GetHandle());

    public IntPtr GetHandle() => this.pointer;

    public uint GetTime() => libinput_event_keyboard_get_time(this.GetHandle());

    public uint Key => libinput_event_keyboard_get_key(this.GetHandle());

    /// <summary>
    /// Count of keys pressed on the seat that the event came from, as libinput reports it.
    /// </summary>
    public uint GetSeatKeyCount() => libinput_event_keyboard_get_seat_key_count(this.GetHandle());

    public KeyState GetKeyState() => libinput_event_keyboard_get_key_state(this.GetHandle());
}
