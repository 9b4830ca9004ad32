/// <summary>
/// Applies or previews color settings; resets, saves or cancels without arguments.
/// </summary>
internal interface IHandlerCommands {
    void Apply(ColorSettingsModel settings);
    void Preview(ColorSettingsModel settings);
    void Reset();
    void Save();
    void Cancel();
}
