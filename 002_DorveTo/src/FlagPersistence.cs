/*
 * Holds a FlagStore to read and write a Boolean flag. As a ProxyOptionVisitor, it answers each of
 * its twenty VisitValue callbacks by logging one fixed key. Every callback takes the same path
 * through LogVisit and differs from the others only in its key string.
 */
using System;
using System.IO;

internal sealed class FlagPersistence : ProxyOptionVisitor
{
    private FlagStore flags;

    /// <summary>
    /// Reads from the FlagStore, whose state SetFlag writes.
    /// </summary>
    public Boolean IsFlagSet()
    {
        return this.flags.IsSet();
    }

    private void SetFlag(Boolean a)
    {
        this.flags.Set(a);
    }

    /// <summary>
    /// Each call asks ResourceLoader for a new logger and a new resource stream, then logs the key
    /// with this instance as the only argument.
    /// </summary>
    private void LogVisit(String key)
    {
        ILogger logger = ResourceLoader.CreateReader();
        Stream stream = ResourceLoader.GetResourceStream();
        logger.Log(stream, key, new Object[] { this });
    }

    /// <summary>
    /// Keys go to the logger exactly as written, so editing one changes only what this callback
    /// logs.
    /// </summary>
    protected override void VisitValue01()
    {
        this.LogVisit(",9e:M-RMh=");
    }

    protected override void VisitValue02()
    {
        this.LogVisit(",9e;<-RMh=");
    }

    protected override void VisitValue03()
    {
        this.LogVisit(",9e<+-RMh=");
    }

    protected override void VisitValue04()
    {
        this.LogVisit(",9e9f-RMe<");
    }

    protected override void VisitValue05()
    {
        this.LogVisit(",9e:I-RMe<");
    }

    protected override void VisitValue06()
    {
        this.LogVisit(",9e;0-RMe<");
    }

    protected override void VisitValue07()
    {
        this.LogVisit(",9e;l-RMe<");
    }

    protected override void VisitValue08()
    {
        this.LogVisit(",9e9R-RMn?");
    }

    protected override void VisitValue09()
    {
        this.LogVisit(",9e:E-RMn?");
    }

    protected override void VisitValue10()
    {
        this.LogVisit(",9e;,-RMn?");
    }

    protected override void VisitValue11()
    {
        this.LogVisit(",9e;h-RMn?");
    }

    protected override void VisitValue12()
    {
        this.LogVisit(",9e;d-RMn?");
    }

    protected override void VisitValue13()
    {
        this.LogVisit(",9e9J-RMk>");
    }

    protected override void VisitValue14()
    {
        this.LogVisit(",9e:9-RMk>");
    }

    protected override void VisitValue15()
    {
        this.LogVisit(",9e;h-RMk>");
    }

    protected override void VisitValue16()
    {
        this.LogVisit(",9e9V-RM\\9");
    }

    protected override void VisitValue17()
    {
        this.LogVisit(",9e:E-RM\\9");
    }

    protected override void VisitValue18()
    {
        this.LogVisit(",9e;4-RM\\9");
    }

    protected override void VisitValue19()
    {
        this.LogVisit(",9e;p-RM\\9");
    }

    protected override void VisitValue20()
    {
        // Like the other callbacks, this last one only logs and never reads or changes the flag.
        this.LogVisit(",9e9^-RMY8");
    }
}
