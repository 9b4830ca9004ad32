using System.Collections.Generic;

/// <summary>
/// Plain stand-in for the scene's renderer of colour-settings items (an OpenGL renderer this
/// repository lacks): it keeps the previewed and applied items and draws nothing.
/// </summary>
internal sealed class ColorSettingsRenderer : IHandlerCommands
{
    private readonly HashSet<ColorSettingsModel> applied = new HashSet<ColorSettingsModel>();
    private readonly HashSet<ColorSettingsModel> previewed = new HashSet<ColorSettingsModel>();

    public void Apply(ColorSettingsModel settings)
    {
        previewed.Remove(settings);
        applied.Add(settings);
    }

    public void Preview(ColorSettingsModel settings) => previewed.Add(settings);

    public void Reset()
    {
        previewed.Clear();
        applied.Clear();
    }

    public void Save() => previewed.Clear();

    public void Cancel() => previewed.Clear();
}
