using DorveTo.Core.WPF.View.Ribbon;
using DorveTo.Vs.WPF.View.Ribbon;

namespace DorveTo.Vs.WPF.View;

public static class VsWpfViewBootstrapper
{
    /// <summary>
    /// Both interfaces map to VsMainView; these mappings alone do not make the two resolve to the
    /// same instance.
    /// </summary>
    public static void Bootstrap(ITypeRegistry container)
    {
        container.RegisterMapping<IMainView, VsMainView>();
        container.RegisterMapping<IMainViewComponentService, VsMainView>();
        // Each ribbon view is registered as a singleton, so one instance is shared wherever it is
        // resolved.
        container.RegisterSingleton<ValleyRibbonView>();
        container.RegisterSingleton<RidgeRibbonView>();
        container.RegisterSingleton<MountainRibbonView>();
        container.RegisterSingleton<PeakRibbonView>();
        // Shows the ribbon of a tier in the main window; the start runs it for the licence's tier.
        container.RegisterMapping<IAsyncCommandSet, RibbonViewSwitcher>();
    }
}
