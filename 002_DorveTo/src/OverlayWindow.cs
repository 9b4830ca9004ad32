internal sealed class OverlayWindow : IPointSource
{
    private readonly global::System.IntPtr display;
    private readonly global::System.IntPtr rootWindow;
    private DrawingSurface currentState;
    private DrawingSurface absoluteState;
    private bool warped;
    private int lastX;
    private int lastY;

    public OverlayWindow()
    {
        currentState.SetConnected(true);
        absoluteState.SetConnected(true);
        display = NativeDisplayFactory.DefaultDisplay();
        rootWindow = NativeLibrary2.XRootWindow(display, NativeLibrary2.XDefaultScreen(display));
    }

    public DrawingSurface GetPoint()
    {
        Update();
        return currentState;
    }

    public DrawingSurface GetPoint(int a)
    {
        Update();
        if (a == 0)
            return currentState;

        return default(DrawingSurface);
    }

    public DrawingSurface GetOrigin()
    {
        Update();
        return absoluteState;
    }

    public void SetPoint(double a, double b)
    {
        Update();

        using (NativeScope c = new NativeScope(display))
        {
            warped = true;
            lastX = (int)a;
            lastY = (int)b;
            NativeLibrary2.XWarpPointer(display, global::System.IntPtr.Zero, rootWindow, 0, 0, 0u, 0u, (int)a, (int)b);
        }
    }

    private void Update()
    {
        using (NativeScope a = new NativeScope(display))
        {
            global::System.IntPtr root;
            global::System.IntPtr child;
            int x;
            int y;
            int windowX;
            int windowY;
            int k;
            NativeLibrary2.XQueryPointer(display, rootWindow, out root, out child, out x, out y, out windowX, out windowY, out k);

            absoluteState.SetLocationX(x);
            absoluteState.SetLocationY(y);

            if (warped)
            {
                currentState.SetLocationX(currentState.LocationX() + (x - lastX));
                currentState.SetLocationY(currentState.LocationY() + (y - lastY));
                lastX = x;
                lastY = y;
            }
            else
            {
                currentState.SetLocationX(x);
                currentState.SetLocationY(y);
            }

            absoluteState[GamepadButton.Left] = currentState[GamepadButton.Left] = (k & 256) != 0;
            absoluteState[GamepadButton.Middle] = currentState[GamepadButton.Middle] = (k & 512) != 0;
            absoluteState[GamepadButton.Right] = currentState[GamepadButton.Right] = (k & 1024) != 0;
            absoluteState[GamepadButton.Button1] = currentState[GamepadButton.Button1] = (k & 8192) != 0;
            absoluteState[GamepadButton.Button2] = currentState[GamepadButton.Button2] = (k & 16384) != 0;
            absoluteState[GamepadButton.Button3] = currentState[GamepadButton.Button3] = (k & 32768) != 0;
        }
    }
}
