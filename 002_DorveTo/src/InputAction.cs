using System;

/// <summary>
/// The mouse buttons and keys held over the viewport, one bit each, and the camera actions as the
/// sets of those inputs that start them: an action is on while any of its inputs is held.
/// </summary>
[Flags]
internal enum InputAction
{
    None = 0,
    LeftButton = 1 << 0,
    RightButton = 1 << 1,
    MiddleButton = 1 << 2,
    Left = 1 << 3,
    Right = 1 << 4,
    Up = 1 << 5,
    Down = 1 << 6,
    Plus = 1 << 7,
    Minus = 1 << 8,
    Shift = 1 << 9,
    Ctrl = 1 << 10,
    R = 1 << 11,

    PrimaryButton = LeftButton,
    SelectionModifier = Shift,
    Modifier = Ctrl,
    Pan = MiddleButton,
    Rotate = RightButton,
    RotateAlternative = R,
    MoveLeft = Left,
    MoveRight = Right,
    MoveUp = Up,
    MoveDown = Down,
    ZoomIn = Plus,
    ZoomOut = Minus,
    ZoomVertical = Shift,
    PanCamera = Pan,
    RotateCamera = Rotate | RotateAlternative,
    ZoomCamera = ZoomIn | ZoomOut,
}
