/*
 * Registers the WPF view layer with the given container: culture lookup maps to
 * GuiAppCultureService, Viewport3D implements the input observables, and IViewportSettings and
 * Viewport3D get single-type registrations.
 */
using App.Views;
using DorveTo.Core.WPF.View.I18N;
using DorveTo.Core.WPF.View.View.Viewport3D;

namespace DorveTo.Core.WPF.View
{
    public static class ViewBootstrapper
    {
        public static void Bootstrap(ITypeRegistry container)
        {
            container.RegisterMapping<ICultureProvider, GuiAppCultureService>();

            container.RegisterMapping<IViewPort3DInputObservables, DorveTo.Core.WPF.View.View.Viewport3D.Viewport3D>();
            container.RegisterMapping<IViewportSettings>();
            container.RegisterMapping<Viewport3D>();
        }
    }
}
