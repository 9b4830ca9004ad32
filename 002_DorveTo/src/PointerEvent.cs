/*
 * Read-only view of a libinput pointer event, held as a raw native handle. Each accessor passes
 * the handle to the matching libinput C function through P/Invoke with the Cdecl convention. The
 * struct does not own the event: nothing here destroys it, so the handle stays usable only while
 * the owner keeps the event alive. A default instance holds IntPtr.Zero.
 */
using System;
using System.Runtime.InteropServices;

internal struct PointerEvent {
    public IntPtr Handle() {
        return this.handle;
    }

    /// <summary>
    /// libinput reports the event time in milliseconds as a 32-bit value.
    /// </summary>
    public uint Time() {
        return PointerEvent.libinput_event_pointer_get_time(this.Handle());
    }

    /// <summary>
    /// Returns the generic libinput event that this pointer event belongs to, as another raw
    /// handle.
    /// </summary>
    public IntPtr BaseEvent() {
        return PointerEvent.libinput_event_pointer_get_base_event(this.Handle());
    }

    public ExtendedSlot Button() {
        // The raw native button code is cast to ExtendedSlot with no range check, so unknown codes
        // pass through unchanged.
        return (ExtendedSlot)PointerEvent.libinput_event_pointer_get_button(this.Handle());
    }

    public uint SeatButtonCount() {
        return PointerEvent.libinput_event_pointer_get_seat_button_count(this.Handle());
    }

    public KeyState ButtonState() {
        // The native enum return is marshalled directly into KeyState, so KeyState's values must
        // match libinput's button-state values.
        return PointerEvent.libinput_event_pointer_get_button_state(this.Handle());
    }

    public bool HasAxis(PointerAxis axis) {
        // The native call returns an int, and any nonzero value counts as true.
        return PointerEvent.libinput_event_pointer_has_axis(this.Handle(), axis) != 0;
    }

    /// <summary>
    /// An event carries only some axes, so check HasAxis before reading a value for an axis.
    /// </summary>
    public double AxisValue(PointerAxis axis) {
        return PointerEvent.libinput_event_pointer_get_axis_value(this.Handle(), axis);
    }

    public double Dx() {
        // Dx and Dy are relative motion deltas. AbsoluteX and AbsoluteY are coordinates from
        // absolute devices.
        return PointerEvent.libinput_event_pointer_get_dx(this.Handle());
    }

    public double Dy() {
        return PointerEvent.libinput_event_pointer_get_dy(this.Handle());
    }

    public double AbsoluteX() {
        return PointerEvent.libinput_event_pointer_get_absolute_x(this.Handle());
    }

    public double AbsoluteY() {
        return PointerEvent.libinput_event_pointer_get_absolute_y(this.Handle());
    }

    public double AbsoluteXTransformed(int width) {
        // libinput scales the absolute coordinate into the range 0 to width. AbsoluteYTransformed
        // does the same with height.
        return PointerEvent.libinput_event_pointer_get_absolute_x_transformed(this.Handle(), width);
    }

    public double AbsoluteYTransformed(int height) {
        return PointerEvent.libinput_event_pointer_get_absolute_y_transformed(this.Handle(), height);
    }

    [DllImport("libinput", CallingConvention = CallingConvention.Cdecl)]
    private static extern uint libinput_event_pointer_get_time(IntPtr p0);

    [DllImport("libinput", CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr libinput_event_pointer_get_base_event(IntPtr p0);

    [DllImport("libinput", CallingConvention = CallingConvention.Cdecl)]
    private static extern uint libinput_event_pointer_get_seat_key_count(IntPtr p0);

    [DllImport("libinput", CallingConvention = CallingConvention.Cdecl)]
    private static extern uint libinput_event_pointer_get_button(IntPtr p0);

    [DllImport("libinput", CallingConvention = CallingConvention.Cdecl)]
    private static extern uint libinput_event_pointer_get_seat_button_count(IntPtr p0);

    [DllImport("libinput", CallingConvention = CallingConvention.Cdecl)]
    private static extern KeyState libinput_event_pointer_get_button_state(IntPtr p0);

    [DllImport("libinput", CallingConvention = CallingConvention.Cdecl)]
    private static extern int libinput_event_pointer_has_axis(IntPtr p0, PointerAxis p1);

    [DllImport("libinput", CallingConvention = CallingConvention.Cdecl)]
    private static extern double libinput_event_pointer_get_axis_value(IntPtr p0, PointerAxis p1);

    [DllImport("libinput", CallingConvention = CallingConvention.Cdecl)]
    private static extern double libinput_event_pointer_get_dx(IntPtr p0);

    [DllImport("libinput", CallingConvention = CallingConvention.Cdecl)]
    private static extern double libinput_event_pointer_get_dy(IntPtr p0);

    [DllImport("libinput", CallingConvention = CallingConvention.Cdecl)]
    private static extern double libinput_event_pointer_get_absolute_x(IntPtr p0);

    [DllImport("libinput", CallingConvention = CallingConvention.Cdecl)]
    private static extern double libinput_event_pointer_get_absolute_y(IntPtr p0);

    [DllImport("libinput", CallingConvention = CallingConvention.Cdecl)]
    private static extern double libinput_event_pointer_get_absolute_x_transformed(IntPtr p0, int p1);

    [DllImport("libinput", CallingConvention = CallingConvention.Cdecl)]
    private static extern double libinput_event_pointer_get_absolute_y_transformed(IntPtr p0, int p1);

    /// <summary>
    /// Assigned only by construction, so every accessor reads the same native event.
    /// </summary>
    private readonly IntPtr handle;
}
