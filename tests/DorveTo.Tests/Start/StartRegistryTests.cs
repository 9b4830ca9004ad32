using Unity;
using DorveTo.Core.WPF.ViewModel;
using Xunit;

namespace DorveTo.Tests.Start
{
    /// <summary>
    /// The start (App.OnStartup): IStartable2's graph runs through the renderer's shader loader,
    /// IVersionComparer, which reads the seven shader snippets from DorveTo.exe's manifest
    /// resources as it is made.
    /// </summary>
    public class StartRegistryTests
    {
        [Fact]
        public void TheStartsShaderLoaderResolvesThroughTheRegistry()
        {
            // The registrars in App.OnStartup's order, less the four whose methods name WPF types
            // (VsViewModelBootstrapper, ViewBootstrapper, VsWpfViewBootstrapper, MappingBootstrap).
            // GraphicsLayer's graph takes FallbackGlyphProvider, which loads WPF's glyph typefaces.
            ITypeRegistry registry = new UnityServiceRegistry(new UnityContainer());
            CoreViewModelBootstrapper.Bootstrap(registry);
            ServiceRegistrar2.RegisterAll(registry);
            ServiceRegistrar3.RegisterComponents(registry);
            ServiceRegistrations.RegisterServices(registry);
            ServiceRegistration2.RegisterDefaults(registry);
            MappingRegistry.RegisterMappings(registry);
            InterfaceRegistry.RegisterMappings(registry);
            TypeRegistration.Register(registry);
            LayerRegistrar.RegisterLayerTypes(registry);
            ConverterRegistrar.RegisterConverters(registry);
            ServiceRegistrar.RegisterServices(registry);
            GenericInvoker.Dispatch(registry);
            PipelineSteps.RunSteps(registry);
            ReportExtensions.SubmitReport(registry);
            SurfaceCommands.ApplyCommands(registry);

            Assert.IsType<ShaderProgramLoader>(registry.Resolve<IVersionComparer>());
        }
    }
}
