/// <summary>
/// Holds an activation message, a status text, enabled and visible flags, and two read-only values
/// in AppCredentials and FlagStore wrappers. Public getters and private setters pass straight
/// through GetText/SetText and IsSet/Set. The constructor's only step is Configure, which passes
/// both strings and this instance to InvokeProtected under a fixed key. Each VisitValue override
/// calls InvokeProtected with its own key and this instance. The behaviour of every visitor step
/// therefore depends on what the reader's tye call does with that key. InvokeProtected creates a
/// fresh reader and a fresh resource stream on every call.
/// </summary>
internal sealed class ProtectedSettings : ProxyOptionVisitor
{
    private AppCredentials activationStatusMessage;
    private AppCredentials statusText;
    private FlagStore enabled;
    private FlagStore visible;
    private readonly AppCredentials primaryValue;
    private readonly AppCredentials secondaryValue;

    public ProtectedSettings(string first, string second)
    {
        Configure(first, second);
    }

    public string ActivationStatusMessage2
    {
        get => activationStatusMessage.GetText();
        private set => activationStatusMessage.SetText(value);
    }

    public string GetStatusText() => statusText.GetText();

    private void SetStatusText(string value) => statusText.SetText(value);

    public bool IsEnabled() => enabled.IsSet();

    private void SetEnabled(bool value) => enabled.Set(value);

    public bool IsVisible() => visible.IsSet();

    private void SetVisible(bool value) => visible.Set(value);

    private string GetPrimaryValue() => primaryValue.GetText();

    private string GetSecondaryValue() => secondaryValue.GetText();

    protected override void VisitValue01() => InvokeProtected(",9e9W-RP*)", this);

    protected override void VisitValue02() => InvokeProtected(",9e:\"-RP*)", this);

    protected override void VisitValue03() => InvokeProtected(",9e;m-RP*)", this);

    protected override void VisitValue04() => InvokeProtected(",9e:E-RP'(", this);

    protected override void VisitValue05() => InvokeProtected(",9e;f-RP'(", this);

    protected override void VisitValue06() => InvokeProtected(",9e;$-RP0+", this);

    protected override void VisitValue07() => InvokeProtected(",9e;4-RP-*", this);

    protected override void VisitValue08() => InvokeProtected(",9e9O-ROs%", this);

    protected override void VisitValue09() => InvokeProtected(",9e95-ROp$", this);

    protected override void VisitValue10() => InvokeProtected(",9e:r-ROp$", this);

    protected override void VisitValue11() => InvokeProtected(",9e9C-RP$'", this);

    protected override void VisitValue12() => InvokeProtected(",9e9T-RP!&", this);

    protected override void VisitValue13() => InvokeProtected(",9e;$-RP!&", this);

    protected override void VisitValue14() => InvokeProtected(",9e:3-RPB1", this);

    protected override void VisitValue15() => InvokeProtected(",9e9=-RP?0", this);

    protected override void VisitValue16() => InvokeProtected(",9e;?-RP?0", this);

    protected override void VisitValue17() => InvokeProtected(",9e9A-RPH3", this);

    protected override void VisitValue18() => InvokeProtected(",9e9U-RPE2", this);

    protected override void VisitValue19() => InvokeProtected(",9e<.-RPE2", this);

    protected override void VisitValue20() => InvokeProtected(",9e:F-RMG2", this);

    private void Configure(string first, string second)
    {
        InvokeProtected(",9e:#-RO]s", this, first, second);
    }

    private static void InvokeProtected(string key, params object[] args)
    {
        ResourceLoader.CreateReader().tye(ResourceLoader.GetResourceStream(), key, args);
    }
}
