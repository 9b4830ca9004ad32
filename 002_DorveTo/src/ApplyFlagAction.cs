internal sealed class ApplyFlagAction : IInitializable
{
    private readonly ISettingsStore2 settings;

    public ApplyFlagAction(ISettingsStore2 settings)
    {
        this.settings = settings;
    }

    /// <summary>
    /// The action needs nothing but the settings store, so it can always run.
    /// </summary>
    bool IInitializable.IsAvailable() => true;

    void IInitializable.Initialize()
    {
        // Runs once at startup and always stores true, whatever value was saved before.
        settings.SetValue(StringResolver.ResolveString(-1973057202), true);
    }
}
