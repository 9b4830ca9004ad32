using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;

/// <summary>
/// The sign-in client's platform on the Windows desktop: what it reports of the machine and the
/// program, the desktop sign-in dialogs, and the default browser. It keeps no token cache of its
/// own and holds no proof-of-possession key.
/// </summary>
internal sealed class DesktopSettingsReader : InputFieldBase
{
    public DesktopSettingsReader(ILogger2 logger)
        : base(logger)
    {
    }

    /// <summary>
    /// The signed-in user's principal name is not looked up on the desktop.
    /// </summary>
    public override Task<string> GetValueAsync() => Task.FromResult<string>(null);

    public override string GetText(string text, bool preferAutofix = false)
    {
        return Environment.GetEnvironmentVariable(text) ?? (preferAutofix ? string.Empty : null);
    }

    public override IByteStore GetSection() => new PayloadHolder();

    public override ISurveyRepository GetRepository() => null;

    public override IKeyCodec GetRange() => null;

    /// <summary>
    /// Opens the address in the default browser.
    /// </summary>
    public override Task ApplyAsync(string value)
    {
        Process.Start(new ProcessStartInfo(value) { UseShellExecute = true });
        return Task.CompletedTask;
    }

    protected override IFilterChain CreateDefaultInput() => new BrokerFactory();

    protected override IReadyState CreateView() => new ActiveMarker();

    /// <summary>
    /// The desktop reports no device model.
    /// </summary>
    protected override string GetDefaultTitle() => null;

    protected override string GetDefaultDescription() => Environment.OSVersion.ToString();

    protected override string GetDefaultCategory() => Environment.Is64BitProcess ? "x64" : "x86";

    protected override string GetDefaultUnit() => Assembly.GetEntryAssembly()?.GetName().Name;

    protected override string GetDefaultLabel() => Assembly.GetEntryAssembly()?.GetName().Version?.ToString();

    /// <summary>
    /// The desktop reports no device id.
    /// </summary>
    protected override string GetDefaultFormat() => null;

    protected override string GetDefaultHelpText() => typeof(DesktopSettingsReader).Assembly.GetName().Name;

    protected override string GetDefaultValue() => Environment.Version.ToString();

    protected override IHashProvider2 CreateDefaultOptions() => new Sha256HashProvider();

    protected override IStringSetter CreateDefaultTemplate() => new ConsoleLogger();

    /// <summary>
    /// Reported hashed only (see ProjectionParameters).
    /// </summary>
    public override string GetSourceKey() => Environment.MachineName;

    public override string GetSourceSecret() => Environment.UserName;

    /// <summary>
    /// No device telemetry id: an empty code, which the telemetry session accepts.
    /// </summary>
    public override string GetUnit() => null;

    public override string GetSuffix() => null;

    public override int GetCount() => (int)Environment.OSVersion.Platform;

    public override string GetIdentifier() => Environment.OSVersion.Platform.ToString();
}
