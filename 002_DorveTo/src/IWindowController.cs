/*
 * Public contract that sets topmost state and moves a window, by handle, to x, y.
 */
using System;

public interface IWindowController
{
    void SetTopmost(bool topmost);

    void MoveWindow(IntPtr handle, int x, int y);
}
