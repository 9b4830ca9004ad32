using DorveTo.Core.Common.Domain.Export;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.ImportExport
{
    /// <summary>
    /// The export dialogs keep the chosen format through ExportFormatSink: a format set goes to the
    /// settings key and comes back to the sink's getter; before that the getter gives the default.
    /// </summary>
    public class ExportFormatTests
    {
        [Fact]
        public void AChosenFormatComesBackThroughTheSettings()
        {
            IExportFormatSelector formats = new ExportFormatSink(new SettingsInMemory());
            Assert.Equal(SurveyExportFormat.Dxf, formats.GetSurveyFormat());

            formats.SetSurveyFormat(SurveyExportFormat.Xml);

            Assert.Equal(SurveyExportFormat.Xml, formats.GetSurveyFormat());
        }
    }
}
