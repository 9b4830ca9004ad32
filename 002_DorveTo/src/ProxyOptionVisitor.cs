/*
 * Visitor over SubscriptionTier values with twenty abstract hooks for subclasses to implement.
 * WriteEntry does not pick a hook itself; it hands the visitor and a tier to an executor obtained
 * through ResourceLoader.
 */
using System.IO;
using DorveTo.Core.Common.Toolkit.Enum;

internal abstract class ProxyOptionVisitor : EnumVisitorBase<SubscriptionTier> {
    protected abstract void VisitValue01();
    protected abstract void VisitValue02();
    protected abstract void VisitValue03();
    protected abstract void VisitValue04();
    protected abstract void VisitValue05();
    protected abstract void VisitValue06();
    protected abstract void VisitValue07();
    protected abstract void VisitValue08();
    protected abstract void VisitValue09();
    protected abstract void VisitValue10();
    protected abstract void VisitValue11();
    protected abstract void VisitValue12();
    protected abstract void VisitValue13();
    protected abstract void VisitValue14();
    protected abstract void VisitValue15();
    protected abstract void VisitValue16();
    protected abstract void VisitValue17();
    protected abstract void VisitValue18();
    protected abstract void VisitValue19();
    protected abstract void VisitValue20();

    public void WriteEntry(SubscriptionTier tier) {
        // The argument array holds the visitor first and the tier second. Execute receives it
        // together with the resource stream and a fixed key string.
        object[] args = new object[2];
        args[0] = this;
        args[1] = tier;
        ILogger logger = ResourceLoader.CreateReader();
        Stream stream = ResourceLoader.GetResourceStream();
        logger.Execute(stream, ",9e:n-RN(D", args);
    }
}
