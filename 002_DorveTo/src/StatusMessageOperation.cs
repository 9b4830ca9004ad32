/// <summary>
/// Visitor over action kinds that sets Description to a resolved string for kinds two through five.
/// VisitOne leaves Description as it was, null or an earlier value. The private setter means only
/// these visits write it.
/// </summary>
internal sealed class StatusMessageOperation : ActionKindVisitor
{
    private string _description;

    public string Description
    {
        get { return _description; }
        private set { _description = value; }
    }

    protected override void VisitOne()
    {
    }

    protected override void VisitTwo()
    {
        Description = StringResolver.ResolveString(-1973057176);
    }

    protected override void VisitThree()
    {
        Description = StringResolver.ResolveString(-1973057270);
    }

    protected override void VisitFour()
    {
        Description = StringResolver.ResolveString(-1973057233);
    }

    protected override void VisitFive()
    {
        Description = StringResolver.ResolveString(-1973056817);
    }
}
