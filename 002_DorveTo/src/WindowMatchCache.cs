/// <summary>
/// Stand-in for the macOS display driver of the macOS backend (ProviderFactory). The driver is not
/// part of this source, so it knows no display: no index gives a screen, and it neither switches
/// nor restores a display mode.
/// </summary>
internal sealed class WindowMatchCache : ICoordinateConverter
{
    public bool MatchItem(ScreenCell cell, Viewport viewport)
    {
        return false;
    }

    public bool IsValid(ScreenCell cell)
    {
        return false;
    }

    public ScreenCell GetItemAt(ItemIndex index)
    {
        return null;
    }
}
