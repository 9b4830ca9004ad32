using System;
using System.IO;
using System.Linq;
using Unity;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// The error log (ErrorLog, the registry's ILogSink2, which the start hands to ExceptionReporter):
    /// a handled error logged where the crash reporter can't be made (its key comes from a hidden
    /// routine) goes to the trace listeners, and the code that logged it goes on.
    /// </summary>
    public class ErrorLogTests
    {
        [Fact]
        public void ASplineThatCannotBeDrawnIsLoggedAndTheRestOfTheDxfComesBack()
        {
            ITypeRegistry registry = new UnityServiceRegistry(new UnityContainer());
            ServiceRegistrations.RegisterServices(registry);
            // MappingBootstrap's two mappings of the reporter (its method names WPF types).
            registry.RegisterMapping<IErrorReporter, ErrorReporter2>();
            registry.RegisterMapping<ErrorSink, RaygunErrorReporter>();
            // A line, and a spline of four control points with two knots (a cubic one takes eight):
            // DxfShapeImporter logs the spline's failure and leaves it out.
            string path = Path.Combine(Path.GetTempPath(), "dorveto-spline-" + Guid.NewGuid().ToString("N") + ".dxf");
            File.WriteAllText(path, "0\nSECTION\n2\nENTITIES\n0\nLINE\n8\nKerb\n10\n0\n20\n0\n11\n10\n21\n0\n"
                + "0\nSPLINE\n8\nKerb\n71\n3\n10\n0\n20\n0\n10\n1\n20\n1\n10\n2\n20\n0\n10\n3\n20\n1\n40\n0\n40\n1\n0\nENDSEC\n0\nEOF\n");
            ExceptionReporter.SetLogger(registry.Resolve<ILogSink2>());
            try
            {
                ImportResult result = ((ICoordinateSystemResolver)new DxfShapeImporter()).Import(path, (wkt, epsg) => null);

                Assert.Null(result.ValidationMessage);
                Assert.Equal("Kerb", ((DrawableItem)Assert.Single(result.GetItems().OfType<Polyline3DFeature>())).GetLayer());
            }
            finally
            {
                ExceptionReporter.SetLogger(null);
                File.Delete(path);
            }
        }
    }
}
