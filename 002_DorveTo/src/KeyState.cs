/// <summary>
/// Whether a libinput key or button event is a release or a press (enum libinput_key_state).
/// </summary>
internal enum KeyState
{
    Released = 0,
    Pressed = 1,
}
