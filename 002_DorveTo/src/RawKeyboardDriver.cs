using System;

/// <summary>
/// Stand-in for the Windows raw-input keyboard driver: it consumes no raw input, so key messages go
/// on to the window, and its key state stays as the keyboard state starts.
/// </summary>
internal sealed class RawKeyboardDriver : IReader
{
    private readonly UnitPreferences keys = new UnitPreferences();

    internal RawKeyboardDriver(IntPtr window)
    {
    }

    /// <summary>
    /// Returns true when the raw input was consumed.
    /// </summary>
    internal bool ProcessKeyboardEvent(IntPtr rawInput)
    {
        return false;
    }

    /// <summary>
    /// Re-reads the attached keyboards after a device change.
    /// </summary>
    internal void RefreshDevices()
    {
    }

    public FlagSet GetPoint()
    {
        return keys.GetPoint();
    }

    public FlagSet GetPoint(int index)
    {
        return keys.GetPoint(index);
    }
}
