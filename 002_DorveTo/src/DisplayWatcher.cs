/*
 * Keeps one screen cell per display device attached to the desktop, holding its current viewport,
 * every mode the device lists and whether it is primary. Refresh rebuilds the list under a lock at
 * construction and on each DisplaySettingsChanged event, MatchItem applies a viewport to a device
 * through ChangeDisplaySettingsEx, and IsValid passes null instead. Positions and sizes are
 * divided by a DPI factor read from the settings.
 */
using System.Collections.Generic;

internal sealed class DisplayWatcher : ItemLookupBase
{
    /// <summary>
    /// Win32 DEVMODE field flags; MatchItem puts the last four in its mask, while GetScaleFactor
    /// only checks LogPixels.
    /// </summary>
    private const int LogPixelsField = 0x20000;
    private const int BitsPerPelField = 0x40000;
    private const int PelsWidthField = 0x80000;
    private const int PelsHeightField = 0x100000;
    private const int DisplayFrequencyField = 0x400000;

    /// <summary>
    /// Held by Refresh so that two rebuilds of the inherited item list do not run at once.
    /// </summary>
    private readonly object __object = new object();

    public DisplayWatcher()
    {
        this.Refresh();
        Microsoft.Win32.SystemEvents.DisplaySettingsChanged += this.OnDisplaySettingsChanged;
    }

    public sealed override bool MatchItem(ScreenCell mon, Viewport rect)
    {
        // A null structure passed to ChangeDisplaySettingsEx restores the mode stored in the
        // registry, which IsValid relies on.
        NativeHeaderInfo changeDisplaySettingsEx = null;
        if (rect != null)
        {

            changeDisplaySettingsEx = new NativeHeaderInfo();
            changeDisplaySettingsEx.Timestamp = rect.Width;
            changeDisplaySettingsEx.Capacity = rect.Height;
            changeDisplaySettingsEx.Sequence = rect.GetScale();
            changeDisplaySettingsEx.Length = (int)rect.GetTolerance();
            // The mask tells Windows which fields were filled; LogPixels is left out, so Index is
            // not sent.
            changeDisplaySettingsEx.Id = BitsPerPelField | PelsWidthField | PelsHeightField | DisplayFrequencyField;
        }

        // The tag is the device name stored by Refresh; FullScreen applies the mode without saving
        // it to the registry, and only DISP_CHANGE_SUCCESSFUL (0) counts as a match.
        int num = (int)NativeDisplay.ChangeDisplaySettingsEx((string)mon.tag, changeDisplaySettingsEx, System.IntPtr.Zero, DisplayChangeFlags.FullScreen, System.IntPtr.Zero);
        return num == 0;

    }

    public sealed override bool IsValid(ScreenCell mon)
    {
        return this.MatchItem(mon, null);
    }

    public void Refresh()
    {
        lock (this.__object)
        {
            // Old cells are kept so each device's pending cell can be carried over to its new cell
            // below.
            ScreenCell[] previousCells = this.itemList.ToArray();
            this.itemList.Clear();
            Viewport primaryViewport = null;
            List<Viewport> viewports = new List<Viewport>();
            bool isPrimary = false;
            int deviceIndex = 0;
            int modeIndex = 0;
            NativeRecord device = new NativeRecord();

            // One record is reused for each device index until enumeration fails; devices not
            // attached to the desktop are skipped.
            while (NativeDisplay.EnumDisplayDevices(null, deviceIndex++, device, 0))
            {
                if ((device.Flags & DisplayDeviceFlags.AttachedToDesktop) == 0)
                    continue;

                NativeHeaderInfo settings = new NativeHeaderInfo();
                // Current settings are tried first, registry settings second; the viewport is
                // built here because the mode loop below overwrites the same settings object.
                if (NativeDisplay.EnumDisplaySettings(device.Name.ToString(), DisplaySettingsMode.Current, settings, 0)
                    || NativeDisplay.EnumDisplaySettings(device.Name.ToString(), DisplaySettingsMode.Registry, settings, 0))
                {
                    FixBitsPerPixel(device, settings);
                    float scale = this.GetScaleFactor(ref settings);
                    primaryViewport = new Viewport(
                        (int)(settings.Header.X / scale),
                        (int)(settings.Header.Y / scale),
                        (int)(settings.Timestamp / scale),
                        (int)(settings.Capacity / scale),
                        settings.Sequence,
                        (float)settings.Length);
                    isPrimary = (device.Flags & DisplayDeviceFlags.PrimaryDevice) != 0;
                }

                viewports.Clear();
                modeIndex = 0;
                // Mode indexes count up from 0 until EnumDisplaySettings returns false, filling
                // the list cleared above.
                while (NativeDisplay.EnumDisplaySettings(device.Name.ToString(), modeIndex++, settings, 0))
                {
                    FixBitsPerPixel(device, settings);
                    float modeScale = this.GetScaleFactor(ref settings);
                    Viewport mode = new Viewport(
                        (int)(settings.Header.X / modeScale),
                        (int)(settings.Header.Y / modeScale),
                        (int)(settings.Timestamp / modeScale),
                        (int)(settings.Capacity / modeScale),
                        settings.Sequence,
                        (float)settings.Length);
                    viewports.Add(mode);
                }

                ScreenCell cell = new ScreenCell(primaryViewport, isPrimary, (IEnumerable<Viewport>)viewports, primaryViewport.GetBounds(), (object)device.Name);
                foreach (ScreenCell previous in previousCells)
                {
                    if ((string)previous.tag == (string)cell.tag)
                    {
                        cell.SetPendingCell(previous.GetPendingCell());
                    }
                }
                this.itemList.Add(cell);
                if (isPrimary)
                {
                    this.currentItem = cell;
                }
            }
        }
    }

    /// <summary>
    /// With LogPixels flagged the factor is Index over 96, so Index 144 gives 1.5 and a width of
    /// 2880 becomes 1920; otherwise the factor stays 1.
    /// </summary>
    private float GetScaleFactor(ref NativeHeaderInfo settings)
    {
        float factor = 1f;
        if ((settings.Id & LogPixelsField) != 0)
        {
            factor = settings.Index / 96f;
        }
        return factor;
    }

    private static void FixBitsPerPixel(NativeRecord device, NativeHeaderInfo settings)
    {
        // A zero Sequence becomes 32 before it is copied into a viewport.
        if (settings.Sequence == 0)
        {
            settings.Sequence = 32;
        }
    }

    private void OnDisplaySettingsChanged(object sender, System.EventArgs e)
    {
        this.Refresh();
    }
}
