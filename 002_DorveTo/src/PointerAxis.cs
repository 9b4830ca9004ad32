/// <summary>
/// A scroll axis of a libinput pointer event (enum libinput_pointer_axis).
/// </summary>
internal enum PointerAxis
{
    ScrollVertical = 0,
    ScrollHorizontal = 1,
}
