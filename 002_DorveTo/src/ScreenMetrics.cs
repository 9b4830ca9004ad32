/*
 * Reports the primary screen width from WPF SystemParameters, in device-independent units.
 */
using System.Windows;

public static class ScreenMetrics
{
    public static double GetScreenWidth()
    {
        return SystemParameters.PrimaryScreenWidth;
    }
}
